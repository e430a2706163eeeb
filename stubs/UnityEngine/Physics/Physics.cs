// Stand-in for UnityEngine's Physics, RaycastHit, Collision and ContactPoint (Unity cannot be had here): rays, lines, sphere casts and overlaps against the
// live colliders, nearest hit first, filtered by layer mask; triggers are hit too (Unity's queriesHitTriggers default).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's RaycastHit also carries triangleIndex, textureCoord, barycentricCoordinate and
    /// lightmapCoord, none of which this stub has.
    /// </summary>
    public struct RaycastHit
    {
        internal Collider _collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => _collider;
        public Rigidbody rigidbody => _collider != null ? _collider.attachedRigidbody : null;
        public Transform transform { get { if (_collider == null) return null; var rb = rigidbody; return rb != null ? rb.transform : _collider.transform; } }
    }

    /// <summary>
    /// Unity's ContactPoint also gives thisCollider, otherCollider and separation, which this stub
    /// lacks.
    /// </summary>
    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal) { this.point = point; this.normal = normal; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    public class Collision
    {
        internal Collision(Collider other, ContactPoint[] contacts, Vector3 relativeVelocity)
        {
            collider = other; this.contacts = contacts; this.relativeVelocity = relativeVelocity;
        }
        public Collider collider { get; }
        public ContactPoint[] contacts { get; }
        public Vector3 relativeVelocity { get; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform { get { var rb = rigidbody; return rb != null ? rb.transform : collider != null ? collider.transform : null; } }
        public GameObject gameObject => transform != null ? transform.gameObject : null;
    }

    /// <summary>
    /// Only part of Unity's Physics is here. No query takes a QueryTriggerInteraction argument, so
    /// triggers cannot be left out per call. RaycastAll, OverlapBox and the box and capsule casts
    /// are absent.
    /// </summary>
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        static readonly Vector3 defaultGravity = new Vector3(0f, -9.81f, 0f);
        static Vector3 _gravity = defaultGravity;
        static Physics() { PhysicsWorld.Ensure(); }
        internal static void ResetGravity() => _gravity = defaultGravity;
        public static Vector3 gravity { get => _gravity; set => _gravity = value; }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => PhysicsWorld.Cast(origin, direction, 0f, maxDistance, layerMask, out hitInfo);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => PhysicsWorld.Cast(origin, direction, 0f, maxDistance, layerMask, out _);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) => Linecast(start, end, out _, layerMask);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            var d = end - start;
            return PhysicsWorld.Cast(start, d, 0f, d.magnitude, layerMask, out hitInfo);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => PhysicsWorld.Cast(origin, direction, radius, maxDistance, layerMask, out hitInfo);

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => PhysicsWorld.CastAll(origin, direction, radius, maxDistance, layerMask).ToArray();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var l = new List<Collider>();
            var s = PhysicsShape.Round(position, position, radius);
            foreach (var (c, sh) in PhysicsWorld.Colliders(layerMask))
                if (PhysicsShape.Separation(s, sh, false, out _, out _) <= 0f) l.Add(c);
            return l.ToArray();
        }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers) => OverlapSphere(position, radius, layerMask).Length > 0;
    }
}
