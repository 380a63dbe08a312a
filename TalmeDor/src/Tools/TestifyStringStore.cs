/*
 * Maps merge tags, written as |*NAME*| by createTag, to user-facing text in a mobile and a desktop
 * variant, and resolves a tag to the variant for the running platform. The table is built once,
 * when the static class initialises. getAllMergeTags exposes its keys so callers can find the tags
 * to replace, and getStringForMergeTag returns the text for one tag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalmeDor.Tools
{
    public static class TestifyStringStore
    {
        private const string _mobileKey = "mobile";
        private const string _desktopKey = "desktop";

        /// <summary>
        /// Outer keys are the wrapped tags and inner keys are the two platform keys. Each entry
        /// defines both variants, so a lookup only misses for an unknown tag.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> _strings = new Dictionary<string, Dictionary<string, string>>()
        {
            {
                createTag("ACTIVATE_SHORT"),
                new Dictionary<string, string>()
                {
                    { _mobileKey, "Shake" },
                    { _desktopKey, "CTRL+T" }
                }
            },

            {
                createTag("ACTIVATE_LONG"),
                new Dictionary<string, string>()
                {
                    { _mobileKey, "Shake your device" },
                    { _desktopKey, "Press CTRL+T" }
                }
            },

            {
                createTag("ACTIVATE_BOLD_PRE"),
                new Dictionary<string, string>()
                {
                    { _mobileKey, "Shake" },
                    { _desktopKey, "Press CTRL+T" }
                }
            },

            {
                createTag("ACTIVATE_BOLD_POST"),
                new Dictionary<string, string>()
                {
                    { _mobileKey, "your device" },
                    { _desktopKey, "" }
                }
            },
            {
                createTag("ALLOW_RECORDING"),
                new Dictionary<string, string>()
                {
                    { _mobileKey, "ALLOW screen and microphone recording access when asked" },
                    { _desktopKey, "Do not close any of the Recording Programs started with Testify" }
                }
            }
        };

        /// <summary>
        /// Returns the dictionary's live key collection rather than a copy, so callers see the
        /// wrapped form of every tag.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>>.KeyCollection getAllMergeTags()
        {
            return _strings.Keys;
        }

        public static string getStringForMergeTag(string tag)
        {
            // Mobile is the default, so any platform missing from the switch gets mobile text.
            string platformKey = _mobileKey;
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                case RuntimePlatform.IPhonePlayer:
                    platformKey = _mobileKey;
                    break;

                // The macOS and Windows editors are grouped with desktop players, so editor runs
                // show the keyboard wording.
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXWebPlayer:
                case RuntimePlatform.OSXDashboardPlayer:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsWebPlayer:
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.LinuxPlayer:
                    platformKey = _desktopKey;
                    break;
            }

            Dictionary<string, string> stringsForTag;
            string result;
            // Lookups need the full wrapped tag. For example, "|*ACTIVATE_SHORT*|" on Android
            // returns "Shake", while a bare "ACTIVATE_SHORT" misses.
            if (_strings.TryGetValue(tag, out stringsForTag) && stringsForTag.TryGetValue(platformKey, out result))
            {
                return result;
            }
            else
            {
                TestifyTools.logWarning("Couldn't find merge tag for " + tag + " on platform " + Application.platform);
                // On a miss, the tag itself is returned, so replacing it in a text leaves that
                // text unchanged.
                return tag;
            }
        }

        private static string createTag(string action)
        {
            // For example, "ALLOW_RECORDING" becomes "|*ALLOW_RECORDING*|".
            return "|*" + action + "*|";
        }
    }
}
