// Stand-in for UnityEngine.Shader (Unity engine): state only. Shader.Find gives one shader
// object per name (nothing is compiled), and PropertyToID gives each property name a stable id.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly List<string> s_Names = new List<string>();

        /// <summary>The queue materials of this shader use unless they set their own.</summary>
        public int renderQueue = 2000;

        /// <summary>The shader of that name; the same object for the same name.</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!s_Shaders.TryGetValue(name, out Shader s) || s == null)
            {
                s = new Shader();
                s.name = name;
                s_Shaders[name] = s;
            }
            return s;
        }

        public static int PropertyToID(string name)
        {
            if (name == null) name = "";
            if (!s_Ids.TryGetValue(name, out int id))
            {
                id = s_Names.Count + 1;
                s_Ids[name] = id;
                s_Names.Add(name);
            }
            return id;
        }

        /// <summary>The name an id stands for (the stand-in keeps material properties by name).</summary>
        internal static string IDToName(int id)
        {
            return id >= 1 && id <= s_Names.Count ? s_Names[id - 1] : "";
        }
    }
}
