/*
 * Draws a horizontal progress bar from two atlas sprites: a background centred on the component's
 * transform and a fill whose width is the full-value fill width scaled by Value. Property setters
 * only mark work: sprite or atlas changes set mNeedRebuild, and size or value changes set
 * mNeedUpdateShow. Update handles both flags each frame, rebuild first. Rebuild returns pooled
 * renderers through Free and resolves both SpriteData entries through U3DSprite.FindSpriteData;
 * OnAtlasLoadOvered then creates the renderers, either at once or when the atlas finishes loading.
 * Renderers come from and go back to the per-SpriteData pools kept by U3DSprite, under the shared
 * pool root.
 */
using System;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Loader;
using UnityEngine;

namespace Assets.Script.U3DGUI
{
    [AddComponentMenu("U3DGUI/U3DProgressBar")]
    [ExecuteInEditMode]
    public class U3DProgressBar : MonoBehaviour
    {
        /// <summary>
        /// Atlas whose sprites both renderers use; CreateProgressBar replaces the default max
        /// through the AtlasType setter.
        /// </summary>
        [SerializeField][HideInInspector]
        UI图包类型 mAtlasType = UI图包类型.max;

        [SerializeField][HideInInspector]
        string mBGSprite = string.Empty;

        [SerializeField][HideInInspector]
        string mValSprite = string.Empty;


        /// <summary>
        /// Forced background display size in pixels; 0 or less keeps the background sprite's own
        /// size on that axis. It is stored as short, so larger values passed through the int paths
        /// wrap.
        /// </summary>
        [SerializeField][HideInInspector]
        short mShowWidth;

        [SerializeField][HideInInspector]
        short mShowHeight;

        /// <summary>
        /// Fill rectangle relative to the background: an offset from the background's left edge
        /// plus a full-value width and height in pixels. A width or height of 0 or less falls back
        /// to the fill sprite's own size.
        /// </summary>
        [SerializeField][HideInInspector]
        short mValOffX;

        [SerializeField][HideInInspector]
        short mValOffY;

        [SerializeField][HideInInspector]
        short mValWidth;

        [SerializeField][HideInInspector]
        short mValHeight;

        [SerializeField][HideInInspector]
        Color mBGColor = Color.white;

        [SerializeField][HideInInspector]
        Color mValColor = Color.white;

        /// <summary>
        /// Resolved atlas; null means Rebuild must fetch it from UIResourceManager and load it
        /// asynchronously.
        /// </summary>
        UIAtlas mAtlas;

        /// <summary>
        /// Starts true so the first Update builds renderers for the serialized settings.
        /// </summary>
        bool mNeedRebuild = true;

        /// <summary>
        /// Sprite index inside the atlas; -1 means the sprite is looked up by name.
        /// </summary>
        int mBGAtlasIndex = -1;

        int mValAtlasIndex = -1;

        SpriteRenderer mBGRenderer;

        SpriteRenderer mValRenderer;

        Transform mBGTrans;

        Transform mValTrans;

        /// <summary>
        /// Shared cached sprite descriptions that own the renderer pools; the renderer and
        /// transform fields are non-null only between OnAtlasLoadOvered and Free.
        /// </summary>
        U3DSprite.SpriteData mBGSpriteData;

        U3DSprite.SpriteData mValSpriteData;

        Transform mCacheTrans;

        /// <summary>
        /// Fill fraction multiplied into the fill width: 0 gives a zero-width fill and 1 gives the
        /// full mValWidth.
        /// </summary>
        float mValue = 0.0f;

        /// <summary>
        /// Set by UpdateShowSize and consumed in Update, so several setter calls in one frame cost
        /// a single layout pass.
        /// </summary>
        bool mNeedUpdateShow = false;

