using UnityEngine;

namespace TalmeDor.GUIObjects
{
    /// <summary>
    /// Shown when the app comes back while a session records. Testify pauses the session when it
    /// creates this window; closing resumes it and destroys the window, so the next return makes a
    /// new one.
    /// </summary>
    public sealed class TestifyAppClosedGUI : TestifyMainGUIWindow
    {
        public GameObject RecordingIntactPanel;
        public GameObject RecordingLostPanel;

        private void Awake()
        {
            Tools.TestifyTools.assertIfNull("TestifyAppClosedGUI", RecordingIntactPanel, RecordingLostPanel);
        }

        public void displayGUIWithScreenRecordingIntact(bool isIntact)
        {
            RecordingIntactPanel.SetActive(isIntact);
            RecordingLostPanel.SetActive(!isIntact);
            makeHighestCanvas();
        }

        public void onClick_close()
        {
            Testify.pauseSession(false);
            Destroy(this.gameObject);
        }
    }
}
