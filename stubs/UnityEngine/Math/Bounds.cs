// Stand-in for UnityEngine.Bounds (Unity engine): own implementation of the members the game calls.
using System;

namespace UnityEngine
{
    /// <summary>Axis-aligned box stored as a centre and half-size (extents).</summary>
    [Serializable]
    public struct Bounds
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
    }
}
