/*
 * Shows a modal panel for logging a bug highlight. When enabled, it shows the mic sub-panel if the
 * mic is being recorded and the text sub-panel otherwise. Done sends a high-priority bug highlight
 * to Testify. Done and Cancel both hide the panel and then notify the listener set through
 * initListener, if any.
 */
using UnityEngine;
using UnityEngine.UI;
using TalmeDor.TestifyDataObjects;
using TalmeDor.ScreenRecording;

namespace TalmeDor.GUIObjects.Gameplay
{
    /// <summary>
    /// Modal window that hightlights a log made by the user that can be trancribed later.
    /// </summary>
    public sealed class TestifyHighlightPanel : MonoBehaviour
    {
        private enum OperationModes
        {
            UnAssigned,

            Mic,

            Text
        }
        
        public GameObject MicEnabledPanel;
        
        public GameObject TextInputPanel;
        
        public InputField InputBox;
		
		private OperationModes _operationMode;

        private IHighlightPanelDelegate _listener;
		
		private float _entryTime;
		
        public void initListener(IHighlightPanelDelegate listener)
        {
            _listener = listener;
        }

        void OnEnable()
        {
            // Both sub-panels are hidden first, so that after a re-enable only the one chosen
            // below is shown.
            MicEnabledPanel.SetActive(false);
            
            TextInputPanel.SetActive(false);

            if(TSRBridge.isRecordingMic())
            {
                setToMicMode();
            }
            else
            {
                setToTextMode();
            }

            // Time.timeScale does not affect unscaled time, so the elapsed count used in
            // onClickDone still runs while game time is stopped.
            _entryTime = Time.unscaledTime;
        }

        void setToTextMode()
        {
            _operationMode = OperationModes.Text;

            InputBox.text = string.Empty;

            TextInputPanel.SetActive(true);
        }

        void setToMicMode()
        {
            _operationMode = OperationModes.Mic;

            MicEnabledPanel.SetActive(true);
        }
		
		/// <summary>
		/// The highlight length is 10 plus the whole seconds the panel was open: opening it 4.7 s
		/// before Done gives 10 + 4 = 14, because the cast to long drops the fraction.
		/// </summary>
		public void onClickDone()
		{
			// fire off entry to Testify
            Testify.createVideoHighlight("Tester logged bug",
		                             "Logged by player",
		                             TestifyHighlight.Categories.Bug,
		                             TestifyHighlight.Priorities.High,
		                             10 + (long)(Time.unscaledTime - _entryTime),
		                             true);

			dimissWindow();
		}
		
		public void onClickCancel()
		{
			dimissWindow();
		}

		void dimissWindow()
		{
			this.gameObject.SetActive(false);

			if(_listener != null)
			{
				_listener.highlightWindowDismissed();
			}
		}
    }
}
