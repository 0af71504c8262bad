// Stand-in for UnityEngine's Physics: a plain world axis-aligned box simulation, Linecast and Raycast.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Each Simulate step: moves every awake, non-kinematic body of an active object by its velocity
    /// (gravity when useGravity, drag as v *= max(0, 1 - drag*step)); a body whose non-trigger box
    /// would sink into a non-trigger box it was above rests on that box's top (downward speed zeroed)
    /// and slides to a stop by friction (Unity's default material, 0.6 x g);
    /// then every pair of enabled colliders (at least one with an attachedRigidbody, not both of the
    /// same body) whose world boxes start to overlap or touch gets OnTriggerEnter (either is a trigger)
    /// or OnCollisionEnter, sent to each collider's object and to its rigidbody's object.
    /// Boxes never push each other apart: a collision only reports.
    /// </summary>
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        const float TouchEps = 1e-3f;   // boxes this close count as touching (a resting contact)
        const float RestEps = 0.05f;    // a bottom this far into a top still counts as "was above"
        const float Friction = 0.6f;    // the ground contact's friction coefficient

        sealed class Entry
        {
            public Collider c;
            public Rigidbody rb;
            public Transform t;
            public Vector3 min, max;
            public bool trigger;
        }

        struct Pair : IEquatable<Pair>
        {
            public Collider a, b;
            public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
            public bool Equals(Pair o) =>
                (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
            public override bool Equals(object o) => o is Pair p && Equals(p);
            public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
        }

        static HashSet<Pair> touching = new HashSet<Pair>();

        static bool Alive(UnityEngine.Object o) => !ReferenceEquals(o, null) && o != null;

        static List<Entry> Gather(bool withBodies)
        {
            var list = new List<Entry>();
            foreach (UnityEngine.Object o in Engine.FindObjects(typeof(Collider)))
            {
                var c = (Collider)o;
                if (!Alive(c) || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                var e = new Entry { c = c, t = c.transform, trigger = c.isTrigger };
                if (withBodies) e.rb = c.attachedRigidbody;
                c.WorldBox(out e.min, out e.max);
                list.Add(e);
            }
            return list;
        }

        static bool InHierarchyOf(Transform t, Transform root)
        {
            for (; !ReferenceEquals(t, null); t = t.parent)
                if (ReferenceEquals(t, root)) return true;
            return false;
        }

        /// <summary>Called by the engine after FixedUpdate, once per fixed step.</summary>
        public static void Simulate(float step)
        {
            List<Entry> all = Gather(true);
            var own = new Dictionary<Rigidbody, List<Entry>>(ReferenceEqualityComparer.Instance);
            foreach (Entry e in all)
            {
                if (ReferenceEquals(e.rb, null)) continue;
                if (!own.TryGetValue(e.rb, out var l)) own[e.rb] = l = new List<Entry>();
                l.Add(e);
            }

            // 1. move bodies
            bool moved = false;
            foreach (UnityEngine.Object ob in Engine.FindObjects(typeof(Rigidbody)))
            {
                var rb = (Rigidbody)ob;
                if (!Alive(rb) || rb.isKinematic || rb.sleeping || !rb.gameObject.activeInHierarchy) continue;
                Vector3 v = rb.velocity;
                if (rb.useGravity) v += gravity * step;
                v *= Math.Max(0f, 1f - rb.drag * step);
                Vector3 d = v * step;

                own.TryGetValue(rb, out var mine);
                Transform bt = rb.transform;
                if (mine != null && d.y < 0f)
                {
                    float lift = 0f;
                    foreach (Entry o in mine)
                    {
                        if (o.trigger) continue;
                        float newBottom = o.min.y + d.y;
                        foreach (Entry g in all)
                        {
                            if (g.trigger || ReferenceEquals(g.rb, rb)) continue;
                            float top = g.max.y;
                            if (top <= newBottom || o.min.y < top - RestEps) continue;
                            if (o.min.x + d.x >= g.max.x || o.max.x + d.x <= g.min.x) continue;
                            if (o.min.z + d.z >= g.max.z || o.max.z + d.z <= g.min.z) continue;
                            if (InHierarchyOf(g.t, bt) || InHierarchyOf(bt, g.t)) continue;
                            lift = Math.Max(lift, top - newBottom);
                        }
                    }
                    if (lift > 0f)
                    {
                        d.y += lift;
                        if (v.y < 0f) v.y = 0f;
                        float slide = (float)Math.Sqrt(v.x * v.x + v.z * v.z), left = Math.Max(0f, slide - Friction * -gravity.y * step);
                        if (slide > 0f) { v.x *= left / slide; v.z *= left / slide; }
                    }
                }
                bt.position = bt.position + d;
                rb.velocity = v;
                if (mine != null)
                    foreach (Entry o in mine) o.c.WorldBox(out o.min, out o.max);
                moved = true;
            }

            // boxes of everything carried along (children with bodies of their own too: every
            // collider below a body has an attachedRigidbody)
            if (moved)
                foreach (Entry e in all)
                    if (!ReferenceEquals(e.rb, null)) e.c.WorldBox(out e.min, out e.max);

            // 2. overlaps that start this step
            var now = new HashSet<Pair>();
            var starts = new List<(Entry, Entry)>();
            for (int i = 0; i < all.Count; i++)
            {
                Entry a = all[i];
                if (ReferenceEquals(a.rb, null)) continue;
                for (int j = 0; j < all.Count; j++)
                {
                    if (j == i) continue;
                    Entry b = all[j];
                    if (!ReferenceEquals(b.rb, null) && (j < i || ReferenceEquals(a.rb, b.rb))) continue;
                    if (a.min.x > b.max.x + TouchEps || a.max.x < b.min.x - TouchEps) continue;
                    if (a.min.y > b.max.y + TouchEps || a.max.y < b.min.y - TouchEps) continue;
                    if (a.min.z > b.max.z + TouchEps || a.max.z < b.min.z - TouchEps) continue;
                    var p = new Pair(a.c, b.c);
                    now.Add(p);
                    if (!touching.Contains(p)) starts.Add((a, b));
                }
            }
            touching = now;

            // 3. messages (after the bookkeeping, so handlers may move or destroy things)
            foreach (var (a, b) in starts)
            {
                bool trig = a.trigger || b.trigger;
                Deliver(a, b, trig);
                Deliver(b, a, trig);
            }
        }

        static void Deliver(Entry me, Entry other, bool trigger)
        {
            if (!Alive(me.c) || !Alive(other.c)) return;
            object arg;
            string msg;
            if (trigger)
            {
                msg = "OnTriggerEnter";
                arg = other.c;
            }
            else
            {
                msg = "OnCollisionEnter";
                Vector3 lo = Vector3.Max(me.min, other.min), hi = Vector3.Min(me.max, other.max);
                arg = new Collision
                {
                    collider = other.c,
                    contacts = new[] { new ContactPoint { point = (lo + hi) * 0.5f } },
                };
            }
            GameObject go = me.c.gameObject;
            go.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
            if (Alive(me.rb) && !ReferenceEquals(me.rb.gameObject, go) && Alive(me.rb.gameObject))
                me.rb.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
        }

        // ---- queries: ray against the boxes of enabled, non-trigger colliders on the mask's layers ----

        static bool Cast(Vector3 origin, Vector3 dir, float maxDistance, int layerMask, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            float len = dir.magnitude;
            if (len < 1e-8f) return false;
            Vector3 n = dir / len;
            float best = maxDistance;
            bool found = false;
            foreach (Entry e in Gather(false))
            {
                if (e.trigger || (layerMask & (1 << e.c.gameObject.layer)) == 0) continue;
                float tmin = 0f, tmax = best;
                int axis = -1;
                bool miss = false;
                for (int k = 0; k < 3 && !miss; k++)
                {
                    float o = origin[k], d = n[k], lo = e.min[k], hi = e.max[k];
                    if (Math.Abs(d) < 1e-12f)
                    {
                        if (o < lo || o > hi) miss = true;
                        continue;
                    }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                    if (t1 > tmin) { tmin = t1; axis = k; }
                    if (t2 < tmax) tmax = t2;
                    if (tmin > tmax) miss = true;
                }
                // a ray that starts inside a box does not hit it (axis stays -1)
                if (miss || axis < 0 || tmin > best) continue;
                best = tmin;
                found = true;
                hit = new RaycastHit { point = origin + n * tmin };
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, maxDistance, layerMask, out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            return Cast(start, end - start, (end - start).magnitude, layerMask, out hitInfo);
        }
    }
}
