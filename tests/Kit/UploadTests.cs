/*
 * Runs real (non-sandbox) tests against the server fixture and checks uploading: the session JSON
 * and survey answers, the recording sent in chunks, retrying after a lost connection or a refused
 * chunk, and offline tests sent when the kit starts. PlayToMailing sets up folders for a numbered
 * test, adds the kit, plays briefly, rates and answers the survey, and returns the submission GUI
 * at the mailing prompt. Each test then declines the mailing list to start the upload, waits with
 * RunUntil for a result panel, and reads the results back through Stored paths.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using TalmeDor;
using TalmeDor.GUIObjects;
using TalmeDor.TestifyDataObjects;
using UnityEngine;
using Xunit;
using static Tests.ServerFixture;
using Object = UnityEngine.Object;

namespace Tests
{
    public class UploadTests : RealTestBase
    {
        // A real test played from the intro button to the mailing prompt: recorded, rated 4, survey answered 0 then 2.
        internal static TestifySubmissionGUI PlayToMailing(int test)
        {
            Folders("key-firetruck", test);
            Testify kit = AddKit();
            // A real test must load before it is ready, so the wait polls the state instead of
            // running a fixed number of frames.
            RunUntil(() => Testify.getCurrentState() == Testify.TestifySessionStates.ready);
            Engine.Run(2);
            Click(Object.FindObjectOfType<TestifyIntroScreen>(), "Guide/Pages/Content/Go/Start");
            Assert.Equal(Testify.TestifySessionStates.gameplay, Testify.getCurrentState());
            // Sleeps a quarter second of real time while gameplay runs, then runs frames before
            // gameplay is ended.
            Thread.Sleep(250);
            Engine.Run(5);
            Testify.endGameplaySession();
            var submission = Object.FindObjectOfType<TestifySubmissionGUI>();
            Click(submission, "Rate/Star4");
            var survey = Object.FindObjectOfType<TestifyTesterSurveyGUI>();
            // Two answers, used in question order; the stored answers show the questions as ids
            // 101 and 102.
            int[] answers = { 0, 2 };
            for (int i = 0; i < kit.getCurrentSession().Questions.Length; i++)
            {
                Assert.Equal(kit.getCurrentSession().Questions[i].Question, survey.QuestionText.text);
                survey.AnswerGroup.transform.GetChild(answers[i]).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                Engine.Run(1);
            }
            return submission;
        }

        // The session is submitted, its recording linked and sent in chunks (progress events), the success panel shows.
        [Fact]
        public void FinishedSession_UploadsSessionAndRecordingInChunks()
        {
            Engine.Reset();
            Start();
            int chunks = 0, bytes = 0;
            // The handler counts chunks and adds up their bytes, and the total must equal the
            // length of the stored recording.
            TestifyUploadManager.UploadedVideoChunkDel progress = b => { chunks++; bytes += b; };
            TestifyUploadManager.UploadedChunkEvent += progress;
            // 3000 bytes per chunk makes the recording go up in more than one chunk.
            TestifyUploadManager.DesktopNumBytesPerChunk = 3000;
            var submission = PlayToMailing(12);
            Click(submission, "Mailing/Prompt/No");
            RunUntil(() => submission.SubmittingSurveyOverlayPanel.SuccessPanel.activeSelf);
            TestifyUploadManager.UploadedChunkEvent -= progress;

            var session = JsonNode.Parse(File.ReadAllText(Stored("sessions/1.json")))["sessiondata"];
            Assert.Equal("4", (string)session["user_data"]["game_rating"]);
            var survey = session["user_feedback"]["survey_answers"];
            // Pairs are joined as id:answer with spaces, so answers 0 and 2 give "101:0 102:2".
            Assert.Equal("101:0 102:2", string.Join(" ", new[] { survey["a0"], survey["a1"] }.Select(a => (string)a["question_id"] + ":" + (string)a["answer"])));
            Assert.Equal("1", (string)JsonNode.Parse(File.ReadAllText(Stored("videos/1.json")))["test_session_id"]);
            Assert.True(chunks > 1);
            Assert.Equal(bytes, new FileInfo(Stored("videos/1.mp4")).Length);
            // After a successful upload, no local recording is left in persistentDataPath.
            Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "*.mp4"));
            Assert.Equal(0, Testify.getNumOfflineTests());
        }

        // No connection: the failure panel offers Retry and keeps the test; Retry with the server back sends it.
        [Fact]
        public void FailedUpload_KeepsTestAndRetryButtonSendsIt()
        {
            Engine.Reset();
            Start();
            var uploading = PlayToMailing(13).SubmittingSurveyOverlayPanel;
            // The server stops after play but before the mailing prompt is declined, so it is the
            // upload that fails.
            Stop();
            Click(uploading.transform.parent, "Mailing/Prompt/No");
            RunUntil(() => uploading.FailPanel.activeSelf);
            Assert.True(uploading.RetryButton.activeSelf);
            Assert.Contains("saved on device", uploading.FailedConnectionText.text);
            // The failed test is kept on the device as one offline test.
            Assert.Equal(1, Testify.getNumOfflineTests());

            // With the server running again, Retry sends the kept test and the offline count drops
            // to 0.
            Start();
            Click(uploading, "Fail/Retry");
            RunUntil(() => uploading.SuccessPanel.activeSelf);
            Assert.Equal(0, Testify.getNumOfflineTests());
            Assert.True(File.Exists(Stored("videos/1.mp4")));
        }

        // A chunk refused with retry is not counted as sent: Retry sends it again and the recording arrives.
        [Fact]
        public void ChunkRefusedWithRetry_RetrySendsIt()
        {
            Engine.Reset();
            Start();
            var uploading = PlayToMailing(15).SubmittingSurveyOverlayPanel;
            Click(uploading.transform.parent, "Mailing/Prompt/No");
            RunUntil(() => uploading.FailPanel.activeSelf);
            Click(uploading, "Fail/Retry");
            // Waiting for either panel lets a failure end the wait, and the next assertion then
            // reports it.
            RunUntil(() => uploading.SuccessPanel.activeSelf || uploading.FailPanel.activeSelf);
            Assert.True(uploading.SuccessPanel.activeSelf);
            Assert.True(File.Exists(Stored("videos/1.mp4")));
        }

        // Tests left offline go up at the next start with the offline window. Accepted, rejected (recording
        // deleted) and missing recording: removed; retryable refusal: kept. The final chunk carries finalName,
        // also when the length is an exact multiple of the chunk size.
        [Theory]
        [InlineData("key-firetruck", 12, 2500, 0, true)]
        [InlineData("key-firetruck", 12, 2000, 0, true)]
        [InlineData("key-bad", 12, 2000, 0, false)]
        [InlineData("key-firetruck", 14, 2000, 1, false)]
        [InlineData("key-firetruck", 12, -1, 0, false)]
        public void OfflineTestsAtStart_RemovalRules(string key, int test, int videoBytes, int left, bool videoStored)
        {
            Engine.Reset();
            Start();
            // The folders use the valid key with test 13; the offline test made below carries its
            // own key and test id.
            Folders("key-firetruck", 13);
            string video = Path.Combine(Application.persistentDataPath, "old.mp4");
            // Math.Max keeps the array length valid for the -1 row, which writes no file and so
            // has a missing recording.
            byte[] data = new byte[Math.Max(videoBytes, 0)];
            // Seed 1 gives the same bytes on every run, so the stored copy can be compared byte
            // for byte.
            new System.Random(1).NextBytes(data);
            if (videoBytes >= 0) File.WriteAllBytes(video, data);
            var store = new TestifyOfflineTestStore();
            store.loadOfflineStore(true);
            // A minimal session holding only the api key and the test id, which are read as
            // strings.
            var offline = new TestPODO("{\"sessiondata\": {\"game\": {\"api_key\": \"" + key + "\"}, \"test\": {\"id\": \"" + test + "\"}}}");
            // The recording is linked with "{}" metadata and the same key as the test.
            offline.linkVideoToTest(new VideoPODO("{}", video) { APIKey = key });
            store.addOfflineTest(offline);
            store.saveOfflineStore();
            // With 1000 bytes per chunk, 2500 bytes go up as 1000, 1000 and 500, while 2000 bytes
            // fill exactly two chunks. The second case is the one where the final chunk must still
            // carry finalName.
            TestifyUploadManager.DesktopNumBytesPerChunk = 1000;
            AddKit();
            TestifyAutoUploadOffineGUI window = null;
            // window is assigned inside the condition, and the wait ends once it exists and its
            // uploading panel is gone.
            RunUntil(() => (window = Object.FindObjectOfType<TestifyAutoUploadOffineGUI>()) != null && !window.UploadingPanel.activeSelf);

            Assert.Equal(left == 0, window.SuccessPanel.activeSelf);
            Assert.Equal(left == 1, window.FailPanel.activeSelf);
            Assert.Equal(left, Testify.getNumOfflineTests());
            // The local recording remains only when the test is kept. Accepted, rejected and
            // missing cases all leave no file.
            Assert.Equal(left == 1, File.Exists(video));
            // True only for the accepted rows with a recording: the fixture's copy must match the
            // generated bytes.
            Assert.Equal(videoStored, File.Exists(Stored("videos/1.mp4")) && File.ReadAllBytes(Stored("videos/1.mp4")).SequenceEqual(data));
        }
    }
}
