// Stand-in for NGUI's NGUITools helpers (NGUI asset): the one the game calls. Own implementation.
using UnityEngine;

public static class NGUITools
{
    /// <summary>
    /// Removes every child from t at once (childCount is 0 afterwards, and Find no longer sees them)
    /// and destroys them at the end of the frame, as Object.Destroy does. The children are taken out
    /// of the hierarchy without being re-parented, so no inactive child is woken on the way out.
    /// </summary>
    public static void DestroyChildren(Transform t)
    {
        if (t == null) return;
        while (t.m_Children.Count > 0)
        {
            Transform child = t.m_Children[t.m_Children.Count - 1];
            t.m_Children.RemoveAt(t.m_Children.Count - 1);
            child.m_Parent = null;
            Object.Destroy(child.gameObject);
        }
    }
}
