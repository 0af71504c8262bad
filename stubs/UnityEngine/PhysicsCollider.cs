// Stand-in for UnityEngine's Collider and BoxCollider: world axis-aligned boxes for Physics.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool on = true;
        public bool enabled { get => on; set => on = value; }
        public bool isTrigger;

        /// <summary>The Rigidbody on this object or the nearest parent, else null.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; !ReferenceEquals(t, null); t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (!ReferenceEquals(rb, null) && rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>A plain Collider is a point at the transform's position.</summary>
        internal virtual void WorldBox(out Vector3 min, out Vector3 max)
        {
            min = max = transform.position;
        }
    }

    /// <summary>
    /// A box of `size` around `center` (local space, scaled by lossyScale). Its world box is the
    /// axis-aligned box enclosing the turned box (the turn only enlarges it; no oriented tests).
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override void WorldBox(out Vector3 min, out Vector3 max)
        {
            // one walk up the hierarchy: world point of `center`, world rotation, lossy scale
            Vector3 c = center, s = Vector3.one;
            Quaternion q = Quaternion.identity;
            for (Transform t = transform; !ReferenceEquals(t, null); t = t.m_parent)
            {
                Vector3 ls = t.localScale;
                Quaternion lr = t.localRotation;
                c = lr * new Vector3(c.x * ls.x, c.y * ls.y, c.z * ls.z) + t.localPosition;
                q = lr * q;
                s = new Vector3(s.x * ls.x, s.y * ls.y, s.z * ls.z);
            }
            float hx = Math.Abs(size.x * s.x) * 0.5f, hy = Math.Abs(size.y * s.y) * 0.5f, hz = Math.Abs(size.z * s.z) * 0.5f;
            // rows of the rotation matrix, absolute values
            float x = q.x, y = q.y, z = q.z, w = q.w;
            float m00 = 1 - 2 * (y * y + z * z), m01 = 2 * (x * y - z * w), m02 = 2 * (x * z + y * w);
            float m10 = 2 * (x * y + z * w), m11 = 1 - 2 * (x * x + z * z), m12 = 2 * (y * z - x * w);
            float m20 = 2 * (x * z - y * w), m21 = 2 * (y * z + x * w), m22 = 1 - 2 * (x * x + y * y);
            Vector3 e = new Vector3(
                Math.Abs(m00) * hx + Math.Abs(m01) * hy + Math.Abs(m02) * hz,
                Math.Abs(m10) * hx + Math.Abs(m11) * hy + Math.Abs(m12) * hz,
                Math.Abs(m20) * hx + Math.Abs(m21) * hy + Math.Abs(m22) * hz);
            min = c - e;
            max = c + e;
        }
    }
}
