/*
 * Offers an optional mailing-list signup: OnEnable resets to the prompt panel, a yes answer
 * reveals the email panel, and either a declined prompt or a valid email moves the user journey on
 * through TestifyInstance.
 */
using UnityEngine.UI;

namespace TalmeDor.GUIObjects.Submission
{
	public sealed class TestifyMailingWindow : TestifyLinkedGUI
    {

        public UnityEngine.UI.InputField MailField;

        public UnityEngine.GameObject MailPanel;
        public UnityEngine.GameObject PromptPanel;
        public UnityEngine.GameObject ValidationText;
		
        private void Start () 
        {
					
        }

        private void OnEnable()
        {
            // Clearing the field and hiding the validation text each time the window is shown
            // keeps an earlier entry or error from carrying over.
            MailField.text = string.Empty;
            MailPanel.SetActive(false);
            ValidationText.SetActive(false);
            PromptPanel.SetActive(true);
        }


        public void onClickWantsToSignup(bool wantsToSignUp)
        {
            if (wantsToSignUp)
            {
                MailPanel.SetActive(true);
                PromptPanel.SetActive(false);
            }
            else
            {
                TestifyInstance.transitionToNextUserJourneyState();
            }
        }

        public void onClickSignup()
        {
            ValidationText.SetActive(false);

            // The email is stored only when it passes isValidEmail; otherwise the window stays
            // open and ValidationText is shown.
            if (Tools.TestifyTools.isValidEmail(MailField.text))
            {
                TestifyInstance.getTesterObject().setMailingEmail(MailField.text);
                TestifyInstance.transitionToNextUserJourneyState();
            }
            else
            {
                ValidationText.SetActive(true);
            }
        }

	}
}
