using UnityEngine;
using UnityEngine.UI;

namespace TalmeDor.GUIObjects.General
{
    /// <summary>
    /// Progress indicator that animates trailing dots after a text
    /// </summary>
    public sealed class TestifyTextProgressIndicator : MonoBehaviour
    {
        public Text connectionText;
            
        public string ConnectionText = "Sending session details to testify";
            
        public int NumberOfTrailingDots = 3;

        private float _startTime = 0;

        private float _timeInterval = 0.5f;

        private bool _isConnecting;

        private int _numDots = 0;

        void Start()
        {
        }

        /// <summary>
        /// Each enable restarts the animation from the base text with no dots.
        /// </summary>
        void OnEnable()
        {
            _isConnecting = true;

            _startTime = Time.unscaledTime;

            connectionText.text = ConnectionText;

            _numDots = 0;
        }

        void Update()
        {
            if(_isConnecting)
            {
                if(Time.unscaledTime - _startTime > _timeInterval)
                {
                    connectionText.text += ".";

                    _numDots++;

                    _startTime = Time.unscaledTime;
                    
                    // The text shows up to NumberOfTrailingDots dots. On the next tick it resets
                    // to no dots, so with 3 the cycle is 0, 1, 2, 3 and then back to 0, every 0.5
                    // s.
                    if(_numDots > NumberOfTrailingDots)
                    {
                        connectionText.text = ConnectionText;

                        _numDots = 0;
                    }
                }
            }
        }
        
        /// <summary>
        /// Changes the text e.g. for uploading offline tests but not recording
        /// Currently always sets full text, so it will override this behaviour if it is the last message set
        /// </summary>
        /// <param name="text">Text.</param>
        public void changeTextTo(string text)
        {
        	// The base text is replaced as well, so the dot animation keeps using the new text
        	// after the next reset.
        	connectionText.text = text;

            ConnectionText = text;
        }
    }
}
