/*
 * Holds settings for a line-and-spell effect: a particle system, line sprites with per-line scale
 * tweens, a camera, and the current and previous sprite renderers.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 力線＋呪文本体
/// </summary>
public class cLineWork : MonoBehaviour
{
    public ParticleSystem LineParticle;
    public List<Sprite> m_Lines;

    public cInter[] m_LinesScale;
    float m_LineWorkNo;
    int m_OldLineWorkNo = -1;

    /// <summary>
    /// Per and m_Per are one value; writing either one changes the other.
    /// </summary>
    public float Per
    {
        get
        {
            return m_Per;
        }
        set
        {
            m_Per = value;
        }
    }
    public float m_Per;

    public Camera m_Cam;
    public SpriteRenderer m_Sprite, m_OldSprite;
    Color sprite_col = Color.white;
    Color old_sprite_col = Color.white;
    Vector3 sprite_scale = Vector3.one;
    Vector3 old_sprite_scale = Vector3.one;
    public bool DebugDraw;
}
