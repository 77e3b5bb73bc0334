/*
 * Displays one atlas sprite as a SpriteRenderer child and holds the static caches this component
 * shares with U3DProgressBar. SpriteCached keeps SpriteData entries per atlas type,
 * SharedMaterialList keeps one material per texture name, and SpriteData.CachedRoot parents the
 * inactive renderers waiting in each SpriteData's pool. A sprite goes from the CreateSprite
 * factory or serialized fields through Rebuild, which resolves its SpriteData with FindSpriteData,
 * and then to OnAtlasLoadOvered, which takes a renderer from the pool and sizes it in
 * UpdateShowSize. FreeSprite returns renderers to the pool, and ClearAllCached destroys the pools,
 * the cache and the pool root.
 */
using System.Collections.Generic;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Loader;
using UnityEngine;

namespace Assets.Script.U3DGUI
{
    [AddComponentMenu("U3DGUI/U3DSprite")]
    [ExecuteInEditMode]
    public class U3DSprite : MonoBehaviour
    {
        /// <summary>
        /// Every SpriteData built so far, per atlas type; FindSpriteData searches and extends it,
        /// and ClearAllCached empties it.
        /// </summary>
        public static Dictionary<UI图包类型, SpriteData[]> SpriteCached = new Dictionary<UI图包类型, SpriteData[]>();

        /// <summary>
        /// Normalized pivots, where (0,0) is the bottom-left corner and (1,1) the top-right.
        /// </summary>
        public static Vector2 Pivot_Center = new Vector2(0.5f, 0.5f);

        public static Vector2 Pivot_RightCenter = new Vector2(1.0f, 0.5f);

        public static Vector2 Pivot_LeftCenter = new Vector2(0.0f, 0.5f);

        public static Vector2 Pivot_CenterBottom = new Vector2(0.5f, 0.0f);

        [SerializeField][HideInInspector]
        UI图包类型 mAtlasType = UI图包类型.max;

        [SerializeField][HideInInspector]
        string mSpriteName = string.Empty;

        [SerializeField][HideInInspector]
        int mShowWidth = 0;

        [SerializeField][HideInInspector]
        int mShowHeight = 0;

        [SerializeField][HideInInspector]
        Color mColor = Color.white;

        /// <summary>
        /// Anchor that UpdateShowSize applies as a position offset; the renderer itself is always
        /// created with a left-centre pivot.
        /// </summary>
        [SerializeField][HideInInspector]
        Vector2 mPivot = Pivot_LeftCenter;

        [SerializeField][HideInInspector]
        bool mFlipX = false;

        bool mNeedRebuild = true;

        /// <summary>
        /// Atlas index set by CreateSprite; -1 means the sprite is looked up by name.
        /// </summary>
        int mAtlasIndex = -1;

        UIAtlas mAtlas;

        SpriteRenderer mRenderer;

        SpriteData mSpriteData;

        Transform mCacheTrans;

        public UI图包类型 AtlasType
        {
            set
            {
                // Returns the renderer to its pool and forgets the atlas, so Rebuild fetches the
                // new type.
                if (mAtlasType != value)
                {
                    mAtlas = null;
                    if (null != mSpriteData)
                    {
                        mSpriteData.FreeSprite(mRenderer);
                    }
                    mRenderer = null;

                    if (UnloadAtlas(mAtlasType))
                    {
                        mSpriteData.ClearCache();
                    }

                    mAtlasType = value;
                    mNeedRebuild = true;
                }
            }

            get { return mAtlasType; }
        }

        public Color Color
        {
            set
            {
                if(mColor != value)
                {
                    mColor = value;
                    if(null != mRenderer)
                    {
                        mRenderer.color = mColor;
                    }
                }
            }
            
            get { return mColor; }
        }

        public string SpriteName
        {
            get { return mSpriteName; }
            set { if (mSpriteName != value)
            {
                mSpriteName = value;
                mNeedRebuild = true;
            }}
        }

