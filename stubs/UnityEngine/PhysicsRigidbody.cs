// Stand-in for UnityEngine's Rigidbody: a plain body moved by Physics.Simulate (velocity, gravity, drag).
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag = 0f;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool freezeRotation;

        bool kinematic;
        Vector3 vel;
        Vector3 angVel;
        internal bool sleeping;

        public bool isKinematic
        {
            get => kinematic;
            set { kinematic = value; if (!value) sleeping = false; }
        }

        /// <summary>Setting a velocity wakes the body.</summary>
        public Vector3 velocity
        {
            get => vel;
            set { vel = value; sleeping = false; }
        }

        /// <summary>Radians per second about each world axis.</summary>
        public Vector3 angularVelocity
        {
            get => angVel;
            set { angVel = value; sleeping = false; }
        }

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        /// <summary>Moves the transform at once (no interpolation); overlaps are found on the next step.</summary>
        public void MovePosition(Vector3 p) { transform.position = p; }

        public void MoveRotation(Quaternion r) { transform.rotation = r; }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }

        /// <summary>Force: force * fixedDeltaTime / mass; Acceleration: force * fixedDeltaTime;
        /// Impulse: force / mass; VelocityChange: force. Kinematic bodies ignore forces.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (kinematic) return;
            float m = mass > 0f ? mass : 1f;
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: vel += force * (dt / m); break;
                case ForceMode.Acceleration: vel += force * dt; break;
                case ForceMode.Impulse: vel += force / m; break;
                default: vel += force; break;
            }
            sleeping = false;
        }

        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (kinematic) return;
            float m = mass > 0f ? mass : 1f;
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: angVel += torque * (dt / m); break;
                case ForceMode.Acceleration: angVel += torque * dt; break;
                case ForceMode.Impulse: angVel += torque / m; break;
                default: angVel += torque; break;
            }
            sleeping = false;
        }

        /// <summary>Stops the body until WakeUp, a force or a new velocity.</summary>
        public void Sleep() { sleeping = true; vel = Vector3.zero; angVel = Vector3.zero; }

        public void WakeUp() { sleeping = false; }

        public bool IsSleeping() => sleeping;
    }
}
