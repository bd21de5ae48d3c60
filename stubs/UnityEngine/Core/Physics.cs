// Stand-in for Unity's physics queries and contact messages (Unity engine): box, sphere and
// mesh colliders (a mesh collider is its bounds box), Physics.Linecast/Raycast, Collider.Raycast,
// and, once a frame, OnCollisionEnter/Stay/Exit and OnTriggerEnter for overlapping colliders (boxes as oriented boxes)
// where one of the two has a Rigidbody. Own implementation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool isTrigger;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        internal bool Live { get { return m_Enabled && !m_Destroyed && m_GameObject != null && m_GameObject.activeInHierarchy; } }
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent)
                {
                    Rigidbody rb = t.m_GameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>The local box this collider tests (a sphere overrides the tests).</summary>
        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.zero; } }

        /// <summary>World bounds; empty (zero size) while the collider is disabled or its object inactive, as Unity gives.</summary>
        public Bounds bounds
        {
            get
            {
                if (!Live) return new Bounds(Vector3.zero, Vector3.zero);
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector3 c = LocalCenter, h = LocalSize * 0.5f;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 p = m.MultiplyPoint3x4(c + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
                    min = Vector3.Min(min, p); max = Vector3.Max(max, p);
                }
                Bounds b = new Bounds((min + max) * 0.5f, max - min);
                return b;
            }
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!Live) return false;
            return Intersect(ray.origin, ray.direction.normalized, maxDistance, out hitInfo);
        }

        /// <summary>Ray against the oriented box in local space; a ray that starts inside does not hit.</summary>
        internal virtual bool Intersect(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Matrix4x4 inv = transform.worldToLocalMatrix;
            Vector3 o = inv.MultiplyPoint3x4(origin);
            Vector3 d = inv.MultiplyVector(dir);
            Vector3 c = LocalCenter, h = LocalSize * 0.5f;
            Vector3 min = c - h, max = c + h;
            if (o.x > min.x && o.x < max.x && o.y > min.y && o.y < max.y && o.z > min.z && o.z < max.z) return false;
            float tmin = 0f, tmax = float.MaxValue;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = d[i];
                if (Mathf.Abs(di) < 1e-9f)
                {
                    if (oi < min[i] || oi > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - oi) / di, t2 = (max[i] - oi) / di;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            Vector3 localHit = o + d * tmin;
            Vector3 world = transform.localToWorldMatrix.MultiplyPoint3x4(localHit);
            float dist = Vector3.Distance(origin, world);
            if (dist > maxDistance) return false;
            Vector3 n = Vector3.zero;
            if (axis >= 0) n[axis] = d[axis] > 0 ? -1f : 1f;
            hit = new RaycastHit { point = world, distance = dist, collider = this, normal = transform.TransformDirection(n).normalized };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    /// <summary>A mesh collider stands as its mesh's bounds box: center and size.</summary>
    public class MeshCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
        }
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return Vector3.one * (radius * 2f); } }

        internal override bool Intersect(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            Vector3 oc = origin - c;
            if (oc.sqrMagnitude < r * r) return false;
            float b = Vector3.Dot(oc, dir);
            float disc = b * b - (oc.sqrMagnitude - r * r);
            if (disc < 0f) return false;
            float t = -b - Mathf.Sqrt(disc);
            if (t < 0f || t > maxDistance) return false;
            Vector3 p = origin + dir * t;
            hit = new RaycastHit { point = p, distance = t, collider = this, normal = (p - c).normalized };
            return true;
        }
    }

    /// <summary>
    /// Only a marker for contact messages here: nothing moves under gravity, and isKinematic and
    /// useGravity change nothing. Unity simulates the body.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider thisCollider;
        public Collider otherCollider;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public ContactPoint[] contacts { get; internal set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static readonly HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        internal static void Reset() { s_Touching.Clear(); }

        static List<Collider> LiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (Object o in EngineLoop.FindObjects(typeof(Collider), false))
            {
                Collider c = (Collider)o;
                if (c.Live) list.Add(c);
            }
            return list;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            bool found = false;
            foreach (Collider c in LiveColliders())
            {
                // Trigger colliders are always skipped here, while Unity's ray queries hit
                // triggers by default (Physics.queriesHitTriggers).
                if (c.isTrigger || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
                if (c.Intersect(origin, dir, maxDistance, out RaycastHit h) && (!found || h.distance < hitInfo.distance))
                {
                    hitInfo = h;
                    found = true;
                }
            }
            return found;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            Vector3 d = end - start;
            return Raycast(start, d, out hitInfo, d.magnitude, layerMask);
        }

        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider sa && b is SphereCollider sb)
                return (sa.WorldCenter - sb.WorldCenter).magnitude <= sa.WorldRadius + sb.WorldRadius;
            if (a is SphereCollider || b is SphereCollider) return a.bounds.Intersects(b.bounds);
            return BoxesOverlap(a, b);
        }

        /// <summary>Two oriented boxes overlap unless one of the 15 separating axes parts them.</summary>
        static bool BoxesOverlap(Collider a, Collider b)
        {
            Vector3[] ua = Axes(a, out Vector3 ha), ub = Axes(b, out Vector3 hb);
            Vector3 d = a.transform.localToWorldMatrix.MultiplyPoint3x4(a.LocalCenter) - b.transform.localToWorldMatrix.MultiplyPoint3x4(b.LocalCenter);
            bool Parts(Vector3 n)
            {
                if (n.sqrMagnitude < 1e-9f) return false;
                float ra = 0f, rb = 0f;
                for (int i = 0; i < 3; i++) { ra += ha[i] * Mathf.Abs(Vector3.Dot(ua[i], n)); rb += hb[i] * Mathf.Abs(Vector3.Dot(ub[i], n)); }
                return Mathf.Abs(Vector3.Dot(d, n)) > ra + rb;
            }
            for (int i = 0; i < 3; i++)
                if (Parts(ua[i]) || Parts(ub[i])) return false;
            foreach (Vector3 x in ua) foreach (Vector3 y in ub) if (Parts(Vector3.Cross(x, y))) return false;
            return true;
        }
        static Vector3[] Axes(Collider c, out Vector3 half)
        {
            Matrix4x4 m = c.transform.localToWorldMatrix;
            Vector3 h = c.LocalSize * 0.5f;
            Vector3[] u = { m.MultiplyVector(Vector3.right), m.MultiplyVector(Vector3.up), m.MultiplyVector(Vector3.forward) };
            half = new Vector3(h.x * u[0].magnitude, h.y * u[1].magnitude, h.z * u[2].magnitude);
            for (int i = 0; i < 3; i++) u[i] = u[i].normalized;
            return u;
        }

        /// <summary>The physics step: contact and trigger messages for pairs that overlap.</summary>
        internal static void Step()
        {
            List<Collider> all = LiveColliders();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider, string)> messages = new List<(Collider, Collider, string)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    // No layer collision matrix is applied, so colliders on any two layers can
                    // touch, unlike Unity. Kinematic bodies also get contacts with everything.
                    if (ra == null && rb == null) continue;
                    if (ra != null && ra == rb) continue;
                    if (!Overlap(a, b)) continue;
                    now.Add((a, b));
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool was = s_Touching.Contains((a, b));
                    // A trigger gets only OnTriggerEnter in this stub, never OnTriggerStay or
                    // OnTriggerExit, which Unity also sends.
                    if (trigger) { if (!was) messages.Add((a, b, "OnTriggerEnter")); }
                    else messages.Add((a, b, was ? "OnCollisionStay" : "OnCollisionEnter"));
                }
            foreach ((Collider a, Collider b) in s_Touching)
                if (!now.Contains((a, b)) && !a.isTrigger && !b.isTrigger && a && b) messages.Add((a, b, "OnCollisionExit"));
            s_Touching.Clear();
            foreach (var p in now) s_Touching.Add(p);
            foreach ((Collider a, Collider b, string msg) in messages)
            {
                Send(a, b, msg);
                Send(b, a, msg);
            }
        }
        static void Send(Collider self, Collider other, string msg)
        {
            if (!self || !other) return;
            object arg;
            if (msg == "OnTriggerEnter") arg = other;
            else
            {
                Bounds x = self.bounds, y = other.bounds;
                Vector3 p = (Vector3.Max(x.min, y.min) + Vector3.Min(x.max, y.max)) * 0.5f;
                arg = new Collision
                {
                    collider = other,
                    contacts = new[] { new ContactPoint { point = p, normal = (x.center - y.center).normalized, thisCollider = self, otherCollider = other } },
                };
            }
            GameObject go = self.gameObject;
            go.SendMessage(msg, arg);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != go) rb.gameObject.SendMessage(msg, arg);
        }
    }
}
