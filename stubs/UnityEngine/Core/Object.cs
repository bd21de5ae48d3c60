// Stand-in for UnityEngine.Object (Unity engine): names, instance ids, destroy with Unity's
// null-equality after destroy, Instantiate as a deep copy with references remapped, and the
// finders. Own implementation of the members the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int s_NextId = 1;
        [NonSerialized] internal int m_InstanceID = s_NextId++;
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] string m_Name = "";
        [NonSerialized] public HideFlags hideFlags;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value ?? ""; }
        }

        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_Destroyed); }
        public override int GetHashCode() { return m_InstanceID; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        // ---- destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// allowDestroyingAssets is ignored and assets are destroyed anyway, while Unity refuses to
        /// destroy an asset without it and logs an error.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }
        /// <summary>Destroys at once; GameObjects and components override this to run their messages.</summary>
        internal virtual void DestroyNow() { m_Destroyed = true; }

        /// <summary>
        /// Does nothing in this stub, while Unity keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        // ---- instantiate ----
        /// <summary>Copies a non-scene object (material, texture ...); GameObjects and components override.</summary>
        internal virtual Object CloneObject()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceID = s_NextId++;
            copy.m_Destroyed = false;
            return copy;
        }

        public static Object Instantiate(Object original)
        {
            return Instantiate(original, null, false);
        }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null)
            {
                Object o = original.CloneObject();
                o.name = original.name + "(Clone)";
                return o;
            }
            GameObject src = go ?? comp.gameObject;
            GameObject copy = SceneCloner.Clone(src, parent, instantiateInWorldSpace, out Dictionary<object, object> map);
            return go != null ? copy : (Object)map[comp];
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        // ---- finders (scene objects only, active ones as Unity does) ----
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object o in EngineLoop.FindObjects(typeof(T), false)) return (T)o;
            return null;
        }
    }
}
