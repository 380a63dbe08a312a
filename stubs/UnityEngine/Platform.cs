// Stand-in for the Unity engine (UnityEngine): time, input, application, logging, screen, system info,
// cursor and player preferences; the host program sets what devices and the platform would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class Time
    {
        static double timeField, fixedTimeField, unscaledTimeField;
        static bool inFixed;

        public static float time { get { return (float)(inFixed ? fixedTimeField : timeField); } }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get { return (float)unscaledTimeField; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTimeField += dt;
            deltaTime = dt * timeScale;
            timeField += deltaTime;
        }
        internal static void BeginFixed() { inFixed = true; fixedTimeField += fixedDeltaTime; deltaTime = fixedDeltaTime; }
        internal static void EndFixed(float frameDelta) { inFixed = false; deltaTime = frameDelta; }
        internal static void Reset()
        {
            timeField = fixedTimeField = unscaledTimeField = 0;
            unscaledDeltaTime = deltaTime = 0f;
            inFixed = false; frameCount = 0; fixedDeltaTime = 0.02f; timeScale = 1f;
        }
    }

    public enum KeyCode
    {
        None = 0, Tab = 9, Return = 13, Escape = 27, Alpha2 = 50, E = 101, Q = 113, T = 116, Y = 121, KeypadEnter = 271, F1 = 282,
        RightControl = 305, LeftControl = 306, Joystick1Button0 = 350, Joystick1Button6 = 356,
    }

    public static partial class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static HashSet<string> held = new HashSet<string>(), heldLastFrame = new HashSet<string>(), down = new HashSet<string>();

        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }

        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void SetButton(string buttonName, bool pressed) { Set("b:" + buttonName, pressed); }
        public static void SetKey(KeyCode key, bool pressed) { Set("k:" + key, pressed); }
        static void Set(string id, bool pressed) { if (pressed) held.Add(id); else held.Remove(id); }

        /// <summary>
        /// An axis that was never set gives 0 in this stub, unlike Unity, which throws an
        /// ArgumentException for an axis not defined in the input settings. GetAxisRaw below
        /// returns this same value, whereas Unity smooths keyboard input in GetAxis and not in
        /// GetAxisRaw.
        /// </summary>
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
        /// <summary>
        /// A button that was never set reads as not pressed here, unlike Unity, which throws for a
        /// button name not defined in the input settings.
        /// </summary>
        public static bool GetButton(string buttonName) { return held.Contains("b:" + buttonName); }
        public static bool GetButtonDown(string buttonName) { return down.Contains("b:" + buttonName); }
        public static bool GetKey(KeyCode key) { return held.Contains("k:" + key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains("k:" + key); }

        internal static void NextFrame()
        {
            down = new HashSet<string>(held.Except(heldLastFrame));
            heldLastFrame = new HashSet<string>(held);
        }
        internal static void Reset()
        {
            axes.Clear(); held.Clear(); heldLastFrame.Clear(); down.Clear();
            mousePosition = Vector3.zero; acceleration = Vector3.zero;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static bool isEditor { get; set; }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool runInBackground { get; set; }
        public static string dataPath { get; set; } = Folder("UNITY_DATA_PATH");
        public static string persistentDataPath { get; set; } = Folder("UNITY_PERSISTENT_DATA_PATH");

        static string Folder(string setting)
        {
            string path = Environment.GetEnvironmentVariable(setting);
            if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "unity-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        // The player closes: scripts get OnApplicationQuit, preferences are written, the host stops.
        public static void Quit()
        {
            // This stub always runs the quit path, unlike Unity, which ignores Application.Quit in
            // the editor.
            foreach (Component c in Engine.LiveComponents()) Engine.Send(c, "OnApplicationQuit");
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
        }

        // No browser or screen here: the request is shown on the console.
        public static void OpenURL(string url) { Console.WriteLine("[Application] OpenURL " + url); }
        /// <summary>
        /// Only the file name is printed here, and no image file is written, unlike Unity, which
        /// saves a PNG screenshot.
        /// </summary>
        public static void CaptureScreenshot(string filename) { Console.WriteLine("[Application] CaptureScreenshot " + filename); }

        internal static void Log(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }
        internal static void Reset()
        {
            logMessageReceived = null; platform = RuntimePlatform.WindowsPlayer; isEditor = false; runInBackground = false;
        }
    }

    public static partial class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception)
        {
            Console.WriteLine(exception);
            Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Log(text, Environment.StackTrace, type);
        }

        // Lines are drawn only in the editor's scene view; a player draws nothing.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static partial class Screen
    {
        static int widthField = 1280, heightField = 720;

        /// <summary>
        /// In Unity, width and height are read-only and change through Screen.SetResolution; this
        /// stub lets the host set them, and each set reports a dimension change.
        /// </summary>
        public static int width { get { return widthField; } set { widthField = value; Engine.DimensionsChanged(null); } }
        public static int height { get { return heightField; } set { heightField = value; Engine.DimensionsChanged(null); } }

        internal static void Reset() { widthField = 1280; heightField = 720; }
    }

    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public static partial class SystemInfo
    {
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string deviceModel { get { return Environment.MachineName; } }
        /// <summary>
        /// Only Handheld or Desktop can come back here, chosen from the platform, unlike Unity,
        /// which reports the actual device type and can also give Console.
        /// </summary>
        public static DeviceType deviceType { get { return Application.isMobilePlatform ? DeviceType.Handheld : DeviceType.Desktop; } }
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static partial class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }

        internal static void Reset() { visible = true; lockState = CursorLockMode.None; }
    }

    // Kept in memory, written to PlayerPrefs.json in Application.persistentDataPath by Save (and on quit).
    public static partial class PlayerPrefs
    {
        static Dictionary<string, JsonElement> prefs;

        static Dictionary<string, JsonElement> Prefs
        {
            get
            {
                if (prefs == null)
                {
                    string file = FilePath;
                    prefs = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new Dictionary<string, JsonElement>();
                }
                return prefs;
            }
        }
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static void DeleteAll() { Prefs.Clear(); }
        public static void Save() { if (prefs != null) File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs)); }

        public static void SetInt(string key, int value) { Prefs[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetString(string key, string value) { Prefs[key] = JsonSerializer.SerializeToElement(value); }
        public static int GetInt(string key, int defaultValue = 0)
        {
            return Prefs.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            return Prefs.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        internal static void Unload() { prefs = null; }
    }
}
