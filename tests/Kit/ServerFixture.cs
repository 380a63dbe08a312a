using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Threading;
using TalmeDor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Base of the real-test classes: afterwards the player folders hold no setup file and the settings are back.
    public abstract class RealTestBase : IDisposable
    {
        public void Dispose()
        {
            ServerFixture.Folders();
            TestifyUploadManager.DesktopNumBytesPerChunk = 8000000;
            Environment.SetEnvironmentVariable("TESTIFY_RECORDER", ServerFixture.Recorder);
        }
    }

    // The server stand-in on one loopback port for the whole run (the kit reads its address once),
    // started afresh (new data folder) by each test that needs it; plus the real-test scene helpers.
    public static class ServerFixture
    {
        static int port;
        static Process server;
        public static string DataDir { get; private set; }

        [ModuleInitializer]
        internal static void Init()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Environment.SetEnvironmentVariable("TESTIFY_API_DOMAIN", "http://127.0.0.1:" + port + "/api");
            Environment.SetEnvironmentVariable("TESTIFY_RECORDER", Recorder);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop();
        }

        public static readonly string Recorder = "dotnet " + Path.Combine(AppContext.BaseDirectory, "Recorder.dll");

        public static void Start()
        {
            Stop();
            DataDir = Directory.CreateTempSubdirectory("testify-data-").FullName;
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "TestifyServer.dll"), port.ToString(), DataDir })
                info.ArgumentList.Add(a);
            var listening = new ManualResetEventSlim();
            server = Process.Start(info);
            server.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("listening")) listening.Set(); };
            server.BeginOutputReadLine();
            Assert.True(listening.Wait(15000), "server stand-in did not start");
        }

        public static void Stop()
        {
            if (server != null && !server.HasExited)
            {
                server.Kill();
                server.WaitForExit();
            }
        }

        // The journey lines the server received: (logId, logInfo); only whole lines, those ending in a newline,
        // since the server may still be writing the last one.
        public static (int id, string info)[] Journey()
        {
            string file = Path.Combine(DataDir, "journey.log");
            return !File.Exists(file) ? new (int, string)[0] : File.ReadAllText(file).Split('\n').SkipLast(1).Select(l => JsonNode.Parse(l))
                .Select(n => (int.Parse((string)n["logId"]), (string)n["logInfo"])).ToArray();
        }

        public static string Stored(string path) { return Path.Combine(DataDir, path); }

        // Fresh player folders; the desktop setup file when an API key is given.
        public static void Folders(string api = null, int test = 12, string tester = "tester-ok")
        {
            Application.dataPath = Directory.CreateTempSubdirectory("data-").FullName;
            Application.persistentDataPath = Directory.CreateTempSubdirectory("persistent-").FullName;
            if (api != null)
                File.WriteAllText(Path.Combine(Application.dataPath, "TestifyTestSetup.tf"), "API: " + api + "\nTestID: " + test + "\nTesterID: " + tester + "\n");
        }

        public static Testify AddKit() { return new GameObject("Testify").AddComponent<Testify>(); }

        // A fresh world with the server up and a real test's kit started to ready.
        public static void ReadyRealTest()
        {
            Engine.Reset();
            Start();
            Folders("key-firetruck");
            AddKit();
            RunUntil(() => Testify.getCurrentState() == Testify.TestifySessionStates.ready);
        }

        public static void RunUntil(Func<bool> done, double seconds = 20)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
                Engine.Frame();
                Thread.Sleep(2);
            }
        }

        public static void Click(Component window, string path)
        {
            window.transform.Find(path).GetComponent<Button>().onClick.Invoke();
        }
    }
}
