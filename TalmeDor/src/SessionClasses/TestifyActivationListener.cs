using UnityEngine;

namespace TalmeDor.SessionClasses
{
    /// <summary>
    /// Raises ShakeActivationEvent when the device is shaken, when Ctrl+T is held, or when a flag
    /// forces it, with a cooldown between activations.
    /// </summary>
    public class TestifyActivationListener : MonoBehaviour
    {
        public delegate void ShakeActivatedDel();

        public static event ShakeActivatedDel ShakeActivationEvent;
        public bool EditorSimulate = false;

        public float AccelerometerUpdateInterval = 1.0f / 60.0f;      //The accelerometer update interval
        public float LowPassKernelWidthInSeconds = 1.0f;      //The low pass filter's cutoff frequency
        public float ShakeAccelerationThreshold = 2.0f; //The tilt sensitivity. I take it to be squared, to check against sqrMagnitude
        public float ShakeCooldown = 1.5f;

        public static bool IsEnabled = true;
        public  static bool ForceSimulateShake = false;

        private float _lowPassFilterFactor;            //Tweakable
        private Vector3 _lowPassValue = Vector3.zero;  //Global low-pass value
        private Vector3 _acceleration;                 //Current acceleration recorded by the device's accelerometer
        private Vector3 _deltaAcceleration;
        
        private float _shakeTime = 0;

        private void Awake()
        {
            // Lerp weight per frame. The defaults give 1/60 divided by 1 second, about 0.0167, so
            // the filtered value follows slow changes such as tilt.
            _lowPassFilterFactor = AccelerometerUpdateInterval / LowPassKernelWidthInSeconds;
            // Squared once here so it can be compared with sqrMagnitude. A threshold of 2 becomes
            // 4, and any later change to the field must already be squared.
            ShakeAccelerationThreshold *= ShakeAccelerationThreshold;
            // Seeding the filter with the current reading keeps the first frames from counting as
            // a jump away from zero.
            _lowPassValue = Input.acceleration; //Streaming data from accelerometer
        }

        private void Update()
        {
            _acceleration = Input.acceleration;

            _lowPassValue = Vector3.Lerp(_lowPassValue, _acceleration, _lowPassFilterFactor);

            // Acceleration minus its low-pass average leaves only sudden movement, which is what
            // counts as a shake.
            _deltaAcceleration = (_acceleration - _lowPassValue);


            //Keyboard test - in theory it will work on mobile devices, but that doesn't seem wise

            // CTRL + T
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                if (Input.GetKey(KeyCode.T))
                {
                    // The key combination only counts after the cooldown, and it fires through the
                    // same gesture check as a shake.
                    if (_shakeTime > ShakeCooldown)
                    {
                        ForceSimulateShake = true;
                    }
                }
            }

            // While disabled the cooldown timer does not advance and no gesture is checked, but a
            // forced flag stays set until the listener is enabled again.
            if (IsEnabled)
            {
                //Paused
                if (_shakeTime < ShakeCooldown)
                {
                    // Unscaled time keeps the cooldown running while the game is paused with a
                    // timescale of zero.
                    _shakeTime += Time.unscaledDeltaTime;
                }

                else
                {
                    checkForGesture();
                }   
            }
        }

        private void checkForGesture()
        {
            if (_deltaAcceleration.sqrMagnitude >= ShakeAccelerationThreshold || EditorSimulate || ForceSimulateShake)
            {
                // Both simulation flags are cleared so that one request gives exactly one
                // activation.
                EditorSimulate = false;
                ForceSimulateShake = false;

                if (ShakeActivationEvent != null)
                {
                    ShakeActivationEvent();
                }

                // Resetting the timer starts a new cooldown of ShakeCooldown seconds before the
                // next activation.
                _shakeTime = 0;
            }
        }
    }
}
