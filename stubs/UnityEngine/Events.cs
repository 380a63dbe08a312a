// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent with persistent calls kept as data and runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // One call bound in a scene or prefab: the method named on the target, with a fixed argument or
    // (null argument) with the event's own argument if the method takes one.
    [Serializable]
    public partial class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
    }

    [Serializable]
    public abstract partial class UnityEventBase
    {
        public List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        // As in Unity, a call whose target is gone or whose method is not found is skipped.
        protected void InvokePersistent(bool hasDynamic, object dynamicArgument)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target == null || string.IsNullOrEmpty(call.methodName))
                    continue;
                bool withArgument = call.argument != null || hasDynamic;
                object argument = call.argument != null ? call.argument : dynamicArgument;
                MethodInfo method = FindMethod(call.target.GetType(), call.methodName, withArgument ? 1 : 0, argument);
                if (method == null && withArgument && call.argument == null)
                    method = FindMethod(call.target.GetType(), call.methodName, 0, null);
                if (method == null)
                    continue;
                object[] args = new object[method.GetParameters().Length];
                if (args.Length == 1)
                {
                    Type parameterType = method.GetParameters()[0].ParameterType;
                    args[0] = argument == null || parameterType.IsInstanceOfType(argument) ? argument : Convert.ChangeType(argument, parameterType);
                }
                method.Invoke(call.target, args);
            }
        }

        static MethodInfo FindMethod(Type type, string name, int parameterCount, object argument)
        {
            for (; type != null; type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != name)
                        continue;
                    ParameterInfo[] parameters = method.GetParameters();
                    if (parameters.Length != parameterCount)
                        continue;
                    if (parameterCount == 0 || argument == null || parameters[0].ParameterType.IsInstanceOfType(argument)
                        || (argument is IConvertible && typeof(IConvertible).IsAssignableFrom(parameters[0].ParameterType)))
                        return method;
                }
            }
            return null;
        }
    }

    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> listeners;

        public void AddListener(UnityAction call)
        {
            (listeners ??= new List<UnityAction>()).Add(call);
        }

        public void Invoke()
        {
            InvokePersistent(false, null);
            if (listeners != null)
                foreach (UnityAction call in listeners.ToArray())
                    call();
        }
    }

    [Serializable]
    public partial class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> listeners;

        public void AddListener(UnityAction<T0> call)
        {
            (listeners ??= new List<UnityAction<T0>>()).Add(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(true, arg0);
            if (listeners != null)
                foreach (UnityAction<T0> call in listeners.ToArray())
                    call(arg0);
        }
    }
}
