// Stand-in for the Unity engine (Unity 4.x API as src/ calls it): 2D physics. After FixedUpdate each fixed
// step, non-kinematic Rigidbody2Ds are integrated (gravity, forces, velocity) and overlaps are tested
// between enabled colliders on active objects where at least one side has a Rigidbody2D (on its object or
// a parent). Shapes use world position and lossyScale; rotation is ignored; a polygon counts as its
// bounding box. Trigger pairs get OnTriggerEnter2D/Stay2D/Exit2D(Collider2D), others
// OnCollisionEnter2D/Stay2D/Exit2D(Collision2D), sent to the behaviours of both objects (no exit when a side
// was destroyed).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public class Collider : Component
    {
        private bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
        public Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent)
                {
                    Rigidbody2D rb = t.m_GameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        // World-space axis-aligned box of the shape (rotation ignored).
        internal virtual void GetBox(out Vector2 min, out Vector2 max)
        {
            Vector2 p = transform.position;
            min = p;
            max = p;
        }

        internal virtual bool IsCircle(out Vector2 centre, out float radius)
        {
            centre = Vector2.zero;
            radius = 0f;
            return false;
        }

        internal Vector2 WorldOffset(Vector2 local)
        {
            Vector3 s = transform.lossyScale;
            return (Vector2)transform.position + new Vector2(local.x * s.x, local.y * s.y);
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        private Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
        public Vector2 center { get; set; }

        internal override void GetBox(out Vector2 min, out Vector2 max)
        {
            Vector2 c = WorldOffset(center);
            Vector3 s = transform.lossyScale;
            Vector2 half = new Vector2(Mathf.Abs(m_Size.x * s.x), Mathf.Abs(m_Size.y * s.y)) * 0.5f;
            min = c - half;
            max = c + half;
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        private float m_Radius = 0.5f;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public Vector2 center { get; set; }

        internal override bool IsCircle(out Vector2 centre, out float r)
        {
            centre = WorldOffset(center);
            Vector3 s = transform.lossyScale;
            r = m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            return true;
        }

        internal override void GetBox(out Vector2 min, out Vector2 max)
        {
            Vector2 c;
            float r;
            IsCircle(out c, out r);
            min = c - new Vector2(r, r);
            max = c + new Vector2(r, r);
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        private Vector2[] m_Points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        public Vector2[] points { get { return m_Points; } set { m_Points = value; } }

        internal override void GetBox(out Vector2 min, out Vector2 max)
        {
            min = new Vector2(float.MaxValue, float.MaxValue);
            max = new Vector2(float.MinValue, float.MinValue);
            foreach (Vector2 lp in m_Points)
            {
                Vector2 p = WorldOffset(lp);
                min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
                max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
            }
            if (m_Points.Length == 0) base.GetBox(out min, out max);
        }
    }

    public sealed class Rigidbody2D : Component
    {
        private float m_Mass = 1f;
        private float m_GravityScale = 1f;

        public float mass { get { return m_Mass; } set { m_Mass = value; } }
        public float gravityScale { get { return m_GravityScale; } set { m_GravityScale = value; } }
        public float angularDrag { get; set; }
        public bool isKinematic { get; set; }
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }

        private float InvMass { get { return m_Mass > 0f ? 1f / m_Mass : 0f; } }

        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            float k = mode == ForceMode2D.Impulse ? InvMass : InvMass * Time.fixedDeltaTime;
            velocity += force * k;
        }

        public void AddRelativeForce(Vector2 relativeForce) { AddRelativeForce(relativeForce, ForceMode2D.Force); }

        public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode) { AddForce(transform.rotation * (Vector3)relativeForce, mode); }

        public void AddForceAtPosition(Vector2 force, Vector2 position) { AddForceAtPosition(force, position, ForceMode2D.Force); }

        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode)
        {
            AddForce(force, mode);
            Vector2 r = position - (Vector2)transform.position;
            AddTorque((r.x * force.y - r.y * force.x) * Mathf.Rad2Deg, mode);
        }

        public void AddTorque(float torque) { AddTorque(torque, ForceMode2D.Force); }

        public void AddTorque(float torque, ForceMode2D mode)
        {
            // This stub scales torque by the inverse of the mass, unlike Unity, which uses the
            // body's moment of inertia.
            float k = mode == ForceMode2D.Impulse ? InvMass : InvMass * Time.fixedDeltaTime;
            angularVelocity += torque * k;
        }

        internal void Integrate(float dt)
        {
            if (isKinematic) return;
            // This stub applies only the y component of Physics2D.gravity, unlike Unity, which
            // applies the whole vector.
            Vector2 v = velocity + new Vector2(0f, Physics2D.gravity.y * m_GravityScale * dt);
            velocity = v;
            angularVelocity *= 1f / (1f + dt * angularDrag);
            Transform t = transform;
            t.position += (Vector3)(v * dt);
            if (angularVelocity != 0f) t.rotation = Quaternion.AngleAxis(angularVelocity * dt, Vector3.forward) * t.rotation;
        }
    }

    public class Joint2D : Behaviour
    {
    }

    public struct ContactPoint2D
    {
        internal Vector2 m_Point;
        internal Vector2 m_Normal;

        public Vector2 point { get { return m_Point; } }
        public Vector2 normal { get { return m_Normal; } }
    }

    public class Collision2D
    {
        internal Collider2D m_Collider;
        internal ContactPoint2D[] m_Contacts;

        public Collider2D collider { get { return m_Collider; } }
        public GameObject gameObject { get { return m_Collider.gameObject; } }
        public ContactPoint2D[] contacts { get { return m_Contacts; } }
    }

    public sealed class Physics2D
    {
        private struct Pair
        {
            public Collider2D a;
            public Collider2D b;
            public bool trigger;
        }

        private static readonly Dictionary<long, Pair> s_Pairs = new Dictionary<long, Pair>();
        private static readonly List<long> s_PairOrder = new List<long>();

        private static Vector2 s_Gravity = new Vector2(0f, -9.81f);

        public static Vector2 gravity { get { return s_Gravity; } set { s_Gravity = value; } }

        internal static void Clear()
        {
            s_Pairs.Clear();
            s_PairOrder.Clear();
        }

        private static bool Live(Collider2D c)
        {
            return !c.m_Destroyed && c.m_Enabled && c.m_GameObject != null && !c.m_GameObject.m_IsAsset && c.m_GameObject.activeInHierarchy;
        }

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            List<Collider2D> colliders = new List<Collider2D>();
            List<Rigidbody2D> bodiesOfColliders = new List<Rigidbody2D>();
            foreach (GameObject go in Engine.s_GameObjects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components.ToArray())
                {
                    Rigidbody2D rb = c as Rigidbody2D;
                    if (rb != null && !rb.m_Destroyed) rb.Integrate(dt);
                    Collider2D col = c as Collider2D;
                    if (col != null && Live(col)) colliders.Add(col);
                }
            }
            foreach (Collider2D col in colliders) bodiesOfColliders.Add(col.attachedRigidbody);

            HashSet<long> touching = new HashSet<long>();
            List<Pair> entered = new List<Pair>();
            List<Pair> stayed = new List<Pair>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Rigidbody2D ra = bodiesOfColliders[i];
                    Rigidbody2D rb = bodiesOfColliders[j];
                    if (ra == null && rb == null) continue;
                    if (ra != null && ReferenceEquals(ra, rb)) continue;
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    if (!Overlap(a, b)) continue;
                    long key = Key(a, b);
                    touching.Add(key);
                    Pair p;
                    if (s_Pairs.TryGetValue(key, out p))
                    {
                        stayed.Add(p);
                    }
                    else
                    {
                        p = new Pair { a = a, b = b, trigger = a.isTrigger || b.isTrigger };
                        s_Pairs[key] = p;
                        s_PairOrder.Add(key);
                        entered.Add(p);
                    }
                }
            }
            List<Pair> exited = new List<Pair>();
            foreach (long key in s_PairOrder.ToArray())
            {
                if (touching.Contains(key)) continue;
                // A destroyed collider leaves its pairs without an exit message, as in the engine.
                if (!Gone(s_Pairs[key].a) && !Gone(s_Pairs[key].b)) exited.Add(s_Pairs[key]);
                s_Pairs.Remove(key);
                s_PairOrder.Remove(key);
            }
            foreach (Pair p in entered) Send(p, "Enter");
            foreach (Pair p in stayed) Send(p, "Stay");
            foreach (Pair p in exited) Send(p, "Exit");
        }

        private static long Key(Collider2D a, Collider2D b)
        {
            int x = a.m_InstanceID, y = b.m_InstanceID;
            if (x > y) { int t = x; x = y; y = t; }
            return ((long)x << 32) | (uint)y;
        }

        private static void Send(Pair p, string phase)
        {
            if (p.trigger)
            {
                SendTo(p.a, "OnTrigger" + phase + "2D", p.b);
                SendTo(p.b, "OnTrigger" + phase + "2D", p.a);
            }
            else
            {
                // A callback may destroy either side at once (DestroyImmediate): the other is then not told.
                if (!Gone(p.a) && !Gone(p.b)) SendTo(p.a, "OnCollision" + phase + "2D", MakeCollision(p.a, p.b));
                if (!Gone(p.a) && !Gone(p.b)) SendTo(p.b, "OnCollision" + phase + "2D", MakeCollision(p.b, p.a));
            }
        }

        private static bool Gone(Collider2D c)
        {
            return c.m_Destroyed || c.m_GameObject == null || c.m_GameObject.m_Destroyed;
        }

        private static void SendTo(Collider2D self, string message, object arg)
        {
            if (Gone(self)) return;
            Engine.SendToBehaviours(self.m_GameObject, message, arg);
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && !ReferenceEquals(rb.m_GameObject, self.m_GameObject)) Engine.SendToBehaviours(rb.m_GameObject, message, arg);
        }

        private static Collision2D MakeCollision(Collider2D self, Collider2D other)
        {
            Vector2 amin, amax, bmin, bmax;
            self.GetBox(out amin, out amax);
            other.GetBox(out bmin, out bmax);
            Vector2 lo = new Vector2(Mathf.Max(amin.x, bmin.x), Mathf.Max(amin.y, bmin.y));
            Vector2 hi = new Vector2(Mathf.Min(amax.x, bmax.x), Mathf.Min(amax.y, bmax.y));
            Vector2 normal = ContactNormal(self, other, amin, amax, bmin, bmax);
            ContactPoint2D cp = new ContactPoint2D();
            cp.m_Point = (lo + hi) * 0.5f;
            cp.m_Normal = normal;
            Collision2D c = new Collision2D();
            c.m_Collider = other;
            // This stub always gives one contact point, unlike Unity, which may report more than
            // one.
            c.m_Contacts = new ContactPoint2D[] { cp };
            return c;
        }

        // The normal of the contact as seen by self: pointing from the other collider towards self. Boxes
        // use the axis of least penetration; a circle uses the line from its centre to the nearest point.
        private static Vector2 ContactNormal(Collider2D self, Collider2D other, Vector2 amin, Vector2 amax, Vector2 bmin, Vector2 bmax)
        {
            Vector2 ca, cb;
            float ra, rb;
            bool circleA = self.IsCircle(out ca, out ra);
            bool circleB = other.IsCircle(out cb, out rb);
            Vector2 n = Vector2.zero;
            if (circleA && circleB) n = ca - cb;
            else if (circleA) n = ca - new Vector2(Mathf.Clamp(ca.x, bmin.x, bmax.x), Mathf.Clamp(ca.y, bmin.y, bmax.y));
            else if (circleB) n = new Vector2(Mathf.Clamp(cb.x, amin.x, amax.x), Mathf.Clamp(cb.y, amin.y, amax.y)) - cb;
            if (n.sqrMagnitude > 1e-12f) return n.normalized;
            float ox = Mathf.Min(amax.x, bmax.x) - Mathf.Max(amin.x, bmin.x);
            float oy = Mathf.Min(amax.y, bmax.y) - Mathf.Max(amin.y, bmin.y);
            Vector2 d = (amin + amax) - (bmin + bmax);
            if (ox < oy) return new Vector2(d.x >= 0f ? 1f : -1f, 0f);
            return new Vector2(0f, d.y >= 0f ? 1f : -1f);
        }

        private static bool Overlap(Collider2D a, Collider2D b)
        {
            Vector2 ca, cb;
            float ra, rb;
            bool circleA = a.IsCircle(out ca, out ra);
            bool circleB = b.IsCircle(out cb, out rb);
            if (circleA && circleB) return (ca - cb).sqrMagnitude <= (ra + rb) * (ra + rb);
            if (circleA || circleB)
            {
                Collider2D box = circleA ? b : a;
                Vector2 c = circleA ? ca : cb;
                float r = circleA ? ra : rb;
                Vector2 min, max;
                box.GetBox(out min, out max);
                Vector2 closest = new Vector2(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y));
                return (closest - c).sqrMagnitude <= r * r;
            }
            Vector2 amin, amax, bmin, bmax;
            a.GetBox(out amin, out amax);
            b.GetBox(out bmin, out bmax);
            return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y;
        }
    }
}
