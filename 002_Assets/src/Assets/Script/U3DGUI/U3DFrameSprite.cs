/*
 * Plays a frame-by-frame sprite animation on a SpriteRenderer, using the atlas sprites whose names
 * start with Prefix, ordered by the rest of their name. Rebuild looks up or builds a Frame that is
 * shared through a static cache keyed by atlas type and prefix, then gets the atlas and creates
 * one Sprite per frame in OnAtlasLoadOvered. Update runs Rebuild whenever a setter has flagged it,
 * then advances one frame at a time at mFPS according to PlayMode. Sprites are pooled per frame in
 * SPData: Free returns them, and ClearCache or ClearCached destroys only the pooled ones.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Events;
using Assets.Script.Shared;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Loader;
using Assets.Script.Tools;

namespace Assets.Script.U3DGUI
{
    [AddComponentMenu("U3DGUI/U3DFrameSprite")]
    [ExecuteInEditMode]
    public class U3DFrameSprite : MonoBehaviour
    {
        private UIAtlas mAtlas;

        private SpriteRenderer mRenderer;

        private Frame mFrame;

        private UnityEngine.Sprite[] mSprites;

        private Transform mCacheTrans;

        /// <summary>
        /// Starts at max, which UnloadAtlas rejects, so the first AtlasType assignment never
        /// unloads anything.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private UI图包类型 mAtlasType = UI图包类型.max;

        [SerializeField]
        [HideInInspector]
        private int mFPS = 30;

        [HideInInspector]
        [SerializeField]
        private string mPrefix = string.Empty;

        [HideInInspector]
        [SerializeField]
        private Vector2 mPivot = U3DSprite.Pivot_Center;

        [HideInInspector]
        [SerializeField]
        private 特效播放模式 mPlayMode = 特效播放模式.正向循环;

        /// <summary>
        /// Seconds built up since the last frame change; it keeps the remainder so the playback
        /// rate does not drift.
        /// </summary>
        private float mDelta;

        /// <summary>
        /// Position in the current pass, always between 0 and mSprites.Length - 1; play modes that
        /// run in reverse map it to mSprites.Length - mIndex - 1.
        /// </summary>
        private int mIndex;

        /// <summary>
        /// Flipped at each wrap in the 正反回弹 and 反正回弹 modes to switch between the forward and
        /// reverse pass.
        /// </summary>
        private bool mInBack;

        //是否需要重新构建
        private bool mNeedRebuild = true;

        //当前是否激活
        private bool mActive = true;

        /// <summary>
        /// Shared by every instance, so components that use the same atlas type and prefix share
        /// one Frame and its sprite pools.
        /// </summary>
        private static Dictionary<FrameKey, Frame> FrameSpriteCache =
            new Dictionary<FrameKey, Frame>();

        public UI图包类型 AtlasType
        {
            get { return mAtlasType; }
            set
            {
                if (mAtlasType == value)
                {
                    return;
                }

                // Drops the cached atlas so the next Rebuild fetches the new type from
                // UIResourceManager.
                mAtlas = null;
                mRenderer = null;

                Frame oldFrame = mFrame;
                // Returns the current sprites to the old Frame's pools before the type changes.
                Free();

                // Only when the manager reports that the old atlas was removed are the old Frame's
                // pooled sprites destroyed, since they were built on that atlas's texture.
                if (UnloadAtlas(mAtlasType))
                {
                    if (oldFrame != null)
                    {
                        oldFrame.ClearCache();
                    }
                }

                mAtlasType = value;
                mNeedRebuild = true;
            }
        }

        public string Prefix
        {
            get { return mPrefix; }
            set
            {
                if (mPrefix == value)
                {
                    return;
                }
                mPrefix = value;
                mNeedRebuild = true;
            }
        }

        public Vector2 Pivot
        {
            get { return mPivot; }
            set
            {
                if (mPivot != value)
                {
                    mPivot = value;
                    UpdateShowSize();
                }
            }
        }

        public 特效播放模式 PlayMode
        {
            get { return mPlayMode; }
            set
            {
                mPlayMode = value;
            }
        }

        public Transform CacheTrans
        {
            get
            {
                // The null != this test uses Unity's overloaded comparison, so a destroyed
                // component does not read transform.
                if (null == mCacheTrans && null != this)
                {
                    mCacheTrans = transform;
                }
                return mCacheTrans;
            }
            set
            {
                mCacheTrans = value;
            }
        }

        //释放资源
        private void Free()
        {
            if (mFrame != null)
            {
                if (mFrame != null && mFrame.frames != null)
                {
                    // Sprites go back to the pool only when the arrays line up one to one, since
                    // sprite i belongs to frame i.
                    if (mSprites != null && mSprites.Length == mFrame.frames.Length)
                    {
                        for (int i = 0; i < mFrame.frames.Length; i++)
                        {
                            mFrame.frames[i].Free(mSprites[i]);
                        }
                    }
                }

                mFrame = null;
            }

            mSprites = null;

            mRenderer = null;
        }

        private void Rebuild()
        {
            // With no resource manager yet, mNeedRebuild stays true, so Update tries again every
            // frame.
            if (null == SingletonMBT<UIResourceManager>.Inst)
            {
                return;
            }

            Free();

            if (null == U3DSprite.SpriteData.CachedRoot)
            {
                GameObject go = new GameObject("U3DSpriteCache");
                U3DSprite.SpriteData.CachedRoot = go.transform;
            }

            // bFrom is set when the atlas came from the manager's indexer; in that case LoadAtlas
            // is asked to finish the job through a callback, and otherwise the callback runs at
            // once.
            bool bFrom = false;
            int height = 0;
            if (null == mAtlas)
            {
                bFrom = true;
                ThreeData<UIAtlas, string, Vector2> ret = SingletonMBT<UIResourceManager>.Inst[mAtlasType];
                mAtlas = ret.Bgein;
                // This value is passed on as the texture height used to flip sprite rectangles
                // from top-left to bottom-left origin.
                height = (int)ret.End.y;
            }
            else
            {
                height = mAtlas.texture.height;
            }

            FrameKey key = new FrameKey(AtlasType, Prefix);

            // The first component to ask for a key builds the Frame; later ones reuse it, even
            // though their atlas argument is then ignored.
            if (!FrameSpriteCache.ContainsKey(key))
            {
                mFrame = new Frame();
                mFrame.CreateFrame(mAtlas.spriteList,Prefix,height);
                FrameSpriteCache.Add(key,mFrame);
            }
            else
            {
                mFrame = FrameSpriteCache[key];
            }

            if (bFrom)
            {
                UIResourceManager.LoadAtlas(mAtlasType, OnAtlasLoadOvered);
            }
            else
            {
                OnAtlasLoadOvered(mAtlasType, mAtlas);
            }

            mNeedRebuild = false;
        }

        private void OnAtlasLoadOvered(UI图包类型 t, UIAtlas a)
        {
            // Unity's overloaded == is true for a destroyed component, so a late load callback
            // does nothing.
            if (null == this)
            {
                return;
            }

            mAtlas = a;

            mSprites = mFrame.CreateSprites(mAtlas.texture as Texture2D);
            if (null == mSprites)
            {
                return;
            }

            if (null == mRenderer)
            {
                mRenderer = gameObject.GetComponent<SpriteRenderer>();
            }
            if (null == mRenderer)
            {
                mRenderer = gameObject.AddComponent<SpriteRenderer>();
            }
            
            // Shows the first frame at once, before Update starts stepping.
            mRenderer.sprite = mSprites[0];

            mRenderer.gameObject.layer = gameObject.layer;
            
            UpdateShowSize();
        }

        private void UpdateShowSize()
        {
            if (mFrame == null || null == mSprites || null == mRenderer)
            {
                return;
            }

            // Frame.size is the largest frame width and height, so every frame gets the same
            // offset. For example, size 64x32 with Pivot (0.5, 0) gives localPosition (-32, 16).
            Vector2 size = mFrame.size;
            float w = 1f;
            float h = 1f;

            mRenderer.transform.localScale = new Vector3(w,h,1);
            mRenderer.transform.localPosition = new Vector3(-size.x * Pivot.x, (0.5f - Pivot.y) * size.y);
        }
        
        private void Update()
        {
            if (mNeedRebuild)
            {
                Rebuild();
            }

            // Frames advance only in play mode, never in edit mode, and only when there is more
            // than one sprite and mActive is set.
            if (null != mSprites && null != mRenderer && mActive && mSprites.Length > 1 && Application.isPlaying && mFPS > 0f)
            {
                mDelta += Time.deltaTime;
                float rate = 1f / mFPS;

                // At most one frame advances per Update. At 30 FPS the rate is about 0.0333 s; a
                // 0.05 s tick leaves mDelta at about 0.0167 for the next call.
                if (rate < mDelta)
                {
                    mDelta = (rate > 0f) ? mDelta - rate : 0f;
                    if (++mIndex >= mSprites.Length)
                    {
                        mIndex = 0;
                        switch (PlayMode)
                        {
                            case 特效播放模式.单次正向:
                            case 特效播放模式.单次反向:
                                // The one-shot modes clear mActive, which makes the renderer show
                                // nothing; the shown code sets mActive back to true only inside
                                // this block, so playback stays stopped.
                                mActive = false;
                                break;

                            case 特效播放模式.正向循环:
                            case 特效播放模式.反向循环:
                                mActive = true;
                                break;

                            case 特效播放模式.正反回弹:
                            case 特效播放模式.反正回弹:
                                mActive = true;
                                // With 4 sprites, 正反回弹 shows 0,1,2,3, then 3,2,1,0, then 0,1,2,3
                                // again; 反正回弹 does the same starting from the reverse pass.
                                mInBack = !mInBack;
                                break;
                        }
                    }

                    if (mActive)
                    {
                        switch (PlayMode)
                        {
                            case 特效播放模式.单次正向:
                            case 特效播放模式.正向循环:
                                mRenderer.sprite = mSprites[mIndex];
                                break;

                            case 特效播放模式.单次反向:
                            case 特效播放模式.反向循环:
                                mRenderer.sprite = mSprites[mSprites.Length - mIndex - 1];
                                break;

                            case 特效播放模式.正反回弹:
                                if (mInBack)
                                {
                                    mRenderer.sprite = mSprites[mSprites.Length - mIndex - 1];
                                }
                                else
                                {
                                    mRenderer.sprite = mSprites[mIndex];
                                }
                                break;

                            case 特效播放模式.反正回弹:
                                if (!mInBack)
                                {
                                    mRenderer.sprite = mSprites[mSprites.Length - mIndex - 1];
                                }
                                else
                                {
                                    mRenderer.sprite = mSprites[mIndex];
                                }
                                break;
                        }
                    }
                    else
                    {
                        mRenderer.sprite = null;
                    }
                }
            }
        }


        /// <summary>
        /// 创建帧动画
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="layer"></param>
        /// <returns></returns>
        public static U3DFrameSprite CreateFrame(UI图包类型 t, string prefix, Transform parent, int layer)
        {
            // The GameObject is named after the atlas type and prefix, for example
            // "<type>/<prefix>".
            GameObject go = new GameObject(t.ToString() + "/" + prefix);
            go.layer = layer;
            
            Transform tra = go.transform;
            if (null != parent)
            {
                tra.parent = parent;
            }
            tra.localPosition = Vector3.zero;
            tra.localScale = Vector3.one;
            tra.localRotation = SharedGlobalParams.IdentityQuat;

            U3DFrameSprite fs = go.AddComponent<U3DFrameSprite>();

            fs.CacheTrans = tra;
            //设定图包类型和资源名
            fs.AtlasType = t;
            fs.Prefix = prefix;

            // Calls Rebuild right away so the first frame shows without waiting for an Update.
            fs.Rebuild();

            return fs;
        }
        
        void OnDestroy()
        {
            Free();
        }

        public static void DestroySprite(U3DFrameSprite sp)
        {
            // OnDestroy calls Free again later, which then only clears fields, because mFrame is
            // already null.
            sp.Free();
            Destroy(sp.gameObject);
        }

        public static bool UnloadAtlas(Assets.Script.UIHlp.UI图包类型 at)
        {
            // Accepts only values strictly between 未设置 and max.
            if (at <= UI图包类型.未设置 || at >= UI图包类型.max)
            {
                return false;
            }

            return SingletonMBT<UIResourceManager>.Inst.RemoveAtlas(at);
        }

        /// <summary>
        /// 清除动画帧Cached内容
        /// </summary>
        public static void ClearCached()
        {
            // Only pooled sprites are destroyed. Sprites still held by live components are
            // returned later to their old Frame, which that component keeps through mFrame.
            foreach (var v in FrameSpriteCache.Values)
            {
                v.ClearCache();
            }

            FrameSpriteCache.Clear();
        }

        public class SPData
        {
            public string name;
            public short x;
            public short y;
            public short w;
            public short h;
            public short ow;
            public short oh;
            public byte pl;
            public byte pr;
            public byte pt;
            public byte pb;

            private Rect cacheRect;

            private Queue<UnityEngine.Sprite> cacheList = new Queue<UnityEngine.Sprite>();

            public SPData(string n, UISpriteData spData, int texHeight)
            {
                name = n;
                x = (short)spData.x;
                // Converts a top-origin rectangle to the bottom-origin one that Sprite.Create
                // expects: with texHeight 512, y 10 and height 32, this gives 470.
                y = (short)(texHeight - spData.y - spData.height);
                ow = w = (short)spData.width;
                oh = h = (short)spData.height;
                // Each padding value must fit in a byte and each position or size in a short,
                // because the casts truncate.
                pl = (byte)spData.paddingLeft;
                pr = (byte)spData.paddingRight;
                pt = (byte)spData.paddingTop;
                pb = (byte)spData.paddingBottom;
                cacheRect = new Rect(x, y, w, h);
            }

            /// <summary>
            /// Reuses a pooled sprite if there is one; otherwise it makes a new one with
            /// pixelsPerUnit 1 and a full-rectangle mesh, marked DontDestroyOnLoad so it survives
            /// scene loads.
            /// </summary>
            public UnityEngine.Sprite Create(Texture2D tex)
            {
                UnityEngine.Sprite sp = null;
                if (cacheList.Count > 0)
                {
                    sp = cacheList.Dequeue();
                }
                else
                {
                    sp = UnityEngine.Sprite.Create(tex, cacheRect, U3DSprite.Pivot_Center, 1f, 0u, SpriteMeshType.FullRect);
                    DontDestroyOnLoad(sp);
                }
                return sp;
            }

            public void Free(UnityEngine.Sprite sp)
            {
                cacheList.Enqueue(sp);
            }

            /// <summary>
            /// Destroys only the sprites currently in the pool; any sprite handed out and not freed
            /// is untouched.
            /// </summary>
            public void Destroy()
            {
                while (cacheList.Count > 0)
                {
                    UnityEngine.Sprite sp = cacheList.Dequeue();
                    UnityEngine.Object.Destroy(sp);
                }
            }
        }

        public class FrameKey
        {
            public UI图包类型 type;
            public string prefix = string.Empty;

            public FrameKey(UI图包类型 t, string p)
            {
                type = t;
                prefix = p;
            }

            /// <summary>
            /// Two keys are equal when both the atlas type and the prefix match; GetHashCode XORs
            /// the same two fields so it agrees with this.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                FrameKey other = obj as FrameKey;
                if (other == null)
                {
                    return false;
                }

                if (type != other.type)
                {
                    return false;
                }

                if (string.Compare(prefix, other.prefix) != 0)
                {
                    return false;
                }

                return true;
            }

            public override int GetHashCode()
            {
                int hash = 0;
                hash ^= type.GetHashCode();
                hash ^= prefix.GetHashCode();
                return hash;
            }
        }

        public class Frame
        {
            public SPData[] frames;

            private short width;

            private short height;

            public Vector2 size
            {
                get { return new Vector2(width, height); }
            }

            /// <summary>
            /// Runs only once per Frame; later calls return the existing array even if given other
            /// arguments.
            /// </summary>
            public SPData[] CreateFrame(List<UISpriteData> fullList, string prefix, int texHeight)
            {
                if (frames != null)
                {
                    return frames;
                }

                List<SPData> dataList = new List<SPData>();
                int preLength = prefix.Length;
                for (int i = 0; i < fullList.Count; i++)
                {
                    // Compares the first prefix.Length characters of each sprite name against the
                    // prefix, so only names that begin with it become frames.
                    if (0 == string.Compare(fullList[i].name, 0, prefix, 0, preLength))
                    {
                        string n = fullList[i].name.Replace(prefix, string.Empty);
                        SPData sd = new SPData(n, fullList[i], texHeight);
                        dataList.Add(sd);
                        if (sd.w > width)
                        {
                            width = sd.w;
                        }
                        if (sd.h > height)
                        {
                            height = sd.h;
                        }
                    }
                }

                // Frames are ordered by string.Compare on the name left after the prefix is
                // removed, so "10" sorts before "2".
                dataList.Sort((sd1, sd2) =>
                {
                    if (sd1.w > width)
                    {
                        width = sd1.w;
                    }
                    if (sd1.h > height)
                    {
                        height = sd1.h;
                    }
                    if (sd2.w > width)
                    {
                        width = sd2.w;
                    }
                    if (sd2.h > height)
                    {
                        height = sd2.h;
                    }
                    return string.Compare(sd1.name, sd2.name);
                });

                frames = dataList.ToArray();
                return frames;
            }

            public UnityEngine.Sprite[] CreateSprites(Texture2D tex)
            {
                if (null == tex || frames == null || frames.Length <= 0)
                {
                    return null;
                }

                // Builds one sprite per frame from the given texture, or returns null when there
                // is no texture or no frames; OnAtlasLoadOvered then stops without a renderer.
                UnityEngine.Sprite[] sprites = new UnityEngine.Sprite[frames.Length];
                for (int i = 0; i < frames.Length; i++)
                {
                    sprites[i] = frames[i].Create(tex);
                }
                return sprites;
            }

            public void ClearCache()
            {
                for (int i = 0; i < frames.Length; i++)
                {
                    frames[i].Destroy();
                }
            }
        }
    }
}
