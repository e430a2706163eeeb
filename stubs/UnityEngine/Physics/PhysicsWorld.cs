// Not Unity API: the physics step of the stand-in (Unity cannot be had here). Each fixed step it moves the bodies, pushes
// dynamic ones out of solid colliders, and sends the trigger and collision messages from the overlaps; it also answers the queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        /// <summary>
        /// One friction value for every contact and no bounce: colliders carry no physics material
        /// here, so neither can be changed per collider.
        /// </summary>
        const float ContactOffset = 0.01f, Friction = 0.6f;

        sealed class Body { public Component rb; public bool dynamic, reports; public float inv; public Vector3 v; }
        sealed class Ent { public Component col; public bool trigger; public Body body; public Func<PhysicsShape> shape; }
        sealed class Contact { public Component a, b; public Body ba, bb; public bool trigger; public Vector3 point, normal, rel; }

        static bool hooked;
        static readonly Dictionary<(Component, Component), Contact> pairs3 = new Dictionary<(Component, Component), Contact>();
        static readonly Dictionary<(Component, Component), Contact> pairs2 = new Dictionary<(Component, Component), Contact>();
        static readonly Dictionary<(Component, Component), Vector3> impacts = new Dictionary<(Component, Component), Vector3>();
        static readonly ContactPoint[] noContacts = new ContactPoint[0];

        internal static void Ensure()
        {
            if (hooked) return;
            hooked = true;
            Host.OnFixedStep(Step);
            Host.OnReset(() => { pairs3.Clear(); pairs2.Clear(); impacts.Clear(); Physics.ResetGravity(); Physics2D.ResetGravity(); });
        }

        // ---- queries ----
        internal static List<(Collider, PhysicsShape)> Colliders(int mask)
        {
            var l = new List<(Collider, PhysicsShape)>();
            foreach (var go in Host.LiveObjects())
            {
                if (!go.activeInHierarchy || (mask & (1 << go.layer)) == 0) continue;
                foreach (var c in go.components) if (c is Collider col && !(c is WheelCollider) && col.Live) l.Add((col, col.WorldShape()));
            }
            return l;
        }
        static List<(Collider2D, PhysicsShape)> Colliders2D(int mask)
        {
            var l = new List<(Collider2D, PhysicsShape)>();
            foreach (var go in Host.LiveObjects())
            {
                if (!go.activeInHierarchy || (mask & (1 << go.layer)) == 0) continue;
                foreach (var c in go.components) if (c is Collider2D col && col.Live) l.Add((col, col.WorldShape()));
            }
            return l;
        }

        static RaycastHit Hit(Collider c, PhysicsShape s, Vector3 o, Vector3 d, float radius, float t, Vector3 n)
        {
            var center = o + d * t;
            var point = radius <= 0 ? center : s.box ? s.ClosestPoint(center) : center - n * radius;
            return new RaycastHit { _collider = c, point = point, normal = n, distance = t };
        }

        // The nearest hit of a ray (radius 0) or swept sphere; colliders the query starts inside are not hit, as in Unity.
        internal static bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int mask, out RaycastHit hit)
        {
            hit = default;
            var d = direction.normalized;
            if (d == Vector3.zero) return false;
            float best = float.PositiveInfinity;
            foreach (var (c, s) in Colliders(mask))
                if (s.Ray(origin, d, radius, out float t, out var n, out bool inside) && !inside && t <= maxDistance && t < best)
                { best = t; hit = Hit(c, s, origin, d, radius, t, n); }
            return hit._collider != null;
        }

        // Every hit of a swept sphere; those it starts in come with distance 0, point zero and the normal against the sweep, as in Unity.
        internal static List<RaycastHit> CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int mask)
        {
            var l = new List<RaycastHit>();
            var d = direction.normalized;
            if (d == Vector3.zero) return l;
            foreach (var (c, s) in Colliders(mask))
                if (s.Ray(origin, d, radius, out float t, out var n, out bool inside) && t <= maxDistance)
                    l.Add(inside ? new RaycastHit { _collider = c, normal = -d } : Hit(c, s, origin, d, radius, t, n));
            return l;
        }

        internal static RaycastHit2D Cast2D(Vector2 origin, Vector2 direction, float radius, float maxDistance, int mask)
        {
            var o = new Vector3(origin.x, origin.y, 0f);
            var d = new Vector3(direction.x, direction.y, 0f).normalized;
            var hit = default(RaycastHit2D);
            float best = float.PositiveInfinity;
            foreach (var (c, s) in Colliders2D(mask))
            {
                if (!s.Ray(o, d, radius, out float t, out var n, out bool inside) || t > maxDistance || t >= best) continue;
                best = t;
                var center = o + d * t;
                var point = inside ? o : radius <= 0 ? center : s.box ? s.ClosestPoint(center) : center - n * radius;
                hit = new RaycastHit2D { _collider = c, point = point, normal = inside ? -d : n, distance = t };
            }
            return hit;
        }

        /// <summary>
        /// A solid-sphere guess, 0.4·mass·r², the same on every axis, with r half the largest side
        /// of the first collider's world box and at least 0.05, not Unity's tensor built from the
        /// colliders; e.g. mass 2 and a unit cube give r 0.5 and 0.4·2·0.25 = 0.2.
        /// </summary>
        internal static float Inertia(Rigidbody rb)
        {
            float r = 0.5f;
            var cols = rb.GetComponentsInChildren<Collider>();
            if (cols.Length > 0)
            {
                var s = cols[0].WorldShape(); var size = s.Max - s.Min;
                r = Math.Max(0.05f, Math.Max(size.x, Math.Max(size.y, size.z)) * 0.5f);
            }
            return Math.Max(1e-4f, 0.4f * rb.mass * r * r);
        }

        // ---- the fixed step ----
        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            Step3D(dt);
            Step2D(dt);
        }

        static void Step3D(float dt)
        {
            var ents = new List<Ent>(); var bodies = new List<Body>(); var byRb = new Dictionary<Rigidbody, Body>();
            foreach (var go in Host.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                    if (c is Rigidbody rb && !rb.destroyed)
                    {
                        var b = new Body { rb = rb, dynamic = !rb.isKinematic, reports = true, inv = 1f / Math.Max(rb.mass, 1e-4f) };
                        byRb[rb] = b; bodies.Add(b);
                    }
            }
            foreach (var go in Host.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                    if (c is Collider col && !(c is WheelCollider) && col.Live)
                    {
                        var rb = col.attachedRigidbody;
                        ents.Add(new Ent { col = col, trigger = col.isTrigger, body = rb != null && byRb.TryGetValue(rb, out var b) ? b : null, shape = col.WorldShape });
                    }
            }
            foreach (var b in bodies)
            {
                var rb = (Rigidbody)b.rb;
                b.v = Vector3.zero;
                if (rb.moveSet) { if (!b.dynamic) b.v = (rb.movePos - rb.transform.position) / dt; rb.transform.position = rb.movePos; rb.moveSet = false; }
                if (rb.rotSet) { rb.transform.rotation = rb.moveRot; rb.rotSet = false; }
                // Contacts below change only linear velocity, so a body turns only by its own
                // angular velocity, torque and added spin, never from a hit as it would in Unity.
                if (b.dynamic)
                {
                    var v = rb.velocity;
                    if (rb.useGravity) v += Physics.gravity * dt;
                    v += rb.force * (b.inv * dt) + rb.dv;
                    v *= Math.Max(0f, 1f - rb.drag * dt);
                    var w = rb.angularVelocity + rb.dw;
                    if (rb.torque != Vector3.zero) w += rb.torque * (dt / Inertia(rb));
                    w *= Math.Max(0f, 1f - rb.angularDrag * dt);
                    if (w.magnitude > rb.maxAngularVelocity) w = w.normalized * rb.maxAngularVelocity;
                    rb.angularVelocity = w;
                    float wm = w.magnitude;
                    if (wm > 1e-6f) rb.transform.rotation = Quaternion.AngleAxis(wm * dt * Mathf.Rad2Deg, w / wm) * rb.transform.rotation;
                    b.v = v;
                }
                rb.force = rb.torque = rb.dv = rb.dw = Vector3.zero;
            }
            Simulate(ents, bodies, dt, false);
            foreach (var b in bodies) if (b.dynamic) ((Rigidbody)b.rb).velocity = b.v;
            Report(ents, pairs3, false, "", true);
        }

        static void Step2D(float dt)
        {
            var ents = new List<Ent>(); var bodies = new List<Body>(); var byRb = new Dictionary<Rigidbody2D, Body>();
            foreach (var go in Host.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                    if (c is Rigidbody2D rb && rb.Active)
                    {
                        var b = new Body { rb = rb, dynamic = rb.bodyType == RigidbodyType2D.Dynamic, reports = rb.bodyType != RigidbodyType2D.Static, inv = 1f / Math.Max(rb.mass, 1e-4f) };
                        byRb[rb] = b; bodies.Add(b);
                    }
            }
            foreach (var go in Host.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                    if (c is Collider2D col && col.Live)
                    {
                        var rb = col.attachedRigidbody;
                        ents.Add(new Ent { col = col, trigger = col.isTrigger, body = rb != null && byRb.TryGetValue(rb, out var b) ? b : null, shape = col.WorldShape });
                    }
            }
            foreach (var b in bodies)
            {
                var rb = (Rigidbody2D)b.rb; var tr = rb.transform;
                Vector2 v = rb.velocity, moved = Vector2.zero;
                if (rb.moveSet) { moved = rb.movePos - rb.position; rb.position = rb.movePos; rb.moveSet = false; }
                if (rb.bodyType == RigidbodyType2D.Static) continue;
                if (b.dynamic) v += Physics2D.gravity * (rb.gravityScale * dt);
                else { tr.position += new Vector3(v.x, v.y, 0f) * dt; v += moved / dt; }
                if (!rb.freezeRotation && rb.angularVelocity != 0) tr.rotation = Quaternion.AngleAxis(rb.angularVelocity * dt, Vector3.forward) * tr.rotation;
                b.v = new Vector3(v.x, v.y, 0f);
            }
            Simulate(ents, bodies, dt, true);
            foreach (var b in bodies) if (b.dynamic) ((Rigidbody2D)b.rb).velocity = new Vector2(b.v.x, b.v.y);
            // With collisions false only trigger pairs are tracked, so OnCollisionEnter2D, Stay2D
            // and Exit2D are never sent, unlike in Unity; solid 2D contacts still push bodies
            // apart in Simulate.
            Report(ents, pairs2, true, "2D", false);
        }

        static bool Skip(Ent a, Ent b)
            => a.col == b.col || a.body != null && a.body == b.body
               || a.col.transform.IsChildOf(b.col.transform) || b.col.transform.IsChildOf(a.col.transform);

        static (Component, Component) Key(Component a, Component b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

        // Moves each dynamic body by its velocity (in small enough pieces not to pass through thin things) and pushes it out of solid colliders.
        static void Simulate(List<Ent> ents, List<Body> bodies, float dt, bool flat)
        {
            impacts.Clear();
            var moving = bodies.FindAll(b => b.dynamic);
            var own = moving.ConvertAll(b => ents.FindAll(e => e.body == b && !e.trigger));
            int n = 1;
            for (int i = 0; i < moving.Count; i++)
            {
                float thin = 0.25f;
                foreach (var e in own[i]) thin = Math.Min(thin, Math.Max(0.02f, e.shape().Thickness));
                // All dynamic bodies share one piece count, set by the body that needs the most:
                // at 50 units/s a 0.02 s step moves 1 unit, and with 0.1 as its thinnest own
                // collider that gives 10 pieces, capped at 32.
                n = Math.Max(n, Math.Min(32, (int)Math.Ceiling(moving[i].v.magnitude * dt / thin)));
            }
            for (int k = 0; k < n; k++)
            {
                foreach (var b in moving) b.rb.transform.position += b.v * (dt / n);
                for (int i = 0; i < moving.Count; i++) if (own[i].Count > 0) Resolve(moving[i], own[i], ents, flat);
            }
        }

        static void Resolve(Body body, List<Ent> own, List<Ent> ents, bool flat)
        {
            for (int iter = 0; iter < 4; iter++)
            {
                bool any = false;
                foreach (var ea in own)
                {
                    var sa = ea.shape();
                    foreach (var eb in ents)
                    {
                        if (eb.trigger || eb.body == body || Skip(ea, eb)) continue;
                        var sb = eb.shape();
                        if (PhysicsShape.AabbApart(sa, sb, 0f)) continue;
                        float dist = PhysicsShape.Separation(sa, sb, flat, out var nrm, out _);
                        if (dist >= 0) continue;
                        any = true;
                        var other = eb.body != null && eb.body.dynamic ? eb.body : null;
                        float ia = body.inv, ib = other != null ? other.inv : 0f, sum = ia + ib;
                        body.rb.transform.position += nrm * (-dist * ia / sum);
                        if (other != null) other.rb.transform.position -= nrm * (-dist * ib / sum);
                        var rel = body.v - (eb.body != null ? eb.body.v : Vector3.zero);
                        float vn = Vector3.Dot(rel, nrm);
                        if (vn < 0)
                        {
                            var key = Key(ea.col, eb.col);
                            if (!impacts.ContainsKey(key)) impacts[key] = key.Item1 == ea.col ? rel : -rel;
                            float jn = -vn / sum;
                            var imp = nrm * jn;
                            var vt = rel - nrm * vn; float vtm = vt.magnitude;
                            if (vtm > 1e-6f) imp -= vt / vtm * Math.Min(vtm / sum, Friction * jn);
                            body.v += imp * ia;
                            if (other != null) other.v -= imp * ib;
                        }
                        sa = ea.shape();
                    }
                }
                if (!any) break;
            }
        }

        // Finds the touching pairs and sends Enter/Stay/Exit to both sides (and to their rigidbodies' objects).
        static void Report(List<Ent> ents, Dictionary<(Component, Component), Contact> pairs, bool flat, string suffix, bool collisions)
        {
            var now = new Dictionary<(Component, Component), Contact>();
            var shapes = ents.ConvertAll(e => e.shape());
            for (int i = 0; i < ents.Count; i++)
                for (int j = i + 1; j < ents.Count; j++)
                {
                    Ent ea = ents[i], eb = ents[j];
                    bool trigger = ea.trigger || eb.trigger;
                    if (trigger ? !(ea.body != null && ea.body.reports || eb.body != null && eb.body.reports)
                                : !collisions || !(ea.body != null && ea.body.dynamic || eb.body != null && eb.body.dynamic)) continue;
                    if (PhysicsShape.AabbApart(shapes[i], shapes[j], ContactOffset) || Skip(ea, eb)) continue;
                    float dist = PhysicsShape.Separation(shapes[i], shapes[j], flat, out var n, out var p);
                    // Triggers need real overlap, while solid pairs count as touching up to
                    // ContactOffset apart, so a pair pushed out to just touching still gets Stay.
                    if (trigger ? dist > 0 : dist > ContactOffset) continue;
                    var key = Key(ea.col, eb.col);
                    if (key.Item1 != ea.col) { var x = ea; ea = eb; eb = x; n = -n; }
                    if (!impacts.TryGetValue(key, out var rel))
                        rel = (ea.body != null ? ea.body.v : Vector3.zero) - (eb.body != null ? eb.body.v : Vector3.zero);
                    now[key] = new Contact { a = ea.col, b = eb.col, ba = ea.body, bb = eb.body, trigger = trigger, point = p, normal = n, rel = rel };
                }
            var old = new Dictionary<(Component, Component), Contact>(pairs);
            pairs.Clear();
            foreach (var kv in now) pairs[kv.Key] = kv.Value;
            foreach (var kv in now)
            {
                // A pair whose trigger flag changed gets Exit for the old kind, then Enter for the
                // new one.
                if (old.TryGetValue(kv.Key, out var was) && was.trigger == kv.Value.trigger) Send(kv.Value, "Stay", suffix);
                else { if (was != null) Send(was, "Exit", suffix); Send(kv.Value, "Enter", suffix); }
            }
            foreach (var kv in old) if (!now.ContainsKey(kv.Key)) Send(kv.Value, "Exit", suffix);
        }

        static void Send(Contact c, string phase, string suffix)
        {
            if (c.trigger)
            {
                To(c.a, c.ba, "OnTrigger" + phase + suffix, c.b);
                To(c.b, c.bb, "OnTrigger" + phase + suffix, c.a);
                return;
            }
            bool exit = phase == "Exit";
            // Each collision carries a single contact point, and Exit carries none.
            To(c.a, c.ba, "OnCollision" + phase, new Collision((Collider)c.b, exit ? noContacts : new[] { new ContactPoint(c.point, c.normal) }, -c.rel));
            To(c.b, c.bb, "OnCollision" + phase, new Collision((Collider)c.a, exit ? noContacts : new[] { new ContactPoint(c.point, -c.normal) }, c.rel));
        }

        static void To(Component col, Body body, string method, object arg)
        {
            var go = col.gameObject;
            Messages.Send(go, method, arg);
            if (body != null && body.rb.gameObject != go) Messages.Send(body.rb.gameObject, method, arg);
        }
    }
}
