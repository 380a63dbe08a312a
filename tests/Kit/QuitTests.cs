/*
 * Covers leaving a session before it is submitted: quitting during gameplay, and starting a new
 * session after a refused sandbox upload. Both tests check that the kit returns to ready with the
 * intro guide showing. The second reads private fields by reflection through Kit.Field to prove
 * that moments, highlights and the rating were cleared for the next session.
 */
using System.Collections;
using System.Collections.Generic;
using TalmeDor;
using TalmeDor.ScreenRecording;
using TalmeDor.TestifyDataObjects;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class QuitTests
    {
        // Job 21: quitting from the pause menu drops the recording, reports an unfinished session and returns to ready.
        [Fact]
        public void QuitEarlyReturnsToReady()
        {
            Engine.Reset();
            Kit.Play();
            Kit.CtrlT();
            var completed = new List<bool>();
            // Each completion adds its flag to the list, so the expected single false shows that
            // quitting reports exactly one unfinished session.
            Testify.SessionCompleteDel onComplete = ok => completed.Add(ok);
            Testify.SessionCompleteEvent += onComplete;
            Testify.quitSession();
            // The effects of quitting are checked only after two more frames have run.
            Engine.Run(2);
            Testify.SessionCompleteEvent -= onComplete;
            Assert.Equal(new[] { false }, completed);
            Assert.False(TSRBridge.isRecording());
            Assert.Equal(Testify.TestifySessionStates.ready, Testify.getCurrentState());
            Assert.False(Kit.Shown(Kit.Pause));
            Assert.True(Kit.Shown(Kit.Intro + "Guide"));
            // The quit session was never finished, so nothing is stored offline.
            Assert.Equal(0, Testify.getNumOfflineTests());
        }

        // After the sandbox upload is refused, New session goes back to the intro and the next session starts clean.
        [Fact]
        public void NewSessionResets()
        {
            Engine.Reset();
            Testify t = Kit.Play();
            Testify.logMoment("Boost", "ring");
            Testify.createVideoHighlight("a", "b", TestifyHighlight.Categories.Bug, TestifyHighlight.Priorities.High);
            // Finish rates four stars and declines the mailing list; no survey questions were set.
            // The sandbox upload then fails and shows the Fail panel with its NewSession button.
            Kit.Finish(4);
            Kit.Click(Kit.Sub + "Uploading/Fail/NewSession");
            Assert.Equal(Testify.TestifySessionStates.ready, Testify.getCurrentState());
            Assert.False(Kit.Shown(Kit.Sub));
            Assert.True(Kit.Shown(Kit.Intro + "Guide"));
            Kit.Click(Kit.Intro + "Guide/Pages/Content/Go/Start");
            Assert.Equal(Testify.TestifySessionStates.gameplay, Testify.getCurrentState());
            // The cast to IList lets Assert.Empty check the private lists whatever their element
            // type.
            Assert.Empty((IList)Kit.Field(t, "_moments"));
            Assert.Empty((IList)Kit.Field(t, "_highlights"));
            // The boxed int read by reflection is compared with 0, the rating of a fresh tester
            // object.
            Assert.Equal(0, Kit.Field(t.getTesterObject(), "_gameRating"));
        }
    }
}
