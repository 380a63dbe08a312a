/*
 * Animates a waiting message by appending one dot to CompilingText every half second and resetting
 * to the bare message once four dots would show.
 */
using UnityEngine.UI;
using UnityEngine;

namespace TalmeDor.GUIObjects.Submission
{
    public sealed class TestifyCompilingGUI : UnityEngine.MonoBehaviour
    {
        private float _startTime;

        public Text CompilingText;
        private string _connectionText = "Finalising Test Data, please wait";
        private float _timeInterval = 0.5f;

        private void Update()
        {
            // Unscaled time keeps the dots moving even while Time.timeScale is zero.
            if(Time.unscaledTime - _startTime > _timeInterval)
            {
                CompilingText.text += ".";
                _startTime = Time.unscaledTime;

                if(CompilingText.text.Equals(_connectionText + "...."))
                    CompilingText.text = _connectionText;
            }
        }
    }
}
