// Stand-in for the NGUI kit: UISprite shows a named sprite of an atlas.
using UnityEngine;

public class UISprite : UIBasicSprite
{
    [SerializeField] protected UIAtlas mAtlas;
    [SerializeField] protected string mSpriteName;
    [System.NonSerialized] protected UISpriteData mSprite;
    [System.NonSerialized] protected bool mSpriteSet = false;

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set
        {
            if (mAtlas == value) return;
            mAtlas = value;
            mSprite = null;
            mSpriteSet = false;
            SetAtlasSprite(GetAtlasSprite());
            MarkAsChanged();
        }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set
        {
            if (mSpriteName == value) return;
            mSpriteName = value;
            mSprite = null;
            mSpriteSet = false;
            MarkAsChanged();
        }
    }

    public override Texture mainTexture { get { return mAtlas != null ? mAtlas.texture : null; } set { } }
    public override Material material { get { return mAtlas != null ? mAtlas.spriteMaterial : null; } set { } }

    public UISpriteData GetAtlasSprite()
    {
        if (!mSpriteSet) mSprite = null;
        if (mSprite == null && mAtlas != null)
        {
            if (!string.IsNullOrEmpty(mSpriteName)) SetAtlasSprite(mAtlas.GetSprite(mSpriteName));
            if (mSprite == null && mAtlas.spriteList.Count > 0 && string.IsNullOrEmpty(mSpriteName))
            {
                SetAtlasSprite(mAtlas.spriteList[0]);
                if (mSprite != null) mSpriteName = mSprite.name;
            }
        }
        return mSprite;
    }

    protected void SetAtlasSprite(UISpriteData sp)
    {
        mSpriteSet = true;
        mSprite = sp;
        if (sp != null) mSpriteName = sp.name;
    }

    /// <summary>Takes the size of the sprite with its padding.</summary>
    public override void MakePixelPerfect()
    {
        UISpriteData sp = GetAtlasSprite();
        if (sp == null) return;
        // Unlike NGUI, this stub neither scales by the atlas pixel size nor rounds odd sizes up to
        // even.
        if (mType == Type.Simple || mType == Type.Filled || !sp.hasBorder)
        {
            width = sp.width + sp.paddingLeft + sp.paddingRight;
            height = sp.height + sp.paddingTop + sp.paddingBottom;
        }
    }
}
