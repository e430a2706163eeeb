// Stand-in for UnityEngine.Transform and RectTransform (Unity cannot be had here): the hierarchy with world and local position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        internal void CopyFrom(Transform o)
        {
            localPosition = o.localPosition; localRotation = o.localRotation; localScale = o.localScale;
            _parent = o._parent;
            if (_parent != null) _parent.children[_parent.children.IndexOf(o)] = this;
            children.AddRange(o.children);
            foreach (var c in children) c._parent = this;
        }

        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform root { get { var t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (p != null && p.gameObject.isAsset) gameObject.isAsset = true;
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                var ps = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool now = gameObject.activeInHierarchy;
            if (!was && now) Host.Activate(gameObject); else if (was && !now) Host.Deactivate(gameObject);
        }
        static float Div(float a, float b) => b == 0 ? a : a / b;

        public void SetAsFirstSibling() { if (_parent != null) { _parent.children.Remove(this); _parent.children.Insert(0, this); } }
        public void SetAsLastSibling() { if (_parent != null) { _parent.children.Remove(this); _parent.children.Add(this); } }
        public void SetSiblingIndex(int i) { if (_parent != null) { _parent.children.Remove(this); _parent.children.Insert(Mathf.Clamp(i, 0, _parent.children.Count), this); } }
        public int GetSiblingIndex() => _parent != null ? _parent.children.IndexOf(this) : 0;

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale; var v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Vector3 TransformVector(Vector3 v) => rotation * Vector3.Scale(lossyScale, v);
        public Vector3 InverseTransformVector(Vector3 v)
        {
            var s = lossyScale; var r = Quaternion.Inverse(rotation) * v;
            return new Vector3(Div(r.x, s.x), Div(r.y, s.y), Div(r.z, s.z));
        }

        public void Translate(Vector3 t, Space relativeTo = Space.Self) => position += relativeTo == Space.Self ? rotation * t : t;
        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) => Rotate(Quaternion.Euler(eulers), relativeTo);
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) => Rotate(Quaternion.AngleAxis(angle, axis), relativeTo);
        void Rotate(Quaternion q, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }
        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition) { var d = worldPosition - position; if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d); }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children) if (c.gameObject.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t._parent) if (t == p) return true; return false; }

        /// <summary>
        /// Inactive children are skipped as in Unity, but this object's own components are returned
        /// even when it is inactive; Unity returns a component only from an active object.
        /// </summary>
        public new T GetComponentInChildren<T>()
        {
            foreach (var c in gameObject.components) if (c is T t) return t;
            foreach (var ch in children)
            {
                if (!ch.gameObject.activeSelf) continue;
                var r = ch.GetComponentInChildren<T>();
                if (r != null && !(r is Object o && !o)) return r;
            }
            return default;
        }
        public new T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public new T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Collect(l, includeInactive);
            return l.ToArray();
        }
        /// <summary>
        /// Unlike Unity, which leaves out inactive objects when includeInactive is false, this
        /// object's own components are added even when it is inactive; only inactive children and
        /// everything below them are skipped.
        /// </summary>
        void Collect<T>(List<T> l, bool inactive)
        {
            foreach (var c in gameObject.components) if (c is T t) l.Add(t);
            foreach (var ch in children) if (inactive || ch.gameObject.activeSelf) ch.Collect(l, inactive);
        }
        /// <summary>
        /// Activity is not checked here: inactive objects up the chain are searched too, while
        /// Unity by default finds components only on active objects.
        /// </summary>
        public new T GetComponentInParent<T>()
        {
            for (var t = this; t != null; t = t._parent)
                foreach (var c in t.gameObject.components) if (c is T r) return r;
            return default;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
    }
}
