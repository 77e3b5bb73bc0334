/*
 * Loads every character model template and the model config from one asset bundle, then builds
 * models on request by cloning a template and putting cached textures, meshes and animation clips
 * on it. OnLoadCharaModel must run first, because the config and templates exist only after it.
 * Model loads wait for that and for each other, so only one model is built at a time. The loaded
 * textures, meshes and clip sets are cached for later models. ClearLoaded and ClearUnusedRes free
 * those caches.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;//文件
using Assets.Script.UIView.Login;
using Assets.Script.UIView;
using Assets.Script.Tools;
using Assets.Script.Logic.Models;
using Assets.Script.LuaSupport;
using Assets.Script.Controllers;
using LuaDataTable = Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.Loader
{
    public class ModelResourceManager : SingletonMBT<ModelResourceManager>
    {
        /// <summary>
        /// Set once DoLoadCharaModel finishes, whether or not the bundle loaded; every model load
        /// waits for it.
        /// </summary>
        private bool mCharaModelLoadOvered;
        /// <summary>
        /// True while one DoLoadModelRes is building a model; other loads poll it every frame. It
        /// is cleared at the end of that coroutine and by both clear methods, because stopping
        /// coroutines would otherwise leave it stuck at true.
        /// </summary>
        private bool mModelResLoading;

        /// <summary>
        /// ID-to-bundle maps filled by Read; a later config record with the same ID replaces an
        /// earlier one.
        /// </summary>
        private Dictionary<short, TwoData<string, string>> mMeshMapper = new Dictionary<short, TwoData<string, string>>();/*[key=short][first=assetBundle名,second=模型名]*/
        private Dictionary<short, TwoData<string, string>> mTextureMapper = new Dictionary<short, TwoData<string, string>>();/*[key=short][first=assetBundle名,second=贴图名]*/
        private Dictionary<string, TwoData<string[], string>> mAnimMapper = new Dictionary<string, TwoData<string[], string>>();//[key=string(动画名)][first=文件列表,second=总动画asset名]

        /// <summary>
        /// Per-model ID lists filled by Read; DoLoadModelRes indexes this directly for every name
        /// that has a template, so each template needs an entry here.
        /// </summary>
        private Dictionary<string, ModelInfo> mFinder = new Dictionary<string, ModelInfo>();
        /// <summary>
        /// Templates are keyed by object name and only cloned, never shown themselves; the first
        /// object of a name wins.
        /// </summary>
        private Dictionary<string, GameObject> mCharaModel = new Dictionary<string, GameObject>();  //全角色模型资源
        private List<Object> mOtherResList = new List<Object>();                                    //其他资源（包括单个对象模型，等另知晓）

        /**模型外部相关资源缓存组*/
        private Dictionary<short, Texture2D> mLoadedModelTexs = new Dictionary<short, Texture2D>();
        /// <summary>
        /// Entries are added only after a bundle loads, so a failed load leaves the ID absent and
        /// it is tried again by the next model that needs it.
        /// </summary>
        private Dictionary<short, Mesh> mLoadedModelMeshs = new Dictionary<short, Mesh>();
        /// <summary>
        /// Parallel lists: index i of the name list names the animation set whose copied clips are
        /// at index i of the clip list, so every add and remove touches both at the same index.
        /// </summary>
        private List<string> mLoadedModelAnimNameList = new List<string>();
        private List<AnimationClip[]> mLoadedModelAnimClipList = new List<AnimationClip[]>();//List中放置的数组为单模型上，已加载的动画集数组

        private List<UnityEngine.Mesh> mSharedGlobalModelList = new List<Mesh>();

        /// <summary>
        /// 所有角色外部依赖列表
        /// </summary>
        List<short> RoleTexIDList = new List<short>();
        /// <summary>
        /// Config IDs of the textures and meshes used by the three job-type models named in Read;
        /// ClearUnusedRes keeps these cached.
        /// </summary>
        List<short> RoleMeshIDList = new List<short>();
        
        #region  attribute,initialz ------------------------------------

        /// <summary>
        /// 角色资源载入完毕
        /// </summary>
        public bool CharaModelLoadOvered
        {
            get { return mCharaModelLoadOvered; }
        }

        /// <summary>
        /// 获取全局网格对象
        /// </summary>
        public static Mesh GetSharedGlobalMesh(string n)
        {
            // Returns null when no manager exists; otherwise the first mesh whose name equals n,
            // or null.
            if (null == Inst) return null;
            for (int i = 0; i < Inst.mSharedGlobalModelList.Count; i++)
            {
                if (n == Inst.mSharedGlobalModelList[i].name)
                {
                    return Inst.mSharedGlobalModelList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 获得模型全局对象
        /// </summary>
        /// <param name="n">模型名</param>
        public GameObject this[string n]
        {
            get
            {
                // Returns the shared template itself, not a copy, so changing it affects later
                // models cloned from it.
                if (mCharaModel.ContainsKey(n))
                {
                    return mCharaModel[n];
                }
                return null;
            }
        }

        /// <summary>
        /// 查找ModelResourceManager实例
        /// </summary>
        public static ModelResourceManager FindManager()
        {
            // Adds the component on a new host object when none exists, then checks Inst again and
            // returns null with an error if it is still missing.
            if (null == Inst)
            {
                GameObject g = new GameObject("ModelResourceManager");
                g.AddComponent<ModelResourceManager>();
            }
            if (null == Inst)
            {
                Debug.LogError("未能正确创建ModelResourceManager！");
                return null;
            }
            return Inst;
        }

        #endregion

        /// <summary>
        /// 清除所有资源
        /// </summary>
        public void ClearLoaded()
        {
            // Stopping coroutines first keeps a load that is under way from adding to the caches
            // after they are emptied.
            StopAllCoroutines();
            List<Texture2D> texIndex = new List<Texture2D>();
            texIndex.AddRange(mLoadedModelTexs.Values);
            for (int i = 0; i < texIndex.Count; i++)
            {
                Resources.UnloadAsset(texIndex[i]);
                DestroyImmediate(texIndex[i]);
            }
            mLoadedModelTexs.Clear();
            List<Mesh> meshIndex = new List<Mesh>();
            meshIndex.AddRange(mLoadedModelMeshs.Values);
            for (int i = 0; i < meshIndex.Count; i++)
            {
                Resources.UnloadAsset(meshIndex[i]);
                DestroyImmediate(meshIndex[i]);
            }
            mLoadedModelMeshs.Clear();
            // Every clip copy in every cached set is destroyed before both parallel lists are
            // emptied.
            for (int i = 0; i < mLoadedModelAnimClipList.Count; i++)
            {
                for (int j = 0; j < mLoadedModelAnimClipList[i].Length; j++)
                {
                    DestroyImmediate(mLoadedModelAnimClipList[i][j]);
                }
                mLoadedModelAnimClipList[i] = null;
            }
            mLoadedModelAnimNameList.Clear();
            mLoadedModelAnimClipList.Clear();
            // Reset because the stopped coroutine never reaches the line that clears this flag.
            mModelResLoading = false;
        }

        /// <summary>
        /// 清除未使用的资源
        /// </summary>
        public static void ClearUnusedRes()
        {
            ModelResourceManager mm = FindManager();

            if (null == mm) return;

            mm.StopAllCoroutines();

            // The pairs are copied so entries can be removed from the dictionary while walking the
            // copy; removing while enumerating the dictionary itself would throw.
            List<KeyValuePair<short, Texture2D>> texIndex = new List<KeyValuePair<short, Texture2D>>();
            texIndex.AddRange(mm.mLoadedModelTexs);

            for (int i = 0; i < texIndex.Count; i++)
            {
                // Textures of the three job-type models stay. Example: RoleTexIDList {1,2} and
                // cache {1,5}: only texture 5 is freed.
                if (mm.RoleTexIDList.Contains(texIndex[i].Key))
                    continue;

                Resources.UnloadAsset(texIndex[i].Value);
                DestroyImmediate(texIndex[i].Value);
                mm.mLoadedModelTexs.Remove(texIndex[i].Key);
            }

            List<KeyValuePair<short, Mesh>> meshIndex = new List<KeyValuePair<short, Mesh>>();
            meshIndex.AddRange(mm.mLoadedModelMeshs);

            for (int i = 0; i < meshIndex.Count; i++)
            {
                if (mm.RoleMeshIDList.Contains(meshIndex[i].Key))
                    continue;

                Resources.UnloadAsset(meshIndex[i].Value);
                DestroyImmediate(meshIndex[i].Value);
                mm.mLoadedModelMeshs.Remove(meshIndex[i].Key);
            }

            // Animation sets whose name equals one of these three strings are kept; the set name
            // is the sn given to model loading.
            List<string> resHoldList = new List<string> { 
                LuaDataTable.职业类型.嫦娥.ToString(),
                LuaDataTable.职业类型.孙悟空.ToString(),
                LuaDataTable.职业类型.猪八戒.ToString()
            };


            // The index only advances past a kept entry, because RemoveAt slides the next entry
            // into index i. Example: names [A, X, B] with A and B held: i=0 keeps A, then i=1
            // removes X, and B moves to index 1 and is kept.
            for (int i = 0; i < mm.mLoadedModelAnimClipList.Count; )
            {
                if (resHoldList.Contains(mm.mLoadedModelAnimNameList[i]))
                {
                    i++;
                }
                else
                {
                    for (int j = 0; j < mm.mLoadedModelAnimClipList[i].Length; j++)
                    {
                        DestroyImmediate(mm.mLoadedModelAnimClipList[i][j]);
                    }
                    mm.mLoadedModelAnimClipList.RemoveAt(i);
                    mm.mLoadedModelAnimNameList.RemoveAt(i);
                }
            }

            // Same reason as in ClearLoaded.
            mm.mModelResLoading = false;
        }

        #region struct,class -------------------------------

        /// <summary>
        /// 模型相关
        /// </summary>
        public class ModelInfo
        {
            /// <summary>
            /// IDs into mTextureMapper and mMeshMapper; only meshIDList[0] goes onto the renderer.
            /// </summary>
            public short[] texIDList;
            public short[] meshIDList;
            public SharedMaterial usedMatType = SharedMaterial.max;
        }

        #endregion

        #region read,create,destroy ---------------------------------

        /// <summary>
        /// 读取模型配置文件
        /// </summary>
        public void Read(Stream s)
        {
            // Reads four sections in a fixed order, each a short count followed by that many
            // records: meshes (ID, bundle name, asset name), textures (same fields), animation
            // sets (name, file-name count, the names, bundle name) and models (name, material
            // type, mesh IDs, texture IDs). Nothing marks where a section ends, so the stream must
            // match this layout exactly.
            List<string> temp = new List<string>();

            short mShortData = -1;//用来读取眼网格ID
            string mStringData = string.Empty;//临时字符串变量
            string mStringData2 = string.Empty;//临时字符串变量
            /********临时所用变量**********/
            /*创建Mesh网格字典*/
            short mMeshCount;
            mMeshCount = StreamUtils.Read(s, out mMeshCount);
            for (int i = 0; i < mMeshCount; i++)
            {
                StreamUtils.Read(s, out mShortData);
                StreamUtils.Read(s, out mStringData);
                StreamUtils.Read(s, out mStringData2);
                if (mMeshMapper.ContainsKey(mShortData))
                {
                    mMeshMapper[mShortData] = new TwoData<string, string>(mStringData, mStringData2);
                }
                else
                {
                    mMeshMapper.Add(mShortData, new TwoData<string, string>(mStringData, mStringData2));
                }
            }
            /*创建Texture贴图字典*/
            temp.Clear();
            StreamUtils.Read(s, out mMeshCount);
            for (int i = 0; i < mMeshCount; i++)
            {
                StreamUtils.Read(s, out mShortData);
                StreamUtils.Read(s, out mStringData);
                StreamUtils.Read(s, out mStringData2);
                if (mTextureMapper.ContainsKey(mShortData))
                {
                    mTextureMapper[mShortData] = new TwoData<string, string>(mStringData, mStringData2);
                }
                else
                {
                    mTextureMapper.Add(mShortData, new TwoData<string, string>(mStringData, mStringData2));
                }
            }
            /*创建Anim动画字典*/
            temp.Clear();
            string animKey = string.Empty;
            StreamUtils.Read(s, out mMeshCount);
            for (int i = 0; i < mMeshCount; i++)
            {
                /*读取stirng键名*/
                StreamUtils.Read(s, out animKey);
                short listLength = 0;
                /*读取动画文件名列表*/
                StreamUtils.Read(s, out listLength);
                // A count of zero gives an empty file list.
                string[] ary = new string[listLength];
                for (int j = 0; j < listLength; j++)
                {
                    StreamUtils.Read(s, out ary[j]);
                }
                /*读取总分割动画文件名*/
                StreamUtils.Read(s, out mStringData2);
                if (mAnimMapper.ContainsKey(animKey))
                {
                    mAnimMapper[animKey] = new TwoData<string[], string>(ary, mStringData2);
                }
                else
                {
                    mAnimMapper.Add(animKey, new TwoData<string[], string>(ary, mStringData2));
                }
            }
            /*创建Modle索引列表*/
            temp.Clear();
            short listLength2 = 0;
            string modleKey = string.Empty;
            List<short> tempList = new List<short>();
            StreamUtils.Read(s, out mMeshCount);
            for (int i = 0; i < mMeshCount; i++)
            {
                /*读取模型名称*/
                StreamUtils.Read(s, out modleKey);
                ModelInfo mi = new ModelInfo();
                /*读取模型默认材质类型*/
                short d = StreamUtils.Read(s, out d);
                mi.usedMatType = (SharedMaterial)d;
                /*读取模型需要的网格数组*/
                StreamUtils.Read(s, out listLength2);
                for (int j = 0; j < listLength2; j++)
                {
                    StreamUtils.Read(s, out mShortData);
                    tempList.Add(mShortData);
                }
                // ToArray copies the shared tempList, so clearing it afterwards leaves mi
                // unchanged.
                mi.meshIDList = tempList.ToArray();
                tempList.Clear();
                /*读取模型需要的纹理数组*/
                StreamUtils.Read(s, out listLength2);
                for (int j = 0; j < listLength2; j++)
                {
                    StreamUtils.Read(s, out mShortData);
                    tempList.Add(mShortData);
                }
                mi.texIDList = tempList.ToArray();
                tempList.Clear();
                // A repeated model name replaces the earlier entry.
                if (mFinder.ContainsKey(modleKey))
                {
                    mFinder.Remove(modleKey);
                }
                mFinder.Add(modleKey, mi);
            }

            // These dictionary indexers throw KeyNotFoundException if the config lacks any of the
            // three job-type models, so the config must contain all three.
            RoleTexIDList.Clear();
            RoleMeshIDList.Clear();
            RoleTexIDList.AddRange(mFinder[LuaDataTable.职业类型.嫦娥.ToString()].texIDList);
            RoleTexIDList.AddRange(mFinder[LuaDataTable.职业类型.孙悟空.ToString()].texIDList);
            RoleTexIDList.AddRange(mFinder[LuaDataTable.职业类型.猪八戒.ToString()].texIDList);
            RoleMeshIDList.AddRange(mFinder[LuaDataTable.职业类型.嫦娥.ToString()].meshIDList);
            RoleMeshIDList.AddRange(mFinder[LuaDataTable.职业类型.孙悟空.ToString()].meshIDList);
            RoleMeshIDList.AddRange(mFinder[LuaDataTable.职业类型.猪八戒.ToString()].meshIDList);

            mSharedGlobalModelList.Add(Resources.Load("Mesh/RT_CharacterBG") as Mesh);
        }
        /// <summary>
        /// 开始载入角色数据
        /// </summary>
        public static ModelResourceManager OnLoadCharaModel()
        {
            // Returns the manager at once; the load runs as a coroutine, so callers poll
            // CharaModelLoadOvered.
            ModelResourceManager mm = FindManager();
            if (null == mm || mm.mCharaModelLoadOvered)
            {
                return mm;
            }
            mm.StartCoroutine(mm.DoLoadCharaModel());
            return mm;
        }

        /// <summary>
        /// 载入角色模型
        /// </summary>
        IEnumerator DoLoadCharaModel()
        {
            if (!mCharaModelLoadOvered)
            {
                WWW file = StreamAssetHelper.LoadAsset("CharaModels.mdl");
                yield return file;
                if (!string.IsNullOrEmpty(file.error))
                {
                    Debug.LogError(file.error);
                }
                else
                {
                    AssetBundle ab = file.assetBundle;
                    if (null == ab)
                    {
                        string error = "生物模型的assetBundle为空！";
                        Debug.LogError(error);
                    }
                    else
                    {
                        Object[] objs = ab.LoadAll();
                        for (int i = 0; i < objs.Length; i++)
                        {
                            // Any TextAsset is parsed as the model config, so mFinder and the ID
                            // maps are filled only during this loop. Repeated names and all other
                            // objects go to mOtherResList.
                            if (objs[i] is GameObject)
                            {
                                if (!mCharaModel.ContainsKey(objs[i].name))
                                {
                                    /*缓存模型对象*/
                                    mCharaModel.Add(objs[i].name, objs[i] as GameObject);
                                }
                                else
                                {
                                    /*添加其他资源*/
                                    mOtherResList.Add(objs[i]);
                                }
                            }
                            else
                            {
                                /*添加其他资源*/
                                mOtherResList.Add(objs[i]);
                                if (objs[i] is TextAsset)
                                {
                                    Read(new MemoryStream((objs[i] as TextAsset).bytes));
                                }
                            }
                        }
                        // Unload(false) releases the bundle but keeps the loaded objects, so the
                        // cached templates stay usable.
                        ab.Unload(false);
                    }
                }
                file.Dispose();
                file = null;
            }
            // Set even after an error, so waiting model loads stop waiting; they then find no
            // template and finish without building anything.
            mCharaModelLoadOvered = true;
        }

        /// <summary>
        /// 创建模型
        /// </summary>
        /// <param name="n">模型名</param>
        /// <param name="sn">动画集名</param>
        public IEnumerator DoLoadModelRes(string n, string sn, float scale)
        {
            // mFinder is filled only during character loading, so a call before that ends reports
            // every name as missing.
            if (!mFinder.ContainsKey(n))
            {
                Debug.LogError("不存在名为[" + n + "]的生物模型资源!");
            }
            else
            {
                // No callback is passed, so the inner load builds the model and destroys it,
                // leaving its textures, meshes and clips cached for later loads.
                yield return StartCoroutine(DoLoadModelRes(n, sn, scale, null, false));
            }
        }

        /// <summary>
        /// 创建生物控制器，异步载入模型后交给控制器的OnModelLoadOvered
        /// </summary>
        /// <param name="n">模型名</param>
        /// <param name="sn">动画集名</param>
        /// <param name="so">控制的场景对象</param>
        public T LoadCharaModel<T>(string n, string sn, float scale, Assets.Script.Objects.ISceneObject so, bool noCache) where T : ControllerBase
        {
            // Returns the controller at once, on a new GameObject named n. The model arrives later
            // through OnModelLoadOvered along with the scale, and it never arrives if the name has
            // no template.
            T ctrl = new GameObject(n).AddComponent<T>();
            ctrl.SceneObject = so;
            ctrl.OnControllerDestroy += OnControllerDestroyed;
            StartCoroutine(DoLoadModelRes(n, sn, scale, ctrl.OnModelLoadOvered, noCache));
            return ctrl;
        }

        /// <summary>
        /// 载入模型
        /// </summary>
        IEnumerator DoLoadModelRes(string n, string sn, float scale, ControllerBase.ModelEventHandler callback, bool noCache)
        {
            // Waits one frame per pass until character loading is done and no other model is being
            // built.
            while (mModelResLoading||!mCharaModelLoadOvered)
            {
                yield return 0;//等上一个对象模型加载结束后，才能进行下一个对象模型的加载
            }
            // A name without a template skips straight to clearing the flag: nothing is built and
            // no callback runs.
            if (mCharaModel.ContainsKey(n))
            {
                // Throws if a template exists but the config has no entry for that name.
                ModelInfo info = mFinder[n];
                GameObject template = mCharaModel[n];
                mModelResLoading = true;
                Texture2D usedTex = null;
                // usedTex ends as the last texture in the list that is cached. Example: texIDList
                // {3,7}, where 7 fails to load, leaves usedTex as texture 3.
                for (int i = 0; i < info.texIDList.Length; i++)
                {
                    if (!mLoadedModelTexs.ContainsKey(info.texIDList[i]))
                    {
                        yield return StartCoroutine(DoLoadModelTex(info.texIDList[i]));
                    }
                    if (mLoadedModelTexs.ContainsKey(info.texIDList[i]))
                    {
                        usedTex = mLoadedModelTexs[info.texIDList[i]];
                    }
                }
                // All meshes in the list are cached, but only the first ID is applied below.
                for (int i = 0; i < info.meshIDList.Length; i++)
                {
                    if (!mLoadedModelMeshs.ContainsKey(info.meshIDList[i]))
                    {
                        yield return StartCoroutine(DoLoadModelMesh(info.meshIDList[i]));
                    }
                }
                List<AnimationClip> animClipList = new List<AnimationClip>();
                // A cached set's clips are reused as they are, so models with the same sn share
                // clip objects; otherwise DoLoadModelAnims fills animClipList and caches it.
                if (!mLoadedModelAnimNameList.Contains(sn))
                {
                    yield return StartCoroutine(DoLoadModelAnims(sn, animClipList));
                }
                else
                {
                    animClipList.AddRange(mLoadedModelAnimClipList[mLoadedModelAnimNameList.IndexOf(sn)]);
                }
                // The clone takes the template's name in place of the "(Clone)" suffix that
                // Instantiate adds.
                GameObject modelObj = Instantiate(template) as GameObject;
                modelObj.name = template.name;
                H2DCharacterModelAnimation modelAnim = modelObj.GetComponent<H2DCharacterModelAnimation>();
                // Mesh and texture are applied only when the model has this component, its first
                // renderer is a SkinnedMeshRenderer, and the config lists at least one mesh.
                if (null != modelAnim && modelAnim.模型渲染器.Length >= 1 && null != modelAnim.模型渲染器[0] && info.meshIDList.Length >= 1)
                {
                    SkinnedMeshRenderer smr = modelAnim.模型渲染器[0] as SkinnedMeshRenderer;
                    if (null != smr)
                    {
                        Mesh loadedMesh;
                        if (mLoadedModelMeshs.TryGetValue(info.meshIDList[0], out loadedMesh))
                        {
                            smr.sharedMesh = loadedMesh;
                        }
                        string modelShaderName = "Custom/Model/SimpleAlphaBlendChannel";
                        // sharedMaterials returns the material assets, not copies, so this shader
                        // and texture apply to every renderer sharing material 0, earlier clones
                        // included.
                        Material[] mats = smr.sharedMaterials;
                        if (mats.Length >= 1)
                        {
                            mats[0].shader = Shader.Find(modelShaderName);
                            mats[0].mainTexture = usedTex;
                        }
                    }
                }
                /*创建模型动画*/
                Animation animInst = modelObj.GetComponent<Animation>();
                // An Animation copied from the template is removed so only the loaded clips
                // remain. After DestroyImmediate, Unity's null check on animInst is already true,
                // so the wait loop below ends at once.
                if (null != animInst)
                {
                    DestroyImmediate(animInst);
                }
                while (null != animInst)
                {
                    yield return 0;
                }
                // Each clip is registered under its own name, the name set when the clip was
                // copied.
                animInst = modelObj.AddComponent<Animation>();
                for (int i = 0; i < animClipList.Count; i++)
                {
                    string clipName = animClipList[i].name;
                    animInst.AddClip(animClipList[i], clipName);
                }
                // The controller receives the model before it is activated.
                if (null != callback)
                {
                    callback(modelObj, scale);
                    modelObj.SetActive(true);
                }
                else
                {
                    Debug.LogError("未开启模型Caching,创建的模型" + modelObj.name + "即将销毁！");
                    DestroyImmediate(modelObj);
                }
            }
            // Reached on every path, including a missing template, so the next waiting load can
            // start.
            mModelResLoading = false;
        }

        /// <summary>
        /// 载入模型贴图
        /// </summary>
        IEnumerator DoLoadModelTex(short id)
        {
            // Throws if the ID has no texture mapping. The file is the mapping's second name under
            // the model folder of the texture root; the first name appears only in the error text.
            TwoData<string, string> texNmae = mTextureMapper[id];
            WWW file = StreamAssetHelper.LoadAsset(StreamAssetRoot.TEXTURE_ROOT, "Model/" + texNmae.Second);
            yield return file;
            if (!string.IsNullOrEmpty(file.error))
            {
                Debug.LogError(file.error);
            }
            else
            {
                AssetBundle ab = file.assetBundle;
                if (null == ab)
                {
                    string error = "模型贴图[" + texNmae.First + "]的assetBundle为空！";
                    Debug.LogError(error);
                }
                else
                {
                    Texture2D tex = ab.mainAsset as Texture2D;
                    // Add meets no existing key, because the caller checked the cache and only one
                    // model is built at a time.
                    mLoadedModelTexs.Add(id, tex);
                    // Unload(false) keeps the texture alive after the bundle is released.
                    ab.Unload(false);
                }
            }
            file.Dispose();
            file = null;
        }

        /// <summary>
        /// 载入模型网格
        /// </summary>
        IEnumerator DoLoadModelMesh(short id)
        {
            // Same steps as texture loading, but the file is read from the Mesh folder.
            TwoData<string, string> meshNmae = mMeshMapper[id];
            WWW file = StreamAssetHelper.LoadAsset("Mesh/" + meshNmae.Second);
            yield return file;
            if (!string.IsNullOrEmpty(file.error))
            {
                Debug.LogError(file.error);
            }
            else
            {
                AssetBundle ab = file.assetBundle;
                if (null == ab)
                {
                    string error = "模型网格[" + meshNmae.First + "]的assetBundle为空！";
                    Debug.LogError(error);
                }
                else
                {
                    Mesh mesh = ab.mainAsset as Mesh;
                    mLoadedModelMeshs.Add(id, mesh);
                    ab.Unload(false);
                }
            }
            file.Dispose();
            file = null;
        }

        /// <summary>
        /// 载入模型动画
        /// </summary>
        IEnumerator DoLoadModelAnims(string n, List<AnimationClip> clipList)
        {
            // An unknown set name adds nothing to clipList, so the model gets no clips.
            if (mAnimMapper.ContainsKey(n))
            {
                TwoData<string[], string> fileName = mAnimMapper[n];
                WWW file = StreamAssetHelper.LoadAsset("Animation/Model/" + fileName.Second);
                yield return file;
                // Checked again after the download, because the set may have been cached
                // meanwhile; in that case clipList stays empty.
                if (!mLoadedModelAnimNameList.Contains(n))
                {
                    if (!string.IsNullOrEmpty(file.error))
                    {
                        Debug.LogError(file.error);
                    }
                    else
                    {
                        AssetBundle ab = file.assetBundle;
                        if (null == ab)
                        {
                            string error = "模型动画集[" + n + "]的assetBundle为空！";
                            Debug.LogError(error);
                        }
                        else
                        {
                            Object[] animObj = ab.LoadAll(typeof(AnimationClip));
                            for (int i = 0; i < animObj.Length; i++)
                            {
                                // Each clip is copied, and the copy is given the original's name;
                                // anything that does not come back as a clip is logged by name.
                                AnimationClip clip = Instantiate(animObj[i]) as AnimationClip;
                                if (null != clip)
                                {
                                    clip.name = animObj[i].name;
                                    if (!clipList.Contains(clip))
                                    {
                                        clipList.Add(clip);
                                    }
                                }
                                else
                                {
                                    Debug.LogError(animObj[i].name);
                                }
                            }
                            mLoadedModelAnimNameList.Add(n);
                            mLoadedModelAnimClipList.Add(clipList.ToArray());
                            // Unload(true) also destroys the bundle's own clips; the copies made
                            // above survive it.
                            ab.Unload(true);
                        }
                    }
                }
                file.Dispose();
                file = null;
            }
        }

        private void OnControllerDestroyed(ControllerBase sender)
        {
        }

        public void RemoveFormUsedList(GameObject obj)
        {
        }
        #endregion
    }
}
