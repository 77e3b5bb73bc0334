// Stand-in for the NGUI kit: UIButton runs its onClick handlers when clicked while enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    [SerializeField] bool mIsEnabled = true;      // as the prefab holds it
    string mNormalSprite, mHoverSprite, mPressedSprite, mDisabledSprite;

    /// <summary>The sprites that the target shows in each state; an unset one shows the normal sprite.</summary>
    public string normalSprite { get { return mNormalSprite; } set { mNormalSprite = value; SetState(mState, true); } }
    public string hoverSprite { get { return mHoverSprite; } set { mHoverSprite = value; SetState(mState, true); } }
    public string pressedSprite { get { return mPressedSprite; } set { mPressedSprite = value; SetState(mState, true); } }
    public string disabledSprite { get { return mDisabledSprite; } set { mDisabledSprite = value; SetState(mState, true); } }

    public override void SetState(State state, bool instant)
    {
        base.SetState(state, instant);
        UISprite sp = (tweenTarget != null ? tweenTarget : gameObject).GetComponent<UISprite>();
        if (sp == null || mNormalSprite == null) return;
        string name = state == State.Hover ? mHoverSprite : state == State.Pressed ? mPressedSprite : state == State.Disabled ? mDisabledSprite : null;
        sp.spriteName = string.IsNullOrEmpty(name) ? mNormalSprite : name;
    }

    /// <summary>Whether the button takes clicks: off when the script or its collider is off.</summary>
    public override bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider c = GetComponent<Collider>();
            return c != null ? c.enabled : mIsEnabled;
        }
        set
        {
            Collider c = GetComponent<Collider>();
            if (c != null) c.enabled = value;
            mIsEnabled = value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    protected virtual void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        try { EventDelegate.Execute(onClick); }
        finally { current = null; }
    }
}
