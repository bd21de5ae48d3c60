// Part of the Unity engine stand-in: Unity's serialization rules as Instantiate uses them. A
// clone gets the serialized fields (public or [SerializeField], not [NonSerialized]) deep-copied,
// with references to objects inside the copied hierarchy pointed at their copies; serialized
// arrays, lists and [Serializable] classes are never null. Own implementation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SceneCloner
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;

        static bool IsEngineType(Type t) { return t.Assembly == s_EngineAssembly; }

        /// <summary>The fields Unity would serialize on this type (engine stand-in types keep all their state).</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out FieldInfo[] cached)) return cached;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Compiler-generated backing fields are always skipped here, even when marked
                    // [field: SerializeField]. Unity serializes those.
                    if (f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue;
                    bool engine = IsEngineType(t);
                    if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (!engine && !IsSerializableType(f.FieldType)) continue;
                    if (engine && typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            FieldInfo[] arr = list.ToArray();
            s_Fields[type] = arr;
            return arr;
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableElement(t.GetGenericArguments()[0]);
            if (t.IsValueType) return IsEngineType(t) || t.IsSerializable;
            // Generic class types other than List<T> count as not serializable here. Current Unity
            // does serialize a field whose type is a [Serializable] generic class.
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t.IsGenericType) return false;
            return t.IsSerializable || IsEngineType(t);
        }
        static bool IsSerializableElement(Type t)
        {
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) return false;
            return IsSerializableType(t);
        }
        static bool IsSerializableClass(Type t)
        {
            return !t.IsValueType && !t.IsArray && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && t.IsSerializable
                && !t.IsAbstract;
        }

        internal static object NewInstance(Type t)
        {
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>Gives null serialized arrays, lists and [Serializable] class fields their empty values, as Unity does.</summary>
        internal static void FillSerializedDefaults(object target) { FillDefaults(target, 0); }
        static void FillDefaults(object target, int depth)
        {
            // Nesting stops after depth 7 here. Unity's serialization depth limit is 10 levels.
            if (target == null || depth > 7 || IsEngineType(target.GetType())) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (IsEngineType(f.DeclaringType)) continue;
                object v = f.GetValue(target);
                if (v != null) { if (IsSerializableClass(f.FieldType)) FillDefaults(v, depth + 1); continue; }
                Type t = f.FieldType;
                if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (IsSerializableClass(t) && depth < 7)
                {
                    object o = NewInstance(t);
                    FillDefaults(o, depth + 1);
                    f.SetValue(target, o);
                }
            }
        }

        // ---- Instantiate ----
        internal static GameObject Clone(GameObject src, Transform parent, bool worldSpace, out Dictionary<object, object> map,
            Vector3? pos = null, Quaternion? rot = null)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(src, map);
            foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
                if (kv.Key is Component c && (!(c is Transform) || c is RectTransform)) CopyFields(c, kv.Value, map);
            copy.name = src.name + "(Clone)";
            Transform ct = copy.m_Transform;
            if (pos.HasValue)
            {
                Attach(ct, parent);
                ct.position = pos.Value;
                ct.rotation = rot.Value;
            }
            else if (parent != null && !worldSpace)
            {
                Attach(ct, parent);
            }
            else
            {
                Vector3 wp = src.m_Transform.position;
                Quaternion wr = src.m_Transform.rotation;
                Attach(ct, parent);
                ct.position = wp;
                ct.rotation = wr;
            }
            if (copy.activeInHierarchy) EngineLoop.ActivationChanged(copy, true);
            return copy;
        }
        static void Attach(Transform ct, Transform parent)
        {
            if (parent != null) { ct.m_Parent = parent; parent.m_Children.Add(ct); }
            else EngineLoop.RegisterRoot(ct.m_GameObject);
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.name, true);
            go.m_IsAsset = false;
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            if (src.m_Transform is RectTransform) go.UseRectTransform();
            go.m_Transform.CopyLocal(src.m_Transform);
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AttachComponent(nc);
                map[c] = nc;
            }
            foreach (Transform ch in src.m_Transform.m_Children)
            {
                if (ch.m_GameObject.m_Destroyed) continue;
                GameObject cc = CloneTree(ch.m_GameObject, map);
                cc.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return go;
        }

        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                object v = f.GetValue(from), cur = f.GetValue(to);
                // A [Serializable] class is transferred into the instance the copy's field initializer
                // made, as Unity does, so its unserialized fields keep their constructed values
                // (Rail.mRailFlg = new cBit32Array(1) keeps its bit array).
                if (v != null && cur != null && cur != v && cur.GetType() == v.GetType() && IsSerializableClass(v.GetType()) && !IsEngineType(v.GetType()))
                    CopyFields(v, cur, map);
                else
                    f.SetValue(to, CloneValue(v, f.FieldType, map, 0));
            }
        }

        static object CloneValue(object v, Type declared, Dictionary<object, object> map, int depth)
        {
            if (v == null)
            {
                if (declared.IsArray) return Array.CreateInstance(declared.GetElementType(), 0);
                if (declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(declared);
                if (IsSerializableClass(declared) && !IsEngineType(declared) && depth < 7)
                {
                    object o = NewInstance(declared);
                    FillDefaults(o, depth + 1);
                    return o;
                }
                return null;
            }
            Type t = v.GetType();
            if (v is Object uo)
            {
                if (map.TryGetValue(uo, out object mapped)) return mapped;
                return uo;
            }
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (t.IsArray)
            {
                Array a = (Array)v;
                Type et = t.GetElementType();
                Array na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), et, map, depth + 1), i);
                return na;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object e in list) nl.Add(CloneValue(e, et, map, depth + 1));
                return nl;
            }
            if (t.IsValueType)
            {
                if (IsEngineType(t) && !HasReferences(t)) return v;
                object box = v;
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(copy, CloneValue(f.GetValue(box), f.FieldType, map, depth + 1));
                return copy;
            }
            if (depth > 7 || !(t.IsSerializable || IsEngineType(t))) return IsEngineType(t) ? v : null;
            // The copy is built from the value's runtime type, so a subclass instance stays a
            // subclass. Unity serializes a plain field by its declared type and would give back
            // the base class.
            object n = NewInstance(t);
            foreach (FieldInfo f in SerializedFields(t))
                f.SetValue(n, CloneValue(f.GetValue(v), f.FieldType, map, depth + 1));
            return n;
        }
        static bool HasReferences(Type t)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && !(f.FieldType.IsValueType && IsEngineType(f.FieldType) && !HasReferences(f.FieldType))) return true;
            return false;
        }
    }
}
