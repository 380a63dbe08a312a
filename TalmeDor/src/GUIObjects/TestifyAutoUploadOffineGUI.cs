using UnityEngine;

namespace TalmeDor.GUIObjects
{
    /// <summary>
    /// Shown while the tests stored offline upload at start. Closing destroys it; the upload goes on.
    /// </summary>
    public sealed class TestifyAutoUploadOffineGUI : TestifyMainGUIWindow
    {
        public GameObject UploadingPanel;
        public GameObject SuccessPanel;
        public GameObject FailPanel;

        private void Awake()
        {
            Tools.TestifyTools.assertIfNull("TestifyAutoUploadOffineGUI", UploadingPanel, SuccessPanel, FailPanel);
        }

        public void setGUIForUploaded(bool success)
        {
            UploadingPanel.SetActive(false);
            SuccessPanel.SetActive(success);
            FailPanel.SetActive(!success);
            makeHighestCanvas();
        }

        public void onClick_close()
        {
            Destroy(this.gameObject);
        }
    }
}
