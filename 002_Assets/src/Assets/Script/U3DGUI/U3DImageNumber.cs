/*
 * Shows a string as a centred row of sprites cut from one shared number atlas. Each character is
 * found by name: atlas sprites that start with Format are stored, keyed by Format, with the prefix
 * cut off. Rebuild frees the previous character sprites, creates one SpriteRenderer per character,
 * and lays them out with their padding. It runs in Start and, after a setter flags a change, in
 * Update. The atlas reference and the per-format sprite data are static and shared by every
 * instance.
 */
using System.Collections.Generic;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Loader;
using UnityEngine;

namespace Assets.Script.U3DGUI
{
    /// <summary>
    /// 图片数字
    /// </summary>
    [AddComponentMenu("U3DGUI/U3DImageNumber")]
    [ExecuteInEditMode]
    public class U3DImageNumber : MonoBehaviour
    {
        [HideInInspector]
        [SerializeField]
        private string mFormat;

        [HideInInspector]
        [SerializeField]
        private string mText;

        [SerializeField]
        [HideInInspector]
        private short mShowWidth;

        [SerializeField]
        [HideInInspector]
        private short mShowHeight;

        //字体图片缓存
        private static Dictionary<string, U3DSprite.SpriteData[]> ImageNumberCached = new Dictionary<string, U3DSprite.SpriteData[]>();

        //字体的图集
        public static UIAtlas CommonNumberAtlas = null;

        /// <summary>
        /// mRenderList and mMetaList are filled together, so index i of one matches index i of the
        /// other; Rebuild relies on this to return each renderer to its own sprite data.
        /// </summary>
        private List<SpriteRenderer> mRenderList;

        private List<U3DSprite.SpriteData> mMetaList;

        private bool mNeedRebuild;

        private List<SpriteRenderer> RenderList
        {
            get
            {
                if (null == mRenderList)
                {
                    mRenderList = new List<SpriteRenderer>();
                }

                return mRenderList;
            }
        }

        private List<U3DSprite.SpriteData> MetaList
        {
            get
            {
                if (null == mMetaList)
                {
                    mMetaList = new List<U3DSprite.SpriteData>();
                }

                return mMetaList;
            }
        }

        public string Format
        {
            get { return mFormat; }
            set
            {
                if (mFormat != value)
                {
                    mFormat = value;
                    mNeedRebuild = true;
                }
            }
        }

        public string Text
        {
            get { return mText; }
            set
            {
                if (mText != value)
                {
                    mText = value;
                    mNeedRebuild = true;
                }
            }
        }

        public short ShowWidth
        {
            get { return mShowWidth; }
            set
            {
                if (mShowWidth != value)
                {
                    mShowWidth = value;
                    mNeedRebuild = true;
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
                    mNeedRebuild = true;
                }
            }
        }

        void Start()
        {
            Rebuild();
        }

        //重新构建
        private void Rebuild()
        {
            if (null == SingletonMBT<UIResourceManager>.Inst)
            {
                return;
            }

            int height = 0;
            // The first instance to rebuild stores the atlas in the static field, and every later
            // instance reuses it.
            if (null == CommonNumberAtlas)
            {
                ThreeData<UIAtlas, string, Vector2> ret =
                    SingletonMBT<UIResourceManager>.Inst[UI图包类型.公用数字图包1];
                CommonNumberAtlas = ret.Bgein;
                height = (int)ret.End.y;
            }
            else
            {
                height = CommonNumberAtlas.texture.height;
            }

            // The sprite data for a format is built only once and then reused by every instance
            // with that Format.
            if (!ImageNumberCached.ContainsKey(this.Format))
            {
                List<U3DSprite.SpriteData> dataList = new List<U3DSprite.SpriteData>();
                List<UISpriteData> fullList = CommonNumberAtlas.spriteList;

                int preLength = Format.Length;
                for (int i = 0; i < fullList.Count; i++)
                {
                    if (0 == string.Compare(fullList[i].name, 0, Format, 0, preLength))
                    {
                        dataList.Add(new U3DSprite.SpriteData(fullList[i].name.Substring(preLength), fullList[i], height));
                    }
                }

                ImageNumberCached.Add(Format, dataList.ToArray());
            }

            U3DSprite.SpriteData[] cached = ImageNumberCached[Format];

            if (null == U3DSprite.SpriteData.CachedRoot)
            {
                GameObject go = new GameObject("ImageNumberCache");
                U3DSprite.SpriteData.CachedRoot = go.transform;
            }

            // Releases the previous characters before building new ones, using the paired data
            // entry for each renderer.
            for (int i = 0; i < RenderList.Count; i++)
            {
                MetaList[i].FreeSprite(RenderList[i]);
            }

            RenderList.Clear();
            MetaList.Clear();

            Vector2 tmpSize = Vector2.zero;

            for (int i = 0; i < Text.Length; i++ )
            {
                //创建数字字符
                U3DSprite.SpriteData sd = U3DSprite.FindSpriteData(Text[i].ToString(), cached);

                if (null == sd)
                {
                    // A character with no matching sprite is logged and skipped, and it takes up
                    // no width in the layout.
                    Debug.LogError("找不到图片字[" + Text[i].ToString() + "]对应的贴图信息!");
                    continue;
                }

                SpriteRenderer sr = sd.CreateSprite(CommonNumberAtlas.texture, transform, U3DSprite.Pivot_LeftCenter, false);
                sr.gameObject.layer = gameObject.layer;

                // Width adds up each glyph plus its left and right padding; height keeps the
                // tallest glyph.
                tmpSize.x += (sr.sprite.rect.width + sd.pl + sd.pr);
                if (tmpSize.y < sr.sprite.rect.height)
                {
                    tmpSize.y = sr.sprite.rect.height;
                }

                RenderList.Add(sr);
                MetaList.Add(sd);
            }

            // The row is centred on the origin. For two glyphs 10 wide with pl and pr of 1, the
            // total is 24: the first sits at -11, the second at 1, and the row ends at 12.
            Vector3 pos = new Vector3( - tmpSize.x * 0.5f, 0 , 0);
            for (int i = 0; i < RenderList.Count; i++)
            {
                pos.x += MetaList[i].pl;
                // Glyphs use a left-centre pivot, so x marks each glyph's left edge; y shifts by
                // half the difference between bottom and top padding.
                RenderList[i].transform.localPosition = new Vector3(
                    pos.x, pos.y + MetaList[i].pb * 0.5f - MetaList[i].pt * 0.5f);

                pos.x += (RenderList[i].sprite.rect.width + MetaList[i].pr);
            }
        }

        void Update()
        {
            if (mNeedRebuild)
            {
                Rebuild();
                // The flag stays set while the resource manager is missing, so the rebuild is
                // tried again on the next frame.
                mNeedRebuild = null == SingletonMBT<UIResourceManager>.Inst;
            }
        }

        /// <summary>
        /// 清除图片数字Cached内容
        /// </summary>
        public static void ClearCached()
        {
            // Calls DestroyCached on every stored sprite data entry and empties the cache, but
            // leaves CommonNumberAtlas as it is.
            foreach (var v in ImageNumberCached.Values)
            {
                for (int i = 0; i < v.Length; i++)
                {
                    v[i].DestroyCached();
                }
            }

            ImageNumberCached.Clear();
        }
    }
}
