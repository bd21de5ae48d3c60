// Stand-in for NGUI's UITexture (NGUI asset): state only. Keeps the texture it shows, the shader
// and the UV rectangle; MakePixelPerfect sizes it to the shown part of the texture. Own
// implementation of the members the game calls.
using UnityEngine;

public class UITexture : UIWidget
{
    [SerializeField] Texture m_Texture;
    [SerializeField] Shader m_Shader;
    [SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

    public Texture mainTexture
    {
        get { return m_Texture; }
        set { m_Texture = value; }
    }

    public Shader shader
    {
        get { return m_Shader; }
        set { m_Shader = value; }
    }

    /// <summary>The part of the texture shown, in 0..1 texture coordinates.</summary>
    public Rect uvRect
    {
        get { return m_UVRect; }
        set { m_UVRect = value; }
    }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        if (m_Texture == null) return;
        m_Width = Mathf.RoundToInt(m_Texture.width * Mathf.Abs(m_UVRect.width));
        m_Height = Mathf.RoundToInt(m_Texture.height * Mathf.Abs(m_UVRect.height));
    }
}
