// Stand-in for UnityEngine.Material (Unity engine): state only. A material keeps its shader,
// render queue, keywords, tags and the property values set on it (by name or by id), and gives
// them back; nothing is drawn. Own implementation.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a material's shader, render queue, keywords, override tags and property values in
    /// name-keyed tables, so a value set by property id is stored under the name that
    /// Shader.IDToName gives back for it. A clone gets fresh copies of every table but still shares
    /// the shader and texture objects, so changing values on a copy leaves the original's tables
    /// alone.
    /// </summary>
    public class Material : Object
    {
        Shader m_Shader;
        int m_CustomRenderQueue = -1;
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        HashSet<string> m_Keywords = new HashSet<string>();
        Dictionary<string, string> m_Tags = new Dictionary<string, string>();

        /// <summary>For prefab assets (a material read from a data file).</summary>
        internal Material() { m_Shader = Shader.Find("Standard"); }
        public Material(Shader shader) { m_Shader = shader; }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

        public int renderQueue
        {
            get { return m_CustomRenderQueue >= 0 ? m_CustomRenderQueue : (m_Shader != null ? m_Shader.renderQueue : 2000); }
            set { m_CustomRenderQueue = value; }
        }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        static string N(int id) { return Shader.IDToName(id); }

        // ---- colours ----
        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public void SetColor(int nameID, Color value) { SetColor(N(nameID), value); }
        public Color GetColor(string name)
        {
            if (m_Colors.TryGetValue(name, out Color c)) return c;
            if (m_Vectors.TryGetValue(name, out Vector4 v)) return new Color(v.x, v.y, v.z, v.w);
            return name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
        }
        public Color GetColor(int nameID) { return GetColor(N(nameID)); }

        // ---- floats and ints (ints are stored as floats, as Unity does) ----
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public void SetFloat(int nameID, float value) { SetFloat(N(nameID), value); }
        public float GetFloat(string name) { return m_Floats.TryGetValue(name, out float f) ? f : 0f; }
        public float GetFloat(int nameID) { return GetFloat(N(nameID)); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }

        // ---- vectors ----
        public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
        public void SetVector(int nameID, Vector4 value) { SetVector(N(nameID), value); }

        // ---- textures ----
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public void SetTexture(int nameID, Texture value) { SetTexture(N(nameID), value); }
        public Texture GetTexture(string name) { return m_Textures.TryGetValue(name, out Texture t) ? t : null; }
        public Texture GetTexture(int nameID) { return GetTexture(N(nameID)); }
        public void SetTextureOffset(string name, Vector2 value) { m_Offsets[name] = value; }

        // ---- keywords and tags ----
        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
        public void SetOverrideTag(string tag, string val)
        {
            if (string.IsNullOrEmpty(val)) m_Tags.Remove(tag); else m_Tags[tag] = val;
        }

        void CopyInto(Material to)
        {
            to.m_Shader = m_Shader;
            to.m_CustomRenderQueue = m_CustomRenderQueue;
            to.m_Colors = new Dictionary<string, Color>(m_Colors);
            to.m_Floats = new Dictionary<string, float>(m_Floats);
            to.m_Vectors = new Dictionary<string, Vector4>(m_Vectors);
            to.m_Textures = new Dictionary<string, Texture>(m_Textures);
            to.m_Offsets = new Dictionary<string, Vector2>(m_Offsets);
            to.m_Keywords = new HashSet<string>(m_Keywords);
            to.m_Tags = new Dictionary<string, string>(m_Tags);
        }

        /// <summary>Instantiate: a copy with its own property tables.</summary>
        internal override Object CloneObject()
        {
            Material copy = (Material)base.CloneObject();
            CopyInto(copy);
            return copy;
        }
    }
}
