// Stand-in for the NGUI kit: UILabel keeps its text, font and style as set.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }
    public enum Effect { None, Shadow, Outline }

    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;
    [SerializeField] Object mFont;
    [SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
    [SerializeField] Effect mEffectStyle = Effect.None;
    [SerializeField] bool mEncoding = true;

    public virtual string text
    {
        get { return mText; }
        set
        {
            mText = value ?? "";
            if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) Resize();
            MarkAsChanged();
        }
    }

    public int fontSize { get { return mFontSize; } set { mFontSize = value; } }
    public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; } }
    public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }
    public Color effectColor { get; set; } = Color.black;
    public bool supportEncoding { get { return mEncoding; } set { mEncoding = value; } }

    /// <summary>The font: a UIFont or a dynamic Font.</summary>
    public Object ambigiousFont { get { return mFont; } set { mFont = value; } }

    // Measures the text as fontSize-sized cells, a line per '\n'.
    void Resize()
    {
        string[] lines = mText.Split('\n');
        int longest = 0;
        foreach (string l in lines) longest = Mathf.Max(longest, l.Length);
        if (mOverflow == Overflow.ResizeFreely) width = longest * mFontSize;
        height = lines.Length * mFontSize;
    }
}
