// Stand-in for NGUI's UILabel (NGUI asset): state only. The text is kept exactly as set, NGUI markup
// such as [FF0000], [-] and [i] included; nothing is drawn. The printed size that NGUI's auto-sizing
// labels take is estimated without a font: markup is skipped, a full-width (CJK) character is
// fontSize wide and any other character half that, and a line is fontSize + spacingY high.
// Own implementation of the members the game calls.
using System;
using UnityEngine;

public class UILabel : UIWidget
{
    /// <summary>What the label does when its text does not fit its rectangle.</summary>
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    [SerializeField] string m_Text = "";
    [SerializeField] int m_FontSize = 16;
    [SerializeField] int m_SpacingY;
    [SerializeField] Overflow m_Overflow = Overflow.ShrinkContent;
    [SerializeField] Color m_GradientTop = Color.white;
    [SerializeField] Color m_GradientBottom = new Color(0.7f, 0.7f, 0.7f, 1f);

    public string text
    {
        get { return m_Text; }
        set { m_Text = value ?? ""; }
    }

    public int fontSize
    {
        get { return m_FontSize; }
        set { m_FontSize = Mathf.Clamp(value, 0, 256); }
    }

    /// <summary>Extra pixels between lines.</summary>
    public int spacingY
    {
        get { return m_SpacingY; }
        set { m_SpacingY = value; }
    }

    public Color gradientTop
    {
        get { return m_GradientTop; }
        set { m_GradientTop = value; }
    }

    public Color gradientBottom
    {
        get { return m_GradientBottom; }
        set { m_GradientBottom = value; }
    }

    /// <summary>A ResizeFreely label is as wide as its printed text.</summary>
    public override int width
    {
        get { return m_Overflow == Overflow.ResizeFreely ? Measure(0).x : m_Width; }
        set { m_Width = value; }
    }

    /// <summary>ResizeFreely and ResizeHeight labels are as high as their printed lines.</summary>
    public override int height
    {
        get
        {
            if (m_Overflow == Overflow.ResizeFreely) return Measure(0).y;
            if (m_Overflow == Overflow.ResizeHeight) return Measure(m_Width).y;
            return m_Height;
        }
        set { m_Height = value; }
    }

    /// <summary>Pixel-perfect placement, and the rectangle grows to hold the whole text.</summary>
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        if (m_Overflow == Overflow.ResizeFreely) return;
        PrintedSize size = Measure(m_Overflow == Overflow.ResizeHeight ? m_Width : 0);
        if (m_Overflow != Overflow.ResizeHeight) m_Width = Math.Max(m_Width, size.x);
        m_Height = Math.Max(m_Height, size.y);
    }

    struct PrintedSize { public int x, y; }

    /// <summary>The printed size of the text; lines wrap at maxWidth when it is above 0.</summary>
    PrintedSize Measure(int maxWidth)
    {
        PrintedSize size = new PrintedSize();
        if (m_Text.Length == 0) return size;
        float lineWidth = 0f, widest = 0f;
        int lines = 1;
        for (int i = 0; i < m_Text.Length; i++)
        {
            char c = m_Text[i];
            if (c == '[')
            {
                int skip = MarkupLength(m_Text, i);
                if (skip > 0) { i += skip - 1; continue; }
            }
            if (c == '\n')
            {
                widest = Math.Max(widest, lineWidth);
                lineWidth = 0f;
                lines++;
                continue;
            }
            if (c == '\r') continue;
            float advance = IsWide(c) ? m_FontSize : m_FontSize * 0.5f;
            if (maxWidth > 0 && lineWidth > 0f && lineWidth + advance > maxWidth)
            {
                widest = Math.Max(widest, lineWidth);
                lineWidth = 0f;
                lines++;
            }
            lineWidth += advance;
        }
        widest = Math.Max(widest, lineWidth);
        size.x = Mathf.CeilToInt(widest);
        size.y = lines * (m_FontSize + m_SpacingY);
        return size;
    }

    static bool IsWide(char c)
    {
        return (c >= 0x1100 && c <= 0x115F) || (c >= 0x2E80 && c <= 0xD7A3) || (c >= 0xF900 && c <= 0xFAFF)
            || (c >= 0xFE30 && c <= 0xFE4F) || (c >= 0xFF00 && c <= 0xFF60) || (c >= 0xFFE0 && c <= 0xFFE6);
    }

    /// <summary>The length of the NGUI markup tag starting at text[start] ('['), or 0 if it is plain text.</summary>
    static int MarkupLength(string text, int start)
    {
        int end = text.IndexOf(']', start + 1);
        if (end < 0) return 0;
        string tag = text.Substring(start + 1, end - start - 1);
        switch (tag)
        {
            case "-": case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s":
            case "sub": case "/sub": case "sup": case "/sup": case "c": case "/c": case "/url":
                return end - start + 1;
        }
        if (tag.StartsWith("url=", StringComparison.Ordinal)) return end - start + 1;
        if (tag.Length == 6 || tag.Length == 8)
        {
            foreach (char h in tag)
                if (!Uri.IsHexDigit(h)) return 0;
            return end - start + 1;
        }
        return 0;
    }
}
