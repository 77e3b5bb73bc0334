/*
 * Renders a string as a Unity TextMesh placed under this object. It draws the text with a shared
 * material, and can add an outline material as a second pass. TextMesh objects come from a static
 * pool in U3DTextCache: Rebuild takes one with GetText, and Clear hands it back with FreeText.
 * FontType and FontSize only mark the label dirty, and Update rebuilds it on the next frame.
 * Color, Anchor and Text are pushed straight to the current TextMesh if one exists. CreateText
 * sets every property first and then rebuilds at once.
 */
using UnityEngine;
using Text3DOrder = Assets.Script.U3DGUI.Text3DOrder;
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Tools;
using Assets.Script.UIView.Loader;
using Assets.Script.UIHlp;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Shared;

namespace Assets.Script.U3DGUI
{
    //文本显示用的类；可以选择字体类型，字体大小，字体颜色，以及是否需要加黑边（描边）。
    //会缓存字体，防止创建太多的GameObject
    [AddComponentMenu("U3DGUI/U3DText")]
    [ExecuteInEditMode]
    public class U3DText : MonoBehaviour
    {
        /// <summary>
        /// Static pool of inactive TextMesh objects shared by every U3DText. The two shared
        /// materials used by all labels are also created here, on the first GetText call.
        /// </summary>
        public class U3DTextCache
        {
            /// <summary>
            /// Parent of pooled objects; FreeText creates it lazily and ClearAllCached destroys it.
            /// </summary>
            public static Transform CachedRoot = null;
            public static Queue<TextMesh> CachedText = new Queue<TextMesh>();
            private static float U3DTextCharacterSize = 0.1f;


            /// <summary>
            /// Returns an active TextMesh parented to parent with identity local position, rotation
            /// and scale. It dequeues a pooled object when the queue is not empty and creates a new
            /// one otherwise. The materials are built only from the font passed on the first call,
            /// and every later call shares them.
            /// </summary>
            public static TextMesh GetText(Transform parent, Font f)
            {
                if (null == SharedMaterial)
                {
                    SharedMaterial = new Material(f.material);
                    // Queue 3205 is above the outline's 3200, so the text is drawn after its
                    // outline and on top of it.
                    SharedMaterial.renderQueue = 3205;
                }
                if (null == CommonTextShadow)
                {
                    CommonTextShadow = new Material(Shader.Find("Custom/UI/U3D3DTextShadow"));
                    CommonTextShadow.mainTexture = f.material.mainTexture;
                    CommonTextShadow.SetColor("_Color", new Color(0.02f, 0.04f, 0.21f, 0.62f));
                    CommonTextShadow.SetFloat("_Outline", 0.1f);
                    CommonTextShadow.renderQueue = 3200;
                }

                TextMesh r = null;
                Transform tf = null;
                if(CachedText.Count <= 0)
                {
                    GameObject go = new GameObject("Text");
                    // New objects survive scene loads, so the pool can keep them across scenes.
                    DontDestroyOnLoad(go);
                    tf = go.transform;
                    MeshRenderer mr = go.AddComponent<MeshRenderer>();
                    r = go.AddComponent<TextMesh>();
                    // Font and character size are set only here; a reused object keeps the values
                    // it was created with.
                    r.font = f;
                    r.characterSize = U3DTextCharacterSize;
                }
                else
                {
                    r = CachedText.Dequeue();
                    MeshRenderer mr = r.GetComponent<MeshRenderer>();
                    tf = r.transform;
                }
                // With a null parent the object stays where it was: at the scene root when new, or
                // under CachedRoot when reused.
                if (null != parent)
                {
                    tf.parent = parent;
                }
                // Reset so that a reused object does not keep the offset, scale or rotation of its
                // last owner.
                tf.localPosition = Vector3.zero;
                tf.localScale = Vector3.one;
                tf.localRotation = SharedGlobalParams.IdentityQuat;


                r.gameObject.SetActive(true);
                return r;
            }
             /// <summary>
             /// Deactivates the TextMesh, moves it under CachedRoot and queues it for reuse. The
             /// caller must drop its reference, since a later GetText can hand the same object to
             /// another label.
             /// </summary>
             public static void FreeText(TextMesh t)
             {
                 if (null == CachedRoot)
                 {
                     GameObject go = new GameObject("U3DTextCache");
                     CachedRoot = go.transform;
                 }
                 t.gameObject.SetActive(false);
                 t.transform.parent = CachedRoot;
                 CachedText.Enqueue(t);
             }
             /// <summary>
             /// Destroys every pooled object and the root. TextMesh objects currently held by
             /// labels are not in the queue and are left alone. The null check skips entries whose
             /// objects were already destroyed, which Unity reports as null.
             /// </summary>
             public static void ClearAllCached()
             {
                 while (CachedText.Count > 0)
                 {
                     TextMesh tm = CachedText.Dequeue();
                     if (null != tm)
                     {
                         Destroy(tm.gameObject);
                     }
                 }
                 if (null != CachedRoot)
                 {
                     Destroy(CachedRoot.gameObject);
                     CachedRoot = null;
                 }
             }
        }