        /// <summary>
        /// * 强行设置显示宽度
        /// </summary>
        public int ShowWidth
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
        /// * 强行设置显示高度
        /// </summary>
        public int ShowHeight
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

        public bool FlipX
        {
            set
            {
                // Negates the x scale of the component's own transform while keeping its
                // magnitude, so a scale of 2 becomes -2 and back to 2.
                if(mFlipX != value )
                {
                    mFlipX = value;

                    Vector3 localScale = CacheTrans.localScale;
                    if (mFlipX)
                    {
                        localScale.x = -Mathf.Abs(localScale.x);
                    }
                    else
                    {
                        localScale.x = Mathf.Abs(localScale.x);
                    }

                    CacheTrans.localScale = localScale;
                }
            }
            get { return mFlipX; }
        }

        public Vector2 Pivot
        {
            get { return mPivot;}
            set
            {
                if (mPivot != value)
                {
                    mPivot = value;
                    UpdateShowSize();
                }
            }
        }

        public Transform CacheTrans
        {
            set { mCacheTrans = value; }

            get
            {
                // null != this is Unity's destroyed-object check, so a destroyed component returns
                // whatever transform was cached instead of reading transform.
                if (null == mCacheTrans && null != this)
                {
                    mCacheTrans = transform;
                }

                return mCacheTrans;
            }
        }

        public SpriteRenderer Renderer
        {
            get { return mRenderer; }
        }

        void Start()
        {
        }

        void Free()
        {
            if (null != mSpriteData)
            {
                mSpriteData.FreeSprite(mRenderer);
            }

            mSpriteData = null;

            mRenderer = null;
        }

        /// <summary>
        /// * 重新构建
        /// </summary>
        void Rebuild()
        {
            // Without the resource manager, mNeedRebuild stays true and Update tries again next
            // frame.
            if (null == SingletonMBT<UIResourceManager>.Inst)
            {
                return;
            }

            if (null != mSpriteData)
            {
                mSpriteData.FreeSprite(mRenderer);
            }
            mRenderer = null;

            if (null == SpriteData.CachedRoot)
            {
                GameObject cacheRoot = new GameObject("U3DSpriteCache");
                SpriteData.CachedRoot = cacheRoot.transform;
            }

            bool loadFlag = false;
            int texHeight = 0;
            // The first build reads the atlas and texture height from the resource manager entry
            // and later loads the atlas with a callback; after that, the loaded texture's height
            // is used.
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

            mSpriteData = FindSpriteData(AtlasType, SpriteName, mAtlasIndex, mAtlas, texHeight);
            // After logging, an unknown sprite name or index removes the whole GameObject.
            if(null == mSpriteData)
            {
                Debug.LogError("不存在的图片["+SpriteName+"]在图包["+AtlasType.ToString()+"]中");
                Destroy(gameObject);
                return;
            }

            // Records the requested index on the shared entry so later FindSpriteData calls can
            // match it by index.
            mSpriteData.atlasIndex = mAtlasIndex;

            if (loadFlag)
            {
                UIResourceManager.LoadAtlas(AtlasType, OnAtlasLoadOvered);
            }
            else
            {
                OnAtlasLoadOvered(AtlasType, mAtlas);
            }

            mNeedRebuild = false;
        }

