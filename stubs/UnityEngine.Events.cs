// Stand-in for UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction), written for this project.
// An event holds persistent calls, as the scene or prefab file sets them in the inspector (copied by
// Instantiate with their targets pointed at the copy), and runtime listeners added by code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
        public bool hasArgument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();

        public int GetPersistentEventCount() { return persistentCalls.Count; }

        /// <summary>What the inspector does: a call to a public method of a scene object, with or without a fixed argument.</summary>
        public void AddPersistentCall(Object target, string methodName, params object[] argument)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument.FirstOrDefault(), hasArgument = argument.Length > 0 });
        }

        protected void InvokePersistent(object[] dynamicArgs)
        {
            foreach (PersistentCall call in persistentCalls.ToList())
            {
                if (!call.target) continue;
                object[] args = call.hasArgument ? new[] { call.argument } : dynamicArgs;
                MethodInfo method = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(m => m.Name == call.methodName && m.GetParameters().Length == args.Length);
                if (method == null) { Debug.LogError("No method " + call.methodName + " on " + call.target); continue; }
                try { method.Invoke(call.target, args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction call in listeners.ToList()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> call in listeners.ToList()) call(arg0);
        }
    }
}
