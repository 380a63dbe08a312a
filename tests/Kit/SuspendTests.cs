/*
 * Simulates the application being suspended and resumed through Engine.Pause and checks the
 * closed-app window that the kit shows after recorded gameplay. The time spent away decides
 * whether the recording is reported intact or lost, and the window keeps the session paused until
 * Close destroys it.
 */
using TalmeDor;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SuspendTests
    {
        const string Closed = "pTestifyClosedAppGUI(Clone)/";

        // Job 22: back within 120 s the recording is intact, later it is lost; the window pauses until closed.
        [Theory]
        [InlineData(100f, true)]
        [InlineData(130f, false)]
        public void ResumeShowsClosedAppWindow(float away, bool intact)
        {
            Engine.Reset();
            Kit.Play();
            Engine.Pause(true);
            // Time passed while paused: the rows use 100 s and 130 s, one on each side of the 120
            // s limit.
            Engine.Frame(away);
            Engine.Pause(false);
            Engine.Run(1);
            Assert.Equal(Testify.TestifySessionStates.gameplayPaused, Testify.getCurrentState());
            Assert.Equal(intact, Kit.Shown(Closed + "Intact"));
            Assert.Equal(!intact, Kit.Shown(Closed + "Lost"));
            Kit.Click(Closed + "Close");
            // Close removes the window object rather than hiding it, and gameplay resumes.
            Assert.Null(Kit.At(Closed));
            Assert.Equal(Testify.TestifySessionStates.gameplay, Testify.getCurrentState());
        }

        // Suspending before gameplay, or in the editor, brings no window.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void NoWindowOutsideRecordedGameplay(bool editorDuringGameplay)
        {
            Engine.Reset();
            if (editorDuringGameplay) Kit.Play(); else Kit.Start();
            // Only the editor row has gameplay running; the other suspends while ready. Neither
            // case shows a window, and the state is unchanged.
            Application.isEditor = editorDuringGameplay;
            Engine.Pause(true);
            Engine.Run(1);
            Engine.Pause(false);
            Engine.Run(1);
            Assert.Null(Kit.At(Closed));
            Assert.Equal(editorDuringGameplay ? Testify.TestifySessionStates.gameplay : Testify.TestifySessionStates.ready, Testify.getCurrentState());
        }
    }
}
