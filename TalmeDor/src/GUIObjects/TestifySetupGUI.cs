/*
 * Runs a persistent setup window that shows one of four child panels: loading, setup failed,
 * connection failed or access denied. Each activation hides every panel and shows loading, and
 * enableWithText sets the loading text before it activates the window. A failed injection summary
 * shows the matching panel, pauses the game by setting the time scale to zero, and starts a
 * coroutine that keeps pushing this canvas to the top. The window survives scene loads because
 * Awake marks it DontDestroyOnLoad.
 */
using TalmeDor;
using TalmeDor.GUIObjects.General;
using TalmeDor.SessionClasses;
using TalmeDor.Tools;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TalmeDor.GUIObjects {
    public class TestifySetupGUI : TestifyMainGUIWindow {
        new void Awake() {
            // Only these two panels are checked here, but resetGUI also dereferences
            // ConnectionFailedGUI and LoadingGUI, so all four must be assigned in the inspector.
            TestifyTools.assertIfNull("TestifySetupGUI", AccessDeniedGUI, SetupFailedGUI);
            DontDestroyOnLoad(this.gameObject);
        }
        public GameObject AccessDeniedGUI;
        public GameObject SetupFailedGUI;
        public GameObject ConnectionFailedGUI;
        public GameObject LoadingGUI;

        void OnEnable() {
            resetGUI();
            // Because this runs on every activation, the window always opens on the loading panel
            // alone.
            LoadingGUI.SetActive(true);
        }

        private void resetGUI() {
            AccessDeniedGUI.SetActive(false);
            SetupFailedGUI.SetActive(false);
            LoadingGUI.SetActive(false);
            ConnectionFailedGUI.SetActive(false);
        }


        public void enableWithText(string text) {
            TestifyTextProgressIndicator progressIndicator = LoadingGUI.GetComponent<TestifyTextProgressIndicator>();
            if (progressIndicator == null) {
                TestifyTools.logError("Could not get progress indicator from setup gui");
            }
            progressIndicator.changeTextTo(text);
            // If the object was inactive, this activation runs OnEnable, which hides the other
            // panels and shows the loading panel with the new text.
            gameObject.SetActive(true);
        }

        public void setForFailedInjectionSummary(TestifyInjectionManager.RequestResponseSummaries summary) {
            resetGUI();
            switch (summary) {
                case TestifyInjectionManager.RequestResponseSummaries.APIError:
                    SetupFailedGUI.SetActive(true);
                    break;
                case TestifyInjectionManager.RequestResponseSummaries.ConnectionFailed:
                    ConnectionFailedGUI.SetActive(true);
                    break;
                case TestifyInjectionManager.RequestResponseSummaries.Denied:
                    AccessDeniedGUI.SetActive(true);
                    break;
                // Any other summary leaves every panel hidden, but the game is still paused and
                // the canvas is still raised.
                default:
                    break;
            }

            StartCoroutine(repeatedRootMaker());
            // WaitForEndOfFrame does not depend on the time scale, so the coroutine keeps running
            // while the game is paused.
            Time.timeScale = 0;
        }

        public void enableAndSetForFailureText(string text) {
            this.gameObject.SetActive(true);
            // Activating the window first runs OnEnable, which shows the loading panel; resetting
            // afterwards hides it again, so only the failure panel stays visible.
            resetGUI();
            SetupFailedGUI.SetActive(true);
            // The setup-failed panel must have a Text component in its children, and only the
            // first one found receives the message.
            Text t = SetupFailedGUI.GetComponentInChildren<Text>();
            t.text = text;
        }
        /// <summary>
        /// for some reason the canvas doesnt seem to beat skd canvas with only once
        /// hence we do this some 300 times in succession to see what sticks
        /// </summary>
        private IEnumerator repeatedRootMaker() {
            // One call now and one after each of the next 300 frames, 301 calls in all.
            makeHighestCanvas();
            for (int i = 0; i < 300; i++) {
                yield return new WaitForEndOfFrame();
                makeHighestCanvas();
            }

        }

    }

}
