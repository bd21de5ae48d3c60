// Stand-in for UnityEngine.Renderer, MeshRenderer and SkinnedMeshRenderer (Unity engine): state
// only. A renderer holds its materials; reading `material`/`materials` gives the renderer its own
// copies as Unity does ("<name> (Instance)"), `sharedMaterial(s)` gives the assets themselves.
// Nothing is drawn. Own implementation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        public int lightmapIndex = -1;
        public Vector4 lightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);
        /// <summary>The material copies this renderer made for itself.</summary>
        [NonSerialized] readonly List<Material> m_Instances = new List<Material>();

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>The first material, copied for this renderer on first use. A renderer with no
        /// material gets a blank placeholder (missing art), so callers can still set values.</summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0)
                {
                    Material blank = new Material(Shader.Find("Standard"));
                    blank.name = "Default-Material (Instance)";
                    m_Materials = new[] { blank };
                    m_Instances.Add(blank);
                }
                return InstanceAt(0);
            }
            set { sharedMaterial = value; }
        }
        public Material[] materials
        {
            get
            {
                Material[] a = new Material[m_Materials.Length];
                for (int i = 0; i < a.Length; i++) a[i] = InstanceAt(i);
                return a;
            }
            set { sharedMaterials = value; }
        }

        Material InstanceAt(int i)
        {
            Material m = m_Materials[i];
            if (ReferenceEquals(m, null) || m_Instances.Contains(m) || m == null) return m;
            Material copy = (Material)Instantiate(m);
            copy.name = m.name + " (Instance)";
            m_Materials[i] = copy;
            m_Instances.Add(copy);
            return copy;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
        public Transform rootBone;
        public Bounds localBounds;
    }
}
