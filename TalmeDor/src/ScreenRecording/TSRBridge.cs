/*
 * Provides a process-wide screen recording facade. Static methods create one TSRBridge GameObject
 * on demand, keep it across scene loads, and forward start and stop requests to a recording client
 * component chosen by operating mode and platform. The bridge tracks whether a recording is in
 * progress and its RecordingStates value. It raises static events when recordingStarted and
 * recordingComplete receive results. A client is assigned through initImmediate,
 * waitForBridgeSetup, or any static call that requires one.
 */
using TalmeDor.Dependencies;
using System;
using System.Collections;
using UnityEngine;

namespace TalmeDor.ScreenRecording
{
    public sealed class TSRBridge : MonoBehaviour, ITestifyDependency
    {
        /// <summary>
        /// Starts as Idle and becomes Initialising in startRecording. recordingStarted moves it to
        /// Running or Failed, and recordingComplete moves it to Saved or NotSaved.
        /// </summary>
        public enum RecordingStates { Idle, Initialising, Running, Failed, Saved, NotSaved };
        
        private RecordingStates _recordingState = RecordingStates.Idle;
        /// <summary>
        /// Set in startRecording and cleared only by a failed start or by recordingComplete; it
        /// blocks a second start while one is pending.
        /// </summary>
        private bool _isRecording;
        private bool _hasMicPermission = false;
        private ITestifyRecordingClient _recordingClient;
        
        /// <summary>
        /// The single bridge used by every static method, created lazily in getSharedInstance.
        /// </summary>
        private static TSRBridge _sharedInstance;

        public delegate void RecordingCompleteDel(bool isSuccessful, string outputFilepath);
        public delegate void RecordingStartedDel(bool isSuccessful, bool hasMicrophonePermission);
        public static event RecordingCompleteDel RecordingCompleteEvent;
        public static event RecordingStartedDel RecordingStartedEvent;

        public void initImmediate(TestifyDependencyResultDel callback)
        {
            TSRBridge bridge = getSharedInstance(true);
            callback(bridge != null, (bridge != null) ? null : "Failed to load");
        }

        public IEnumerator initWithWait(TestifyDependencyResultDel callback)
        {
            // Unlike initImmediate, this finishes only after the client's initRoutine coroutine
            // does.
            yield return StartCoroutine(setupClientRoutine(callback));
        }

        public string getDependencyDescriptionText()
        {
            return "Screen Recording software";
        }

        #region Public Static Methods

        public static string getBridgeDependencyDescriptionText()
        {
            return getSharedInstance().getDependencyDescriptionText();
        }

        public static IEnumerator waitForBridgeSetup(TestifyDependencyResultDel callback)
        {
            TSRBridge bridge = getSharedInstance();
            // The coroutine runs on the bridge's own GameObject, which survives scene loads.
            yield return bridge.StartCoroutine(bridge.initWithWait(callback));
        }

        /// <summary>
        /// Returns the (hopefully) single instance of this class.
        /// </summary>
        /// <param name="requireClient">True if this method has to be sure it initialised the client</param>
        private static TSRBridge getSharedInstance(bool requireClient = false)
        {
            // An existing bridge without a client gets one only when requireClient is true; plain
            // queries such as isRecording leave it without a client.
            if (_sharedInstance != null && _sharedInstance._recordingClient == null && requireClient)
            {
                _sharedInstance.setupClient();
            }
            if (_sharedInstance == null)
            {
                // Passing typeof(TSRBridge) attaches the component at creation, so GetComponent
                // below finds it.
                GameObject go = new GameObject("TSRBridge", typeof(TSRBridge));
                DontDestroyOnLoad(go);
                _sharedInstance = go.GetComponent<TSRBridge>();

                if (requireClient)
                {
                    _sharedInstance.setupClient();
                }
            }

            return _sharedInstance;
        }

        private IEnumerator setupClientRoutine(TestifyDependencyResultDel callback)
        {
            assignRecordingClient();
            yield return StartCoroutine(_recordingClient.initRoutine(this, callback));
        }

        private void setupClient()
        {
            assignRecordingClient();
            // Synchronous counterpart of setupClientRoutine; no result callback is involved.
            _recordingClient.init(this);
        }

        private void assignRecordingClient()
        {
            // Sandbox mode wins over platform. Outside it, Windows, macOS and Linux players get
            // the desktop client, and every other platform, including editors, Android and iOS,
            // gets the mobile client.
            if (Testify.getOpMode() == Testify.TestifyOpModes.Sandbox)
            {
                _recordingClient = gameObject.AddComponent<TestifySandboxRecordingBridge>();
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.LinuxPlayer)
            {
                _recordingClient = gameObject.AddComponent<TestifyDesktopRecordingBridge>();
            }
            else
            {
                _recordingClient = gameObject.AddComponent<TestifyMobileRecordingBridge>();
            }
        }

        /// <summary>
        /// Start recording the screen. Optionally start recording the microphone too.
        /// </summary>
        public static void startRecording(bool useMicrophone)
        {
            // Requiring a client means a call made before any init still creates and initialises
            // one.
            TSRBridge bridge = getSharedInstance(true);
            if (!bridge._isRecording)
            {
                bridge._isRecording = true;
                // Stays Initialising until recordingStarted reports back.
                bridge._recordingState = RecordingStates.Initialising;
                _sharedInstance._recordingClient.startRecording(useMicrophone);
            }
            else
            {
                Debug.LogWarning("Testify Screen Recorder: Cannot start recording - recording already in progress");
            }
        }

        /// <summary>
        /// Stop a recording, and decide whether or not to save its files
        /// </summary>
        public static void stopRecording(bool shouldSave)
        {
            TSRBridge bridge = getSharedInstance(true);
            if (bridge._isRecording)
            {
                // _isRecording stays true here; it is cleared later in recordingComplete, so a
                // repeat call before then still reaches the client.
                _sharedInstance._recordingClient.stopRecording(shouldSave);
            }
            else
            {
                Debug.LogWarning("Testify Screen Recorder: Cannot stop recording - no recording in progress");
            }
        }

        public static bool isRecording()
        {
            // Does not require a client, so a query before init creates the bridge without one.
            return getSharedInstance()._isRecording;
        }

        public static bool isRecordingMic()
        {
            return getSharedInstance()._hasMicPermission;
        }

        public static RecordingStates getActiveState()
        {
            return getSharedInstance().getRecordingState();
        }
        #endregion

        #region Public methods
        public void recordingStarted(bool success, bool isRecordingMic)
        {
            // The microphone flag is updated even when the start failed.
            _hasMicPermission = isRecordingMic;
            if (!success)
            {
                _recordingState = RecordingStates.Failed;
                // Clearing the flag on failure lets startRecording be called again.
                _isRecording = false;
            }
            else
            {
                _recordingState = RecordingStates.Running;
            }

            if (RecordingStartedEvent != null)
            {
                RecordingStartedEvent(success, _hasMicPermission);
            }
        }
        
        public void recordingComplete(bool success, string videoURL)
        {
            // A reported success with an empty path is downgraded: (true, "") sets NotSaved and
            // raises the event with false.
            if (success && !String.IsNullOrEmpty(videoURL))
            {
                _recordingState = RecordingStates.Saved;
            }
            else
            {
                success = false;
                _recordingState = RecordingStates.NotSaved;
            }

            _isRecording = false;

            if (RecordingCompleteEvent != null)
            {
                RecordingCompleteEvent(success, videoURL);
            }
        }
        public RecordingStates getRecordingState()
        {
            return _recordingState;
        }
        #endregion
    }
}
