// Stand-in for the NGUI kit: UIProgressBar keeps a value from 0 to 1, shows it on its foreground widget and runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
    public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

    public static UIProgressBar current;

    public Transform thumb;
    [SerializeField] protected UIWidget mBG;
    [SerializeField] protected UIWidget mFG;
    [SerializeField] protected float mValue = 1f;
    [SerializeField] protected FillDirection mFill = FillDirection.LeftToRight;
    public int numberOfSteps = 0;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    public UIWidget foregroundWidget { get { return mFG; } set { mFG = value; ForceUpdate(); } }
    public UIWidget backgroundWidget { get { return mBG; } set { mBG = value; } }
    public FillDirection fillDirection { get { return mFill; } set { mFill = value; ForceUpdate(); } }

    public float value
    {
        get
        {
            if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
            return mValue;
        }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue == v) return;
            float before = this.value;
            mValue = v;
            if (before == this.value) return;
            ForceUpdate();
            if (current == null)
            {
                current = this;
                try { EventDelegate.Execute(onChange); }
                finally { current = null; }
            }
        }
    }

    public float alpha
    {
        get
        {
            if (mFG != null) return mFG.alpha;
            if (mBG != null) return mBG.alpha;
            return 1f;
        }
        set
        {
            if (mFG != null) mFG.alpha = value;
            if (mBG != null) mBG.alpha = value;
            if (thumb != null)
            {
                UIWidget w = thumb.GetComponent<UIWidget>();
                if (w != null) w.alpha = value;
            }
        }
    }

    protected void Start()
    {
        OnStart();
        ForceUpdate();
    }

    protected virtual void OnStart() { }

    /// <summary>Shows the value: a filled sprite's fill amount, else the part of the foreground drawn.</summary>
    public virtual void ForceUpdate()
    {
        // Unlike NGUI, this stub never moves the thumb to follow the value, so a thumb keeps its
        // place.
        if (mFG == null) return;
        float v = value;
        bool vertical = mFill == FillDirection.BottomToTop || mFill == FillDirection.TopToBottom;
        bool inverted = mFill == FillDirection.RightToLeft || mFill == FillDirection.TopToBottom;
        UIBasicSprite sp = mFG as UIBasicSprite;
        if (sp != null && sp.type == UIBasicSprite.Type.Filled)
        {
            sp.fillDirection = vertical ? UIBasicSprite.FillDirection.Vertical : UIBasicSprite.FillDirection.Horizontal;
            sp.invert = inverted;
            sp.fillAmount = v;
        }
        else if (vertical)
            mFG.drawRegion = inverted ? new Vector4(0f, 1f - v, 1f, 1f) : new Vector4(0f, 0f, 1f, v);
        else
            mFG.drawRegion = inverted ? new Vector4(1f - v, 0f, 1f, 1f) : new Vector4(0f, 0f, v, 1f);
    }
}
