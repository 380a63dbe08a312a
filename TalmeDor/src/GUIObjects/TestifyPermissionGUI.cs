/*
 * Shows a permission window that reveals only the instruction panel for the running platform,
 * Android or iOS, and removes itself when reset is clicked.
 */
using TalmeDor.Tools;
using UnityEngine;

namespace TalmeDor.GUIObjects
{
    public class TestifyPermissionGUI : TestifyMainGUIWindow
    {
        public GameObject AndroidPanel;
        public GameObject iOSPanel;

        private void Awake()
        {
            // Passes both panel references to the null check before OnEnable uses them.
            TestifyTools.assertIfNull("TestifyPermissionGUI", AndroidPanel, iOSPanel);
        }

        private void OnEnable()
        {
            // Both panels are hidden first, so on any other platform neither is shown.
            AndroidPanel.SetActive(false);
            iOSPanel.SetActive(false);

            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    AndroidPanel.SetActive(true);
                    break;
                case RuntimePlatform.IPhonePlayer:
                    iOSPanel.SetActive(true);
                    break;
            }
        }

        public void onClick_reset()
        {
            // Destroys the whole GameObject, not only this component, so the window is removed.
            Destroy(this.gameObject);
        }
    }
}
