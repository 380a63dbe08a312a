/*
 * Bridges a native mobile screen recorder to a TSRBridge. init instantiates the
 * TSRMobileClientRuntime prefab under the bridge's transform and keeps the bridge, start and stop
 * requests go out through BroadcastMessage, and the native side's JSON results come back through
 * the two callbacks, which report to the stored bridge. init must therefore run before any
 * callback arrives.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TalmeDor.Dependencies;
using TalmeDor.Tools;
using TalmeDor.SimpleJSON;

namespace TalmeDor.ScreenRecording
{
    public class TestifyMobileRecordingBridge : MonoBehaviour, ITestifyRecordingClient
    {
        private TSRBridge _bridge;

        public IEnumerator initRoutine(TSRBridge bridge, TestifyDependencyResultDel callback)
        {
            this.init(bridge);

            yield return null;
        }

        public void init(TSRBridge bridge)
        {
            // The prefab must exist under a Resources folder; if Load finds nothing, Instantiate
            // gets null and throws.
            GameObject nativeBridge = Instantiate(Resources.Load("TSRMobileClientRuntime")) as GameObject;
            nativeBridge.transform.SetParent(bridge.transform);

            this._bridge = bridge;
        }

        void Start()
        {
        }

        void Update()
        {
        }

        public void startRecording(bool useMicrophone)
        {
            // BroadcastMessage reaches only this GameObject and its children, so a receiver of
            // BridgeStartRecording must sit in that hierarchy.
            BroadcastMessage("BridgeStartRecording", useMicrophone);
        }

        public void stopRecording(bool shouldSave)
        {
            BroadcastMessage("BridgeStopRecording", shouldSave);
        }

        void recordingStartedCallback(string result)
        {
            bool valid, isMicActive;
            JSONNode node;
            node = TalmeDor.SimpleJSON.JSON.Parse(result);
            valid = node["success"].AsBool;
            isMicActive = node["isrecordingMic"].AsBool;

            this._bridge.recordingStarted(valid, isMicActive);
        }
        void recordingCompleteCallback(string result)
        {
            string path = string.Empty;
            bool valid = false;
            JSONNode node;
            node = TalmeDor.SimpleJSON.JSON.Parse(result);

            // Success is honored only in iOS and Android players; in the editor or on other
            // platforms the recording is always reported as failed with an empty path.
            if(!Application.isEditor)
            {
                if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
                {
                    valid = node["success"].AsBool;
                }
            }

            if(valid)
            {
                if(!string.IsNullOrEmpty(node["outputtedFile"]))
                {
                    path = node["outputtedFile"];

                    if (Application.platform == RuntimePlatform.IPhonePlayer && !Application.isEditor)
                    {
                        // Keeps everything after "Documents", so "/var/.../Documents/rec.mp4"
                        // becomes "/rec.mp4"; VideoPODO.getFileURLOnDevice later prefixes
                        // persistentDataPath to it. A path without "Documents" gives an empty
                        // match.
                        Match match = Regex.Match(path, @"(?<=Documents)(.*)");
                        path = match.Value;
                    }
                }
                else
                {
                    path = null;
                }
            }

            this._bridge.recordingComplete(valid, path);
        }
    }
}
