// Stand-in for UnityEngine.Resources, AssetBundle and their requests (Unity engine). Resources
// are files under Assets/Resources (found case-insensitively, as Unity does); a bundle
// "<name>.den" is a folder whose files are its assets (.txt/.bytes TextAsset, .json prefab,
// .wav AudioClip, .png Texture2D). Loads complete at once. Own implementation.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal static void ClearCache() { s_Cache.Clear(); }

        public static Object Load(string path)
        {
            if (s_Cache.TryGetValue(path, out Object o) && o != null) return o;
            string file = AssetFiles.FindFile(Path.Combine(Application.dataPath, "Resources"), path);
            if (file == null) return null;
            o = AssetFiles.LoadFile(file);
            s_Cache[path] = o;
            return o;
        }
        /// <summary>An image file imported as a sprite: the whole texture, pivot at the centre.</summary>
        internal static Sprite ToSprite(Texture2D tex)
        {
            Sprite s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            s.name = tex.name;
            return s;
        }
        public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { asset = Load(path) }; }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        public Object[] allAssets { get; internal set; }
    }

    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_Open = new List<AssetBundle>();
        string m_Folder;
        readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static AssetBundle LoadFromFile(string path)
        {
            string full = Path.GetFullPath(path);
            if (!Directory.Exists(full))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            foreach (AssetBundle b in s_Open)
                if (b.m_Folder == full)
                {
                    Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
            AssetBundle ab = new AssetBundle();
            ab.m_Folder = full;
            string rel = full.Replace('\\', '/');
            int at = rel.LastIndexOf("/InGameData/", StringComparison.OrdinalIgnoreCase);
            rel = at >= 0 ? rel.Substring(at + 12) : Path.GetFileName(rel);
            ab.name = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length).ToLowerInvariant();
            s_Open.Add(ab);
            return ab;
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            return new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
        }
        internal static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle b in s_Open.ToArray()) b.Unload(unloadAllObjects);
        }

        string[] Files()
        {
            string[] files = Directory.GetFiles(m_Folder);
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        public string[] GetAllAssetNames()
        {
            List<string> names = new List<string>();
            foreach (string f in Files())
                names.Add(("assets/" + name + "/" + Path.GetFileName(f)).ToLowerInvariant());
            return names.ToArray();
        }
        public bool Contains(string assetName) { return FindAsset(assetName) != null; }

        string FindAsset(string assetName)
        {
            if (m_Destroyed) return null;
            // Only the file name without its extension is compared, so the folders and extension
            // in assetName are ignored. Unity instead matches a full path against the asset's own
            // path, and a wrong folder fails there.
            string want = Path.GetFileNameWithoutExtension(assetName.Replace('\\', '/'));
            foreach (string f in Files())
                if (string.Equals(Path.GetFileNameWithoutExtension(f), want, StringComparison.OrdinalIgnoreCase)) return f;
            return null;
        }
        Object LoadPath(string file)
        {
            if (!m_Loaded.TryGetValue(file, out Object o) || o == null)
            {
                o = AssetFiles.LoadFile(file);
                m_Loaded[file] = o;
            }
            return o;
        }
        public Object LoadAsset(string name)
        {
            string f = FindAsset(name);
            return f == null ? null : LoadPath(f);
        }
        public Object[] LoadAllAssets()
        {
            List<Object> list = new List<Object>();
            if (!m_Destroyed) foreach (string f in Files()) list.Add(LoadPath(f));
            return list.ToArray();
        }
        public AssetBundleRequest LoadAllAssetsAsync()
        {
            Object[] all = LoadAllAssets();
            return new AssetBundleRequest { asset = all.Length > 0 ? all[0] : null, allAssets = all };
        }
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (m_Destroyed) return;
            if (unloadAllLoadedObjects)
                foreach (Object o in m_Loaded.Values) if (o != null) o.m_Destroyed = true;
            m_Loaded.Clear();
            s_Open.Remove(this);
            m_Destroyed = true;
        }
    }

    /// <summary>Reads one asset file into its engine object, by extension.</summary>
    internal static class AssetFiles
    {
        static readonly string[] s_Exts = { ".json", ".txt", ".bytes", ".png", ".wav" };

        /// <summary>Finds root/relPath.ext, matching each part case-insensitively.</summary>
        internal static string FindFile(string root, string relPath)
        {
            string[] parts = relPath.Replace('\\', '/').Split('/');
            string dir = root;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!Directory.Exists(dir)) return null;
                string next = null;
                foreach (string d in Directory.GetDirectories(dir))
                    if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) { next = d; break; }
                if (next == null) return null;
                dir = next;
            }
            if (!Directory.Exists(dir)) return null;
            string last = parts[parts.Length - 1];
            foreach (string ext in s_Exts)
                foreach (string f in Directory.GetFiles(dir))
                    if (string.Equals(Path.GetFileName(f), last + ext, StringComparison.OrdinalIgnoreCase)) return f;
            return null;
        }

        internal static Object LoadFile(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(file);
            Object o;
            switch (ext)
            {
                case ".json": o = PrefabReader.ReadFile(file); break;
                case ".png": { Texture2D t = new Texture2D(2, 2); t.LoadImage(File.ReadAllBytes(file)); o = t; break; }
                case ".wav": o = AudioClip.FromWav(name, File.ReadAllBytes(file)); break;
                default: o = new TextAsset(File.ReadAllBytes(file)); break;
            }
            o.name = name;
            return o;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        /// <summary>
        /// Unlike Unity, where TextAsset has public constructors (including one taking a string),
        /// here a TextAsset can only be made internally from a loaded file's bytes.
        /// </summary>
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public byte[] bytes { get { return m_Bytes; } }
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return System.Text.Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
    }
}
