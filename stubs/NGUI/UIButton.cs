// Stand-in for NGUI's UIButton (NGUI asset): a clickable widget's behaviour. NGUI's UICamera sends
// OnPress(true), OnPress(false) and OnClick to the object under the pointer; on OnClick an enabled
// button runs its onClick list. Colour changes on press and hover are not modelled (nothing is
// drawn). Own implementation of the members the game calls.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    /// <summary>Run on click.</summary>
    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>
    /// True while the component is enabled and its collider, if it has one, is enabled too.
    /// Setting it switches the collider when there is one, otherwise the component.
    /// </summary>
    public bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider c = GetComponent<Collider>();
            return c == null || c.enabled;
        }
        set
        {
            Collider c = GetComponent<Collider>();
            if (c != null) c.enabled = value;
            else enabled = value;
        }
    }

    /// <summary>The click message: a disabled button, or one that is not in the active scene, does nothing.</summary>
    void OnClick()
    {
        if (isEnabled && gameObject.activeInHierarchy) EventDelegate.Execute(onClick);
    }
}
