/*
 * Checks a real (non-sandbox) test whose screen recorder cannot start. The kit must stay ready,
 * record an entry in the journey and show the desktop permission window, and the window's Reset
 * button must destroy it. The setup, clicking and waiting come from the base class and
 * ServerFixture helpers.
 */
using System;
using System.Linq;
using TalmeDor;
using TalmeDor.GUIObjects;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;
using static Tests.ServerFixture;

namespace Tests
{
    public class PermissionTests : RealTestBase
    {
        // A real test whose recorder cannot start: back to ready, the failure logged, the permission window shown.
        [Fact]
        public void FailedRecordingStart_ShowsPermissionWindow()
        {
            ReadyRealTest();
            Engine.Run(2);
            // The TESTIFY_RECORDER environment variable is removed before Start is pressed, and
            // the test then expects the recording start to fail.
            Environment.SetEnvironmentVariable("TESTIFY_RECORDER", null);
            Click(Object.FindObjectOfType<TestifyIntroScreen>(), "Guide/Pages/Content/Go/Start");
            Engine.Run(2);

            var window = Object.FindObjectOfType<TestifyPermissionGUI>();
            Assert.Equal(Testify.TestifySessionStates.ready, Testify.getCurrentState());
            Assert.True(window.gameObject.activeInHierarchy);
            // Neither mobile panel may show, since this runs as a desktop player.
            Assert.False(window.AndroidPanel.activeSelf || window.iOSPanel.activeSelf);
            // Waits until the journey holds an entry with id 10, the logged failure, rather than
            // assuming how many frames it takes.
            RunUntil(() => Journey().Any(j => j.id == 10));
            Click(window, "Reset");
            Engine.Run(1);
            // After Reset the window object is gone, not just hidden.
            Assert.Null(Object.FindObjectOfType<TestifyPermissionGUI>());
        }
    }
}
