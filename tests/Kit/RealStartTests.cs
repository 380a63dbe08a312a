using TalmeDor;
using TalmeDor.EditorScripts;
using TalmeDor.GUIObjects;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.ServerFixture;

namespace Tests
{
    public class RealStartTests : RealTestBase
    {
        // A setup file and the server: company and test with its survey downloaded, session validated, ready.
        [Fact]
        public void SetupFile_DownloadsTestValidatesAndReachesReady()
        {
            Engine.Reset();
            Start();
            Folders("key-firetruck");
            Testify kit = AddKit();
            RunUntil(() => Testify.getCurrentState() == Testify.TestifySessionStates.ready);
            Engine.Run(2);

            Assert.Equal(Testify.TestifyOpModes.Normal, Testify.getOpMode());
            Assert.Equal(7, kit.getSettings().company.id);
            var questions = kit.getCurrentSession().Questions;
            Assert.Equal(12, kit.getCurrentSession().Id);
            Assert.Equal(new[] { 101, 102 }, new[] { questions[0].QID, questions[1].QID });
            Assert.Equal(new[] { "Too easy", "Just right", "Too hard" }, questions[1].PossibleAnswers);
            Assert.True(Object.FindObjectOfType<TestifyIntroScreen>().gameObject.activeInHierarchy);
            Assert.Null(Object.FindObjectOfType<TestifySetupGUI>());
        }

        // Failures end in the setup window: unknown key (both calls refused), a key without that test
        // (company found, test refused: the worse summary wins), server down, tester refused.
        [Theory]
        [InlineData("key-bad", "tester-ok", true, "SetupFailed", null)]
        [InlineData("key-other", "tester-ok", true, "SetupFailed", null)]
        [InlineData("key-firetruck", "tester-ok", false, "ConnectionFailed", null)]
        [InlineData("key-firetruck", "tester-done", true, "SetupFailed", "You have already taken part in this test.")]
        public void FailedStart_ShowsItsSetupWindow(string api, string tester, bool serverUp, string panel, string text)
        {
            Engine.Reset();
            if (serverUp) Start(); else Stop();
            Folders(api, 12, tester);
            AddKit();
            TestifySetupGUI gui = null;
            RunUntil(() => (gui = Object.FindObjectOfType<TestifySetupGUI>()) != null && gui.transform.Find(panel).gameObject.activeSelf);
            Engine.Run(3);

            Assert.True(gui.transform.Find(panel).gameObject.activeSelf);
            Assert.False(gui.LoadingGUI.activeSelf);
            if (text != null) Assert.Equal(text, gui.SetupFailedGUI.GetComponentInChildren<Text>().text);
            Assert.Equal(Testify.TestifySessionStates.Invalid, Testify.getCurrentState());
        }

        // No test information and no device sandbox: secure play keeps the failure window up and the
        // game frozen; without it the window goes and the game runs.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void NoTestInformation_SecurePlayHoldsTheGame(bool securePlay)
        {
            Engine.Reset();
            Folders();
            var prefs = (TestifyEditorPreferences)Resources.Load("Testify");
            prefs.deviceSandboxEnabled = false;
            prefs.securePlayEnabled = securePlay;
            AddKit();
            Engine.Run(5);

            var gui = Object.FindObjectOfType<TestifySetupGUI>();
            Assert.False(Testify.isSet());
            Assert.Equal(securePlay, gui != null && gui.SetupFailedGUI.activeSelf);
            Assert.Equal(securePlay ? 0f : 1f, Time.timeScale);
        }
    }
}
