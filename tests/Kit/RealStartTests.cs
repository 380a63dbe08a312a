using TalmeDor;
using TalmeDor.EditorScripts;
using TalmeDor.GUIObjects;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.ServerFixture;

namespace Tests
{
    public class RealStartTests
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
    }
}
