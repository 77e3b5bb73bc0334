/*
 * Extends the sprite widget so its atlas can arrive later. A loader calls OnAtlasLoaded with the
 * atlas and its type, which picks the sprite by SpriteIndex when one is set and otherwise assigns
 * the atlas, optionally makes it pixel-perfect, marks it Loaded and raises both completion events.
 * On destroy it detaches from its panel and, if an atlas type was recorded, asks the resource
 * manager to release that atlas.
 */
using System;
using UnityEngine;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Loader;

[ExecuteInEditMode]
[RequireComponent(typeof(UISpriteEx))]
public class UISpriteEx : UISprite
{
    bool mMakePixelPerfect = false;

    public int SpriteIndex
    {
        get { return mSpriteIndex; }
        set { mSpriteIndex = value; }
    }
    int mSpriteIndex = -1;

    public bool NeedMakePixelPerfect
    {
        get { return mMakePixelPerfect; }
        set { mMakePixelPerfect = value; }
    }
    bool mLoaded = false;
    public bool Loaded
    {
        get { return mLoaded; }
    }
    UI图包类型 mAtlasType = UI图包类型.max;
    public UI图包类型 AtlasType
    {
        get { return mAtlasType; }
    }

    public void OnAtlasLoaded(UI图包类型 t, UIAtlas a)
    {
        // Unity's overloaded null check is true once the component is destroyed, so a late load
        // callback does nothing.
        if (null == this) { return; }

        mAtlasType = t;

        // With an index set, the sprite data is looked up by index and the name, atlas and set
        // flag are written directly before marking the widget changed.
        if (mSpriteIndex != -1)
        {
            mSprite = a.FindSpriteData(mSpriteIndex);

            if (mSprite != null)
            {
                mSpriteName = mSprite.name;
                mAtlas = a;
                mSpriteSet = true;
                MarkAsChanged();
            }
        }

        // Reached when no index was set or the lookup found nothing; the atlas is then assigned
        // through the property rather than the backing field.
        if (mSprite == null)
        {
            atlas = a;
        }

        if (mMakePixelPerfect)
        {
            MakePixelPerfect();
        }

        mLoaded = true;

        if (OnAtlasLoadOvered != null)
        {
            OnAtlasLoadOvered(a);
        }
        if (OnAtlasLoadOvered0 != null)
        {
            OnAtlasLoadOvered0();
        }
    }

    void OnDestroy()
    {
        RemoveFromPanel();

        // The max value means no atlas was ever delivered, so there is nothing to release.
        if (mAtlasType != UI图包类型.max)
        {
            if (null != SingletonMBT<UIResourceManager>.Inst)
            {
            	SingletonMBT<UIResourceManager>.Inst.RemoveAtlasList(AtlasType);
            }
        }
    }

    public delegate void EventHandler(UIAtlas a);
    public event EventHandler OnAtlasLoadOvered;

    public delegate void EventHandler0();
    public event EventHandler0 OnAtlasLoadOvered0;
}