        public UI图包类型 AtlasType
        {
            set
            {
                // Changing the atlas drops both renderers back into their pools and forgets the
                // atlas, so Rebuild fetches the new one. The old atlas is unloaded through
                // U3DSprite.UnloadAtlas, which only acts on types in its accepted range.
                if (mAtlasType != value)
                {
                    if (null != mBGSpriteData)
                        mBGSpriteData.FreeSprite(mBGRenderer);
                    if (null != mValSpriteData)
                        mValSpriteData.FreeSprite(mValRenderer);
                    mAtlas = null;
                    mBGRenderer = null;
                    mValRenderer = null;
                    mBGTrans = null;
                    mValTrans = null;

                    if (U3DSprite.UnloadAtlas(mAtlasType))
                    {
                        mBGSpriteData.ClearCache();
                        mValSpriteData.ClearCache();
                    }

                    mAtlasType = value;
                    mNeedRebuild = true;
                }
            }

            get { return mAtlasType; }
        }

        public string BGSprite
        {
            get { return mBGSprite; }
            set
            {
                if (mBGSprite != value)
                {
                    mBGSprite = value;
                    mNeedRebuild = true;
                }
            }
        }

        public string ValSprite
        {
            get { return mValSprite; }
            set
            {
                if (mValSprite != value)
                {
                    mValSprite = value;
                    mNeedRebuild = true;
                }
            }
        }

        /// <summary>
        /// * 强行设置显示宽度,实际显示出来宽度
        /// </summary>
        public short ShowWidth
        {
            get { return mShowWidth; }
            set
            {
                if (mShowWidth != value)
                {
                    mShowWidth = value;
                    UpdateShowSize();
                }
            }
        }

        /// <summary>
        /// * 强行设置显示高度,实际显示出来高度
        /// </summary>
        public short ShowHeight
        {
            get { return mShowHeight; }
            set
            {
                if (mShowHeight != value)
                {
                    mShowHeight = value;
                    UpdateShowSize();
                }
            }
        }

        public Transform CacheTrans
        {
            set { mCacheTrans = value; }

            // Lazily caches transform; CreateProgressBar sets it explicitly before any sprite is
            // created, because both renderers are parented under it.
            get
            {
                if(null == mCacheTrans)
                {
                    mCacheTrans = transform;
                }

                return mCacheTrans;
            }
        }

        public float Value
        {
            set
            {
                // Only marks the layout dirty; the fill scale changes on the next Update.
                if (mValue != value)
                {
                    mValue = value;
                    UpdateShowSize();
                }
            }
            get { return mValue; }
        }

        public Color BGColor
        {
            set
            {
                if (mBGColor != value)
                {
                    mBGColor = value;
                    // Applied at once when the renderer exists; otherwise OnAtlasLoadOvered
                    // applies the stored color when it creates the renderer.
                    if (null != mBGRenderer)
                        mBGRenderer.color = mBGColor;
                }
            }

            get { return mBGColor; }
        }

        public Color ValColor
        {
            set
            {
                if (mValColor != value)
                {
                    mValColor = value;
                    if (null != mValRenderer)
                        mValRenderer.color = mValColor;
                }
            }

            get { return mValColor; }
        }

        /// <summary>
        /// Background display size in world units: the sprite's pixel size, replaced per axis by
        /// ShowWidth or ShowHeight when positive, then converted by
        /// SharedGlobalParams.PixelUnit2U3D. It reads mBGSpriteData, so use it only after Rebuild
        /// has run.
        /// </summary>
        public Vector2 Size
        {
            get
            {
                Vector2 showSz = new Vector2(mBGSpriteData.w, mBGSpriteData.h);
                if (ShowWidth > 0)
                {
                    showSz.x = ShowWidth;
                }

                if (ShowHeight > 0)
                {
                    showSz.y = ShowHeight;
                }

                showSz.x = SharedGlobalParams.PixelUnit2U3D(showSz.x);
                showSz.y = SharedGlobalParams.PixelUnit2U3D(showSz.y);

                return showSz;
            }
        }

        /// <summary>
        /// * 设置取值区域
        /// </summary>
        public void SetValShowRect(int valOffX, int valOffY, int valW, int valH)
        {
            // The casts truncate to short, and the new rectangle takes effect on the next Update.
            mValOffX = (short)valOffX;
            mValOffY = (short)valOffY;
            mValWidth = (short)valW;
            mValHeight = (short)valH;

            UpdateShowSize();
        }

        /// <summary>
        /// * 设置取值区域
        /// </summary>
        public void SetValShowRect(Rect rc)
        {
            // Rect coordinates are floats; the short casts drop the fractional part, so 12.7
            // becomes 12.
            mValOffX = (short)rc.x;
            mValOffY = (short)rc.y;
            mValWidth = (short)rc.width;
            mValHeight = (short)rc.height;

            UpdateShowSize();
        }

