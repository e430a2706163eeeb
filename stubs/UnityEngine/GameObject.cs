// Stand-in for UnityEngine.GameObject (Unity cannot be had here): components, active state, tag, layer, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset, dontDestroy;
        bool _activeSelf = true;
        Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Host.assetDepth > 0;
            _transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            _transform.gameObject = this;
            this.components.Add(_transform);
            Host.Register(this);
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here and any int as a layer, unlike Unity, which throws
        /// on a tag that is not defined and logs an error for a layer outside 0 to 31.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (!was && activeInHierarchy) Host.Activate(this);
            else if (was && !activeInHierarchy) Host.Deactivate(this);
        }

        internal void ReplaceTransform(Transform t)
        {
            var old = _transform;
            t.gameObject = this;
            t.CopyFrom(old);
            components[components.IndexOf(old)] = t;
            _transform = t;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        /// <summary>
        /// Only UnityEngine.UI types get a RectTransform added first; this stub honours neither
        /// [RequireComponent] nor [DisallowMultipleComponent], unlike Unity, which adds the
        /// required components and refuses a disallowed second one.
        /// </summary>
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (transform is RectTransform rt0) return rt0;
                var rt = new RectTransform();
                ReplaceTransform(rt);
                return rt;
            }
            if (type.Namespace == "UnityEngine.UI" && !(transform is RectTransform)) AddComponent(typeof(RectTransform));
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Serialization.FillDefaults(c);
            Host.OnComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default; }
        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => transform.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => transform.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            for (var t = transform; t != null; t = t.parent) any |= Messages.Send(t.gameObject, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
