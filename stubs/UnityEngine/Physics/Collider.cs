// Stand-in for UnityEngine's 3D colliders (Unity cannot be had here): box, sphere and capsule as plain shapes in world space; wheel as a type only.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool _enabled = true;
        public Collider() { PhysicsWorld.Ensure(); }
        public bool isTrigger { get; set; }
        public bool enabled { get => _enabled; set => _enabled = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal bool Live => !destroyed && _enabled && gameObject && gameObject.activeInHierarchy;
        internal virtual PhysicsShape WorldShape() => PhysicsShape.Box(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        // The box turned by the transform, enclosed in an axis-aligned box (exact for right-angle turns).
        internal override PhysicsShape WorldShape()
        {
            var t = transform; var s = t.lossyScale; var r = t.rotation;
            var h = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
            Vector3 ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward;
            var e = new Vector3(Math.Abs(ax.x) * h.x + Math.Abs(ay.x) * h.y + Math.Abs(az.x) * h.z,
                                Math.Abs(ax.y) * h.x + Math.Abs(ay.y) * h.y + Math.Abs(az.y) * h.z,
                                Math.Abs(ax.z) * h.x + Math.Abs(ay.z) * h.y + Math.Abs(az.z) * h.z);
            return PhysicsShape.Box(t.TransformPoint(center), e);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override PhysicsShape WorldShape()
        {
            var s = transform.lossyScale;
            return PhysicsShape.Round(transform.TransformPoint(center), transform.TransformPoint(center), radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override PhysicsShape WorldShape()
        {
            var t = transform; var s = t.lossyScale;
            float sa = Math.Abs(direction == 0 ? s.x : direction == 1 ? s.y : s.z);
            float sr = direction == 0 ? Math.Max(Math.Abs(s.y), Math.Abs(s.z)) : direction == 1 ? Math.Max(Math.Abs(s.x), Math.Abs(s.z)) : Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            float r = radius * sr, half = Math.Max(0f, height * sa * 0.5f - r);
            var axis = t.rotation * (direction == 0 ? Vector3.right : direction == 1 ? Vector3.up : Vector3.forward);
            var c = t.TransformPoint(center);
            return PhysicsShape.Round(c - axis * half, c + axis * half, r);
        }
    }

    /// <summary>
    /// Has none of Unity's wheel members, and PhysicsWorld leaves it out of both the queries and
    /// the step, so it never collides, triggers or gets hit.
    /// </summary>
    public class WheelCollider : Collider { }
}
