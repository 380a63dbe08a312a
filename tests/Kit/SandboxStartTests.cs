/*
 * Provides the Kit helper that the sandbox kit tests use to host a Testify object in the test
 * engine, and tests how the kit starts. Kit.Start points both application data folders at new
 * temporary directories, adds the component and runs frames so start-up completes; Play then
 * presses the intro Start button. The other helpers find GUI objects by path under Root, press
 * buttons, hold Ctrl+T and read private fields. The tests cover a sandbox start, an abort when no
 * sandbox is allowed, and a second kit object that is destroyed.
 */
using System;
using System.IO;
using System.Reflection;
using TalmeDor;
using TalmeDor.Common;
using TalmeDor.EditorScripts;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The host's part for the kit tests: a desktop player (no setup file) with a Testify object, clicks, Ctrl+T.
    static class Kit
    {
        /// <summary>
        /// Path prefixes of the cloned GUI prefabs under Root. Each ends with '/' so that child
        /// names can be appended directly.
        /// </summary>
        public const string Intro = "pTestifyIntroGUI(Clone)/", Pause = "pTestifyPauseGUI(Clone)/", Sub = "pTestifySubmissionGUI(Clone)/";
        /// <summary>
        /// Static and set by each Start, so it always refers to the latest kit. After an aborted
        /// start it compares equal to null, because Unity treats destroyed objects as equal to
        /// null.
        /// </summary>
        public static Transform Root;

        public static Testify Start()
        {
            // Only folders whose names start with "kit-", the ones Fresh makes, are deleted; data
            // paths set elsewhere are left in place.
            foreach (string old in new[] { Application.dataPath, Application.persistentDataPath })
                if (Path.GetFileName(old).StartsWith("kit-")) Directory.Delete(old, true);
            // Both paths are set before the component is added, so the kit loads and saves under
            // empty folders and finds no setup file.
            Application.dataPath = Fresh();
            Application.persistentDataPath = Fresh();
            var go = new GameObject("Testify");
            Testify testify = go.AddComponent<Testify>();
            Root = go.transform;
            // Five frames let start-up reach its final state before the tests assert on it.
            Engine.Run(5);
            return testify;
        }

        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so every call makes a new, unique
        /// folder.
        /// </summary>
        static string Fresh() { string p = Path.Combine(Path.GetTempPath(), "kit-" + Guid.NewGuid().ToString("N")); Directory.CreateDirectory(p); return p; }

        public static Testify Play() { Testify t = Start(); Click(Intro + "Guide/Pages/Content/Go/Start"); Engine.Run(2, 1f); return t; }

        /// <summary>
        /// Transform.Find takes a path relative to Root and returns null when nothing matches. The
        /// trailing slash is trimmed so that a prefix constant alone can be looked up.
        /// </summary>
        public static Transform At(string path) { return Root.Find(path.TrimEnd('/')); }
        /// <summary>
        /// activeInHierarchy is false when any parent is inactive, so a child of a hidden panel
        /// counts as not shown.
        /// </summary>
        public static bool Shown(string path) { Transform t = At(path); return t != null && t.gameObject.activeInHierarchy; }
        /// <summary>
        /// Asserts visibility first, with the path as the message, so a hidden button fails the
        /// test instead of being invoked.
        /// </summary>
        public static void Click(string path) { Assert.True(Shown(path), path); Press(At(path)); }
        /// <summary>
        /// onClick.Invoke calls the listeners directly, without input events; the two frames that
        /// follow let the GUI react before the next step.
        /// </summary>
        public static void Press(Transform button) { button.GetComponent<Button>().onClick.Invoke(); Engine.Run(2); }

        public static void CtrlT()
        {
            // Both keys are held for two frames and then released with one more frame, so a later
            // CtrlT again starts from keys up.
            Input.SetKey(KeyCode.LeftControl, true); Input.SetKey(KeyCode.T, true); Engine.Run(2);
            Input.SetKey(KeyCode.LeftControl, false); Input.SetKey(KeyCode.T, false); Engine.Run(1);
        }

        // From gameplay through the pause menu to the rating, survey-free, declining the mailing list.
        public static void Finish(int stars)
        {
            // Assumes no survey is shown after the rating, because Click asserts that the mailing
            // prompt is visible.
            CtrlT();
            Click(Pause + "Main/EndGameplay");
            Click(Sub + "Rate/Star" + stars);
            Click(Sub + "Mailing/Prompt/No");
        }

        public static object Field(object o, string name)
        {
            // GetField with these flags finds fields declared on the runtime type, and public ones
            // that are inherited. A wrong name returns null, and the GetValue call then throws.
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }
    }

    public class SandboxStartTests
    {
        // Job 16: no setup file on a desktop player: sandbox, ready, intro window up, game held, events fired.
        [Fact]
        public void StartsInSandboxReadyWithIntro()
        {
            Engine.Reset();
            bool ready = false; string init = null;
            // Handlers are added before Kit.Start because both events fire during its start-up
            // frames.
            Testify.TestifyReadyDel onReady = () => ready = true;
            Testify.TestifyInitalisedDel onInit = (ok, why) => init = ok + ":" + why;
            Testify.TestifyReadyEvent += onReady; Testify.TestifyInitialisedEvent += onInit;
            Kit.Start();
            Testify.TestifyReadyEvent -= onReady; Testify.TestifyInitialisedEvent -= onInit;
            Assert.Equal(Testify.TestifySessionStates.ready, Testify.getCurrentState());
            Assert.Equal(Testify.TestifyOpModes.Sandbox, Testify.getOpMode());
            Assert.True(ready);
            Assert.Equal("True:", init);
            Assert.True(Kit.Shown(Kit.Intro + "Guide"));
            Assert.False(Kit.Shown(Kit.Pause));
            // A time scale of 0 means the game is held while the intro shows.
            Assert.Equal(0f, Time.timeScale);
        }

        // Without sandbox leave (editor not enabled, or device sandbox off and no setup file) the kit removes itself and unfreezes the game.
        [Theory]
        [InlineData(true, "Testify does not run in the Unity Editor unless enabled through the Testify Editor Window")]
        [InlineData(false, "Could not load test information")]
        public void StartAbortsWithoutSandbox(bool editor, string reason)
        {
            Engine.Reset();
            // Both sandbox flags are turned off. Application.isEditor then decides which refusal
            // reason is reported.
            var prefs = (TestifyEditorPreferences)Resources.Load("Testify");
            prefs.editorSandboxEnabled = prefs.deviceSandboxEnabled = false;
            Application.isEditor = editor;
            string init = null;
            Testify.TestifyInitalisedDel onInit = (ok, why) => init = ok + ":" + why;
            Testify.TestifyInitialisedEvent += onInit;
            Kit.Start();
            Testify.TestifyInitialisedEvent -= onInit;
            Assert.Equal("False:" + reason, init);
            // Assert.True with == uses Unity's destroyed-object equality; Assert.Null would check
            // the plain reference, which is still set.
            Assert.True(Kit.Root == null);
            Assert.False(Testify.isSet());
            // An aborted start leaves the time scale at 1, so the game is not held.
            Assert.Equal(1f, Time.timeScale);
        }

        // A second Testify object is the one destroyed; the first keeps running. (A scene file never leaves BaseManagerVars null.)
        [Fact]
        public void SecondKitIsDestroyed()
        {
            Engine.Reset();
            Kit.Start();
            Transform first = Kit.Root;
            var second = new GameObject("Testify2");
            // A component added to an inactive object is not awakened until the object is
            // activated, so BaseManagerVars is set before the duplicate check runs.
            second.SetActive(false);
            second.AddComponent<Testify>().BaseManagerVars = new BaseManagerVarsStruct();
            second.SetActive(true);
            Engine.Run(2);
            // The second object compares equal to null once it is destroyed, while the first
            // survives and stays ready.
            Assert.True(second == null);
            Assert.True(first != null);
            Assert.Equal(Testify.TestifySessionStates.ready, Testify.getCurrentState());
        }
    }
}