        /// <summary>
        /// Looks in the cache first: each entry is tested against the index when si is not -1, then
        /// against the name, so a same-named entry also satisfies an index lookup. Example: with
        /// cache [A index 3, B index -1], si -1 and sn "B", A fails the name test and B matches.
        /// </summary>
        public static SpriteData FindSpriteData(UI图包类型 at, string sn, int si, UIAtlas atlas, int texHeight)
        {
            //先看缓冲
            SpriteData spData = null;
            SpriteData[] spList = null;
            if (SpriteCached.ContainsKey(at))
            {
                spList = SpriteCached[at];
                for (int i = 0; i < spList.Length; i++)
                {
                    SpriteData spd = spList[i];

                    //直接使用索引
                    if (si != -1 && spd.atlasIndex == si)
                    {
                        spData = spd;
                        break;
                    }

                    //找图名称
                    if (string.Compare(spd.name, sn) == 0)
                    {
                        spData = spd;
                        break;
                    }
                }
            }

            // On a cache miss, the entry is built from the atlas, by index when one is given or
            // otherwise by a linear name scan of spriteList. If nothing matches, spData stays null
            // and the caller deals with it.
            if (null == spData)
            {
                UISpriteData spInfo = null;
                List<SpriteData> spBuilder = new List<SpriteData>();

                if (si != -1)
                {
                    spInfo = atlas.FindSpriteData(si);
                    spData = new SpriteData(spInfo.name, spInfo, texHeight);
                }
                else
                {
                    List<UISpriteData> spInfoList = atlas.spriteList;

                    for (int i = 0; i < spInfoList.Count; i++)
                    {
                        spInfo = spInfoList[i];
                        if (string.Compare(spInfoList[i].name, sn) == 0)
                        {
                            spData = new SpriteData(spInfo.name, spInfo, texHeight);
                            spBuilder.Add(spData);
                            break;
                        }
                    }
                }

                // New entries are placed ahead of the existing ones, and the array for this atlas
                // type is replaced.
                if (null != spList)
                {
                    spBuilder.AddRange(spList);
                    SpriteCached[at] = spBuilder.ToArray();
                }
                else
                {
                    SpriteCached.Add(at, spBuilder.ToArray());
                }
            }

            return spData;
        }

        /// <summary>
        /// Ignored if this component was destroyed before the atlas finished loading.
        /// </summary>
        void OnAtlasLoadOvered(UI图包类型 t, UIAtlas a)
        {
            if(null == this)
            {
                return;
            }

            mAtlas = a;

            // The sprite is built at one pixel per local unit, so UpdateShowSize works in pixels.
            mRenderer = mSpriteData.CreateSprite(mAtlas.texture, CacheTrans, Pivot_LeftCenter, false);
            mRenderer.color = mColor;
            mRenderer.gameObject.layer = gameObject.layer;

            UpdateShowSize();
        }

        /// <summary>
        /// Applies size and pivot immediately; before the renderer exists it does nothing, and
        /// OnAtlasLoadOvered calls it again.
        /// </summary>
        void UpdateShowSize()
        {
            if(null == mSpriteData || null == mRenderer)
            {
                return;
            }

            Vector2 showSz = new Vector2(mSpriteData.w, mSpriteData.h);
            float showXScale = 1.0f;
            float showYScale = 1.0f;

            // Scale is display size over sprite size; 0 or less keeps the sprite's own size on
            // that axis.
            if (ShowWidth > 0)
            {
                showSz.x = ShowWidth;
                showXScale = showSz.x / mSpriteData.w;
            }

            if (ShowHeight > 0)
            {
                showSz.y = ShowHeight;
                showYScale = showSz.y / mSpriteData.h;
            }

            mRenderer.transform.localScale = new Vector3(showXScale, showYScale, 1.0f);
            // Moves the left-centre renderer so that Pivot lands on the origin. Example: a 100x40
            // sprite with Pivot_Center gets (-50, 0) and spans -50..50; with Pivot_CenterBottom, y
            // is 20, which puts the bottom edge at 0.
            mRenderer.transform.localPosition = new Vector3(-showSz.x * Pivot.x, (0.5f-Pivot.y) * showSz.y);
        }

        void Update()
        {
            if(mNeedRebuild)
            {
                Rebuild();
            }
        }

