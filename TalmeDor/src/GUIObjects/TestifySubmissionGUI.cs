/*
 * Switches among the rate, signup and uploading panels by a SubmissionStates value:
 * goToSurveyState stores the state and setGUIState hides every panel before showing the matching
 * one. Session completion redraws the current state, and the will-upload event forces Submitting.
 * initWithTestify passes the instance to the three child panels and is the only place the static
 * event handlers are subscribed, which OnDestroy removes.
 */
using TalmeDor.GUIObjects.Submission;
using TalmeDor.SessionClasses;
using UnityEngine;

namespace TalmeDor.GUIObjects
{
    public sealed class TestifySubmissionGUI : TestifyMainGUIWindow
    {
        public TestifyUploadingGUI SubmittingSurveyOverlayPanel;
        public Submission.TestifyMailingWindow MailingPromptPanel;
        public TestifyRateGUI RateGamePanel;

        public enum SubmissionStates
        {
            /// <summary>
            /// Unassigned, Confirmation and Ended show no panel.
            /// </summary>
            Unassigned, Rate, Signup, Confirmation, Submitting, Ended
        }

        /// <summary>
        /// Starting at Signup means a session that completes before any state change shows the
        /// mailing prompt.
        /// </summary>
        private SubmissionStates _currentSurveyState = SubmissionStates.Signup;

        /// <summary>
        /// Initialise the GUI component with the Testify instance. Primarily used to init the deeper components.
        /// </summary>
        /// <param name="instance"></param>
        public override void initWithTestify(Testify instance)
        {
            base.initWithTestify(instance);

            SubmittingSurveyOverlayPanel.initWithTestify(instance);
            RateGamePanel.initWithTestify(instance);
            MailingPromptPanel.initWithTestify(instance);

            Testify.SessionCompleteEvent += handleSessionComplete;
            Testify.SessionWillUploadEvent += handleSessionWillUpload;
        }

        private void Awake()
        {
            Tools.TestifyTools.assertIfNull( gameObject.name,SubmittingSurveyOverlayPanel);
        }

        private void handleSessionComplete(bool result)
        {
            // The result flag is not used; completion just redraws whatever state is current.
            setGUIState();
        }

        private void OnDestroy()
        {
            Testify.SessionCompleteEvent -= handleSessionComplete;
            Testify.SessionWillUploadEvent -= handleSessionWillUpload;
        }

        public void goToSurveyState(SubmissionStates newState)
        {
            _currentSurveyState = newState;
            setGUIState();
        }

        private void handleSessionWillUpload()
        {
            goToSurveyState(SubmissionStates.Submitting);
        }

        private void setGUIState()
        {
            
            // Hiding all three first leaves at most one panel visible, whatever the previous state
            // was.
            SubmittingSurveyOverlayPanel.gameObject.SetActive(false);
            MailingPromptPanel.gameObject.SetActive(false);
            RateGamePanel.gameObject.SetActive(false);

            switch (_currentSurveyState)
            {
                case SubmissionStates.Rate:
                    RateGamePanel.gameObject.SetActive(true);
                    break;

                case SubmissionStates.Signup:
                    MailingPromptPanel.gameObject.SetActive(true);
                    break;

                case SubmissionStates.Confirmation:
                    break;

                case SubmissionStates.Submitting:
                    SubmittingSurveyOverlayPanel.gameObject.SetActive(true);
                    break;

                case SubmissionStates.Ended:
                    break;
            }

            // Runs after every redraw, including states that show no panel.
            makeHighestCanvas();
        }

        public void onClick_NewSession()
        {
            TestifyInstance.reset();
        }

        public void onClick_DesktopQuit()
        {
            // On mobile platforms this click does nothing.
            if (!Application.isMobilePlatform)
            {
                Application.Quit();
            }
        }
    }
}
