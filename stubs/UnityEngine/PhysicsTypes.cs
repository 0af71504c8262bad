// Stand-in for UnityEngine's physics value types: ForceMode, ContactPoint, Collision, RaycastHit.

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1 }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    /// <summary>What OnCollisionEnter receives: the other collider of the pair.</summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }
}