        /// <summary>
        /// Creates a GameObject under parent with an identity local transform, assigns settings
        /// through the setters and builds at once. w and h are cast to short first, so values past
        /// the short range wrap.
        /// </summary>
        public static U3DSprite CreateSprite(UI图包类型 t, string spName, int spIdx, Transform parent, int w = 0, int h = 0, int layer = 0)
        {
            GameObject gObj = new GameObject(t.ToString() + "/" + spName);
            gObj.layer = layer;
            Transform tParent = gObj.transform;
            if (null != parent)
            {
                tParent.parent = parent;
            }

            tParent.localPosition = Vector3.zero;
            tParent.localScale = Vector3.one;
            tParent.localRotation = SharedGlobalParams.IdentityQuat;
            U3DSprite sp = gObj.AddComponent<U3DSprite>();

            sp.CacheTrans = tParent;
            sp.AtlasType = t;
            sp.SpriteName = spName;
            sp.mAtlasIndex = spIdx;

            if(w > 0 || h > 0)
            {
                // Assigned together when either is positive; a 0 keeps that axis at the sprite's
                // own size.
                sp.ShowWidth = (short)w;
                sp.ShowHeight = (short)h;
            }          

            sp.Rebuild();
            return sp;
        }

        void OnDestroy()
        {
            Free();
        }

        public static void DestroySprite(U3DSprite sp)
        {
            // Free moves the renderer under the pool root before the GameObject is destroyed, so
            // the renderer is kept for reuse.
            sp.Free();
            Object.Destroy(sp.gameObject);
        }

        /// <summary>
        /// * 卸载图包
        /// </summary>
        /// <param name="at">待卸载的图包类型</param>
        /// <returns>图包卸载成功返回true,失败返回false</returns>
        public static bool UnloadAtlas(UI图包类型 at)
        {
            // Only atlas types whose integer value lies in 1..1000 are removed; any other value
            // returns false without calling the resource manager.
            if ((int)at < 1 || (int)at >= 1001)
            {
                return false;
            }

            return SingletonMBT<UIResourceManager>.Inst.RemoveAtlas(at);
        }

        public static SpriteData FindSpriteData(string name, SpriteData[] spList)
        {
            // Exact, case-sensitive name match; returns null when no entry matches.
            SpriteData spData = System.Array.Find<SpriteData>(spList, sp => sp.name == name);

            return spData;
        }

        /// <summary>
        /// * 切换场景或者其它需要释放资源到时，调用此函数
        /// </summary>
        public static void ClearAllCached()
        {
            // Destroys only renderers waiting in pools; renderers still attached to live sprites
            // are not touched.
            foreach(SpriteData[] spDataList in SpriteCached.Values)
            {
                for(int i=0; i<spDataList.Length; i++)
                {
                    spDataList[i].DestroyCached();
                }
            }

            SpriteCached.Clear();
            U3DImageNumber.ClearCached();
            U3DFrameSprite.ClearCached();

            // Once the root is gone, FreeSprite destroys renderers until a Rebuild creates a new
            // root.
            if(null != U3DSprite.SpriteData.CachedRoot)
            {
                Destroy(U3DSprite.SpriteData.CachedRoot.gameObject);
                U3DSprite.SpriteData.CachedRoot = null;
            }
        }

        /// <summary>
        /// Sprite rectangle in texture pixels with a bottom-left origin, plus a pool of
        /// SpriteRenderers created for it.
        /// </summary>
        public class SpriteData
        {
            public string name;

            public short x;

            public short y;

            public short w;

            public short h;

            /// <summary>
            /// Original width and height, equal to w and h at construction.
            /// </summary>
            public short ow;

            public short oh;

            /// <summary>
            /// Padding from the atlas; the byte casts keep only values from 0 to 255 intact.
            /// </summary>
            public byte pl;

            public byte pr;

            public byte pt;

            public byte pb;

            public int atlasIndex = -1;

            Rect cacheRect;

            Queue<SpriteRenderer> cachedList = new Queue<SpriteRenderer>();

            public SpriteData(string n, UISpriteData spData, int texHeight)
            {
                name = n;
                x = (short)spData.x;
                // Flips the atlas's top-origin y into the bottom-origin rect that Sprite.Create
                // expects. Example: texHeight 512, spData.y 100 and height 40 give y = 372.
                y = (short)(texHeight - spData.y - spData.height);

                ow = w = (short)spData.width;
                oh = h = (short)spData.height;
                pl = (byte)spData.paddingLeft;
                pr = (byte)spData.paddingRight;
                pt = (byte)spData.paddingTop;
                pb = (byte)spData.paddingBottom;

                cacheRect = new Rect((float)x, y, w, h);
            }

