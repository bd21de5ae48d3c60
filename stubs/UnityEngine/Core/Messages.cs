// Part of the Unity engine stand-in: finds and calls a MonoBehaviour's message methods (Awake,
// Update, OnCollisionEnter ...) by name, as the engine does, private ones and base-class ones included.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name)
        {
            if (s_Cache.TryGetValue((type, name), out MethodInfo m)) return m;
            m = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(Flags))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsAbstract)
                    {
                        if (m == null || mi.GetParameters().Length == 0) m = mi;
                    }
                if (m != null) break;
            }
            s_Cache[(type, name)] = m;
            return m;
        }

        /// <summary>Calls the message; exceptions are logged as the engine does and the frame goes on.</summary>
        internal static object Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null) return null;
            try
            {
                object r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { arg });
                return r;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
