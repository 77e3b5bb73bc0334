/*
 * Loads effect prefabs, effect atlases and animation clips from streamed asset bundles, and caches
 * them by name in a singleton MonoBehaviour that FindManager creates on demand. OnCommonLoad runs
 * DnCommonLoad. That coroutine reads the shared particle material bundle, starts loads for the
 * effects named in its ParticleList text, copies every AnimationClip from the Animation bundle,
 * awaits the fixed CommonEffectNames, and then sets CommonLoaded. OnLoadEffect and OnLoadAtlas
 * start coroutines that serve cache hits directly. Otherwise they wait on mEffectLoading or
 * mAtlasLoading, so only one bundle of each kind loads at a time, then cache the result and report
 * it through a callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Assets.Script.Tools;
using Assets.Script.Logic.Models;

namespace Assets.Script.Loader
{
    /// <summary>
    /// 特效资源管理器
    /// </summary>
    public class EffectResourceManager : SingletonMBT<EffectResourceManager>
    {
        /// <summary>
        /// 所有固定名称的效果列表
        /// </summary>
        private static List<string> CommonEffectNames = new List<string>
        {
            "升级", 
        };
        /// <summary>
        /// 粒子效果公用材质球列表包
        /// </summary>
        private AssetBundle mParticleCommonMats;
        /// <summary>
        /// 动画挂接点映射字典， 以动画名称为键
        /// </summary>
        private Dictionary<string, AnimationClip> mAnimClipMapper = new Dictionary<string, AnimationClip>();
        /// <summary>
        /// 加载的效果对象字典，以效果名称为键
        /// </summary>
        private Dictionary<string, GameObject> mLoadedEffectTemplates = new Dictionary<string, GameObject>();
        /// <summary>
        /// 加载的效果图集，以效果名称为键
        /// </summary>
        private Dictionary<string, UIAtlas> mLoadedEffectAtlas = new Dictionary<string, UIAtlas>();
        /// <summary>
        /// 存储正相关的粒子特效名称列表
        /// </summary>
        private List<string> mParticleEffectNameList = new List<string>();

        /// <summary>
        /// 是否正在加载公用资源
        /// </summary>
        private bool mCommonLoading;
        /// <summary>
        /// 效果对象加载标志
        /// </summary>
        private bool mEffectLoading;
        /// <summary>
        /// 效果图集标志
        /// </summary>
        private bool mAtlasLoading;
        /// <summary>
        /// 缓存的Transform
        /// </summary>
        private Transform mCacheTrans;

        /// <summary>
        /// 缓存的Transform
        /// </summary>
        public Transform CacheTrans
        {
            get
            {
                // The transform is looked up once and then reused.
                if (null == mCacheTrans)
                {
                    mCacheTrans = base.transform;
                }
                return mCacheTrans;
            }
        }

        /// <summary>
        /// 公用材质球列表是否已加载
        /// </summary>
        public bool CommonLoaded
        {
            get
            {
                // Set only at the end of DnCommonLoad and never reset by Clear, so it stays true
                // after a Clear.
                return mCommonLoaded;
            }
        }
        /// <summary>
        /// 公用材质球列表是否已加载
        /// </summary>
        private bool mCommonLoaded = false;

        /// <summary>
        /// 获取管理对象实例
        /// </summary>
        /// <returns></returns>
        public static EffectResourceManager FindManager()
        {
            // With no instance, a new GameObject carrying this component is created and its
            // transform is cached directly.
            if (null == Inst)
            {
                GameObject mo = new GameObject("EffectResourceManager");
                EffectResourceManager mm = mo.AddComponent<EffectResourceManager>();
                mm.mCacheTrans = mo.transform;
            }
            // Re-checks Inst after adding the component; if it is still null, the error is logged
            // and callers get null.
            if (null == Inst)
            {
                Debug.LogError("未能正确创建ModelResourceManager！");
                return null;
            }
            return EffectResourceManager.Inst;
        }

        /// <summary>
        /// 特效对象缓存查询函数
        /// </summary>
        /// <param name="n">名称</param>
        /// <returns>资源已加载则返回，未加载则返回null</returns>
        public static GameObject FindEffectTemp(string n)
        {
            EffectResourceManager mgr = FindManager();
            // A cached template that has since been destroyed can still be stored under its key
            // and will compare equal to null.
            if (mgr.mLoadedEffectTemplates.ContainsKey(n))
            {
                return mgr.mLoadedEffectTemplates[n];
            }
            return null;
        }

        /// <summary>
        /// 动画缓存查询查询函数
        /// </summary>
        /// <param name="n">名称</param>
        /// <returns>资源已加载则返回，未加载则返回null</returns>
        public static AnimationClip FindAnimClip(string n)
        {
            EffectResourceManager mgr = FindManager();
            if (mgr.mAnimClipMapper.ContainsKey(n))
            {
                return mgr.mAnimClipMapper[n];
            }
            return null;
        }

        /// <summary>
        /// 清除不会再用到的数据
        /// </summary>
        public static void Clear()
        {
            EffectResourceManager mgr = FindManager();
            // Stopping every coroutine abandons any load in progress, so the three loading flags
            // are reset by hand; otherwise later loads would wait forever on a flag that nothing
            // clears.
            mgr.StopAllCoroutines();
            mgr.mEffectLoading = false;
            mgr.mAtlasLoading = false;
            mgr.mCommonLoading = false;
            foreach (UIAtlas atlas in mgr.mLoadedEffectAtlas.Values)
            {
                // Each atlas texture is unloaded and its material reference dropped before the
                // atlas dictionary is emptied.
                Resources.UnloadAsset(atlas.texture);
                atlas.spriteMaterial = null;
            }
            mgr.mLoadedEffectAtlas.Clear();
            // Keys are gathered first because removing from a Dictionary while enumerating its
            // Keys throws.
            List<string> need2DelKeys = new List<string>();
            foreach (string key in mgr.mLoadedEffectTemplates.Keys)
            {
                // Effects named in CommonEffectNames or in the ParticleList stay cached through
                // Clear; all other templates are only removed from the dictionary here.
                if (CommonEffectNames.Contains(key) || mgr.mParticleEffectNameList.Contains(key))
                {
                    continue;
                }
                need2DelKeys.Add(key);
            }
            for (int i = 0; i < need2DelKeys.Count; i++)
            {
                if (mgr.mLoadedEffectTemplates.ContainsKey(need2DelKeys[i]))
                {
                    mgr.mLoadedEffectTemplates.Remove(need2DelKeys[i]);
                }
            }
        }

        /// <summary>
        /// 开始加载公用的资源
        /// </summary>
        /// <returns></returns>
        public static EffectResourceManager OnCommonLoad()
        {
            EffectResourceManager mgr = FindManager();
            if (null != mgr)
            {
                // If a common load is already underway, DnCommonLoad ends immediately instead of
                // starting a second one.
                mgr.StartCoroutine(mgr.DnCommonLoad());
            }
            return mgr;
        }

        /// <summary>
        /// 异步加载公用的资源
        /// </summary>
        /// <returns></returns>
        private IEnumerator DnCommonLoad()
        {
            // A call made during a running load finishes at once without waiting, so callers must
            // check CommonLoaded to know when loading is done.
            if (!mCommonLoading)
            {
                mCommonLoading = true;
                // Stage one is the shared particle material bundle; it is kept in
                // mParticleCommonMats and is not unloaded here.
                WWW mLoader = StreamAssetHelper.LoadAsset(StreamAssetRoot.EFFECT_ROOT, "ParticleCommonMatList");
                yield return mLoader;
                if (!string.IsNullOrEmpty(mLoader.error))
                {
                    Debug.LogError(mLoader.error);
                }
                else
                {
                    mParticleCommonMats = mLoader.assetBundle;
                    if (null == mParticleCommonMats)
                    {
                        string error = "粒子效果公用材质包的assetBundle为空！";
                        Debug.LogError(error);
                    }
                    else
                    {
                        // Clearing before refilling stops a repeated common load from listing the
                        // same names twice.
                        mParticleEffectNameList.Clear();
                        UnityEngine.Object[] objs = mParticleCommonMats.LoadAll();
                        for (int i = 0; i < objs.Length; i++)
                        {
                            if (!(objs[i] is TextAsset))
                            {
                                continue;
                            }
                            if (objs[i].name == "ParticleList")
                            {
                                TextAsset parList = objs[i] as TextAsset;
                                // Example: text "A,B" yields names A and B. Each name is recorded
                                // and its load is started with an empty callback, but the loads
                                // are not awaited.
                                string[] ns = parList.text.Split(",".ToCharArray());
                                for (int pi = 0; pi < ns.Length; pi++)
                                {
                                    mParticleEffectNameList.Add(ns[pi]);
                                    OnLoadEffect(ns[pi], (loaded, ps) => { });
                                }
                                // Only the first TextAsset named ParticleList is read.
                                break;
                            }
                        }
                    }
                }
                // Releases the WWW; the bundle itself stays referenced in mParticleCommonMats.
                mLoader.Dispose();

                //加载所有的AnimationClip
                mLoader = StreamAssetHelper.LoadAsset(StreamAssetRoot.EFFECT_ROOT, "Animation");
                yield return mLoader;
                if (!string.IsNullOrEmpty(mLoader.error))
                {
                    Debug.LogError(mLoader.error);
                }
                else
                {
                    AssetBundle mAnimClipBundle = mLoader.assetBundle;
                    if (null == mAnimClipBundle)
                    {
                        string error = "效果动画的assetBundle为空！";
                        Debug.LogError(error);
                    }
                    else
                    {
                        UnityEngine.Object[] animClips = mAnimClipBundle.LoadAll();
                        for (int i = 0; i < animClips.Length; i++)
                        {
                            if (animClips[i] is AnimationClip)
                            {
                                // Each clip is instantiated because Unload(true) below destroys
                                // the bundle's own loaded assets; the cached copies survive it.
                                mAnimClipMapper[animClips[i].name] = UnityEngine.Object.Instantiate(animClips[i]) as AnimationClip;
                            }
                        }
                        mAnimClipBundle.Unload(true);
                        mAnimClipBundle = null;
                    }
                }
                mLoader.Dispose();
                mLoader = null;

                for (int i = 0; i < CommonEffectNames.Count; i++)
                {
                    // Common effects load one after another, each awaited, unlike the
                    // particle-list effects started above.
                    yield return StartCoroutine(DoLoadEffect(CommonEffectNames[i], (loaded, ps) => { }));
                }

                // Set even when a bundle failed, since failures here are only logged.
                mCommonLoaded = true;
                mCommonLoading = false;
            }
            yield break;
        }

        /// <summary>
        /// 启动协程加载特效对象
        /// </summary>
        /// <param name="n">特效名称</param>
        /// <param name="callback">加载之后触发的回调函数</param>
        /// <param name="ps">用于传递回调函数的参数</param>
        public static void OnLoadEffect(string n, LoadedEventHandler callback, params object[] ps)
        {
            EffectResourceManager mgr = FindManager();
            if (null != mgr)
            {
                mgr.StartCoroutine(mgr.DoLoadEffect(n, callback, ps));
            }
        }

        /// <summary>
        /// 异步加载特效对象
        /// </summary>
        /// <param name="n">特效名称</param>
        /// <param name="callback">加载之后触发的回调函数</param>
        /// <param name="ps">用于传递回调函数的参数</param>
        /// <returns></returns>
        public IEnumerator DoLoadEffect(string n, LoadedEventHandler callback, params object[] ps)
        {
            // A key whose template was destroyed (equal to null in Unity) is dropped and the load
            // restarts in a fresh coroutine, which then takes the miss path.
            if (mLoadedEffectTemplates.ContainsKey(n))
            {
                if (null == mLoadedEffectTemplates[n])
                {
                    mLoadedEffectTemplates.Remove(n);
                    StartCoroutine(DoLoadEffect(n, callback, ps));
                }
                else
                {
                    // On a cache hit the callback is delayed by one frame.
                    yield return 0;
                    callback(mLoadedEffectTemplates[n], ps);
                }
            }
            else
            {
                // Only one effect bundle loads at a time. Waiting coroutines then re-check the
                // cache, because the load they waited on may have been for the same name.
                while (mEffectLoading)
                {
                    yield return 0;
                }
                if (mLoadedEffectTemplates.ContainsKey(n))
                {
                    if (null == mLoadedEffectTemplates[n])
                    {
                        mLoadedEffectTemplates.Remove(n);
                        StartCoroutine(DoLoadEffect(n, callback, ps));
                    }
                    else
                    {
                        yield return 0;
                        callback(mLoadedEffectTemplates[n], ps);
                    }
                }
                else
                {
                    // Set before any yield so that concurrent callers block in the wait loop
                    // above.
                    mEffectLoading = true;
                    // LogicModel maps the effect name to a bundle name; an empty result skips the
                    // download and ends in the null callback below.
                    string effName = LogicModel.GetResName(ResourceType.Effect, n);
                    if (!string.IsNullOrEmpty(effName))
                    {
                        WWW mLoader = StreamAssetHelper.LoadAsset(StreamAssetRoot.EFFECT_ROOT, effName);
                        yield return mLoader;
                        if (!string.IsNullOrEmpty(mLoader.error))
                        {
                            Debug.LogError(mLoader.error);
                        }
                        else
                        {
                            AssetBundle mModelBundle = mLoader.assetBundle;
                            if (null == mModelBundle)
                            {
                                string error = "效果的assetBundle为空！";
                                Debug.LogError(error);
                            }
                            else
                            {
                                GameObject loaded = mModelBundle.mainAsset as GameObject;
                                loaded.name = mModelBundle.mainAsset.name;
                                // Unload(false) frees the bundle but keeps the loaded template
                                // object alive for the cache.
                                mModelBundle.Unload(false);
                                mLoadedEffectTemplates.Add(n, loaded);
                                yield return 0;
                                callback(loaded, ps);
                            }
                        }
                        mLoader.Dispose();
                        mLoader = null;
                    }
                    
                    // Cleared whether or not the load succeeded, letting waiting coroutines go on.
                    mEffectLoading = false;
                    // Any failed path reaches the callback once with null. On success the key
                    // exists, so the callback is not invoked a second time.
                    if (!mLoadedEffectTemplates.ContainsKey(n))
                        callback(null, ps);
                }
            }
            yield break;
        }

        /// <summary>
        /// 启动协程加载图集
        /// </summary>
        /// <param name="n">图片名称</param>
        /// <param name="callback">加载之后触发的回调函数</param>
        public static void OnLoadAtlas(string n, AtlasEventHandler callback)
        {
            EffectResourceManager mgr = FindManager();
            if (null != mgr)
            {
                mgr.StartCoroutine(mgr.DoLoadAtlas(n, callback));
            }
        }

        /// <summary>
        /// 异步加载图集
        /// </summary>
        /// <param name="n">图片名称</param>
        /// <param name="callback">加载之后触发的回调函数</param>
        /// <returns></returns>
        public IEnumerator DoLoadAtlas(string n, AtlasEventHandler callback)
        {
            // A null or empty name ends the coroutine without invoking the callback.
            if (!string.IsNullOrEmpty(n))
            {
                if (mLoadedEffectAtlas.ContainsKey(n))
                {
                    // Unlike DoLoadEffect, a cache hit here calls back in the coroutine's first
                    // step with no frame delay.
                    callback(mLoadedEffectAtlas[n]);
                }
                else
                {
                    // Same one-at-a-time gate as for effects, using mAtlasLoading.
                    while (mAtlasLoading)
                    {
                        yield return 0;
                    }
                    if (mLoadedEffectAtlas.ContainsKey(n))
                    {
                        callback(mLoadedEffectAtlas[n]);
                    }
                    else
                    {
                        mAtlasLoading = true;
                        string effName = n;
                        WWW mLoader = StreamAssetHelper.LoadAsset(StreamAssetRoot.EFFECT_ROOT, effName);
                        yield return mLoader;
                        if (!string.IsNullOrEmpty(mLoader.error))
                        {
                            Debug.LogError(mLoader.error);
                            // Download errors report null to the callback; on the empty-bundle
                            // path below, only the error is logged.
                            callback(null);
                        }
                        else
                        {
                            AssetBundle mModelBundle = mLoader.assetBundle;
                            if (null == mModelBundle)
                            {
                                string error = "效果图包的assetBundle为空！";
                                Debug.LogError(error);
                            }
                            else
                            {
                                UIAtlas atlas = null;
                                // Only a main asset of type UIAtlas is cached and kept alive with
                                // Unload(false). Any other content is discarded with Unload(true),
                                // and the callback receives null.
                                if (null != mModelBundle.mainAsset && mModelBundle.mainAsset is UIAtlas)
                                {
                                    atlas = mModelBundle.mainAsset as UIAtlas;
                                    mModelBundle.Unload(false);
                                    mLoadedEffectAtlas.Add(n, atlas);
                                }
                                else
                                {
                                    mModelBundle.Unload(true);
                                }
                                callback(atlas);
                            }
                        }
                        mLoader.Dispose();
                        mLoader = null;

                        // Cleared after every attempt so that waiting atlas loads can resume.
                        mAtlasLoading = false;
                    }
                }
            }
        }

        /// <summary>
        /// 加载事件处理器
        /// </summary>
        /// <param name="loaded"></param>
        public delegate void AtlasEventHandler(UIAtlas loaded);
        /// <summary>
        /// 加载事件处理器
        /// </summary>
        /// <param name="loaded"></param>
        public delegate void LoadedEventHandler(GameObject loaded, params object[] ps);
    }
}
