// Stand-in for UnityEngine.Transform: local/world pose, hierarchy, Find, Rotate, LookAt, point/direction conversions.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        Vector3 m_localPosition = Vector3.zero;
        Quaternion m_localRotation = Quaternion.identity;
        Vector3 m_localScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value.Normalized(); }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }

        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : (m_parent.rotation * m_localRotation).Normalized();
            set => m_localRotation = (m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value).Normalized();
        }
        public Vector3 eulerAngles => rotation.eulerAngles;
        /// <summary>
        /// Multiplies scales per axis and ignores parent rotation, so under a rotated,
        /// non-uniformly scaled parent it can differ from Unity's lossyScale.
        /// </summary>
        public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 r = m_localRotation * Vector3.Scale(m_localScale, p) + m_localPosition;
            return m_parent == null ? r : m_parent.TransformPoint(r);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_parent != null) p = m_parent.InverseTransformPoint(p);
            Vector3 q = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
            return new Vector3(Div(q.x, m_localScale.x), Div(q.y, m_localScale.y), Div(q.z, m_localScale.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        // ---- hierarchy ----
        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, null) || p.m_destroyed) p = null;
            if (p == m_parent) return;
            for (var a = p; a != null; a = a.m_parent) if (a == this) return; // no cycles
            var go = m_gameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            if (m_parent != null) m_parent.m_children.Remove(this);
            m_parent = p;
            if (p != null) p.m_children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                if (p == null) m_localScale = ws;
                else { var ps = p.lossyScale; m_localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z)); }
            }
            if (!go.m_template && !go.m_destroyed && wasActive != go.activeInHierarchy) Engine.SyncSubtree(go);
        }
        internal void AttachRaw(Transform p) { m_parent = p; p.m_children.Add(this); }

        public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount => m_children.Count;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException, where Unity throws
        /// a UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) => m_children[index];

        public Transform Find(string path)
        {
            if (path == null) return null;
            if (path.Length == 0) return this;
            Transform cur = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                if (part == "..") { cur = cur.m_parent; if (cur == null) return null; continue; }
                Transform next = null;
                foreach (var c in cur.m_children) if (!c.m_destroyed && c.m_gameObject.name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }
        public Transform FindChild(string path) => Find(path);

        internal IEnumerable<Transform> AllInSubtree()
        {
            var result = new List<Transform>();
            Collect(this, result);
            return result;
        }
        static void Collect(Transform t, List<Transform> into)
        {
            into.Add(t);
            foreach (var c in t.m_children) Collect(c, into);
        }

        // ---- movement ----
        public void Rotate(Vector3 eulers) => localRotation = m_localRotation * Quaternion.Euler(eulers);
        public void Rotate(Vector3 axis, float angle) => localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude < 1e-12f) return;
            rotation = Quaternion.LookRotation(d, worldUp);
        }
    }
}
