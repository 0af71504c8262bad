// Stand-in for UnityEngine's Rigidbody: a plain body moved by Physics.Simulate (velocity, gravity, drag).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag = 0f;
        public bool useGravity = true;

        bool kinematic;
        Vector3 vel;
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

        /// <summary>Moves the transform at once (no interpolation); overlaps are found on the next step.</summary>
        public void MovePosition(Vector3 p) { transform.position = p; }

        public void MoveRotation(Quaternion r) { transform.rotation = r; }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        /// <summary>Force: force * fixedDeltaTime / mass; Acceleration: force * fixedDeltaTime;
        /// Impulse: force / mass. Kinematic bodies ignore forces.</summary>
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
            }
            sleeping = false;
        }

        /// <summary>Stops the body until a force or a new velocity.</summary>
        public void Sleep() { sleeping = true; vel = Vector3.zero; }
    }
}
