/*
 * Pause window that lets the player resume, end the session or open the highlight panel. It is
 * registered as that panel's listener, so closing the panel also resumes play.
 */
using UnityEngine;
using TalmeDor.GUIObjects.Gameplay;

namespace TalmeDor.GUIObjects
{
    /// <summary>
    /// GUI attributed to <code>pauseSession()</code>
    /// </summary>
    public sealed class TestifyPauseGUI : TestifyMainGUIWindow, IHighlightPanelDelegate
    {
        public GameObject MainWindowPanel;
        
        public TestifyHighlightPanel HightlightPanel;

        void Awake()
        {
        	Tools.TestifyTools.assertIfNull("TestifyPauseGUI", new UnityEngine.Object[]{MainWindowPanel, HightlightPanel});
            
            // With this registration, closing the highlight panel by Done or Cancel calls
            // highlightWindowDismissed, which unpauses and hides this window.
            HightlightPanel.initListener(this);
        }

        void OnEnable()
        {
            MainWindowPanel.SetActive(true);
			// Each enable starts on the main panel with the highlight panel hidden, whatever state
			// the window was left in.
			HightlightPanel.gameObject.SetActive(false);
        }

        public void dimissAndResumeGameplay()
        {
            Testify.pauseSession(false);
            
            this.gameObject.SetActive(false);
        }

        public void onClickResume()
        {
            dimissAndResumeGameplay();
        }

        public void onClickEndGameplay()
		{
            this.gameObject.SetActive(false);
            
			Testify.endGameplaySession();
		}
		
		public void onClickHighlight()
		{
			MainWindowPanel.SetActive(false);
			
			HightlightPanel.gameObject.SetActive(true);
		}

        public void highlightWindowDismissed()
        {
            dimissAndResumeGameplay();
        }
    }
}
