using System.IO;
using UnityEngine;
using TalmeDor.EditorScripts;
using TalmeDor.ScreenRecording;
using TalmeDor.SimpleJSON;
using TalmeDor.Tools;

namespace TalmeDor.SessionClasses
{
    /// <summary>
    /// The session's side of TSRBridge: starts and stops the recording when the test allows one,
    /// and keeps the start time, length and saved file of the session's recording.
    /// </summary>
    public sealed class TestifySRManager
    {
        private TestifyTestSettings _settings;

        private bool _hasRecording;
        private string _outputFilePath;
        private long _recordingEpochMS;
        private float _recordedSeconds;

        public TestifySRManager(TestifyTestSettings settings)
        {
            _settings = settings;

            TSRBridge.RecordingStartedEvent += handleRecordingStartedEvent;
            TSRBridge.RecordingCompleteEvent += handleRecordingCompleteEvent;
        }

        public void startRecording(bool requestMic)
        {
            if (_settings.AllowScreenRecording)
            {
                TSRBridge.startRecording(requestMic);
            }
            else
            {
                // Nothing is recorded, but gameplay only starts on the bridge's start event, so
                // the bridge reports a start without asking its client.
                TSRBridge bridge = Object.FindObjectOfType(typeof(TSRBridge)) as TSRBridge;
                bridge.recordingStarted(true, requestMic);
            }
        }

        public void stopRecording(bool shouldSave)
        {
            // Also called after a failed start and after the recording was already stopped.
            if (TSRBridge.isRecording())
            {
                TSRBridge.stopRecording(shouldSave);
            }
        }

        public void update()
        {
            if (TSRBridge.getActiveState() == TSRBridge.RecordingStates.Running)
            {
                _recordedSeconds += Time.unscaledDeltaTime;
            }
        }

        /// <summary>
        /// Forgets the last session's recording. Its file stays: the offline store still uploads
        /// and then deletes it.
        /// </summary>
        public void resetForNewTest()
        {
            _hasRecording = false;
            _outputFilePath = null;
            _recordingEpochMS = 0;
            _recordedSeconds = 0;
        }

        public bool hasRecording()
        {
            return _hasRecording;
        }

        public string getOutputFilePath()
        {
            return _outputFilePath;
        }

        public void deleteRecording(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        public long getRecordingEpochMilliseconds()
        {
            return _recordingEpochMS;
        }

        public void appendVideoMetaToJSON(JSONClass jsonObject)
        {
            jsonObject["video_start_time"] = _recordingEpochMS.ToString();
            jsonObject["video_duration"] = ((long)(_recordedSeconds * 1000)).ToString();
        }

        private void handleRecordingStartedEvent(bool isSuccessful, bool hasMicrophonePermission)
        {
            if (isSuccessful)
            {
                _recordingEpochMS = TestifyTools.getTimeSinceEpochM();
            }
        }

        private void handleRecordingCompleteEvent(bool isSuccessful, string outputFilepath)
        {
            // The bridge reports success only for a saved recording with a file.
            _hasRecording = isSuccessful;
            _outputFilePath = isSuccessful ? outputFilepath : null;
        }
    }
}
