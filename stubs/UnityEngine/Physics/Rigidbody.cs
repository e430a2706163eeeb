// Stand-in for UnityEngine's Rigidbody (Unity cannot be had here): a plain body that PhysicsWorld moves each fixed step
// (gravity, drag, accumulated forces, velocity, angular velocity) and pushes out of solid colliders.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }

    public class Rigidbody : Component
    {
        public Rigidbody() { PhysicsWorld.Ensure(); }

        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float mass { get; set; } = 1f;
        public float maxAngularVelocity { get; set; } = 7f;
        public Vector3 centerOfMass { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        [field: NonSerialized] public Vector3 velocity { get; set; }
        [field: NonSerialized] public Vector3 angularVelocity { get; set; }
        /// <summary>
        /// Both read and write the transform directly, so a set shows at once; in Unity, setting
        /// Rigidbody.position reaches the transform only after the next physics step.
        /// </summary>
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        // Forces wait for the next step, as in Unity: force in newtons, then velocity changes.
        [NonSerialized] internal Vector3 force, torque, dv, dw;
        [NonSerialized] internal bool moveSet, rotSet;
        [NonSerialized] internal Vector3 movePos;
        [NonSerialized] internal Quaternion moveRot;

        public void AddForce(Vector3 f) => AddForce(f, ForceMode.Force);
        public void AddForce(Vector3 f, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: force += f; break;
                case ForceMode.Acceleration: force += f * mass; break;
                case ForceMode.Impulse: dv += f / mass; break;
                default: dv += f; break;
            }
        }
        public void AddTorque(Vector3 t) => AddTorque(t, ForceMode.Force);
        public void AddTorque(Vector3 t, ForceMode mode)
        {
            if (isKinematic) return;
            // One scalar inertia serves every axis here, where Unity uses a per-axis inertia
            // tensor.
            float i = PhysicsWorld.Inertia(this);
            switch (mode)
            {
                case ForceMode.Force: torque += t; break;
                case ForceMode.Acceleration: torque += t * i; break;
                case ForceMode.Impulse: dw += t / i; break;
                default: dw += t; break;
            }
        }
        public void AddRelativeForce(float x, float y, float z) => AddForce(transform.rotation * new Vector3(x, y, z));
        public void AddRelativeTorque(float x, float y, float z) => AddTorque(transform.rotation * new Vector3(x, y, z));
        public void MovePosition(Vector3 p) { moveSet = true; movePos = p; }
        public void MoveRotation(Quaternion r) { rotSet = true; moveRot = r; }
    }
}