        /// <summary>
        /// Outline material, added as the second renderer material when Shadow is on.
        /// </summary>
        private static Material CommonTextShadow;      
        private static Material SharedMaterial = null;
        /// <summary>
        /// Font used by every label and by Size; the first Rebuild that finds it null loads it.
        /// </summary>
        public static Font SharedFont;     

        [HideInInspector]
        [SerializeField]
        private byte mFontSize;		// Font size makes sense only for dynamic fonts.

        [SerializeField]
        [HideInInspector]
        private short mShowWidth;

        [HideInInspector]
        [SerializeField]
        private short mShowHeight;

        [SerializeField]    
        [HideInInspector]
        private bool mFlipX;

        [SerializeField]
        [HideInInspector]
        private bool mShadow;

        [HideInInspector]
        [SerializeField]
        private 动态字体类型 mFontType = 动态字体类型.max;

        [SerializeField]
        [HideInInspector]
        private TextAnchor mAnchor = TextAnchor.MiddleCenter;

        [SerializeField]
        [HideInInspector]
        private Color mColor = Color.white;			//字体颜色

        [SerializeField]
        [HideInInspector]
        private string mText = string.Empty;			//字符串

        private UnityEngine.TextMesh mTextMesh;
        private MeshRenderer mTextRender;
        private Transform mCacheTrans;

        /// <summary>
        /// Starts true so the first Update builds the TextMesh; FontType and FontSize set it again.
        /// Only a Rebuild that gets past its resource-manager check clears it.
        /// </summary>
        private bool mNeedRebuild = true;

        private Text3DOrder mOrderType = Text3DOrder.max;

        /// <summary>
        /// A change only marks the label for rebuild on the next Update.
        /// </summary>
        public 动态字体类型 FontType
        {
            get { return mFontType; }
            set
            {
                if (mFontType != value)
                {
                    mFontType = value;
                    mNeedRebuild = true;
                }
            }
        }

        /// <summary>
        /// Applied to the TextMesh at once when one exists; otherwise UpdateMaterials applies it
        /// during Rebuild.
        /// </summary>
        public Color Color
        {
            get { return mColor; }
            set
            {
                if (mColor != value)
                {
                    mColor = value;
                    if (null != mTextMesh)
                    {
                        mTextMesh.color = mColor;
                    }
                }
            }
        }

        public byte FontSize
        {
            get { return mFontSize; }
            set
            {
                if (mFontSize != value)
                {
                    mFontSize = value;
                    mNeedRebuild = true;
                }
            }
        }

        public TextAnchor Anchor
        {
            get { return mAnchor; }
            set
            {
                if (mAnchor != value)
                {
                    mAnchor = value;
                    if (null != mTextMesh)
                    {
                        mTextMesh.anchor = value;
                    }
                }
            }
        }

        /// <summary>
        /// A change reaches an existing TextMesh immediately; otherwise Rebuild picks it up when it
        /// copies mText.
        /// </summary>
        public string Text
        {
            get { return mText; }
            set
            {
                if (mText != value)
                {
                    mText = value;
                    if (null != mTextMesh)
                    {
                        mTextMesh.text = mText;
                    }
                }
            }
        }

        /// <summary>
        /// Changing either size only calls UpdateShowSize, which resets the TextMesh's local scale
        /// to one.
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

        /// <summary>
        /// Mirrors the label by making this object's X scale negative. Abs keeps the magnitude, so
        /// toggling twice restores the scale: 2 becomes -2 and then 2 again.
        /// </summary>
        public bool FlipX
        {
            get { return mFlipX; }
            set
            {
                if (mFlipX != value)
                {
                    mFlipX = value;
                    Vector3 ls = CacheTrans.localScale;
                    if (mFlipX)
                    {
                        ls.x = -Mathf.Abs(ls.x);
                    }
                    else
                    {
                        ls.x = Mathf.Abs(ls.x);
                    }
                    CacheTrans.localScale = ls;
                }
            }
        }

        /// <summary>
        /// Swaps the renderer's material list through UpdateMaterials; this takes effect
        /// immediately only if the TextMesh exists.
        /// </summary>
        public bool Shadow
        {
            get { return mShadow; }
            set
            {
                if (mShadow != value)
                {
                    mShadow = value;
                    UpdateMaterials();
                }
            }
        }

        /// <summary>
        /// Lazily caches transform; CreateText assigns it directly.
        /// </summary>
        public Transform CacheTrans
        {
            get
            {
                if (null == mCacheTrans)
                {
                    mCacheTrans = transform;
                }
                return mCacheTrans;
            }
            set { mCacheTrans = value; }
        }

