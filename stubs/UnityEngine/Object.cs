// Stand-in for UnityEngine.Object (Unity cannot be had here): Unity's null semantics, Instantiate, Destroy, DontDestroyOnLoad, FindObjectOfType(s).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int id;
        internal bool destroyed;
        string _name = "";

        public virtual string name { get => _name; set => _name = value ?? ""; }
        public int GetInstanceID() => id == 0 ? id = ++nextId : id;
        /// <summary>
        /// Unity prints the full type name, as in "Cube (UnityEngine.GameObject)", while this stub
        /// prints only the short one, "Cube (GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (IsNull(a) && IsNull(b)) return true;
            return false;
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : (o == null && destroyed);
        public override int GetHashCode() => GetInstanceID();

        public static T Instantiate<T>(T original) where T : Object => (T)Serialization.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Serialization.Clone(original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Serialization.Clone(original, null, true, position, rotation);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Serialization.Clone(original, parent, true, position, rotation);

        public static void Destroy(Object obj) { if (obj) Host.QueueDestroy(obj); }
        public static void Destroy(Object obj, float t) { if (obj) Host.QueueDestroy(obj, Time.time + t); }

        /// <summary>
        /// For an object that is not a root, or a component on one, Unity only warns; this stub
        /// instead marks the root of its hierarchy.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var l = new List<T>();
            foreach (var go in Host.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) { l.Add(g); continue; }
                foreach (var c in go.components) if (c is T t) l.Add(t);
            }
            return l.ToArray();
        }
    }
}
