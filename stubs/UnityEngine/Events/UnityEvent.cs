// Stand-in for UnityEngine.Events (Unity cannot be had here): UnityAction, UnityEvent, UnityEvent<T0>, with the inspector's
// persistent calls (target + method name, called by name) kept as serialized data and runtime listeners that are not.
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // One call wired in the inspector: a method of the target, found by name; a set argument, or else the event's own.
    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        // Not Unity API: what the inspector does when a call is wired, for the host's scene and prefab builders.
        public void AddPersistentListener(Object target, string methodName, object argument = null)
            => m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });

        public abstract void RemoveAllListeners();

        protected void InvokePersistent(object arg)
        {
            foreach (var c in m_PersistentCalls.ToArray())
                if (c.target && !string.IsNullOrEmpty(c.methodName)) Messages.Call(c.target, c.methodName, c.argument ?? arg);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public override void RemoveAllListeners() => calls.Clear();
        public void Invoke()
        {
            InvokePersistent(null);
            foreach (var c in calls.ToArray()) c?.Invoke();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public override void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (var c in calls.ToArray()) c?.Invoke(arg0);
        }
    }
}
