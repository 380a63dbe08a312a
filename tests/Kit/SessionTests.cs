/*
 * Plays sessions through the kit's GUI and static calls and checks states, time scale, recording
 * and the data that is collected. Swipe drives the intro's scroll-snap pager with a synthetic drag
 * so that tests can reach the last guide page, where the Ctrl+T gesture starts a session. Other
 * tests cover shakes, nested pauses and calls refused before gameplay. They read warnings through
 * Application.logMessageReceived and private state through Kit.Field.
 */
using System.Collections;
using System.Collections.Generic;
using TalmeDor;
using TalmeDor.GUIObjects.Pagination;
using TalmeDor.ScreenRecording;
using TalmeDor.SessionClasses;
using TalmeDor.TestifyDataObjects;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    public class SessionTests
    {
        // Job 18: start button, recording, Ctrl+T menu, resume, highlight panel, the static calls, end gameplay.
        [Fact]
        public void PlaysASession()
        {
            Engine.Reset();
            Testify t = Kit.Start();
            int started = 0;
            Testify.SessionStartedDel onStart = () => started++;
            Testify.SessionStartedEvent += onStart;
            Kit.Click(Kit.Intro + "Guide/Pages/Content/Go/Start");
            Testify.SessionStartedEvent -= onStart;
            // One start event for one press of Start.
            Assert.Equal(1, started);
            Assert.Equal(Testify.TestifySessionStates.gameplay, Testify.getCurrentState());
            // Recording is running as soon as gameplay begins, without further frames.
            Assert.Equal(TSRBridge.RecordingStates.Running, TSRBridge.getActiveState());
            Assert.Equal(1f, Time.timeScale);

            Engine.Run(2, 1f);
            Kit.CtrlT();
            Assert.Equal(Testify.TestifySessionStates.gameplayPaused, Testify.getCurrentState());
            // Opening the pause menu sets the time scale to 0, and Resume restores it to 1.
            Assert.Equal(0f, Time.timeScale);
            Kit.Click(Kit.Pause + "Main/Resume");
            Assert.Equal(Testify.TestifySessionStates.gameplay, Testify.getCurrentState());
            Assert.False(Kit.Shown(Kit.Pause));
            Assert.Equal(1f, Time.timeScale);

            Engine.Run(2, 1f);
            Kit.CtrlT();
            // The highlight made from the pause menu becomes the first entry, of category Bug with
            // _autoPin set, as the assertions below check.
            Kit.Click(Kit.Pause + "Main/Highlight");
            Kit.Click(Kit.Pause + "Highlight/Done");
            Assert.Equal(Testify.TestifySessionStates.gameplay, Testify.getCurrentState());
            Testify.logMoment("Boost", "ring");
            // Without a final argument, the highlight's start is the recording start. With 0, as
            // on the next call, start and end are equal and no earlier than the recording start.
            Testify.createVideoHighlight("Late", "n", TestifyHighlight.Categories.Feature, TestifyHighlight.Priorities.Low);
            Testify.createVideoHighlight("Now", "n", TestifyHighlight.Categories.Other, TestifyHighlight.Priorities.Low, 0);
            // pauseSession(true) changes the state without showing the menu; pauseAndShowMenu is
            // the call that shows it.
            Testify.pauseSession(true);
            Assert.Equal(Testify.TestifySessionStates.gameplayPaused, Testify.getCurrentState());
            Assert.False(Kit.Shown(Kit.Pause));
            Testify.pauseSession(false);
            Testify.pauseAndShowMenu();
            Assert.True(Kit.Shown(Kit.Pause + "Main"));
            Kit.Click(Kit.Pause + "Main/EndGameplay");
            Assert.Equal(Testify.TestifySessionStates.gameplayEnded, Testify.getCurrentState());
            Assert.True(Kit.Shown(Kit.Sub + "Rate"));

            // Highlights stay in creation order: the menu highlight, then "Late", then "Now".
            var h = (IList)Kit.Field(t, "_highlights");
            // The recording start in epoch milliseconds is the reference for the highlight times
            // checked below.
            long recStart = ((TestifySRManager)Kit.Field(t, "_recorderManager")).getRecordingEpochMilliseconds();
            Assert.Equal(3, h.Count);
            Assert.Equal(TestifyHighlight.Categories.Bug, Kit.Field(h[0], "_category"));
            Assert.Equal(true, Kit.Field(h[0], "_autoPin"));
            Assert.Equal(recStart, Kit.Field(h[1], "_millisecondsStart"));
            Assert.True((long)Kit.Field(h[2], "_millisecondsStart") >= recStart);
            Assert.Equal(Kit.Field(h[2], "_millisecondsEnd"), Kit.Field(h[2], "_millisecondsStart"));
            // Only the single logMoment call adds a moment.
            Assert.Single((IList)Kit.Field(t, "_moments"));
        }

        /// <summary>
        /// The drag begins at x 600 and ends at 600 + dx. The tests use dx -200 twice to reach the
        /// last guide page. The snap's handlers are called directly, so no EventSystem is passed.
        /// </summary>
        static void Swipe(float dx)
        {
            var snap = Kit.At(Kit.Intro + "Guide/Pages").GetComponent<TestifyHorizontalScrollSnap>();
            var e = new PointerEventData(null) { position = new Vector2(600, 0) };
            snap.OnBeginDrag(e);
            e.position = new Vector2(600 + dx, 0);
            snap.OnEndDrag(e);
        }

        // The gesture starts a session only from the last guide page; during gameplay a shake opens the menu.
        [Fact]
        public void GestureOnLastPageStartsAndShakeOpensMenu()
        {
            Engine.Reset();
            Kit.Start();
            Engine.Run(2, 1f);
            Kit.CtrlT();
            // On the first guide page the gesture starts nothing and the kit stays ready.
            Assert.Equal(Testify.TestifySessionStates.ready, Testify.getCurrentState());
            Swipe(-200); Swipe(-200);
            Engine.Run(2, 1f);
            Kit.CtrlT();
            // After two swipes the same gesture starts gameplay and the intro is hidden.
            Assert.Equal(Testify.TestifySessionStates.gameplay, Testify.getCurrentState());
            Assert.False(Kit.Shown(Kit.Intro));
            Engine.Run(2, 1f);
            // A z acceleration of 5 for one frame, then zero, is the shake that opens the pause
            // menu.
            Input.acceleration = new Vector3(0, 0, 5);
            Engine.Run(1);
            Input.acceleration = Vector3.zero;
            Engine.Run(1);
            Assert.Equal(Testify.TestifySessionStates.gameplayPaused, Testify.getCurrentState());
            Assert.True(Kit.Shown(Kit.Pause + "Main"));
        }

        // Start tapped on the last guide page: a shake during play opens the menu and tries no second start.
        [Fact]
        public void StartTappedOnLastPage_ShakeStartsNoSession()
        {
            Engine.Reset();
            Kit.Start();
            var warnings = new List<string>();
            // Only warnings are collected. Tapping Start and then using the gesture must open the
            // menu without warning about a second start.
            Application.logMessageReceived += (c, s, type) => { if (type == LogType.Warning) warnings.Add(c); };
            Swipe(-200); Swipe(-200);
            Kit.Click(Kit.Intro + "Guide/Pages/Content/Go/Start");
            Engine.Run(2, 1f);
            Kit.CtrlT();
            Assert.True(Kit.Shown(Kit.Pause + "Main"));
            Assert.Empty(warnings);
        }

        // Last page reached, then a session started by the game and quit: the new intro's first page starts nothing on a shake.
        [Fact]
        public void NewIntro_ShakeOnFirstPageStartsNoSession()
        {
            Engine.Reset();
            Kit.Start();
            Swipe(-200); Swipe(-200);
            // The game starts and quits the session itself, so the intro that comes back starts on
            // its first page, and the gesture after it leaves the kit ready.
            Testify.startSession();
            Testify.quitSession();
            Engine.Run(2, 1f);
            Kit.CtrlT();
            Assert.Equal(Testify.TestifySessionStates.ready, Testify.getCurrentState());
        }

        // A pause on top of a pause fires no event and needs its own resume; the gesture opens no menu meanwhile;
        // the game's own time scale comes back.
        [Fact]
        public void NestedPauseNeedsMatchingResumes()
        {
            Engine.Reset();
            Kit.Play();
            var events = new List<bool>();
            Testify.SessionPausedDel onPause = p => events.Add(p);
            Testify.SessionPausedEvent += onPause;
            // The game's own time scale, which must come back after both resumes.
            Time.timeScale = 0.5f;
            Testify.pauseSession(true);
            // The second pause adds no event, so the list ends as one true followed by one false.
            Testify.pauseSession(true);
            // While the game holds a pause, the gesture shows no pause menu.
            Kit.CtrlT();
            Assert.False(Kit.Shown(Kit.Pause));
            Testify.pauseSession(false);
            // One resume after two pauses still leaves the session paused.
            Assert.Equal(Testify.TestifySessionStates.gameplayPaused, Testify.getCurrentState());
            Testify.pauseSession(false);
            Testify.SessionPausedEvent -= onPause;
            Assert.Equal(Testify.TestifySessionStates.gameplay, Testify.getCurrentState());
            Assert.Equal(new[] { true, false }, events);
            Assert.Equal(0.5f, Time.timeScale);
        }

        // Before gameplay, moments, highlights, ending and quitting are refused with a warning.
        [Fact]
        public void CallsRefusedOutsideGameplay()
        {
            Engine.Reset();
            Testify t = Kit.Start();
            var warnings = new List<string>();
            // Warnings arrive in the order of the four calls below.
            Application.logMessageReceived += (c, s, type) => { if (type == LogType.Warning) warnings.Add(c); };
            int completed = 0;
            Testify.SessionCompleteDel onComplete = ok => completed++;
            Testify.SessionCompleteEvent += onComplete;
            Testify.logMoment("a", "b");
            Testify.createVideoHighlight("a", "b", TestifyHighlight.Categories.Bug, TestifyHighlight.Priorities.High);
            Testify.endGameplaySession();
            Testify.quitSession();
            Testify.SessionCompleteEvent -= onComplete;
            Assert.Equal(new[] {
                "Testify: Cannot log a moment unless there is gameplay running",
                "Testify: Cannot create a highlight unless there is gameplay running",
                "Testify: Cannot end gameplay session - no session is running",
                "Testify: Cannot quit session as there is no session running" }, warnings);
            Assert.Empty((IList)Kit.Field(t, "_moments"));
            Assert.Empty((IList)Kit.Field(t, "_highlights"));
            // Quitting while no session runs fires no completion event.
            Assert.Equal(0, completed);
            Assert.Equal(Testify.TestifySessionStates.ready, Testify.getCurrentState());
        }
    }
}
