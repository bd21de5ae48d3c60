// Stand-in for NGUI's UI2DSprite (NGUI asset): state only. Keeps the Unity sprite it shows and its
// fill amount (0..1); MakePixelPerfect sizes it to the sprite's rectangle. Own implementation of the
// members the game calls.
using UnityEngine;

public class UI2DSprite : UIWidget
{
    [SerializeField] Sprite m_Sprite;
    [SerializeField] float m_FillAmount = 1f;

    public Sprite sprite2D
    {
        get { return m_Sprite; }
        set { m_Sprite = value; }
    }

    /// <summary>How much of the sprite a filled sprite shows, kept within 0..1.</summary>
    public float fillAmount
    {
        get { return m_FillAmount; }
        set { m_FillAmount = Mathf.Clamp01(value); }
    }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        if (m_Sprite == null) return;
        Rect r = m_Sprite.rect;
        m_Width = Mathf.RoundToInt(r.width);
        m_Height = Mathf.RoundToInt(r.height);
    }
}
