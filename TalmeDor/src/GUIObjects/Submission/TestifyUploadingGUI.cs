/*
 * Shows upload progress and its outcome: Awake subscribes to the static chunk and session-complete
 * events, chunk byte counts advance a slider measured in megabytes, and completion swaps the
 * connecting panel for a success or failure panel. A retry subscribes a one-shot handler for the
 * offline reupload result, which removes itself when it fires. OnDestroy unsubscribes all three
 * handlers so the static events hold no reference to the destroyed object.
 */
using TalmeDor.SessionClasses;

namespace TalmeDor.GUIObjects.Submission
{
    public sealed class TestifyUploadingGUI : TestifyLinkedGUI
    {
        public UnityEngine.GameObject ConnectingPanel;
        public UnityEngine.GameObject SuccessPanel;
        public UnityEngine.GameObject FailPanel;

        public UnityEngine.GameObject RetryButton;
        public UnityEngine.GameObject QuitButton;

        public UnityEngine.UI.Text FailedConnectionText;
        public UnityEngine.UI.Slider UploadProgressSlider;

        private void Awake()
        {
            Tools.TestifyTools.assertIfNull("Uploading GUI",ConnectingPanel, SuccessPanel, FailPanel, RetryButton, FailedConnectionText, UploadProgressSlider, QuitButton);

            TestifyUploadManager.UploadedChunkEvent += handleUploadedChunkEvent;
            Testify.SessionUploadCompleteEvent += handleSessionUploadComplete;
        }

        /// <summary>
        /// Dividing by 1,000,000 gives decimal megabytes to match the range set by
        /// resetForMbToUpload, e.g. a 250,000-byte chunk advances the slider by 0.25.
        /// </summary>
        private void handleUploadedChunkEvent(int bytesUploaded)
        {
            UploadProgressSlider.value += (bytesUploaded / 1000000.0f);
        }

        private void handleSessionOfflineUploadCompleteEvent(bool success)
        {
            string message = success ? "Upload complete" : "Reupload of Offline Tests Failed. This test will be uploaded automatically with the next test session.";
            // Passing true for canRetry shows the Retry button again after either outcome of the
            // reupload.
            connectingFinished(message, success, true);
            Testify.SessionOfflineUploadCompleteEvent -= handleSessionOfflineUploadCompleteEvent;
        }

        private void handleSessionUploadComplete(bool success, string message, bool testStored=false)
        {
            // When the test was stored on device, the stored note is appended to the given
            // message, and the same flag decides whether Retry is shown.
            if (testStored)
            {
                message += "This test is saved on device and will be uploaded automatically with the next test session.";
            }
            connectingFinished(message, success, testStored);
        }

        private void OnEnable()
        {
            if (ConnectingPanel != null)
                ConnectingPanel.SetActive(true);

            if (SuccessPanel != null)
                SuccessPanel.SetActive(false);

            if (FailPanel != null)
                FailPanel.SetActive(false);

            // Quit is offered only off mobile platforms.
            QuitButton.SetActive(!UnityEngine.Application.isMobilePlatform);
        }

        /// <summary>
        /// Call before an upload starts; the slider maximum is the total in megabytes, which the
        /// chunk handler's increments fill.
        /// </summary>
        public void resetForMbToUpload(long mb)
        {
            UploadProgressSlider.value = 0;
            UploadProgressSlider.maxValue = mb;
            UploadProgressSlider.minValue = 0;
        }

        public void connectingFinished(string message, bool isSuccess, bool canRetry)
        {
            ConnectingPanel.SetActive(false);
            RetryButton.SetActive(canRetry);

            if (isSuccess)
            {
                SuccessPanel.SetActive(true);
            }
            else
            {
                FailedConnectionText.text = message;
                FailPanel.SetActive(true);
            }
        }

        public void onClick_RetrySubmitTestSession()
        {
            // Subscribed here rather than in Awake so only a retry's result reaches
            // handleSessionOfflineUploadCompleteEvent, which unsubscribes after one call.
            Testify.SessionOfflineUploadCompleteEvent += handleSessionOfflineUploadCompleteEvent;
            TestifyInstance.startUploadOfflineTests();
        }

        public void onClick_ConfirmUpload()
        {
            TestifyInstance.transitionToNextUserJourneyState();
        }

        public void onClick_CancelUpload()
        {
            TestifyInstance.cancelUploads();
            TestifyInstance.reset();
        }

        private void OnDestroy()
        {
            TestifyUploadManager.UploadedChunkEvent -= handleUploadedChunkEvent;
            Testify.SessionUploadCompleteEvent -= handleSessionUploadComplete;
            Testify.SessionOfflineUploadCompleteEvent -= handleSessionOfflineUploadCompleteEvent;
        }
    }
}