        /// <summary>
        /// Returns both renderers to their SpriteData pools and clears every reference, so a second
        /// call (OnDestroy after DestroyProgressBar) finds nothing to free.
        /// </summary>
        void Free()
        {
            if (null != mBGSpriteData)
            {
                mBGSpriteData.FreeSprite(mBGRenderer);
            }

            if (null != mValSpriteData)
            {
                mValSpriteData.FreeSprite(mValRenderer);
            }

            mBGSpriteData = null;
            mValSpriteData = null;

            mBGRenderer = null;
            mValRenderer = null;
            mBGTrans = null;
            mValTrans = null;
        }

        /// <summary>
        /// * 重新构建
        /// </summary>
        void Rebuild()
        {
            // Nothing can be resolved without the resource manager; mNeedRebuild stays true so
            // Update retries next frame.
            if (null == SingletonMBT<UIResourceManager>.Inst)
            {
                return;
            }

            Free();

            // A pool root must exist, otherwise a later FreeSprite destroys renderers instead of
            // pooling them.
            if (null == U3DSprite.SpriteData.CachedRoot)
            {
                GameObject cacheRoot = new GameObject("U3DSpriteCache");
                U3DSprite.SpriteData.CachedRoot = cacheRoot.transform;
            }

            bool loadFlag = false;
            int texHeight = 0;
            // On the first build, the atlas comes from the resource manager's entry, End.y
            // supplies the texture height, and the atlas is then loaded with a callback. Later
            // builds reuse the loaded atlas texture's height.
            if (null == mAtlas)
            {
                loadFlag = true;
                ThreeData<UIAtlas, string, Vector2> atlasData = SingletonMBT<UIResourceManager>.Inst[AtlasType];
                mAtlas = atlasData.Bgein;
                texHeight = (int)atlasData.End.y;
            }
            else
            {
                texHeight = mAtlas.texture.height;
            }

            // Texture height is passed so SpriteData can flip the atlas y coordinate into the
            // bottom-origin rect that Sprite.Create uses.
            mBGSpriteData = U3DSprite.FindSpriteData(AtlasType, BGSprite, mBGAtlasIndex, mAtlas, texHeight);
            mValSpriteData = U3DSprite.FindSpriteData(AtlasType, ValSprite, mValAtlasIndex, mAtlas, texHeight);

            if (loadFlag)
            {
                UIResourceManager.LoadAtlas(AtlasType, OnAtlasLoadOvered);
            }
            else
            {
                OnAtlasLoadOvered(AtlasType, mAtlas);
            }

            // Cleared even while the load is pending; the renderers appear when OnAtlasLoadOvered
            // runs.
            mNeedRebuild = false;
        }

        void OnAtlasLoadOvered(UI图包类型 t, UIAtlas a)
        {
            // Unity's overloaded null check is true once this component is destroyed, so a load
            // that completes after destruction is ignored.
            if(null == this)
            {
                return;
            }

            mAtlas = a;

            // The background uses a centre pivot and the fill a left-centre pivot, so the fill
            // grows rightwards from the position OnUpdateShow gives it.
            mBGRenderer = mBGSpriteData.CreateSprite(mAtlas.texture, CacheTrans,
                U3DSprite.Pivot_Center, false);

            mBGTrans = mBGRenderer.transform;

            mBGRenderer.gameObject.layer = gameObject.layer;
            mBGRenderer.color = mBGColor;

            mValRenderer = mValSpriteData.CreateSprite(mAtlas.texture, CacheTrans,
                U3DSprite.Pivot_LeftCenter, true);

            mValTrans = mValRenderer.transform;

            mValRenderer.gameObject.layer = gameObject.layer;
            mValRenderer.color = mValColor;

            // Requests a layout pass now that both renderers exist.
            UpdateShowSize();
        }

        void UpdateShowSize()
        {
            mNeedUpdateShow = true;
        }

