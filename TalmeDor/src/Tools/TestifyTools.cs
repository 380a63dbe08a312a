using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TalmeDor.Tools
{
    /// <summary>
    /// Logging, checks and string helpers shared by the kit.
    /// </summary>
    public static class TestifyTools
    {
        private const string _logPrefix = "Testify: ";

        public static void logMesssage(string message)
        {
            Debug.Log(_logPrefix + message);
        }

        public static void logWarning(string message)
        {
            Debug.LogWarning(_logPrefix + message);
        }

        public static void logError(string message)
        {
            Debug.LogError(_logPrefix + message);
        }

        /// <summary>
        /// Logs an error naming the owner and the position of every reference that is not set.
        /// </summary>
        public static void assertIfNull(string ownerName, params UnityEngine.Object[] objects)
        {
            for (int i = 0; i < objects.Length; i++)
            {
                if (objects[i] == null)
                {
                    logError(ownerName + ": reference " + i + " is not set");
                }
            }
        }

        /// <summary>
        /// Replaces every known merge tag in each Text below the object, inactive ones included,
        /// with its text for this platform. Tags the store does not know stay as written.
        /// </summary>
        public static void replaceAllMergeTagsUnderGameObject(GameObject root)
        {
            foreach (Text text in root.GetComponentsInChildren<Text>(true))
            {
                foreach (string tag in TestifyStringStore.getAllMergeTags())
                {
                    if (text.text.Contains(tag))
                    {
                        text.text = text.text.Replace(tag, TestifyStringStore.getStringForMergeTag(tag));
                    }
                }
            }
        }

        public static bool isValidEmail(string email)
        {
            return Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// Returns the text cut to at most maxLength characters.
        /// </summary>
        public static string getTrimmedString(string text, int maxLength)
        {
            if (text != null && text.Length > maxLength)
            {
                return text.Substring(0, maxLength);
            }
            return text;
        }

        public static void trimStringIfNecessary(ref string text, int maxLength)
        {
            text = getTrimmedString(text, maxLength);
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC, the time unit of every timestamp in a submission.
        /// </summary>
        public static long getTimeSinceEpochM()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
