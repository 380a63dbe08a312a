/*
 * Models tests saved for later upload and persists them through TestifyOfflineStore. A TestPODO
 * holds the main test payload as a string and may link a VideoPODO for its recording. Once the
 * main test uploads, updateWithTestSessionID marks it done and stamps the session ID into the
 * video's JSON metadata, lengthening its expiry from 21 to 186 days. TestifyOfflineTestStore keeps
 * the list of TestPODOs under a fixed file name and sums the megabytes still to upload across all
 * linked, unfinished videos.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using TalmeDor.Common;
using TalmeDor.Tools;
using TalmeDor.Dependencies;
using TalmeDor.SimpleJSON;

namespace TalmeDor.TestifyDataObjects
{
    /// <summary>
    /// Video PODO
    /// VideoPODO need to be objectified and contain some sort of reference
    /// to whether it was uploaded or not.
    /// </summary>
    public class VideoPODO
    {
        /// <summary>
        /// On iOS players this is relative to persistentDataPath, as the recording bridge leaves
        /// it; elsewhere it is used as given.
        /// </summary>
        public string VideoPath;
        /// <summary>
        /// Must stay valid JSON text, since setVideoDataForTestSession parses and rewrites it.
        /// </summary>
        public string VideoMetaData;
        public string TestSessionID;

        public bool HasUploadedVideo;
        public bool HasLinkedToTest;

        /// <summary>
        /// Bytes already sent; getSizeOfVideoToUploadMB subtracts this from the file length.
        /// </summary>
        public int NumBytesUploaded;

        public string APIKey;

        /// <summary>
        /// Starts at 21 and becomes 186 once the video is linked to a test session.
        /// </summary>
        public int ExpirationDays = 21;

        /// <summary>
        /// The payload meta data
        /// _test_session_id cannot be determined beforehand
        /// </summary>

        protected VideoPODO() {}

        public VideoPODO(string metaData, string videoPath)
        {
            VideoMetaData = metaData;
            VideoPath = videoPath;
        }

        public void setVideoDataForTestSession(string testSessionID)
        {
            // The steps are parse, set the key, then reserialize, so the metadata string is
            // replaced rather than edited, and VideoMetaData changes only if parsing succeeds.
            JSONNode node = JSON.Parse(VideoMetaData);
            node["test_session_id"] = testSessionID;
            VideoMetaData = node.ToString();
            TestSessionID = testSessionID;

            this.ExpirationDays = 186;
        }

        public string getFileURLOnDevice()
        {
            string filepath = VideoPath;

            // Android devices store the data in device/persistent data path
            // iOS is the root path (or something)
            if(Application.platform == RuntimePlatform.IPhonePlayer && !Application.isEditor)
            {
                // Plain concatenation adds no separator, so VideoPath must begin with one, for
                // example "/rec.mp4".
                filepath = Application.persistentDataPath + filepath;
            }

            return filepath;
        }

        public long getSizeOfVideoToUploadMB()
        {
            FileStream attachmentFile;
            long fileSize;
            long returnMB;

            try
            {

                attachmentFile = new FileStream(this.getFileURLOnDevice(), FileMode.Open, FileAccess.Read);
                // Counts only what is still to send: a 2,500,000-byte file with 600,000 bytes
                // uploaded leaves 1,900,000.
                fileSize = attachmentFile.Length - this.NumBytesUploaded;
                attachmentFile.Close();

                // Integer division by 1,000,000 truncates, so 1,900,000 bytes gives 1 and anything
                // under a million gives 0.
                returnMB = fileSize / 1000000;

            }
            catch(System.Exception e)
            {
                TestifyTools.logMesssage("Cannot calculate file size of video recording: " + e);
                // A missing or unreadable file yields -1.
                returnMB = -1;
            }

            return returnMB;
        }
    }

    /// <summary>
    /// Main test data plain olde C# object
    /// Describes the main test data payload. Should be able to serialize/deserialize
    /// to any JSON encoded file in case the user goes offline mid test.
    /// </summary>
    public class TestPODO
    {
        public string MainTestData;
        public bool HasUploadedMainTest;
        public bool HasVideo;
        public VideoPODO VideoData;

        protected TestPODO() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="TalmeDor.TestifyDataObjects.TestPODO"/> class.
        /// </summary>
        /// <param name="testData">Test data.</param>
        public TestPODO(string testData)
        {
            this.MainTestData = testData;
            this.HasUploadedMainTest = false;

            this.HasVideo = false;
            this.VideoData = null;
        }

        public void linkVideoToTest(VideoPODO videoData)
        {
            this.VideoData = videoData;
            this.HasVideo = true;
        }

        public void updateWithTestSessionID(string testSessionID)
        {
            // The test is marked uploaded whether or not a video is linked.
            this.HasUploadedMainTest = true;

            if(this.HasVideo)
            {
                this.VideoData.setVideoDataForTestSession(testSessionID);
            }
        }

        public long estimateFileSizeMB()
        {
            // The main test payload counts as zero; only a linked video not yet marked uploaded
            // adds to the size.
            long size = 0;
            if(this.HasVideo)
            {
                if(!this.VideoData.HasUploadedVideo)
                {
                    // An unreadable file gives -1, which must not lower the total.
                    size += System.Math.Max(0, this.VideoData.getSizeOfVideoToUploadMB());
                }
            }
            return size;
        }
    }

    /// <summary>
    /// File saving and loading and storing
    /// </summary>
    public class TestifyOfflineTestStore : TestifyOfflineStore<List<TestPODO>>
    {
        public TestifyOfflineTestStore()
        {
        }

        public void addOfflineTest(TestPODO test)
        {
            // Adds to the in-memory list only.
            this.ObjectToSerialse.Add(test);
        }

        protected override void setDefault()
        {
            this.ObjectToSerialse = new List<TestPODO>();
        }

        protected override string getFileNameWithExtension()
        {
            return "TestifyOfflineTests.tf";
        }

        /// <summary>
        /// Estimates the upload size all tests in MBs
        /// </summary>
        /// <returns>The upload size all tests M.</returns>
        public long estimateUploadSizeAllTestsMB()
        {
            // Sums each test's estimate; with nothing stored the result is 0.
            long size = 0;
            List<TestPODO> pods = this.getOfflineTests();

            foreach(TestPODO pod in pods)
            {
                size += pod.estimateFileSizeMB();
            }

            return size;
        }

        public List<TestPODO> getOfflineTests()
        {
            // Returns the stored list itself, so changes made through it change what the store
            // holds.
            return this.ObjectToSerialse;
        }

        public void removeLastOfflineTest()
        {
            // Removes the most recently added test; on an empty list RemoveAt(-1) throws
            // ArgumentOutOfRangeException.
            this.ObjectToSerialse.RemoveAt(this.ObjectToSerialse.Count - 1);
        }
    }
}
