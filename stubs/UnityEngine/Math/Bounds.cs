// Stand-in for UnityEngine.Bounds (Unity engine): own implementation of the members the game calls.
using System;

namespace UnityEngine
{
    /// <summary>Axis-aligned box stored as a centre and half-size (extents).</summary>
    [Serializable]
    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        /// <summary>Box centred on <paramref name="center"/> with full edge lengths <paramref name="size"/>.</summary>
        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center
        {
            get => m_Center;
            set => m_Center = value;
        }

        /// <summary>Full edge lengths (twice the extents).</summary>
        public Vector3 size
        {
            get => m_Extents * 2f;
            set => m_Extents = value * 0.5f;
        }

        public Vector3 extents
        {
            get => m_Extents;
            set => m_Extents = value;
        }

        public Vector3 min => m_Center - m_Extents;

        public Vector3 max => m_Center + m_Extents;

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        /// <summary>Grows the box just enough to include <paramref name="point"/>.</summary>
        public void Encapsulate(Vector3 point)
        {
            SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        }

        /// <summary>True when the point is inside or on the surface.</summary>
        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x &&
                   point.y >= lo.y && point.y <= hi.y &&
                   point.z >= lo.z && point.z <= hi.z;
        }

        /// <summary>True when the two boxes overlap or touch.</summary>
        public bool Intersects(Bounds bounds)
        {
            Vector3 aLo = min, aHi = max, bLo = bounds.min, bHi = bounds.max;
            return aLo.x <= bHi.x && aHi.x >= bLo.x &&
                   aLo.y <= bHi.y && aHi.y >= bLo.y &&
                   aLo.z <= bHi.z && aHi.z >= bLo.z;
        }

        public bool IntersectRay(Ray ray) => IntersectRay(ray, out _);

        /// <summary>
        /// Slab test. On a hit, <paramref name="distance"/> is the distance along the ray to the entry point,
        /// or 0 when the ray starts inside the box.
        /// </summary>
        public bool IntersectRay(Ray ray, out float distance)
        {
            Vector3 o = ray.origin, d = ray.direction, lo = min, hi = max;
            double tNear = double.NegativeInfinity, tFar = double.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                double oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z;
                double da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
                double la = axis == 0 ? lo.x : axis == 1 ? lo.y : lo.z;
                double ha = axis == 0 ? hi.x : axis == 1 ? hi.y : hi.z;
                if (Math.Abs(da) < 1e-12)
                {
                    if (oa < la || oa > ha)
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                double t1 = (la - oa) / da, t2 = (ha - oa) / da;
                if (t1 > t2)
                    (t1, t2) = (t2, t1);
                if (t1 > tNear) tNear = t1;
                if (t2 < tFar) tFar = t2;
                if (tNear > tFar || tFar < 0.0)
                {
                    distance = 0f;
                    return false;
                }
            }
            distance = (float)Math.Max(tNear, 0.0);
            return true;
        }

        public static bool operator ==(Bounds lhs, Bounds rhs) => lhs.m_Center == rhs.m_Center && lhs.m_Extents == rhs.m_Extents;
        public static bool operator !=(Bounds lhs, Bounds rhs) => !(lhs == rhs);

        public bool Equals(Bounds other) => m_Center.Equals(other.m_Center) && m_Extents.Equals(other.m_Extents);
        public override bool Equals(object other) => other is Bounds b && Equals(b);
        public override int GetHashCode() => HashCode.Combine(m_Center, m_Extents);

        public override string ToString() => "Center: " + m_Center + ", Extents: " + m_Extents;
    }
}
