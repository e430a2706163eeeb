// Not Unity API: the plain geometry behind the physics stand-in (Unity cannot be had here). A shape is an axis-aligned box, or a
// segment grown by a radius (a sphere when both ends meet, else a capsule); 2D shapes lie in z = 0 with boxes deep in z.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Boxes here are always axis-aligned, and there is no mesh or rotated-box shape. Every query
    /// that goes through these shapes therefore treats a rotated box collider as upright and a mesh
    /// collider as one of these simpler shapes, where Unity tests the rotated box or the mesh
    /// itself.
    /// </summary>
    internal struct PhysicsShape
    {
        public const float FlatDepth = 1e4f;
        public bool box;
        public Vector3 c, e, a, b;
        public float r;

        public static PhysicsShape Box(Vector3 center, Vector3 halfExtents) => new PhysicsShape { box = true, c = center, e = halfExtents };
        public static PhysicsShape Round(Vector3 a, Vector3 b, float r) => new PhysicsShape { a = a, b = b, r = r };
        public Vector3 Min => box ? c - e : Vector3.Min(a, b) - new Vector3(r, r, r);
        public Vector3 Max => box ? c + e : Vector3.Max(a, b) + new Vector3(r, r, r);
        public float Thickness => box ? Math.Min(e.x, Math.Min(e.y, e.z)) : r;

        static float G(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
        static Vector3 Unit(int i, float s) => i == 0 ? new Vector3(s, 0, 0) : i == 1 ? new Vector3(0, s, 0) : new Vector3(0, 0, s);
        static Vector3 Clamp(Vector3 p, Vector3 lo, Vector3 hi)
            => new Vector3(Math.Min(Math.Max(p.x, lo.x), hi.x), Math.Min(Math.Max(p.y, lo.y), hi.y), Math.Min(Math.Max(p.z, lo.z), hi.z));
        static Vector3 OnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            var ab = b - a; float l = Vector3.Dot(ab, ab);
            return l < 1e-12f ? a : a + ab * Math.Min(Math.Max(Vector3.Dot(p - a, ab) / l, 0f), 1f);
        }

        public static bool AabbApart(PhysicsShape s, PhysicsShape t, float margin)
        {
            Vector3 a0 = s.Min, a1 = s.Max, b0 = t.Min, b1 = t.Max;
            return a0.x > b1.x + margin || b0.x > a1.x + margin || a0.y > b1.y + margin || b0.y > a1.y + margin || a0.z > b1.z + margin || b0.z > a1.z + margin;
        }

        // The point of the shape nearest to p (p itself when inside).
        public Vector3 ClosestPoint(Vector3 p)
        {
            if (box) return Clamp(p, c - e, c + e);
            var q = OnSegment(p, a, b); var v = p - q; float m = v.magnitude;
            return m <= r ? p : q + v * (r / m);
        }

        // A ray (unit or zero direction d) against the shape grown by `grow`: distance t and surface normal; inside when it starts in it.
        public bool Ray(Vector3 o, Vector3 d, float grow, out float t, out Vector3 n, out bool inside)
        {
            t = 0; n = -d; inside = false;
            if (box)
            {
                Vector3 lo = c - e - new Vector3(grow, grow, grow), hi = c + e + new Vector3(grow, grow, grow);
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = -1; float sign = 0;
                for (int i = 0; i < 3; i++)
                {
                    float oi = G(o, i), di = G(d, i), l = G(lo, i), h = G(hi, i);
                    if (Math.Abs(di) < 1e-9f) { if (oi < l || oi > h) return false; continue; }
                    float t1 = (l - oi) / di, t2 = (h - oi) / di, s = -1;
                    if (t1 > t2) { var x = t1; t1 = t2; t2 = x; s = 1; }
                    if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                    if (t2 < tmax) tmax = t2;
                    if (tmin > tmax) return false;
                }
                if (tmax < 0) return false;
                if (tmin < 0) { inside = true; return true; }
                t = tmin; n = Unit(axis, sign);
                return true;
            }
            float R = r + grow;
            if ((o - OnSegment(o, a, b)).sqrMagnitude < R * R) { inside = true; return true; }
            bool hit = false; t = float.PositiveInfinity;
            SphereRay(o, d, a, R, ref t, ref n, ref hit);
            SphereRay(o, d, b, R, ref t, ref n, ref hit);
            var ab = b - a; float len = ab.magnitude;
            if (len > 1e-6f)
            {
                var u = ab / len; var m = o - a;
                var dd = d - u * Vector3.Dot(d, u); var mm = m - u * Vector3.Dot(m, u);
                float A = Vector3.Dot(dd, dd), B = Vector3.Dot(dd, mm), C = Vector3.Dot(mm, mm) - R * R;
                float disc = B * B - A * C;
                if (A > 1e-12f && disc >= 0)
                {
                    float tc = (-B - (float)Math.Sqrt(disc)) / A;
                    if (tc >= 0 && tc < t)
                    {
                        float s = Vector3.Dot(m + d * tc, u);
                        if (s >= 0 && s <= len) { t = tc; n = (o + d * tc - (a + u * s)) / R; hit = true; }
                    }
                }
            }
            return hit;
        }

        static void SphereRay(Vector3 o, Vector3 d, Vector3 center, float R, ref float t, ref Vector3 n, ref bool hit)
        {
            var m = o - center; float b = Vector3.Dot(m, d), c = Vector3.Dot(m, m) - R * R;
            if (c > 0 && b > 0) return;
            float disc = b * b - c;
            if (disc < 0) return;
            float ts = Math.Max(0f, -b - (float)Math.Sqrt(disc));
            if (ts < t) { t = ts; n = (o + d * ts - center) / R; hit = true; }
        }

        // Signed distance between two shapes (negative: how deep they overlap), the normal pointing from t to s, and a contact point.
        public static float Separation(PhysicsShape s, PhysicsShape t, bool flat, out Vector3 n, out Vector3 p)
        {
            if (s.box && t.box) return BoxBox(s.Min, s.Max, t.Min, t.Max, flat, out n, out p);
            if (!s.box && t.box) return RoundBox(s, t, flat, out n, out p);
            if (s.box) { float d0 = RoundBox(t, s, flat, out n, out p); n = -n; return d0; }
            SegSeg(s.a, s.b, t.a, t.b, out var ps, out var pt);
            var v = ps - pt; float d = v.magnitude;
            n = d > 1e-5f ? v / d : Vector3.up;
            p = pt + n * t.r;
            return d - s.r - t.r;
        }

        static float RoundBox(PhysicsShape s, PhysicsShape bx, bool flat, out Vector3 n, out Vector3 p)
        {
            Vector3 lo = bx.c - bx.e, hi = bx.c + bx.e;
            float k = 0;
            if ((s.b - s.a).sqrMagnitude > 1e-12f)
            {
                float l = 0, h = 1;
                for (int i = 0; i < 40; i++)
                {
                    float m1 = l + (h - l) / 3, m2 = h - (h - l) / 3;
                    var p1 = Vector3.Lerp(s.a, s.b, m1); var p2 = Vector3.Lerp(s.a, s.b, m2);
                    if ((p1 - Clamp(p1, lo, hi)).sqrMagnitude < (p2 - Clamp(p2, lo, hi)).sqrMagnitude) h = m2; else l = m1;
                }
                k = (l + h) * 0.5f;
            }
            var pr = Vector3.Lerp(s.a, s.b, k); var q = Clamp(pr, lo, hi); var v = pr - q; float d = v.magnitude;
            if (d > 1e-5f) { n = v / d; p = q; return d - s.r; }
            float dist = BoxBox(s.Min, s.Max, lo, hi, flat, out n, out _);
            p = q;
            return dist;
        }

        static float BoxBox(Vector3 a0, Vector3 a1, Vector3 b0, Vector3 b1, bool flat, out Vector3 n, out Vector3 p)
        {
            var sep = Vector3.zero; bool apart = false; float best = float.PositiveInfinity, sgn = 1; int axis = 1;
            var pc = new float[3];
            for (int i = 0; i < (flat ? 2 : 3); i++)
            {
                float lo = G(a0, i), hi = G(a1, i), blo = G(b0, i), bhi = G(b1, i);
                float s = lo + hi >= blo + bhi ? 1 : -1;
                float gap = Math.Max(lo - bhi, blo - hi);
                if (gap > 0) { apart = true; sep += Unit(i, s * gap); pc[i] = s > 0 ? bhi : blo; }
                else
                {
                    pc[i] = (Math.Max(lo, blo) + Math.Min(hi, bhi)) * 0.5f;
                    if (-gap < best) { best = -gap; axis = i; sgn = s; }
                }
            }
            p = new Vector3(pc[0], pc[1], pc[2]);
            if (apart) { float d = sep.magnitude; n = sep / d; return d; }
            n = Unit(axis, sgn);
            return -best;
        }

        static void SegSeg(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r), s, t;
            const float eps = 1e-12f;
            if (a <= eps && e <= eps) { s = t = 0; }
            else if (a <= eps) { s = 0; t = Math.Min(Math.Max(f / e, 0f), 1f); }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= eps) { t = 0; s = Math.Min(Math.Max(-c / a, 0f), 1f); }
                else
                {
                    float b = Vector3.Dot(d1, d2), den = a * e - b * b;
                    s = den != 0 ? Math.Min(Math.Max((b * f - c * e) / den, 0f), 1f) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0) { t = 0; s = Math.Min(Math.Max(-c / a, 0f), 1f); }
                    else if (t > 1) { t = 1; s = Math.Min(Math.Max((b - c) / a, 0f), 1f); }
                }
            }
            c1 = p1 + d1 * s; c2 = p2 + d2 * t;
        }
    }
}
