// Stand-in for UnityEngine.Ray (Unity engine): own implementation of the members the game calls.
using System;

namespace UnityEngine
{
    /// <summary>Half-line from <see cref="origin"/> along <see cref="direction"/>; the direction is kept normalised.</summary>
    [Serializable]
    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin
        {
            get => m_Origin;
            set => m_Origin = value;
        }

        /// <summary>Unit direction; assigning normalises the value.</summary>
        public Vector3 direction
        {
            get => m_Direction;
            set => m_Direction = value.normalized;
        }
    }
}
