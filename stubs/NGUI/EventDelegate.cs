// Stand-in for NGUI's EventDelegate (NGUI asset): one entry of a callback list such as
// UIButton.onClick. An entry is either a delegate added in code or, as set in a prefab, a target
// MonoBehaviour and the name of a parameterless method on it (public or private, found by
// reflection when it runs). A delegate whose target is a MonoBehaviour also records that target and
// its method name, so that a copy made by Instantiate calls the copied target. Own implementation.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField] MonoBehaviour m_Target;
    [SerializeField] string m_MethodName;
    [NonSerialized] Callback m_Callback;
    [NonSerialized] MethodInfo m_Method;
    [NonSerialized] Type m_MethodOwner;

    public EventDelegate(Callback call) { Set(call); }

    void Set(Callback call)
    {
        m_Callback = call;
        m_Method = null;
        MonoBehaviour mb = call == null ? null : call.Target as MonoBehaviour;
        m_Target = mb;
        m_MethodName = mb == null ? null : call.Method.Name;
    }

    bool Matches(Callback call)
    {
        if (call == null) return false;
        if (m_Callback != null && m_Callback.Equals(call)) return true;
        MonoBehaviour mb = call.Target as MonoBehaviour;
        return mb != null && ReferenceEquals(mb, m_Target) && call.Method.Name == m_MethodName;
    }

    /// <summary>Calls the delegate or the target's method; false when there is nothing to call.</summary>
    public bool Execute()
    {
        if (m_Callback != null)
        {
            if (m_Callback.Target is UnityEngine.Object owner && owner == null) return false;
            m_Callback();
            return true;
        }
        if (m_Target == null || string.IsNullOrEmpty(m_MethodName)) return false;
        MethodInfo m = FindMethod();
        if (m == null)
        {
            Debug.LogError("Could not find method '" + m_MethodName + "' on " + m_Target.GetType());
            return false;
        }
        try
        {
            m.Invoke(m_Target, null);
        }
        catch (TargetInvocationException e) when (e.InnerException != null)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        return true;
    }

    MethodInfo FindMethod()
    {
        Type type = m_Target.GetType();
        if (m_Method != null && m_MethodOwner == type && m_Method.Name == m_MethodName) return m_Method;
        m_Method = null;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null && m_Method == null; t = t.BaseType)
            foreach (MethodInfo mi in t.GetMethods(flags))
                if (mi.Name == m_MethodName && mi.GetParameters().Length == 0 && !mi.IsAbstract) { m_Method = mi; break; }
        m_MethodOwner = type;
        return m_Method;
    }

    /// <summary>Runs every entry of the list in order. An entry that throws is logged and the rest still run.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate del in list.ToArray())
        {
            if (del == null) continue;
            try
            {
                del.Execute();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    /// <summary>Adds the callback to the list unless it is already there; returns its entry.</summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            Debug.LogWarning("Attempting to add a callback to a list that's null");
            return null;
        }
        foreach (EventDelegate del in list)
            if (del != null && del.Matches(callback)) return del;
        EventDelegate added = new EventDelegate(callback);
        list.Add(added);
        return added;
    }
}
