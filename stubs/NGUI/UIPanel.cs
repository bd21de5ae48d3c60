// Stand-in for NGUI's UIPanel (NGUI asset): state only. A panel keeps the alpha (0..1) that NGUI
// would multiply into the widgets under it; nothing is drawn. Own implementation of the members the
// game calls.
using UnityEngine;

public class UIPanel : UIRect
{
    [SerializeField] float m_Alpha = 1f;

    public override float alpha
    {
        get { return m_Alpha; }
        set { m_Alpha = Mathf.Clamp01(value); }
    }
}
