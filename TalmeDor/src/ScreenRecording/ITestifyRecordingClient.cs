/*
 * Contract for a screen-recording client that is bound to a TSRBridge by init or initRoutine and
 * then driven through start and stop recording calls.
 */
using UnityEngine;
using System.Collections;
using TalmeDor.SessionClasses;

namespace TalmeDor.ScreenRecording
{
    public interface ITestifyRecordingClient
	{
        void init(TSRBridge bridge);

        IEnumerator initRoutine( TSRBridge bridge, TalmeDor.Dependencies.TestifyDependencyResultDel callback );

        void startRecording(bool useMicrophone);

        void stopRecording(bool shouldSave);

    }

}
