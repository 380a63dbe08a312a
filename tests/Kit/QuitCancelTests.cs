using System.IO;
using TalmeDor;
using TalmeDor.GUIObjects;
using TalmeDor.ScreenRecording;
using UnityEngine;
using Xunit;
using static Tests.ServerFixture;
using Object = UnityEngine.Object;

namespace Tests
{
    public class QuitCancelTests : RealTestBase
    {
        static string[] Recordings() { return Directory.GetFiles(Application.persistentDataPath, "*.mp4"); }

        static void AssertReadyWithIntro()
        {
            Assert.Equal(Testify.TestifySessionStates.ready, Testify.getCurrentState());
            Assert.True(Object.FindObjectOfType<TestifyIntroScreen>().gameObject.activeInHierarchy);
        }

        // Job 21: quitting a recorded real session stops the recorder, deletes its file, stores no test, back to ready.
        [Fact]
        public void QuitDuringRecording_DeletesRecordingAndReturnsToReady()
        {
            ReadyRealTest();
            Engine.Run(2);
            Click(Object.FindObjectOfType<TestifyIntroScreen>(), "Guide/Pages/Content/Go/Start");
            Assert.Single(Recordings());
            Testify.quitSession();
            Engine.Run(2);
            Assert.False(TSRBridge.isRecording());
            Assert.Empty(Recordings());
            AssertReadyWithIntro();
            Assert.Equal(0, Testify.getNumOfflineTests());
        }

        // Cancel after the first chunk: the upload ends unconnected with the test stored, the window closes to
        // the intro (ready), and the test with its recording stays offline for a later upload.
        [Fact]
        public void CancelDuringUpload_KeepsTestOfflineAndReturnsToReady()
        {
            Engine.Reset();
            Start();
            int chunks = 0;
            string result = null;
            TestifyUploadManager.UploadedVideoChunkDel progress = b => chunks++;
            Testify.SessionUploadCompleteDel done = (ok, msg, stored) => result = ok + ":" + stored;
            TestifyUploadManager.UploadedChunkEvent += progress;
            Testify.SessionUploadCompleteEvent += done;
            TestifyUploadManager.DesktopNumBytesPerChunk = 1000;
            var submission = UploadTests.PlayToMailing(12);
            Click(submission, "Mailing/Prompt/No");
            RunUntil(() => chunks == 1);
            Click(submission, "Uploading/Connecting/Cancel");
            RunUntil(() => result != null);
            Engine.Run(2);
            TestifyUploadManager.UploadedChunkEvent -= progress;
            Testify.SessionUploadCompleteEvent -= done;
            Assert.Equal("False:True", result);
            Assert.Equal(1, chunks);
            Assert.False(submission.gameObject.activeInHierarchy);
            AssertReadyWithIntro();
            Assert.Equal(1, Testify.getNumOfflineTests());
            Assert.Single(Recordings());
            Assert.False(File.Exists(Stored("videos/1.mp4")));
        }

        // On an iPhone, cancelling before any upload step has run leaves the kit ready.
        [Fact]
        public void CancelBeforeAnyUpload_OnIPhone()
        {
            Engine.Reset();
            Testify kit = Kit.Start();
            Application.platform = RuntimePlatform.IPhonePlayer;
            kit.cancelUploads();
            Assert.Equal(Testify.TestifySessionStates.ready, Testify.getCurrentState());
        }
    }
}
