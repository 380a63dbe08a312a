/*
 * Recording client that records nothing: it stores the bridge and answers start and stop requests
 * at once with fixed results.
 */
using UnityEngine;
using System.Collections;
using TalmeDor.SessionClasses;

namespace TalmeDor.ScreenRecording
{
    public class TestifySandboxRecordingBridge : MonoBehaviour, ITestifyRecordingClient
	{
        TSRBridge _bridge;

        public IEnumerator initRoutine(TSRBridge bridge, TalmeDor.Dependencies.TestifyDependencyResultDel callback)
        {
            init(bridge);
            yield return null;
        }

		public void init(TSRBridge bridge)
		{
            _bridge = bridge;
		}

        /// <summary>
        /// Needs init or initRoutine to have set _bridge first, because start and stop both call
        /// it.
        /// </summary>
        public void startRecording(bool useMicrophone)
		{
            _bridge.recordingStarted(true, true);
		}

        public void stopRecording(bool shouldSave)
		{
            _bridge.recordingComplete(false, string.Empty);
		}

	}
}