        /// <summary>
        /// Sums the glyph widths and takes the tallest glyph size, using SharedFont at FontSize.
        /// For two characters of width 10 and 12 and size 20 and 24, it returns (22, 24).
        /// SharedFont must already have been loaded by a Rebuild.
        /// </summary>
        public Vector2 Size
        {
            get
            {
                float w = 0;
                float h = 0;
                for (int i = 0; i < Text.Length; ++i)
                {
                    CharacterInfo ci;
                    SharedFont.GetCharacterInfo(Text[i], out ci, FontSize);
                    w += ci.width;
                    if (h < ci.size)
                    {
                        h = ci.size;
                    }
                }
                return new Vector2(w, h);
            }
        }

        /// <summary>
        /// Returns the current TextMesh to the pool and drops both references, so later setters no
        /// longer touch an object that another label may now own.
        /// </summary>
        private void Clear()
        {
            if (null != mTextMesh)
            {
                U3DTextCache.FreeText(mTextMesh);
            }
            mTextMesh = null;
            mTextRender = null;
        }

        /// <summary>
        /// Does nothing until the UIResourceManager singleton exists, which leaves mNeedRebuild set
        /// so Update retries. Otherwise it releases the old TextMesh and takes a fresh one under
        /// this transform. It then copies every stored setting into it, so values set while no
        /// TextMesh existed are applied here.
        /// </summary>
        private void Rebuild()
        {
            if (null == SingletonMBT<UIResourceManager>.Inst)
            {
                return;
            }

            Clear();

            if (null == SharedFont)
            {
                // The font is taken from the 动态字体类型.SIMHEI entry and kept in the static SharedFont
                // for all labels.
                UIFont res = SingletonMBT<UIResourceManager>.Inst[动态字体类型.SIMHEI];
                SharedFont = res.dynamicFont;
            }

            mTextMesh = U3DTextCache.GetText(CacheTrans, SharedFont);
            mTextRender = mTextMesh.GetComponent<MeshRenderer>();
            
            mTextMesh.fontSize = (int)mFontSize;
            mTextMesh.anchor = mAnchor;
            mTextMesh.text = mText;
            // Copies this object's layer so the same cameras that render the label also see the
            // text.
            mTextMesh.gameObject.layer = gameObject.layer;

            UpdateShowSize();
            UpdateMaterials();

            mNeedRebuild = false;
        } 

        private void UpdateShowSize()
        {
            if (null == mTextRender)
            {
                return;
            }

            mTextRender.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }

        /// <summary>
        /// With Shadow on, the renderer gets both shared materials, so the mesh is drawn once per
        /// material. The color is reapplied to the TextMesh in both cases.
        /// </summary>
        private void UpdateMaterials()
        {
            if (null != mTextRender)
            {
                Material[] mats = null;
                if (Shadow)
                {
                    mats = new Material[] { SharedMaterial, CommonTextShadow };
                }
                else
                {
                    mats = new Material[] { SharedMaterial };
                }

                mTextRender.sharedMaterials = mats;
            }

            if (null != mTextMesh)
            {
                mTextMesh.color = mColor;
            }

        }

        void Update()
        {
            if (mNeedRebuild)
            {
                Rebuild();
                // Rebuild already clears the flag on success. This line keeps it true while the
                // manager is missing, so the rebuild is retried every frame.
                mNeedRebuild = null == SingletonMBT<UIResourceManager>.Inst;
            }
        }

        /// <summary>
        /// Hands the TextMesh back to the pool rather than leaving it with this component.
        /// </summary>
        void OnDestroy()
        {
            Clear();
        }

        /// <summary>
        /// Creates a GameObject named after the font type on the given layer, adds a U3DText, fills
        /// it, then calls Rebuild without waiting for Update. The setters only store values here
        /// because no TextMesh exists yet. Shadow is always on. fontSize is cast to byte, so 300
        /// becomes 44, and w and h are cast to short. Both sizes are assigned only when at least
        /// one of them is positive.
        /// </summary>
        public static U3DText CreateText(动态字体类型 t, int fontSize, string tx, Color c, Transform parent, int w, int h, int layer, Text3DOrder order)
        {
            GameObject go = new GameObject(t.ToString());
            go.layer = layer;
            Transform tf = go.transform;
            if (null != parent)
            {
                tf.parent = parent;
            }
            tf.localPosition = Vector3.zero;
            tf.localScale = Vector3.one;
            tf.localRotation = Assets.Script.Shared.SharedGlobalParams.IdentityQuat;

            U3DText a = go.AddComponent<U3DText>();
            a.CacheTrans = tf;

            a.FontType = t;
            a.FontSize = (byte)fontSize;
            a.Color = c;
            a.Text = tx;
            a.Shadow = true;
            a.mOrderType = order;
            if (w > 0 || h > 0)
            {
                a.ShowWidth = (short)w;
                a.ShowHeight = (short)h;
            }
            a.Rebuild();

            return a;
        }
    }
}
