/*
 * Drives the journey after gameplay (ending from the pause menu, rating, an optional survey and an
 * optional mailing list) and checks the session JSON that the kit stores offline when the session
 * completes. StoredOnComplete subscribes to SessionCompleteEvent only while a block of UI steps
 * runs, so its handler reads the offline store at the moment completion is reported. The tests
 * then assert on the returned "sessiondata" object. Each test first resets the engine and starts
 * play through Kit, which gives the store new, empty folders, so the first stored test is the one
 * just played.
 */
using System;
using System.Text.Json;
using TalmeDor;
using TalmeDor.SessionClasses;
using TalmeDor.TestifyDataObjects;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class AfterGameplayTests
    {
        /// <summary>
        /// Path prefix of the cloned survey GUI under Kit.Root. The trailing slash lets child names
        /// be appended, and Kit.At trims it when the prefix alone is looked up.
        /// </summary>
        const string Survey = "pTestifyUserSurveyGUI(Clone)/";

        // Runs the steps and returns the session data of the test stored offline when the session completes.
        static JsonElement StoredOnComplete(Action steps)
        {
            // Stays null if completion never fires during the steps, so the NotNull assertion
            // below fails the test before any JSON parsing.
            string stored = null;
            // The handler ignores the ok flag and loads the store from disk inside the event, so
            // it sees what was written by the time completion fires. Index 0 relies on the store
            // being empty before this session.
            Testify.SessionCompleteDel onComplete = ok =>
            {
                var store = new TestifyOfflineTestStore();
                store.loadOfflineStore();
                stored = store.getOfflineTests()[0].MainTestData;
            };
            Testify.SessionCompleteEvent += onComplete;
            steps();
            // Removing the handler after the steps keeps this static event from calling into later
            // tests.
            Testify.SessionCompleteEvent -= onComplete;
            Assert.NotNull(stored);
            // GetProperty throws KeyNotFoundException if "sessiondata" is absent, so a wrongly
            // shaped document fails here.
            return JsonDocument.Parse(stored).RootElement.GetProperty("sessiondata");
        }

        /// <summary>
        /// Answers are zero-based child indices of the Answers container: Answer(1) on "Fun?" picks
        /// "No". Press skips the visibility check that Click makes and then runs two frames.
        /// </summary>
        static void Answer(int index) { Kit.Press(Kit.At(Survey + "Answers").GetChild(index)); }

        // Job 19: rate, survey pages with one answer each, mailing list (invalid then valid), stored offline;
        // sandbox then refuses the upload.
        [Fact]
        public void RatesSurveysSignsUpAndStoresTheSession()
        {
            Engine.Reset();
            Testify t = Kit.Play();
            // The question ids 11 and 12 set here reappear as the question_id values of the stored
            // answers.
            t.getCurrentSession().Questions = new[] { new TestifyQuestion(11, "Fun?", new[] { "Yes", "No" }), new TestifyQuestion(12, "Hard?", new[] { "Easy", "Ok", "Hard" }) };
            // The value contains quotes so the test can check that they survive JSON serialization
            // and read back unchanged.
            Testify.logMoment("Boost", "ring \"gold\"");
            JsonElement data = StoredOnComplete(() =>
            {
                // Ctrl+T opens the pause menu, which is where EndGameplay is reached.
                Kit.CtrlT();
                Kit.Click(Kit.Pause + "Main/EndGameplay");
                Kit.Click(Kit.Sub + "Rate/Star4");
                Assert.Equal("Fun?", Kit.At(Survey + "Question").GetComponent<Text>().text);
                Answer(1);
                Assert.Equal("Hard?", Kit.At(Survey + "Question").GetComponent<Text>().text);
                Assert.Equal("Hard", Kit.At(Survey + "Answers").GetChild(2).GetComponentInChildren<Text>().text);
                Answer(2);
                // After the last question is answered, the survey GUI is no longer shown.
                Assert.False(Kit.Shown(Survey));
                Kit.Click(Kit.Sub + "Mailing/Prompt/Yes");
                // An invalid address shows the Invalid label and keeps the form open, so only the
                // second SignUp completes the session.
                Kit.At(Kit.Sub + "Mailing/Mail/Address").GetComponent<InputField>().text = "not-an-address";
                Kit.Click(Kit.Sub + "Mailing/Mail/SignUp");
                Assert.True(Kit.Shown(Kit.Sub + "Mailing/Mail/Invalid"));
                Kit.At(Kit.Sub + "Mailing/Mail/Address").GetComponent<InputField>().text = "tester@example.com";
                Kit.Click(Kit.Sub + "Mailing/Mail/SignUp");
            });
            // Star4 is stored as the string "4", not as a number.
            Assert.Equal("4", data.GetProperty("user_data").GetProperty("game_rating").GetString());
            Assert.Equal("tester@example.com", data.GetProperty("user_data").GetProperty("email").GetString());
            JsonElement answers = data.GetProperty("user_feedback").GetProperty("survey_answers");
            // Answers are keyed a0, a1 in the order they were given. Each is joined as id:answer,
            // so 11 with index 1 and 12 with index 2 give "11:1 12:2".
            Assert.Equal("11:1 12:2", answers.GetProperty("a0").GetProperty("question_id").GetString() + ":" + answers.GetProperty("a0").GetProperty("answer").GetString()
                + " " + answers.GetProperty("a1").GetProperty("question_id").GetString() + ":" + answers.GetProperty("a1").GetProperty("answer").GetString());
            Assert.Equal("ring \"gold\"", data.GetProperty("moments")[0].GetProperty("value").GetString());
            // The api key is "sandbox" because Kit.Start provides no setup file, so the kit runs
            // in sandbox mode.
            Assert.Equal("sandbox", data.GetProperty("game").GetProperty("api_key").GetString());
            Assert.Equal(Testify.APIVersion.ToString(), data.GetProperty("tool_version").GetString());
            // Upload is attempted after the session is stored; the Fail panel text is the sandbox
            // refusal.
            Assert.Equal("Tests can not be uploaded in Sandbox Mode", Kit.At(Kit.Sub + "Uploading/Fail").GetComponent<Text>().text);
        }

        // The survey is skipped without questions or when turned off; the mailing prompt is skipped when turned off.
        [Theory]
        [InlineData(true, false, true)]
        [InlineData(false, true, false)]
        public void JourneySkipsMissingSteps(bool questions, bool surveyOn, bool mailingOn)
        {
            Engine.Reset();
            Testify t = Kit.Play();
            if (questions) t.getCurrentSession().Questions = new[] { new TestifyQuestion(11, "Fun?", new[] { "Yes", "No" }) };
            t.getSettings().ShowUserSurveyPanel = surveyOn;
            t.getSettings().ShowMailingListPrompt = mailingOn;
            JsonElement data = StoredOnComplete(() =>
            {
                Kit.CtrlT();
                Kit.Click(Kit.Pause + "Main/EndGameplay");
                Kit.Click(Kit.Sub + "Rate/Star2");
                // Neither row shows the survey: the first has a question but the panel turned off,
                // and the second has the panel on but no questions.
                Assert.False(Kit.Shown(Survey));
                Assert.Equal(mailingOn, Kit.Shown(Kit.Sub + "Mailing/Prompt"));
                // Declining leaves no email in user_data, as the assertion after the steps checks.
                if (mailingOn) Kit.Click(Kit.Sub + "Mailing/Prompt/No");
            });
            Assert.False(data.GetProperty("user_data").TryGetProperty("email", out _));
            // With no answers given, the whole user_feedback object is left out, not written
            // empty.
            Assert.False(data.TryGetProperty("user_feedback", out _));
            // Once the session is stored, the kit is left in the submitting state.
            Assert.Equal(Testify.TestifySessionStates.submitting, Testify.getCurrentState());
        }
    }
}