            public Rect rect
            {
                get { return cacheRect; }
            }

            public static Transform CachedRoot = null;

            public static Dictionary<string, Material> SharedMaterialList = new Dictionary<string, Material>();

            /// <summary>
            /// Returns null when no material has been created for this texture name yet.
            /// </summary>
            public static Material GetMaterial(string texName)
            {
                if (SharedMaterialList.ContainsKey(texName))
                {
                    return SharedMaterialList[texName];
                }

                return null;
            }

            public void ClearCache()
            {
            }

            /// <summary>
            /// Empties the pool by destroying each queued renderer's GameObject; entries already
            /// destroyed elsewhere read as null and are skipped.
            /// </summary>
            public void DestroyCached()
            {
                while (cachedList.Count > 0)
                {
                    SpriteRenderer spr = cachedList.Dequeue();
                    if (null != spr)
                    {
                        Destroy(spr.gameObject);
                    }
                }
            }

            public SpriteRenderer CreateSprite(Texture tex, Transform parent, Vector2 pivot, bool useFlipXMat)
            {
                Material uiSpMat = null;
                // One material per texture name is shared by every sprite from that texture; it
                // uses the Unlit/Transparent Colored shader and render queue 3100.
                if(!SharedMaterialList.ContainsKey(tex.name))
                {
                    uiSpMat = new Material(Shader.Find("Unlit/Transparent Colored"));
                    uiSpMat.renderQueue = 3100;
                    SharedMaterialList.Add(tex.name, uiSpMat);
                }
                else
                {
                    uiSpMat = SharedMaterialList[tex.name];
                }

                SpriteRenderer spr = null;
                // An empty pool means a new renderer is made, whose sprite uses this entry's rect
                // and the given pivot at one pixel per unit. A pooled renderer keeps the sprite it
                // was created with, and so keeps that sprite's pivot.
                if (cachedList.Count <= 0)
                {
                    GameObject gOjb = new GameObject(name);
                    spr = gOjb.AddComponent<SpriteRenderer>();
                    spr.sprite = Sprite.Create(tex as Texture2D, rect, pivot, 1.0f, 0, SpriteMeshType.FullRect);
                    spr.sharedMaterial = uiSpMat;

                    // Marks the new object as kept across scene loads before it is parented below.
                    Object.DontDestroyOnLoad(gOjb);
                }
                else
                {
                    spr = cachedList.Dequeue();
                    spr.sharedMaterial = uiSpMat;
                }

                //设置材质像素管理纹理
                if (null == spr.sharedMaterial.mainTexture)
                {
                    spr.sharedMaterial.mainTexture =  tex;
                }
                

                // Reset so the sprite sits at the parent's origin with no leftover scale or
                // rotation; callers set scale and position afterwards.
                Transform sprTrans = spr.transform;
                sprTrans.parent = parent;
                sprTrans.localPosition = Vector3.zero;
                sprTrans.localScale = Vector3.one;
                sprTrans.localRotation = SharedGlobalParams.IdentityQuat;
                spr.gameObject.SetActive(true);
                spr.gameObject.layer = parent.gameObject.layer;


                return spr;
            }

            /// <summary>
            /// With a pool root present, the renderer is deactivated, moved under the root and
            /// queued for reuse; without one it is destroyed. A null renderer is ignored.
            /// </summary>
            public void FreeSprite(SpriteRenderer sr)
            {
                if(null == sr)
                {
                    return;
                }

                if (null == CachedRoot)
                {
                    Object.Destroy(sr.gameObject);
                }
                else
                {
                    sr.gameObject.SetActive(false);
                    sr.transform.parent = CachedRoot;
                    cachedList.Enqueue(sr);
                }
            }
        }
    }
}
