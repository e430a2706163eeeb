// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity cannot be had here): lookups, messages, enabled, coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal bool awoken, enableFired, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject ? gameObject.name : base.name; set { if (gameObject) gameObject.name = value; } }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        /// <summary>
        /// This stub compares the tag strings only, unlike Unity, whose CompareTag logs an error
        /// when the tag is not defined in the tag manager.
        /// </summary>
        public bool CompareTag(string t) => gameObject.tag == t;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObject.SendMessage(methodName, value, options);
        public void SendMessageUpwards(string methodName, SendMessageOptions options) => gameObject.SendMessageUpwards(methodName, null, options);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.SendMessageUpwards(methodName, value, options);
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (gameObject && gameObject.activeInHierarchy && awoken) { if (value) Host.Enable(this); else Host.Disable(this); }
            }
        }
        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var e = Messages.Call(this, methodName, value) as IEnumerator;
            if (e == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return Coroutines.Start(this, e, methodName);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in coroutines.ToArray()) if (c.root == routine) c.Stop(); }
        public void StopCoroutine(string methodName) { foreach (var c in coroutines.ToArray()) if (c.methodName == methodName) c.Stop(); }
        public void StopAllCoroutines() { foreach (var c in coroutines.ToArray()) c.Stop(); }
    }
}
