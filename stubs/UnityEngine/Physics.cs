// Stand-in for the Unity engine: 2D colliders and bodies, casts answered from the colliders'
// geometry, enter messages on new overlaps, and the 3D Rigidbody of the wheel example (not the
// real engine). Solid pairs with a Dynamic body are pushed apart; a layer matrix can ignore pairs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public struct LayerMask
    {
        static readonly string[] names = new string[32];

        static LayerMask()
        {
            string[] table = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
                "Player", "Monster", "Named", "Boss", "Wall", "Effect" };
            Array.Copy(table, names, table.Length);
        }

        // -1 for a name not in the table.
        public static int NameToLayer(string layerName) { return layerName == null ? -1 : Array.IndexOf(names, layerName); }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    // Geometry in world space: centre from the transform and offset, size scaled by |lossyScale|.
    public abstract class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        internal Vector2 Center { get { return transform.TransformPoint(m_Offset); } }
        internal Vector2 Scale { get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(s.x), Math.Abs(s.y)); } }

        internal abstract Vector2 ClosestPoint(Vector2 p);

        // Distance along dir (a unit vector, or zero) at which a circle of radius r first touches
        // this collider; 0 when it touches at the start, infinity when never.
        internal abstract float Cast(Vector2 origin, Vector2 dir, float r);

        // Touching counts within Contact, so a body held against another stays in contact.
        internal const float Contact = 0.005f;

        internal bool Overlaps(Collider2D other)
        {
            if (this is CircleCollider2D c) return (other.ClosestPoint(Center) - Center).magnitude <= c.Radius + Contact;
            if (other is CircleCollider2D) return other.Overlaps(this);
            Vector2 d = Center - other.Center, h = ((BoxCollider2D)this).Half + ((BoxCollider2D)other).Half;
            return Math.Abs(d.x) <= h.x + Contact && Math.Abs(d.y) <= h.y + Contact;
        }

        // How far this collider must move to leave other: along the axis of least overlap for two
        // boxes, away from the nearest point otherwise; zero when they do not overlap.
        internal Vector2 Penetration(Collider2D other)
        {
            if (this is BoxCollider2D a && other is BoxCollider2D b)
            {
                Vector2 d = Center - other.Center, h = a.Half + b.Half;
                float ox = h.x - Math.Abs(d.x), oy = h.y - Math.Abs(d.y);
                if (ox <= 0f || oy <= 0f) return Vector2.zero;
                return ox < oy ? new Vector2(d.x < 0f ? -ox : ox, 0f) : new Vector2(0f, d.y < 0f ? -oy : oy);
            }
            if (!(this is CircleCollider2D c)) return other.Penetration(this) * -1f;
            Vector2 away = other is CircleCollider2D ? Center - other.Center : Center - other.ClosestPoint(Center);
            float depth = c.Radius + (other is CircleCollider2D o ? o.Radius : 0f) - away.magnitude;
            return depth > 0f ? (away.sqrMagnitude > 0f ? away.normalized : Vector2.right) * depth : Vector2.zero;
        }

        internal static float RayCircle(Vector2 origin, Vector2 dir, Vector2 center, float radius)
        {
            Vector2 m = origin - center;
            float c = m.sqrMagnitude - radius * radius;
            if (c <= 0f) return 0f;
            float b = Vector2.Dot(m, dir), disc = b * b - c;
            if (b >= 0f || disc < 0f) return float.PositiveInfinity;
            return -b - (float)Math.Sqrt(disc);
        }

        internal static float RayBox(Vector2 origin, Vector2 dir, Vector2 center, Vector2 half)
        {
            float near = 0f, far = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x - center.x : origin.y - center.y, d = axis == 0 ? dir.x : dir.y, h = axis == 0 ? half.x : half.y;
                if (Math.Abs(d) < 1e-7f)
                {
                    if (Math.Abs(o) > h) return float.PositiveInfinity;
                    continue;
                }
                float t1 = (-h - o) / d, t2 = (h - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : float.PositiveInfinity;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        internal Vector2 Half { get { Vector2 s = Scale; return new Vector2(m_Size.x * s.x, m_Size.y * s.y) * 0.5f; } }

        internal override Vector2 ClosestPoint(Vector2 p)
        {
            Vector2 c = Center, h = Half;
            return new Vector2(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y));
        }

        // The box grown by r with rounded corners: two grown boxes and four corner circles.
        internal override float Cast(Vector2 origin, Vector2 dir, float r)
        {
            Vector2 c = Center, h = Half;
            float t = Math.Min(RayBox(origin, dir, c, h + new Vector2(r, 0f)), RayBox(origin, dir, c, h + new Vector2(0f, r)));
            if (r <= 0f) return t;
            for (int i = 0; i < 4; i++)
            {
                Vector2 corner = c + new Vector2(i % 2 == 0 ? -h.x : h.x, i < 2 ? -h.y : h.y);
                t = Math.Min(t, RayCircle(origin, dir, corner, r));
            }
            return t;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal float Radius { get { Vector2 s = Scale; return m_Radius * Math.Max(s.x, s.y); } }

        internal override Vector2 ClosestPoint(Vector2 p)
        {
            Vector2 c = Center, d = p - c;
            float r = Radius;
            return d.sqrMagnitude <= r * r ? p : c + d.normalized * r;
        }

        internal override float Cast(Vector2 origin, Vector2 dir, float r) { return RayCircle(origin, dir, Center, Radius + r); }
    }

    // Moves its transform each physics step: Dynamic bodies fall by gravity * gravityScale and are
    // slowed by drag, velocity and angularVelocity (degrees/s about z) are integrated, Static
    // bodies stay.
    public class Rigidbody2D : Component
    {
        [SerializeField] RigidbodyType2D m_BodyType;
        [SerializeField] float m_GravityScale = 1f;
        [SerializeField] float m_LinearDrag;
        Vector2? moveTo;
        // Where the body stood after the last physics step (or when it came alive): a pair is pushed
        // back to the side it came from, also after the body was set somewhere in between.
        internal Vector2 before;

        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public RigidbodyType2D bodyType { get { return m_BodyType; } set { m_BodyType = value; } }
        public float gravityScale { get { return m_GravityScale; } set { m_GravityScale = value; } }
        public float drag { get { return m_LinearDrag; } set { m_LinearDrag = value; } }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        // Applied at the next physics step, in place of that step's velocity movement.
        public void MovePosition(Vector2 position) { moveTo = position; }

        // A force or torque over one fixed step of 1/60 s; mass and inertia are 1.
        public void AddForce(Vector2 force) { velocity += force * Engine.Step; }
        public void AddTorque(float torque) { angularVelocity += torque * Mathf.Rad2Deg * Engine.Step; }

        // Moves the body out of a contact and stops its motion into it.
        internal void Shift(Vector2 offset)
        {
            position += offset;
            Vector2 v = velocity;
            if (offset.x != 0f && v.x * offset.x < 0f) v.x = 0f;
            if (offset.y != 0f && v.y * offset.y < 0f) v.y = 0f;
            velocity = v;
        }

        internal override void LiveChanged(bool live) { before = position; }

        internal void Simulate(float dt)
        {
            if (m_BodyType == RigidbodyType2D.Static)
            {
                moveTo = null;
                return;
            }
            if (m_BodyType == RigidbodyType2D.Dynamic) velocity += Physics2D.gravity * (m_GravityScale * dt);
            if (moveTo.HasValue) position = moveTo.Value;
            else position += velocity * dt;
            // After the move, so a velocity that a script sets every frame moves the body in full.
            if (m_BodyType == RigidbodyType2D.Dynamic) velocity *= 1f / (1f + dt * m_LinearDrag);
            moveTo = null;
            if (angularVelocity != 0f) transform.rotation = Quaternion.AngleAxis(angularVelocity * dt, Vector3.forward) * transform.rotation;
        }
    }

    // The wheel example's body: only spin (radians/s) is integrated.
    public class Rigidbody : Component
    {
        [SerializeField] float m_MaxAngularVelocity = 7f;

        public float maxAngularVelocity { get { return m_MaxAngularVelocity; } set { m_MaxAngularVelocity = value; } }
        public Vector3 angularVelocity { get; set; }

        // Torque in local axes; mass and inertia are 1.
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            Vector3 w = angularVelocity + transform.rotation * torque * (mode == ForceMode.Force || mode == ForceMode.Acceleration ? Engine.Step : 1f);
            angularVelocity = w.magnitude > m_MaxAngularVelocity ? w.normalized * m_MaxAngularVelocity : w;
        }

        internal void Simulate(float dt)
        {
            Vector3 w = angularVelocity;
            if (w.sqrMagnitude > 0f) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static readonly bool[,] ignored = new bool[32, 32];

        // A project setting: it stays through Reset.
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;
        }

        static float Mobility(Rigidbody2D rb) { return rb != null && rb.bodyType == RigidbodyType2D.Dynamic ? 1f : 0f; }

        // Pushes apart the solid pairs in which a Dynamic body takes part, shared equally; other
        // bodies and colliders without a body do not move.
        static void Separate(List<Collider2D> colliders, List<Rigidbody2D> bodies)
        {
            int n = colliders.Count;
            var weight = new float[n];
            for (int i = 0; i < n; i++) weight[i] = colliders[i].isTrigger ? 0f : Mobility(bodies[i]);
            for (int iteration = 0; iteration < 3; iteration++)
            {
                Vector2[] center, half;
                Bounds(colliders, out center, out half);
                for (int i = 0; i < n; i++)
                {
                    for (int j = i + 1; j < n; j++)
                    {
                        float wa = weight[i], wb = weight[j];
                        if (wa + wb == 0f || Apart(center, half, i, j) || ReferenceEquals(bodies[i], bodies[j])) continue;
                        Collider2D a = colliders[i], b = colliders[j];
                        if (a.isTrigger || b.isTrigger || ignored[a.go.layer, b.go.layer]) continue;
                        Vector2 push = a.Penetration(b);
                        if (push.sqrMagnitude == 0f) continue;
                        // A body that went past the other's middle since the last step goes back the way it came.
                        float side = (center[i].x - Moved(bodies[i]).x) - (center[j].x - Moved(bodies[j]).x);
                        if (push.x != 0f && side * push.x < 0f)
                            push.x = Math.Sign(side) * (half[i].x + half[j].x + Math.Abs(center[i].x - center[j].x));
                        if (wa > 0f) bodies[i].Shift(push * (wa / (wa + wb)));
                        if (wb > 0f) bodies[j].Shift(push * -(wb / (wa + wb)));
                    }
                }
            }
        }

        static Vector2 Moved(Rigidbody2D rb) { return rb == null ? Vector2.zero : rb.position - rb.before; }

        // World bounding boxes, worked out once per pass so the pair loops can skip far pairs.
        static void Bounds(List<Collider2D> colliders, out Vector2[] center, out Vector2[] half)
        {
            center = new Vector2[colliders.Count];
            half = new Vector2[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                center[i] = colliders[i].Center;
                half[i] = colliders[i] is CircleCollider2D c ? new Vector2(c.Radius, c.Radius) : ((BoxCollider2D)colliders[i]).Half;
            }
        }

        static bool Apart(Vector2[] center, Vector2[] half, int i, int j)
        {
            return Math.Abs(center[i].x - center[j].x) > half[i].x + half[j].x + Collider2D.Contact
                || Math.Abs(center[i].y - center[j].y) > half[i].y + half[j].y + Collider2D.Contact;
        }

        internal static void Reset()
        {
            touching.Clear();
            gravity = new Vector2(0f, -9.81f);
        }

        static bool Usable(Collider2D c) { return !c.destroyed && c.enabled && c.go.IsLive; }

        // Moves the bodies, then sends the enter messages for the pairs that started overlapping.
        internal static void Simulate(float dt)
        {
            if (dt <= 0f) return;
            foreach (Component c in Engine.components.ToArray())
            {
                if (c is Rigidbody2D rb && !rb.destroyed && rb.go.IsLive) rb.Simulate(dt);
                else if (c is Rigidbody body && !body.destroyed && body.go.IsLive) body.Simulate(dt);
            }
            var colliders = new List<Collider2D>();
            var bodies = new List<Rigidbody2D>();
            foreach (Component c in Engine.components)
            {
                if (c is Collider2D col && Usable(col))
                {
                    colliders.Add(col);
                    bodies.Add(col.attachedRigidbody);
                }
            }
            Separate(colliders, bodies);
            foreach (Rigidbody2D rb in bodies)
            {
                if (rb != null) rb.before = rb.position;
            }
            var now = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D, Collider2D)>();
            Vector2[] center, half;
            Bounds(colliders, out center, out half);
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (Apart(center, half, i, j) || ReferenceEquals(bodies[i], bodies[j]) || bodies[i] == null && bodies[j] == null || ignored[colliders[i].go.layer, colliders[j].go.layer]) continue;
                    if (!colliders[i].Overlaps(colliders[j])) continue;
                    var pair = (colliders[i], colliders[j]);
                    now.Add(pair);
                    if (!touching.Contains(pair)) entered.Add(pair);
                }
            }
            touching = now;
            foreach (var (a, b) in entered)
            {
                if (!Usable(a) || !Usable(b)) continue;
                if (a.isTrigger || b.isTrigger)
                {
                    Notify(a, "OnTriggerEnter2D", b);
                    Notify(b, "OnTriggerEnter2D", a);
                }
                else
                {
                    Notify(a, "OnCollisionEnter2D", new Collision2D { collider = b });
                    Notify(b, "OnCollisionEnter2D", new Collision2D { collider = a });
                }
            }
        }

        // To the collider's object, and to its body's object when that is another one.
        static void Notify(Collider2D to, string message, object arg)
        {
            Rigidbody2D rb = to.attachedRigidbody;
            foreach (MonoBehaviour mb in to.GetComponents<MonoBehaviour>()) Engine.Call(mb, message, arg, true);
            if (rb != null && rb.go != to.go)
            {
                foreach (MonoBehaviour mb in rb.GetComponents<MonoBehaviour>()) Engine.Call(mb, message, arg, true);
            }
        }

        // Hits of a circle of that radius moving from origin along direction, nearest first. A
        // collider around the origin is hit at distance 0. Only enabled colliders of active objects
        // on the mask's layers with minDepth <= z <= maxDepth count.
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            Vector2 dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Component c in Engine.components)
            {
                if (!(c is Collider2D col) || !Usable(col) || (layerMask & (1 << col.go.layer)) == 0) continue;
                float z = col.transform.position.z;
                if (z < minDepth || z > maxDepth) continue;
                float t = col.Cast(origin, dir, radius);
                if (t > distance) continue;
                hits.Add(new RaycastHit2D { collider = col, distance = t, point = col.ClosestPoint(origin + dir * t) });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        // The nearest hit; its collider is null when nothing is hit.
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            RaycastHit2D[] hits = CircleCastAll(origin, radius, direction, distance, layerMask, minDepth, maxDepth);
            return hits.Length > 0 ? hits[0] : default(RaycastHit2D);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return CircleCast(origin, 0f, direction, distance, layerMask);
        }
    }
}