        void OnUpdateShow()
        {
            // Until the renderers exist there is nothing to size. Update still clears the flag,
            // and OnAtlasLoadOvered sets it again once the renderers are created.
            if (null == mBGSpriteData ||
                null == mValSpriteData ||
                null == mBGRenderer ||
                null == mValRenderer)
            {
                return;
            }

            float showWidth = 0.0f;

            Vector2 showSz = new Vector2(mBGSpriteData.w, mBGSpriteData.h);
            float showXScale = 1.0f;
            float showYScale = 1.0f;

            // Scale is display size over sprite size, because sprites are built at one pixel per
            // unit. Example: a 100x20 background with ShowWidth 200 gives x scale 2 and showWidth
            // 200.
            if (ShowWidth > 0)
            {
                showSz.x = ShowWidth;
                showXScale = showSz.x / mBGSpriteData.w;
            }

            if (ShowHeight > 0)
            {
                showSz.y = ShowHeight;
                showYScale = showSz.y / mBGSpriteData.h;
            }

            showWidth = showSz.x;

            mBGTrans.localScale = new Vector3(showXScale, showYScale, 1.0f);

            showSz = new Vector2(mValSpriteData.w, mValSpriteData.h);
            showXScale = showYScale = 1.0f;

            // Fill width is the full-value width times Value. Example: fill sprite width 50,
            // mValWidth 180 and Value 0.5 give 90 pixels, so the x scale is 90/50 = 1.8.
            if (mValWidth > 0)
            {
                showSz.x = mValWidth;
            }

            showSz.x *= Value;

            if (mValHeight > 0)
            {
                showSz.y = mValHeight;
                showYScale = showSz.y / mValSpriteData.h;
            }

            showXScale = showSz.x / mValSpriteData.w;

            mValTrans.localScale = new Vector3(showXScale, showYScale, 1.0f);
            // The background is centred, so its left edge sits at -showWidth/2, and the fill's
            // left-centre pivot is placed there plus mValOffX. With showWidth 200 and mValOffX 4,
            // x is -96.
            mValTrans.localPosition = new Vector3(mValOffX - showWidth * 0.5f, mValOffY);
        }

        void Update()
        {
            // Rebuild runs before the layout pass, so a bar whose atlas is already loaded is
            // rebuilt and sized in the same frame.
            if(mNeedRebuild)
            {
                Rebuild();
            }

            if(mNeedUpdateShow)
            {
                OnUpdateShow();
                mNeedUpdateShow = false;
            }
        }

        public static U3DProgressBar CreateProgressBar(UI图包类型 t, string bgName, string valName, int bgIdx, int valIdx,
            Transform parent, int w, int h, int valOffX, int valOffY, int valW, int valH, int layer)
        {
            // Builds a bar under parent with an identity local transform, assigns every setting
            // through the setters, then calls Rebuild directly instead of waiting for the first
            // Update.
            GameObject gObj = new GameObject(t.ToString() + "/进度条");
            gObj.layer = layer;
            Transform tParent = gObj.transform;
            if (null != parent)
            {
                tParent.parent = parent;
            }

            tParent.localPosition = Vector3.zero;
            tParent.localScale = Vector3.one;
            tParent.localRotation = SharedGlobalParams.IdentityQuat;
            U3DProgressBar prog = gObj.AddComponent<U3DProgressBar>();

            // Set before Rebuild, because the renderers are parented to it.
            prog.CacheTrans = tParent;
            prog.AtlasType = t;
            prog.BGSprite = bgName;
            prog.ValSprite = valName;
            prog.mBGAtlasIndex = bgIdx;
            prog.mValAtlasIndex = valIdx;

            // ShowWidth and ShowHeight are assigned together when either is positive; a 0 on one
            // axis keeps the sprite's own size there.
            if (w > 0 || h > 0)
            {
                prog.ShowWidth = (short)w;
                prog.ShowHeight = (short)h;
            }

            prog.SetValShowRect(valOffX, valOffY, valW, valH);

            prog.Rebuild();
            return prog;
        }

        void OnDestroy()
        {
            Free();
        }

        public static void DestroyProgressBar(U3DProgressBar prog)
        {
            // Free first moves both renderers under the pool root, so destroying the bar's
            // GameObject does not take them with it.
            prog.Free();
            UnityEngine.Object.Destroy(prog.gameObject);
        }
    }
}
