/*
 * Holds five editor preference flags as a ScriptableObject, all hidden from the Inspector; both
 * sandbox flags start enabled, and the update, out-of-date and secure-play flags start disabled.
 */
using TalmeDor.Tools;
using TalmeDor.Dependencies;
using UnityEngine;

namespace TalmeDor.EditorScripts
{
    public sealed class TestifyEditorPreferences : ScriptableObject
    {
        [HideInInspector]
        public bool needsCriticalUpdate = false;

        [HideInInspector]
        public bool isOutOfDate = false;

        [HideInInspector]
        public bool securePlayEnabled = false;

        [HideInInspector]
        public bool editorSandboxEnabled = true;

        [HideInInspector]
        public bool deviceSandboxEnabled = true;
    }
}
