/*
 * 界面资源管理: 字体集(FontPacket.pg), 图包集(AtlasPacket.pg)与界面集(UIPacket.pg)都是StreamingAssets下的资源包,
 * 图包按UI图包类型的名字, 界面预设按界面类型/弹框类型的名字取出; 图包按引用计数卸载, 贴图按文件名缓存.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using UnityEngine;

namespace Assets.Script.UIView.Loader
{
    /// <summary>
    /// Loads three asset bundles from the streaming assets folder and hands out the atlases, fonts
    /// and UI prefabs inside them. Each asset is looked up by its enum member name or string name
    /// on first request and then kept in a dictionary. The font bundle starts loading in Awake. The
    /// atlas and UI bundles load on demand, and a loading flag stops repeated calls from starting a
    /// second download. Atlas requests wait for their bundle and then add a reference that
    /// RemoveAtlas takes away again. Loose textures are downloaded by file name from the texture
    /// root and cached until RemoveTexture. A static accessor adds the component to a new
    /// persistent GameObject when Inst is null.
    /// </summary>
    public class UIResourceManager : SingletonMBT<UIResourceManager>
    {
        /// <summary>
        /// Receives the atlas type and its atlas only after DoLoadAtlas has found the atlas and
        /// counted the reference.
        /// </summary>
        public delegate void AtlasEventHandler(UI图包类型 t, UIAtlas a);
        public delegate bool TexEventHandler(Texture tex);

        public const string FontPacketFile = "FontPacket.pg";
        public const string AtlasPacketFile = "AtlasPacket.pg";
        public const string UIPacketFile = "UIPacket.pg";

        /// <summary>
        /// Each bundle is null until its coroutine finishes, and stays null when OpenPacket
        /// reported an error; every lookup then returns null.
        /// </summary>
        private AssetBundle mFontPacket;
        private AssetBundle mAtlasPacket;
        private AssetBundle mUIPacket;
        /// <summary>
        /// True only while DoLoadAtlasPacket is running, so LoadAtlasPacket cannot start a second
        /// download of the same bundle.
        /// </summary>
        private bool mAtlasPacketLoading;
        private bool mUIPacketLoading;

        private readonly Dictionary<UI图包类型, UIAtlas> mAtlases = new Dictionary<UI图包类型, UIAtlas>();
        /// <summary>
        /// DoLoadAtlas adds one per successful request and RemoveAtlas takes one away; a type with
        /// no entry has no references.
        /// </summary>
        private readonly Dictionary<UI图包类型, int> mAtlasRefs = new Dictionary<UI图包类型, int>();
        private readonly Dictionary<动态字体类型, UIFont> mFonts = new Dictionary<动态字体类型, UIFont>();
        /// <summary>
        /// Keyed by the exact name given to GetUIPrefab and filled only by successful lookups.
        /// </summary>
        private readonly Dictionary<string, GameObject> mUIPrefabs = new Dictionary<string, GameObject>();
        /// <summary>
        /// Keyed by file name; an entry stays until RemoveTexture is called.
        /// </summary>
        private readonly Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();

        private Texture2D mWhiteBlockTex;

        public bool FontPacketLoaded { get; private set; }
        /// <summary>
        /// Set even when the bundle failed to open, so DoLoadAtlas stops polling and then logs the
        /// missing atlas instead of waiting forever.
        /// </summary>
        public bool AtlasPacketLoaded { get; private set; }
        public bool UIPacketLoaded { get; private set; }

        /// <summary>纯白的贴图, 蒙版与底板用</summary>
        public Texture2D WhiteBlockTex
        {
            get
            {
                // Unity's overloaded == also treats a destroyed texture as null, so a destroyed
                // texture is created again here.
                if (null == mWhiteBlockTex)
                {
                    // A 2x2 texture whose four pixels are all set to white, so sampling it
                    // anywhere gives white.
                    mWhiteBlockTex = new Texture2D(2, 2);
                    mWhiteBlockTex.name = "WhiteBlockTex";
                    mWhiteBlockTex.SetPixels(new Color[] { Color.white, Color.white, Color.white, Color.white });
                    // Apply uploads the SetPixels change to the GPU; without it the texture would
                    // keep its initial contents.
                    mWhiteBlockTex.Apply();
                }
                return mWhiteBlockTex;
            }
        }

        private static UIResourceManager Manager
        {
            get
            {
                // DontDestroyOnLoad keeps the manager, with its caches and bundles, alive across
                // scene loads.
                if (null == Inst)
                {
                    GameObject go = new GameObject("UIResourceManager");
                    DontDestroyOnLoad(go);
                    go.AddComponent<UIResourceManager>();
                }
                return Inst;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Fonts are loaded eagerly. A GetFont call made before the download finishes finds no
            // bundle and logs the font as missing.
            StartCoroutine(DoLoadFontPacket());
        }

        private IEnumerator DoLoadFontPacket()
        {
            WWW file = StreamAssetHelper.LoadAsset(FontPacketFile);
            // Yielding the WWW resumes the coroutine once the download has finished or failed.
            yield return file;
            mFontPacket = OpenPacket(file);
            FontPacketLoaded = true;
        }

        private static AssetBundle OpenPacket(WWW file)
        {
            // An error string means the download failed, so the bundle is not read and null is
            // returned.
            if (!string.IsNullOrEmpty(file.error))
            {
                Debug.LogError(file.error);
                return null;
            }
            // A missing bundle without an error string is logged, and the null is still returned.
            if (null == file.assetBundle)
            {
                Debug.LogError("资源包[" + file.url + "]的assetBundle为空！");
            }
            return file.assetBundle;
        }

        #region 图包
        public static void LoadAtlasPacket()
        {
            UIResourceManager mgr = Manager;
            // This guard allows one download per bundle: it is skipped both while the bundle is
            // loading and after it has loaded.
            if (!mgr.AtlasPacketLoaded && !mgr.mAtlasPacketLoading)
            {
                mgr.mAtlasPacketLoading = true;
                mgr.StartCoroutine(mgr.DoLoadAtlasPacket());
            }
        }

        private IEnumerator DoLoadAtlasPacket()
        {
            WWW file = StreamAssetHelper.LoadAsset(AtlasPacketFile);
            yield return file;
            mAtlasPacket = OpenPacket(file);
            mAtlasPacketLoading = false;
            AtlasPacketLoaded = true;
        }

        /// <summary>取得图包(引用数加一), 图包集载入后回调</summary>
        public static void LoadAtlas(UI图包类型 t, AtlasEventHandler callback)
        {
            UIResourceManager mgr = Manager;
            // Makes sure the atlas bundle download has started; DoLoadAtlas then polls until it
            // completes.
            LoadAtlasPacket();
            // If the bundle is already loaded, the coroutine runs to its end inside
            // StartCoroutine, so the callback fires before LoadAtlas returns; otherwise it fires
            // on a later frame.
            mgr.StartCoroutine(mgr.DoLoadAtlas((int)t, callback));
        }

        public IEnumerator DoLoadAtlas(int id, AtlasEventHandler callback)
        {
            // yield return 0 waits one frame between checks.
            while (!AtlasPacketLoaded)
            {
                yield return 0;
            }
            UI图包类型 t = (UI图包类型)id;
            UIAtlas atlas = GetAtlas(t);
            // A missing atlas adds no reference and skips the callback.
            if (null == atlas)
            {
                Debug.LogError("找不到图包:" + t.ToString());
                yield break;
            }
            // TryGetValue leaves n at 0 for the first request, so the count becomes 1; three
            // requests give 3.
            int n;
            mAtlasRefs.TryGetValue(t, out n);
            mAtlasRefs[t] = n + 1;
            if (null != callback)
            {
                callback(t, atlas);
            }
        }

        /// <summary>图包集里该类型的图包, 不计引用</summary>
        public UIAtlas GetAtlas(UI图包类型 t)
        {
            UIAtlas atlas;
            // A cached entry that Unity reports as destroyed is loaded again from the bundle.
            if (!mAtlases.TryGetValue(t, out atlas) || null == atlas)
            {
                // The asset name is the enum member name. With no bundle the result is null,
                // nothing is cached and, unlike GetFont, nothing is logged.
                atlas = null == mAtlasPacket ? null : mAtlasPacket.Load(t.ToString(), typeof(UIAtlas)) as UIAtlas;
                if (null != atlas)
                {
                    mAtlases[t] = atlas;
                }
            }
            return atlas;
        }

        /// <summary>图包集里的图包, 它的名字和贴图尺寸; 没有该图包时为null</summary>
        public ThreeData<UIAtlas, string, Vector2> this[UI图包类型 t]
        {
            get
            {
                UIAtlas atlas = GetAtlas(t);
                if (null == atlas)
                {
                    return null;
                }
                Texture tex = atlas.texture;
                // The size falls back to (0,0) when the atlas has no texture; a 1024x512 texture
                // gives (1024, 512).
                return new ThreeData<UIAtlas, string, Vector2>(atlas, t.ToString(), null == tex ? Vector2.zero : new Vector2(tex.width, tex.height));
            }
        }

        /// <summary>图包引用数减一, 没有引用时卸下</summary>
        public bool RemoveAtlas(UI图包类型 t)
        {
            int n;
            // Returns false for a type with no counted reference, such as one only read through
            // GetAtlas or the indexer.
            if (!mAtlasRefs.TryGetValue(t, out n))
            {
                return false;
            }
            // A count of 2 drops to 1 and the atlas stays cached. A count of 1 removes both
            // entries, and the next GetAtlas loads the atlas from the bundle again.
            if (n > 1)
            {
                mAtlasRefs[t] = n - 1;
                return true;
            }
            mAtlasRefs.Remove(t);
            mAtlases.Remove(t);
            return true;
        }

        public void RemoveAtlasList(params UI图包类型[] ts)
        {
            for (int i = 0; i < ts.Length; i++)
            {
                // A type listed twice is decremented twice.
                RemoveAtlas(ts[i]);
            }
        }
        #endregion

        #region 字体
        public UIFont this[动态字体类型 t]
        {
            get { return GetFont(t); }
        }

        public UIFont GetFont(动态字体类型 t)
        {
            UIFont font;
            // Uses the same cache-or-load steps as GetAtlas, but every failed lookup is logged,
            // including those made before the font bundle has arrived.
            if (!mFonts.TryGetValue(t, out font) || null == font)
            {
                font = null == mFontPacket ? null : mFontPacket.Load(t.ToString(), typeof(UIFont)) as UIFont;
                if (null != font)
                {
                    mFonts[t] = font;
                }
                else
                {
                    Debug.LogError("找不到字体:" + t.ToString());
                }
            }
            return font;
        }
        #endregion

        #region 界面
        public static void LoadUIPacket()
        {
            UIResourceManager mgr = Manager;
            // Uses the same single-download guard as LoadAtlasPacket.
            if (!mgr.UIPacketLoaded && !mgr.mUIPacketLoading)
            {
                mgr.mUIPacketLoading = true;
                mgr.StartCoroutine(mgr.DoLoadUIPacket());
            }
        }

        private IEnumerator DoLoadUIPacket()
        {
            WWW file = StreamAssetHelper.LoadAsset(UIPacketFile);
            yield return file;
            mUIPacket = OpenPacket(file);
            mUIPacketLoading = false;
            UIPacketLoaded = true;
        }

        /// <summary>界面集里这个名字(界面类型或弹框类型)的界面预设</summary>
        public GameObject GetUIPrefab(string name)
        {
            GameObject prefab;
            // Nothing waits for the UI bundle here, so a call made before UIPacketLoaded returns
            // null and logs the name.
            if (!mUIPrefabs.TryGetValue(name, out prefab) || null == prefab)
            {
                prefab = null == mUIPacket ? null : mUIPacket.Load(name, typeof(GameObject)) as GameObject;
                // Failures are not cached, so each later call tries the bundle again and logs
                // again.
                if (null == prefab)
                {
                    Debug.LogError("找不到界面资源:" + name);
                    return null;
                }
                mUIPrefabs[name] = prefab;
            }
            return prefab;
        }
        #endregion

        #region 贴图
        public static void LoadTexture(string fileName, TexEventHandler callback)
        {
            UIResourceManager mgr = Manager;
            // Each call starts its own coroutine. Two calls for an uncached file both download it,
            // and the later one overwrites the cache entry.
            mgr.StartCoroutine(mgr.DoLoadTexture(fileName, callback));
        }

        private IEnumerator DoLoadTexture(string fileName, TexEventHandler callback)
        {
            Texture tex;
            if (!mTextures.TryGetValue(fileName, out tex) || null == tex)
            {
                WWW file = StreamAssetHelper.LoadAsset(StreamAssetRoot.TEXTURE_ROOT, fileName);
                yield return file;
                // On error the callback is never called, so callers get no failure signal.
                if (!string.IsNullOrEmpty(file.error))
                {
                    Debug.LogError(file.error);
                    yield break;
                }
                tex = file.texture;
                tex.name = fileName;
                mTextures[fileName] = tex;
            }
            // For a cached texture there is no yield, so the callback runs inside LoadTexture
            // itself.
            if (null != callback)
            {
                callback(tex);
            }
        }

        /// <summary>放掉缓存的贴图, 缓存里有它时返回true</summary>
        public bool RemoveTexture(string fileName)
        {
            // This only drops the cache entry; the texture object is not destroyed here.
            return mTextures.Remove(fileName);
        }
        #endregion
    }
}
