// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent with persistent calls kept as data.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    // One call bound in a scene or prefab: the method named on the target, with its fixed argument if any.
    [Serializable]
    public partial class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
    }

    [Serializable]
    public partial class UnityEvent
    {
        public List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        // As in Unity, a call whose target is gone is skipped.
        public void Invoke()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
                if (call.target != null)
                    Engine.Call(call.target, call.methodName, call.argument, false);
        }
    }
}
