// Stand-in for UnityEngine.Mesh and MeshFilter (Unity engine): state only. A mesh keeps the
// arrays set on it (the getters give copies, as Unity does) and its bounds; a filter's `mesh`
// gives the filter its own copy of the shared mesh on first use. Own implementation.
using System;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        int[] m_Triangles = new int[0];
        Vector2[] m_UV = new Vector2[0];
        Color[] m_Colors = new Color[0];
        Bounds m_Bounds;

        public Mesh() { }

        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = Copy(value); } }
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = Copy(value); } }
        public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = Copy(value); } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = Copy(value); } }
        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        /// <summary>The box around the vertices.</summary>
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (Vector3 v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            m_Bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        internal override Object CloneObject()
        {
            Mesh copy = (Mesh)base.CloneObject();
            copy.m_Vertices = Copy(m_Vertices); copy.m_Triangles = Copy(m_Triangles);
            copy.m_UV = Copy(m_UV); copy.m_Colors = Copy(m_Colors);
            return copy;
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        [NonSerialized] Mesh m_Own;

        /// <summary>The filter's own mesh: a copy of the shared one made on first use (a new empty one if none).</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) { m_Mesh = new Mesh(); m_Own = m_Mesh; }
                else if (!ReferenceEquals(m_Mesh, m_Own))
                {
                    Mesh copy = (Mesh)Instantiate(m_Mesh);
                    copy.name = m_Mesh.name + " Instance";
                    m_Mesh = copy;
                    m_Own = copy;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Own = value; }
        }
    }
}
