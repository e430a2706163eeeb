// Stand-in for UnityEngine's 2D physics (Unity cannot be had here): box and circle colliders in the x/y plane, Rigidbody2D
// moved each fixed step, Physics2D rays and circle casts (queries that start inside a collider hit it, as Unity's defaults do).
using System;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

    public class Collider2D : Behaviour
    {
        public Collider2D() { PhysicsWorld.Ensure(); }
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal bool Live => !destroyed && enabled && gameObject && gameObject.activeInHierarchy;
        internal virtual PhysicsShape WorldShape() => PhysicsShape.Box(Flat(transform.position), new Vector3(0f, 0f, PhysicsShape.FlatDepth));
        internal Vector3 Center() => Flat(transform.TransformPoint(offset));
        internal static Vector3 Flat(Vector3 v) => new Vector3(v.x, v.y, 0f);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override PhysicsShape WorldShape()
        {
            var t = transform; var s = t.lossyScale; var r = t.rotation;
            float hx = Math.Abs(size.x * s.x) * 0.5f, hy = Math.Abs(size.y * s.y) * 0.5f;
            Vector3 ax = r * Vector3.right, ay = r * Vector3.up;
            return PhysicsShape.Box(Center(), new Vector3(Math.Abs(ax.x) * hx + Math.Abs(ay.x) * hy, Math.Abs(ax.y) * hx + Math.Abs(ay.y) * hy, PhysicsShape.FlatDepth));
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override PhysicsShape WorldShape()
        {
            var s = transform.lossyScale;
            return PhysicsShape.Round(Center(), Center(), radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
        }
    }

    public class Rigidbody2D : Component
    {
        public Rigidbody2D() { PhysicsWorld.Ensure(); }
        public RigidbodyType2D bodyType { get; set; }
        /// <summary>
        /// Stored only: the step never reads it, and it splits fast moves into pieces for every
        /// dynamic body alike.
        /// </summary>
        public CollisionDetectionMode2D collisionDetectionMode { get; set; }
        public bool freezeRotation { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        [field: NonSerialized] public Vector2 velocity { get; set; }
        /// <summary>
        /// Contacts here change only linear velocity and there is no angular drag, so only the game
        /// changes this; each step turns the body by it in degrees per second unless rotation is
        /// frozen.
        /// </summary>
        [field: NonSerialized] public float angularVelocity { get; set; }
        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
        [NonSerialized] internal bool moveSet;
        [NonSerialized] internal Vector2 movePos;
        public void MovePosition(Vector2 p) { moveSet = true; movePos = p; }
        internal bool Active => !destroyed && gameObject && gameObject.activeInHierarchy;
    }

    public struct RaycastHit2D
    {
        internal Collider2D _collider;
        public Collider2D collider => _collider;
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public Transform transform { get { if (_collider == null) return null; var rb = _collider.attachedRigidbody; return rb != null ? rb.transform : _collider.transform; } }
        public static implicit operator bool(RaycastHit2D hit) => hit._collider != null;
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        static readonly Vector2 defaultGravity = new Vector2(0f, -9.81f);
        static Vector2 _gravity = defaultGravity;
        static Physics2D() { PhysicsWorld.Ensure(); }
        internal static void ResetGravity() => _gravity = defaultGravity;
        public static Vector2 gravity { get => _gravity; set => _gravity = value; }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => PhysicsWorld.Cast2D(origin, direction, 0f, distance, layerMask);
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => PhysicsWorld.Cast2D(origin, direction, radius, distance, layerMask);
    }
}
