/*
 * Keeps the identity of the running test (company, game, test and API key) together with switches
 * for in-game prompts, splash, screen recording and GUI. init fills in the identity and sets
 * IsSet, which isValid reports. The two append and assign methods then copy that identity into an
 * upload's submission JSON and video metadata, so init must run before either of them.
 */
using UnityEngine;
using TalmeDor.Dependencies;
using TalmeDor.Tools;
using TalmeDor.TestifyDataObjects;
using TalmeDor.SessionClasses;
using System;
using TalmeDor.SimpleJSON;

namespace TalmeDor.EditorScripts
{
    [System.Serializable]
    public sealed class TestifyTestSettings
    {
        [HideInInspector]
        public TestifyCompany company;
        [HideInInspector]
        public TestifyGame game;
        [HideInInspector]
        public TestifyTest Test;

        [HideInInspector]
        public string APIKey;

        [HideInInspector]
        public bool IsInjected;

        [HideInInspector]
        public bool AllowIngameFeedback;

        /// <summary>
        /// Only init sets this to true; nothing shown clears it.
        /// </summary>
        [HideInInspector]
        public bool IsSet = false;

        [HideInInspector]
        public bool ShowMailingListPrompt = true;

        [HideInInspector]
        public bool ShowUserSurveyPanel = true;

        [HideInInspector]
        public bool AutoShowSplash = true;

        [HideInInspector]
        public bool AllowScreenRecording = true;

        [HideInInspector]
        public bool ShowIngameGUI = true;

        void OnEnable()
        {
        }

        public bool isValid()
        {
            return IsSet;
        }

        public void init(TestifyCompany company, string apiKey, TestifyTest test)
        {
            this.APIKey = apiKey;
            this.Test = test;
            this.IsSet = true;
            this.company = company;
        }

        /// <summary>
        /// Appends test info to submisioness JSON.
        /// </summary>
        /// <param name="jsonObject">Json object.</param>
        public void appendTestInfoToSubmisionJSON(JSONClass jsonObject)
        {
            // Reads company.id and Test.Id, so both must be non-null; SimpleJSON creates the
            // nested company, game and test objects on assignment.
            jsonObject["company"]["id"] = company.id.ToString();
            jsonObject["game"]["api_key"] = APIKey;
            jsonObject["test"]["id"] = Test.Id.ToString();
        }

        /// <summary>
        /// Assigns the test info to video meta.
        /// </summary>
        /// <param name="videoMeta">Video meta.</param>
        public void assignTestInfoToVideoMeta(VideoPODO videoMeta)
        {
            // Only the API key is copied; the session ID reaches the video later through
            // VideoPODO.setVideoDataForTestSession.
            videoMeta.APIKey = APIKey;
        }
    }
}
