using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using TalmeDor.Dependencies;
using TalmeDor.Tools;

namespace TalmeDor.ScreenRecording
{
    /// <summary>
    /// Records on desktop players through the outside recording program, whose command line is
    /// the TESTIFY_RECORDER setting; the output file is added as its last argument. The program
    /// prints "recording" once it writes the file and stops when its standard input closes. The
    /// start fails when the setting is missing or the program ends without that answer.
    /// </summary>
    public class TestifyDesktopRecordingBridge : MonoBehaviour, ITestifyRecordingClient
    {
        private TSRBridge _bridge;
        private Process _recorder;
        private string _outputFilePath;

        public IEnumerator initRoutine(TSRBridge bridge, TestifyDependencyResultDel callback)
        {
            init(bridge);
            callback(true, null);
            yield return null;
        }

        public void init(TSRBridge bridge)
        {
            _bridge = bridge;
        }

        public void startRecording(bool useMicrophone)
        {
            bool started = false;
            string command = Environment.GetEnvironmentVariable("TESTIFY_RECORDER");
            _outputFilePath = Path.Combine(Application.persistentDataPath, "TestifyRecording" + TestifyTools.getTimeSinceEpochM() + ".mp4");

            if (!string.IsNullOrEmpty(command))
            {
                string[] parts = command.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                ProcessStartInfo info = new ProcessStartInfo(parts[0]);
                for (int i = 1; i < parts.Length; i++)
                {
                    info.ArgumentList.Add(parts[i]);
                }
                info.ArgumentList.Add(_outputFilePath);
                info.UseShellExecute = false;
                info.RedirectStandardInput = true;
                info.RedirectStandardOutput = true;

                try
                {
                    _recorder = Process.Start(info);
                    // A program that fails ends without this answer.
                    started = _recorder.StandardOutput.ReadLine() == "recording";
                }
                catch (Exception e)
                {
                    TestifyTools.logWarning("Could not start the recording program: " + e.Message);
                }
            }

            _bridge.recordingStarted(started, started && useMicrophone);
        }

        public void stopRecording(bool shouldSave)
        {
            // A program closed during the session leaves an unfinished file, which is not kept.
            bool intact = !_recorder.HasExited;
            _recorder.StandardInput.Close();
            _recorder.WaitForExit();
            _recorder = null;

            if (shouldSave && intact)
            {
                _bridge.recordingComplete(true, _outputFilePath);
            }
            else
            {
                File.Delete(_outputFilePath);
                _bridge.recordingComplete(false, null);
            }
        }

        private void OnDestroy()
        {
            // The program stops with the game.
            if (_recorder != null)
            {
                _recorder.StandardInput.Close();
            }
        }
    }
}
