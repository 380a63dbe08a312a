/*
 * Calls every static Testify action while no Testify component exists and checks that each one
 * only logs a refusal, in call order, and that the query calls return fallback values.
 * Engine.Reset runs first so that no kit object from an earlier test remains.
 */
using System.Collections.Generic;
using TalmeDor;
using TalmeDor.TestifyDataObjects;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class NoKitTests
    {
        // Job 24: with no Testify object every static call logs that no session runs; the queries give Invalid / -1.
        [Fact]
        public void StaticCallsWithoutKit()
        {
            Engine.Reset();
            var logs = new List<string>();
            // Only the condition text is collected; the shared "No session running" prefix is
            // stripped below, so the list compares the action names alone.
            Application.logMessageReceived += (c, s, type) => logs.Add(c);
            Testify.startSession();
            Testify.pauseSession(true);
            Testify.pauseAndShowMenu();
            Testify.logMoment("a", "b");
            Testify.createVideoHighlight("a", "b", TestifyHighlight.Categories.Bug, TestifyHighlight.Priorities.High);
            Testify.endGameplaySession();
            Testify.quitSession();
            Testify.uploadOfflineTests();
#pragma warning disable CS0618
            Testify.fireIngameFeedback("a", "b", "c", "d");
            Testify.fireUniqueIngameFeedback("a", "b", "c", "d");
#pragma warning restore CS0618
            // pauseSession puts its argument into the message, which appears as "True" through
            // bool.ToString.
            Assert.Equal(new[] { "startSession", "pauseSession (True)", "pauseAndShowMenu", "logMoment", "createVideoHighlight",
                "endGameplaySession", "quitSession", "uploadOfflineTests", "fireIngameFeedback", "fireUniqueIngameFeedback" },
                logs.ConvertAll(l => l.Replace("Testify: No session running, cannot ", "")));
            Assert.Equal(Testify.TestifySessionStates.Invalid, Testify.getCurrentState());
            Assert.Equal(Testify.TestifyOpModes.Invalid, Testify.getOpMode());
            // -1 marks that there is no kit, unlike an empty offline store, which reports 0.
            Assert.Equal(-1, Testify.getNumOfflineTests());
            Assert.False(Testify.isSet());
        }
    }
}
