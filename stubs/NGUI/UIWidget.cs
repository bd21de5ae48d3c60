// Stand-in for NGUI's UIRect and UIWidget (NGUI asset, Tasharen Entertainment): state only. A widget
// keeps its colour, alpha, size, depth and pivot and draws nothing; MakePixelPerfect puts it on whole
// pixels at unit scale, and the widget kinds then take their natural size. Own implementation of the
// members the game calls.
using UnityEngine;

/// <summary>Base of widgets and panels: anything with an alpha.</summary>
public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color m_Color = Color.white;
    [SerializeField] protected Pivot m_Pivot = Pivot.Center;
    [SerializeField] protected int m_Width = 100;
    [SerializeField] protected int m_Height = 100;
    [SerializeField] protected int m_Depth;

    public Color color
    {
        get { return m_Color; }
        set { m_Color = value; }
    }

    /// <summary>The alpha of the widget's colour.</summary>
    public override float alpha
    {
        get { return m_Color.a; }
        set { m_Color.a = value; }
    }

    /// <summary>Where the widget's transform sits on its rectangle (the value only; nothing is moved).</summary>
    public Pivot pivot
    {
        get { return m_Pivot; }
        set { m_Pivot = value; }
    }

    public virtual int width
    {
        get { return m_Width; }
        set { m_Width = value; }
    }

    public virtual int height
    {
        get { return m_Height; }
        set { m_Height = value; }
    }

    /// <summary>Draw order among the widgets of a panel.</summary>
    public int depth
    {
        get { return m_Depth; }
        set { m_Depth = value; }
    }

    /// <summary>Rounds the local position to whole pixels and resets the scale to 1 (keeping mirroring).</summary>
    public virtual void MakePixelPerfect()
    {
        Transform t = transform;
        Vector3 p = t.localPosition;
        t.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
        Vector3 s = t.localScale;
        t.localScale = new Vector3(Mathf.Sign(s.x), Mathf.Sign(s.y), 1f);
    }
}
