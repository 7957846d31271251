// Stands in for Unity's physics: colliders, rigidbodies, queries, the fixed step and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore }

    public class Collision { }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform { get { var b = collider.attachedRigidbody; return b ? b.transform : collider.transform; } }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Vector3 center;
        // World shape after Place(): a segment p0-p1 rounded by r, or a box at p0 with axes ax and half sizes h.
        [NonSerialized] internal Vector3 p0, p1, h, lo, hi;
        [NonSerialized] internal Vector3[] ax;
        [NonSerialized] internal float r;
        [NonSerialized] internal Rigidbody body;
        internal bool box => this is BoxCollider;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal void Place()
        {
            var t = transform;
            Quaternion q = t.rotation;
            Vector3 s = t.lossyScale;
            Shape(t.position + q * Vector3.Scale(center, s), s, q);
        }

        internal abstract void Shape(Vector3 c, Vector3 s, Quaternion q);

        internal void Round(Vector3 a, Vector3 b, float radius)
        {
            p0 = a; p1 = b; r = radius;
            var e = new Vector3(r, r, r);
            lo = new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)) - e;
            hi = new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)) + e;
        }

        // Closest point of the shape's core (segment or box) to p.
        internal Vector3 Core(Vector3 p)
        {
            if (!box)
            {
                var e = p1 - p0;
                return p0 + e * (e.sqrMagnitude < 1e-12f ? 0 : Mathf.Clamp01(Vector3.Dot(p - p0, e) / e.sqrMagnitude));
            }
            var k = p0;
            for (int i = 0; i < 3; i++)
                k += ax[i] * Mathf.Clamp(Vector3.Dot(p - p0, ax[i]), -At(h, i), At(h, i));
            return k;
        }

        internal float Dist(Vector3 p) => Math.Max(0, (p - Core(p)).magnitude - r);

        // Nearest face of the box to an inside point: outward axis and depth.
        internal Vector3 Exit(Vector3 p, out float depth)
        {
            depth = float.MaxValue;
            var n = Vector3.up;
            for (int i = 0; i < 3; i++)
            {
                float o = Vector3.Dot(p - p0, ax[i]), e = At(h, i) - Math.Abs(o);
                if (e < depth) { depth = e; n = o < 0 ? -ax[i] : ax[i]; }
            }
            return n;
        }

        // Entry distance of a ray (unit d) swept by radius R from outside, or -1; n is the surface normal there.
        internal float Cast(Vector3 o, Vector3 d, float R, out Vector3 n)
        {
            n = -d;
            float t = -1;
            if (box)
            {
                float t1 = float.MaxValue;
                t = 0;
                for (int i = 0; i < 3; i++)
                {
                    float ow = Vector3.Dot(o - p0, ax[i]), dw = Vector3.Dot(d, ax[i]), e = At(h, i) + R;
                    if (Math.Abs(dw) < 1e-9f) { if (Math.Abs(ow) > e) return -1; continue; }
                    float a = (-e - ow) / dw, b = (e - ow) / dw;
                    if (a > b) (a, b) = (b, a);
                    if (a > t) { t = a; n = dw > 0 ? -ax[i] : ax[i]; }
                    t1 = Math.Min(t1, b);
                }
                return t <= t1 ? t : -1;
            }
            float rr = r + R;
            t = Nearer(Sphere(o, d, p0, rr), Sphere(o, d, p1, rr));
            float L = (p1 - p0).magnitude;
            if (L > 1e-6f)
            {
                var u = (p1 - p0) / L;
                var w = o - p0;
                var dp = d - u * Vector3.Dot(d, u);
                var wp = w - u * Vector3.Dot(w, u);
                float A = dp.sqrMagnitude, B = Vector3.Dot(wp, dp), k = B * B - A * (wp.sqrMagnitude - rr * rr);
                if (A > 1e-12f && k >= 0)
                {
                    float tc = (-B - MathF.Sqrt(k)) / A, y = Vector3.Dot(w + d * tc, u);
                    if (y >= 0 && y <= L) t = Nearer(t, tc);
                }
            }
            if (t >= 0)
            {
                var m = o + d * t;
                n = (m - Core(m)).normalized;
            }
            return t;
        }

        static float Sphere(Vector3 o, Vector3 d, Vector3 c, float rr)
        {
            var oc = o - c;
            float b = Vector3.Dot(oc, d), k = b * b - oc.sqrMagnitude + rr * rr;
            return k < 0 ? -1 : -b - MathF.Sqrt(k);
        }

        static float Nearer(float t, float u) => u >= 0 && (t < 0 || u < t) ? u : t;

        internal static float At(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override void Shape(Vector3 c, Vector3 s, Quaternion q) =>
            Round(c, c, radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))));
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f, height = 2;
        public int direction = 1;

        internal override void Shape(Vector3 c, Vector3 s, Quaternion q)
        {
            float a = Math.Abs(At(s, (direction + 1) % 3)), b = Math.Abs(At(s, (direction + 2) % 3));
            float rad = radius * Math.Max(a, b), half = Math.Max(0, height * Math.Abs(At(s, direction)) / 2 - rad);
            var axis = q * (direction == 0 ? Vector3.right : direction == 1 ? Vector3.up : Vector3.forward);
            Round(c - axis * half, c + axis * half, rad);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override void Shape(Vector3 c, Vector3 s, Quaternion q)
        {
            p0 = p1 = c; r = 0;
            h = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) / 2;
            ax = new[] { q * Vector3.right, q * Vector3.up, q * Vector3.forward };
            var e = Vector3.zero;
            for (int i = 0; i < 3; i++)
                e += new Vector3(Math.Abs(ax[i].x), Math.Abs(ax[i].y), Math.Abs(ax[i].z)) * At(h, i);
            lo = p0 - e; hi = p0 + e;
        }
    }

    public class Rigidbody : Component
    {
        [NonSerialized] public Vector3 velocity, angularVelocity;
        public bool isKinematic, useGravity = true, freezeRotation;
        public float drag;
        [NonSerialized] internal Vector3? movePos;
        [NonSerialized] internal Quaternion? moveRot;

        /// <summary>
        /// Read-only here and taken straight from the transform; Unity's Rigidbody.position also
        /// has a setter.
        /// </summary>
        public Vector3 position => transform.position;
        public Quaternion rotation => transform.rotation;
        public void MovePosition(Vector3 p) => movePos = p;
        public void MoveRotation(Quaternion q) => moveRot = q;
    }

    public static class Physics
    {
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static Collider[] OverlapSphere(Vector3 p, float radius, int layerMask = -1, QueryTriggerInteraction q = 0) =>
            Query(layerMask, q).Select(c => (c, d: c.Dist(p))).Where(x => x.d <= radius).OrderBy(x => x.d).Select(x => x.c).ToArray();

        public static bool Raycast(Vector3 o, Vector3 d, out RaycastHit hit, float maxDistance, int layerMask)
        {
            var hits = Cast(o, 0, d, maxDistance, layerMask, 0);
            hit = hits.FirstOrDefault();
            return hits.Count > 0;
        }

        public static int RaycastNonAlloc(Vector3 o, Vector3 d, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            var hits = Cast(o, 0, d, maxDistance, layerMask, q);
            int n = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, n);
            return n;
        }

        public static RaycastHit[] SphereCastAll(Vector3 o, float radius, Vector3 d, float maxDistance, int layerMask, QueryTriggerInteraction q) =>
            Cast(o, radius, d, maxDistance, layerMask, q).ToArray();

        static List<Collider> Live()
        {
            var l = EngineLoop.All<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
            foreach (var c in l) c.Place();
            return l;
        }

        /// <summary>
        /// UseGlobal always counts triggers here; Unity resolves it through the
        /// Physics.queriesHitTriggers setting, which defaults to true.
        /// </summary>
        static IEnumerable<Collider> Query(int mask, QueryTriggerInteraction q) =>
            Live().Where(c => (mask >> c.gameObject.layer & 1) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore));

        // A ray (R = 0) ignores colliders around its origin; a sphere cast reports them at distance 0, point zero.
        static List<RaycastHit> Cast(Vector3 o, float R, Vector3 d, float max, int mask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            d = d.normalized;
            if (d == Vector3.zero) return hits;
            foreach (var c in Query(mask, q))
            {
                if (c.Dist(o) <= R)
                {
                    if (R > 0) hits.Add(new RaycastHit { collider = c, normal = -d });
                    continue;
                }
                float t = c.Cast(o, d, R, out var n);
                if (t >= 0 && t <= max) hits.Add(new RaycastHit { collider = c, distance = t, normal = n, point = o + d * t - n * R });
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        // Whether a and b overlap; n is the way to move a out of b by depth.
        static bool Contact(Collider a, Collider b, out Vector3 n, out float depth)
        {
            n = Vector3.zero;
            depth = 0;
            if (a.lo.x > b.hi.x || b.lo.x > a.hi.x || a.lo.y > b.hi.y || b.lo.y > a.hi.y || a.lo.z > b.hi.z || b.lo.z > a.hi.z) return false;
            if (a.box && b.box)
            {
                depth = float.MaxValue;
                var s = a.p0 - b.p0;
                for (int i = 0; i < 15; i++)
                {
                    var L = i < 3 ? a.ax[i] : i < 6 ? b.ax[i - 3] : Vector3.Cross(a.ax[(i - 6) / 3], b.ax[(i - 6) % 3]);
                    if (L.sqrMagnitude < 1e-8f) continue;
                    L = L.normalized;
                    float sl = Vector3.Dot(s, L), o = Span(a, L) + Span(b, L) - Math.Abs(sl);
                    if (o < 0) return false;
                    if (o < depth) { depth = o; n = sl < 0 ? -L : L; }
                }
                return true;
            }
            Vector3 pa = a.p0, pb = b.p0;
            for (int i = 0; i < 12; i++) { pb = b.Core(pa); pa = a.Core(pb); }
            var v = pa - pb;
            float dist = v.magnitude;
            if (dist > 1e-4f)
            {
                depth = a.r + b.r - dist;
                n = v / dist;
                return depth >= 0;
            }
            if (b.box) { n = b.Exit(pa, out depth); depth += a.r; }
            else if (a.box) { n = -a.Exit(pb, out depth); depth += b.r; }
            else { n = Vector3.up; depth = a.r + b.r; }
            return true;
        }

        static float Span(Collider c, Vector3 L)
        {
            float s = 0;
            for (int i = 0; i < 3; i++) s += Collider.At(c.h, i) * Math.Abs(Vector3.Dot(c.ax[i], L));
            return s;
        }

        static int Depth(Transform t) => t.parent ? Depth(t.parent) + 1 : 0;

        /// <summary>
        /// Only trigger messages are sent; unlike Unity, solid colliders that touch get no
        /// OnCollisionEnter, OnCollisionStay or OnCollisionExit calls, and Collision carries no
        /// data.
        /// </summary>
        internal static void Step(float dt)
        {
            // Bodies move in world space, parents first, so a child body keeps its own pose.
            var bodies = EngineLoop.All<Rigidbody>().Where(b => b.gameObject.activeInHierarchy).OrderBy(b => Depth(b.transform)).ToList();
            var start = bodies.Select(b => (b.transform.position, b.transform.rotation)).ToList();
            for (int i = 0; i < bodies.Count; i++)
            {
                var b = bodies[i];
                bool moved = b.movePos.HasValue || b.moveRot.HasValue || !b.isKinematic;
                var p = b.movePos ?? start[i].position;
                var q = b.moveRot ?? start[i].rotation;
                b.movePos = null; b.moveRot = null;
                if (!b.isKinematic)
                {
                    // Gravity is fixed at -9.81 on y here; Unity reads the settable
                    // Physics.gravity, whose default is the same value.
                    if (b.useGravity) b.velocity += gravity * dt;
                    b.velocity *= Math.Max(0, 1 - b.drag * dt);
                    p += b.velocity * dt;
                    float w = b.angularVelocity.magnitude;
                    if (!b.freezeRotation && w > 0) q = Quaternion.AngleAxis(w * dt * 57.29578f, b.angularVelocity) * q;
                }
                if (moved) { b.transform.position = p; b.transform.rotation = q; }
            }

            var cols = Live();
            foreach (var c in cols) c.body = c.attachedRigidbody;
            // Static and kinematic colliders push first and last, so they always hold a body; between, a body that one
            // holds does not yield to a body that none holds.
            var held = new HashSet<Rigidbody>();
            foreach (bool statics in new[] { true, false, true })
                foreach (var c in cols)
                {
                    var b = c.body;
                    if (c.isTrigger || !b || b.isKinematic) continue;
                    c.Place();
                    foreach (var o in cols)
                    {
                        if (o.isTrigger || ReferenceEquals(o.body, b) || (!o.body || o.body.isKinematic) != statics
                            || !statics && held.Contains(b) && !held.Contains(o.body) || !Contact(c, o, out var n, out var depth)) continue;
                        if (statics) held.Add(b);
                        b.transform.position += n * depth;
                        c.Place();
                        // Contacts only cancel the velocity into the surface, with no friction,
                        // bounce or spin, whereas Unity's default physic material applies friction
                        // of 0.6.
                        float vn = Vector3.Dot(b.velocity, n);
                        if (vn < 0) b.velocity -= n * vn;
                    }
                }

            foreach (var c in cols) c.Place();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                if (cols[i].isTrigger)
                    for (int j = 0; j < cols.Count; j++)
                    {
                        Collider a = cols[i], b = cols[j];
                        if ((!b.isTrigger || j > i) && !ReferenceEquals(a.body, b.body) && Contact(a, b, out _, out _)) now.Add((a, b));
                    }
            var live = new HashSet<Collider>(cols);
            foreach (var (a, b) in touching)
                if (!Has(now, a, b) && live.Contains(a) && live.Contains(b)) Tell(a, b, "OnTriggerExit");
            foreach (var (a, b) in now)
            {
                if (!Has(touching, a, b)) Tell(a, b, "OnTriggerEnter");
                Tell(a, b, "OnTriggerStay");
            }
            touching = now;
        }

        static bool Has(HashSet<(Collider, Collider)> s, Collider a, Collider b) => s.Contains((a, b)) || s.Contains((b, a));

        // Sends a trigger message to the scripts of both colliders' objects and of their rigidbodies' objects.
        static void Tell(Collider a, Collider b, string message)
        {
            foreach (var (x, y) in new[] { (a, b), (b, a) })
            {
                x.gameObject.Broadcast(message, y);
                if (x.body && x.body.gameObject != x.gameObject) x.body.gameObject.Broadcast(message, y);
            }
        }
    }
}
