/*
 * A generic MonoBehaviour base for per-scene logic models. On the first application focus it
 * points the streaming-asset paths at the streaming assets folder, starts the Lua data tables and
 * game logic, and runs a coroutine chain that loads resource lists, script index bundles, shared
 * materials, atlas and UI packets and character models, then calls OnResFinderLoadOvered. The
 * loaded lists, bundles and materials go into static dictionaries on LogicModel, keyed by
 * ResourceType or SharedMaterial cast to byte. Each instance registers itself with TcpIPNetwork in
 * Awake and unregisters in OnDestroy. HandleMessage deals with prompt and login messages itself
 * and passes the rest to HandleMsgImpl. ChangeScene sets flags that Update reads to run the
 * fade-out hook, which loads the next level.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Assets.Script.Tools;
using Assets.Script.Shared;
using Assets.Script.Loader;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Network.TcpIP.IO;
using Assets.Script.Network.TcpIP.IO.Reader;
using Assets.Script.Network.TcpIP.IO.Writer;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.Loader;
using Assets.Script.LuaSupport;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.LuaSupport.LuaGameLogic;
using Assets.Script.Objects.Characters;
namespace Assets.Script.Logic.Models
{
    public class LogicModelBase<T> : MonoBehaviour, ILogicModel where T : MonoBehaviour, ILogicModel
    {
        /// <summary>
        /// Gates the one-time bootstrap in OnApplicationFocus and is cleared after it runs and on
        /// quit; as a static of a generic class, each closed LogicModelBase&lt;T&gt; type has its
        /// own copy.
        /// </summary>
        public static bool ApplicationFocusFirst = true;

        /// <summary>
        /// DoLoadResourceFiner steps ResourceType values upward from Sound while their integer
        /// value stays below this count, so it has to agree with the enum's layout.
        /// </summary>
        private const int ResourceTypeCount = 9;

        /// <summary>
        /// Bootstraps only when focus is gained while the flag is still set; Awake also calls this
        /// directly, so the bootstrap does not depend on a focus event arriving.
        /// </summary>
        void OnApplicationFocus(bool focusStatus)
        {
            if (focusStatus && ApplicationFocusFirst)
            {
                // Both helper paths are set to the same streaming assets folder before any
                // LoadAsset call in the loading coroutines uses them.
                var location = Application.streamingAssetsPath + "/";
                StreamAssetHelper.AssetPath = location;
                StreamAssetHelper.WWWAssetPath = location;
                
                Application.targetFrameRate = 45;

                //加载整体数据表
                LuaDataTableProxy.Begining();
                // These start the Lua side; DoLoadResourceFiner later polls
                // LuaDataTableProxy.Loaded before declaring loading finished.
                LuaGameLogicMain.Begining();

                //加载资源索引
                StartCoroutine(DoLoadResourceFiner());

                // Cleared after the coroutine starts, so later focus changes or another Awake of
                // the same closed type do not restart loading.
                ApplicationFocusFirst = false;
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {

        }

        /// <summary>
        /// Drops queued packets and messages before closing the network, then flushes PlayerPrefs
        /// to disk.
        /// </summary>
        void OnApplicationQuit()
        {
            ApplicationFocusFirst = false;

            TcpIPPacketQueue.RecvPacketQueue.Clear();
            TcpIPMessageQueue.Clear();
            AutoSingleT<TcpIPNetwork>.Inst.Close(true);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Runs the loading steps strictly one after another, because each yield waits for the
        /// previous step: the plain resource lists, the UI and model script index bundles, the
        /// shared materials, the atlas packet, the UI packet and then the character models. It then
        /// cleans up memory and waits for the Lua tables before calling OnResFinderLoadOvered.
        /// </summary>
        IEnumerator DoLoadResourceFiner()
        {
            var startTime = Time.realtimeSinceStartup;
            // Incrementing the enum raises its underlying value by one; if Sound is 0, the loop
            // visits values 0 through 8.
            for (var t = ResourceType.Sound; (int)t < ResourceTypeCount; ++t)
            {
                //非索引类资源，在载入脚本索引阶段时，独立载入
                if (t == ResourceType.UIView || t == ResourceType.Material)
                {
                    // UIView and Material have no .list file here; they are loaded by
                    // DoLoadMonoIndex and DoLoadSharedMaterials further down.
                    continue;
                }

                // Waiting on the nested coroutine keeps the lists in order; a missing list only
                // shows a popup inside DoLoadResourceFinder, and the loop goes on with the next
                // type.
                yield return StartCoroutine(DoLoadResourceFinder(t));
            }
            Debug.Log("载入资源列表总耗时：" + (Time.realtimeSinceStartup - startTime).ToString("F4"));

            //载入资源索引脚本
            startTime = Time.realtimeSinceStartup;
            yield return StartCoroutine(DoLoadMonoIndex(ResourceType.UIView, "UIScriptIndex.idx"));
            Debug.Log("载入UI资源脚本索引耗时：" + (Time.realtimeSinceStartup - startTime).ToString("F4"));

            startTime = Time.realtimeSinceStartup;
            yield return StartCoroutine(DoLoadMonoIndex(ResourceType.Model, "ModelMonoIndex.idx"));
            Debug.Log("载入模型资源脚本索引耗时：" + (Time.realtimeSinceStartup - startTime).ToString("F4"));

            //载入公用材质
            startTime = Time.realtimeSinceStartup;
            yield return StartCoroutine(DoLoadSharedMaterials());
            Debug.Log("载入公用材质耗时：" + (Time.realtimeSinceStartup - startTime).ToString("F4"));

            startTime = Time.realtimeSinceStartup;
            // The manager loads asynchronously and raises AtlasPacketLoaded when done, so this
            // loop checks it once per frame.
            UIResourceManager.LoadAtlasPacket();
            while (!SingletonMBT<UIResourceManager>.Inst.AtlasPacketLoaded)
            {
                yield return 0;
            }
            Debug.Log("载入图包集耗时：" + (Time.realtimeSinceStartup - startTime).ToString("F4"));

            //载入UI资源集
            startTime = Time.realtimeSinceStartup;
            UIResourceManager.LoadUIPacket();
            while (!SingletonMBT<UIResourceManager>.Inst.UIPacketLoaded)
            {
                yield return 0;
            }
            Debug.Log("载入UI集耗时：" + (Time.realtimeSinceStartup - startTime).ToString("F4"));

            startTime = Time.realtimeSinceStartup;
            var modelLoader = ModelResourceManager.OnLoadCharaModel();
            // A null loader means no model load was started, so the wait is skipped.
            while (null != modelLoader && !modelLoader.CharaModelLoadOvered)
            {
                yield return 0;
            }
            Debug.Log("载入生物模型耗时：" + (Time.realtimeSinceStartup - startTime).ToString("F4"));

            // Clears the asset cache and unloads unused assets. The loop ends only once the unload
            // reports done and its progress is at least 0.9.
            Caching.CleanCache();
            var unloadAsync = Resources.UnloadUnusedAssets();
            while (!unloadAsync.isDone || unloadAsync.progress < 0.9f)
            {
                yield return 0;
            }
            // Collects garbage after the unload, then holds the completion hook until the Lua
            // tables finish loading.
            System.GC.Collect();
            while (!LuaDataTableProxy.Loaded) yield return 0;
            OnResFinderLoadOvered();
        }

        /// <summary>
        /// Loads "&lt;type&gt;.list" from streaming assets. A load error or an empty file shows a
        /// popup and stops, leaving this type's finder untouched. Model lists go whole to
        /// ModelResourceManager. Every other type is parsed into a name-to-file dictionary stored
        /// through the indexer.
        /// </summary>
        public IEnumerator DoLoadResourceFinder(ResourceType t)
        {
            {
                var time = Time.realtimeSinceStartup;
                var file = StreamAssetHelper.LoadAsset(t.ToString() + ".list");
                yield return file;
                // An error string, missing bytes or zero length all count as not found.
                if (!string.IsNullOrEmpty(file.error) || null == file.bytes || file.bytes.Length <= 0)
                {
                    PopupDialogView.Popup(弹框类型.错误提示, "找不到文件[" + t.ToString() + ".list]");
                    Debug.LogWarning(file.error);
                    yield break;
                }

                var data = file.bytes;

                
                if (t == ResourceType.Model)
                {
                    // The stream is closed and disposed only after Read returns, so Read has to
                    // consume it synchronously.
                    var s = new MemoryStream(data);
                    var modelMgr = ModelResourceManager.FindManager();
                    modelMgr.Read(s);
                    s.Close();
                    s.Dispose();
                }
                else
                {
                    // The layout is an Int16 entry count, then per entry an Int16 alias count, the
                    // aliases (each an Int16 byte length followed by UTF-8 bytes) and finally the
                    // real file name in the same form. For example, count 1, aliases "a" and "b",
                    // real "x" moves readIndex 0→2→4→6→7→9→10→12→13 and yields a→x and b→x.
                    var readIndex = 0;

                    //文件总数(uint16)
                    var fileCount = BitConverter.ToInt16(data, readIndex);
                    readIndex += sizeof(Int16);

                    var finder = new Dictionary<string, string>();
                    for (var f = 0; f < fileCount; ++f)
                    {
                        //同一资源的索引数(uint16)
                        var fc = BitConverter.ToInt16(data, readIndex);
                        readIndex += sizeof(Int16);
                        //文件名列表数据
                        var files = new List<string>();
                        for (var j = 0; j < fc; ++j)
                        {
                            //文件名长度(uint16)
                            var fnLen = BitConverter.ToInt16(data, readIndex);
                            readIndex += sizeof(Int16);
                            //文件名(UTF8)
                            var fn = PlatformTools.BS2String_UTF8(data, readIndex, fnLen);
                            readIndex += fnLen;
                            files.Add(fn);
                        }
                        //真实资源文件名长度(uint16)
                        var realFnlen = BitConverter.ToInt16(data, readIndex);
                        readIndex += sizeof(Int16);
                        //真实资源文件名(UTF8)
                        var realFn = PlatformTools.BS2String_UTF8(data, readIndex, realFnlen);
                        readIndex += realFnlen;

                        // The UI-to-atlas table is stored the other way round, mapping the real
                        // name to its single alias. Entries with any other alias count are logged
                        // and dropped, and a repeated real name would make Dictionary.Add throw.
                        if (t == ResourceType.UINeedAtlas)
                        {
                            if (files.Count != 1)
                            {
                                Debug.LogError("读取UI与图包对照表资源索引[" + realFn + "]时，发现索引不唯一：" + files.Count);
                            } else
                            {
                                finder.Add(realFn, files[0]);
                            }
                            continue;
                        }
                        else
                        {
                            // For other types every alias maps to the real file. For a repeated
                            // alias the first mapping is kept and an error is logged.
                            for (var j = 0; j < files.Count; ++j)
                            {
                                if (finder.ContainsKey(files[j]))
                                {
                                    Debug.LogError("读取资源索引" + t.ToString() + "时发现相同的资源名：" + files[j]);
                                }
                                else
                                {
                                    finder.Add(files[j], realFn);
                                }
                            }
                        }
                    }

                    // Replaces any earlier dictionary for this type in LogicModel.mResourceFinder.
                    this[t] = finder;
                }

                Debug.Log("载入资源列表[" + t.ToString() + "]耗时：" + (Time.realtimeSinceStartup - time).ToString("F4"));
            }
        }

        /// <summary>
        /// Loads the named index file as an asset bundle and keeps the bundle in
        /// LogicModel.mResourceScriptIndexBundle under the type's byte. On failure a popup is shown
        /// and nothing is stored.
        /// </summary>
        IEnumerator DoLoadMonoIndex(ResourceType t, string idxName)
        {
            var resScriptIndexFile = StreamAssetHelper.LoadAsset(idxName);
            yield return resScriptIndexFile;
            if (!string.IsNullOrEmpty(resScriptIndexFile.error) || null == resScriptIndexFile.bytes || resScriptIndexFile.bytes.Length <= 0)
            {
                PopupDialogView.Popup(弹框类型.错误提示, "找不到文件[" + idxName + "]");
                Debug.LogWarning(resScriptIndexFile.error);
            }
            else
            {
                LogicModel.mResourceScriptIndexBundle.Add((byte)t, resScriptIndexFile.assetBundle);
            }
        }

        IEnumerator DoLoadSharedMaterials()
        {
            // Cleared first so the list holds only what this load adds.
            LogicModel.mSharedMaterialList.Clear();

            var matFile = StreamAssetHelper.LoadAsset("SharedMaterials.pg");
            yield return matFile;
            if (!string.IsNullOrEmpty(matFile.error))
            {
                Debug.LogError(matFile.error);
            }
            else if (null == matFile.assetBundle)
            {
                var error = "公用材质的assetBundle为空！";
                Debug.LogError(error);
            }
            else
            {
                // Only assets whose names parse as a SharedMaterial enum name are kept. Each kept
                // material is copied with Instantiate, and the copy is stored under the enum's
                // byte.
                var objs = matFile.assetBundle.LoadAll(typeof(Material));
                for (int i = 0; i < objs.Length; ++i)
                {
                    if (!Enum.IsDefined(typeof(SharedMaterial), objs[i].name))
                    {
                        Debug.LogError("未定义的公用材质类型:" + objs[i].name);
                        continue;
                    }

                    var mat = Instantiate(objs[i]) as Material;
                    // Instantiate appends "(Clone)" to the copy's name, so the original name is
                    // restored to match the enum.
                    mat.name = objs[i].name;
                    var t = (SharedMaterial)Enum.Parse(typeof(SharedMaterial), objs[i].name);
                    LogicModel.mSharedMaterialList.Add((byte)t, mat);
                }
                // Unload(false) releases the bundle data but keeps the loaded assets and the
                // copies alive.
                matFile.assetBundle.Unload(false);
            }
            matFile.Dispose();
            matFile = null;
        }

        /// <summary>
        /// Called at the end of DoLoadResourceFiner once everything is loaded; subclasses override
        /// it to continue startup.
        /// </summary>
        protected virtual void OnResFinderLoadOvered() { }

        /// <summary>
        /// Write-only indexer that adds or overwrites the finder dictionary for a resource type in
        /// the shared static store.
        /// </summary>
        public Dictionary<string, string> this[ResourceType t]
        {
            set
            {
                if (LogicModel.mResourceFinder.ContainsKey((byte)t))
                {
                    LogicModel.mResourceFinder[(byte)t] = value;
                }
                else
                {
                    LogicModel.mResourceFinder.Add((byte)t, value);
                }
            }
        }

        /// <summary>
        /// Set in Awake and cleared in OnDestroy; like every static here, it is separate for each
        /// closed generic type.
        /// </summary>
        private static T mInstance;
        public static T Inst
        {
            get { return mInstance; }
        }

        public 接收消息类型[] CanRecvMessageList;
        public virtual 接收消息类型[] CanRecvMessages
        {
            get { return CanRecvMessageList; }
        }

        public Vector2 淡入淡出速度 = new Vector2(10, 10);
        public bool 场景淡入 = true;
        public bool 场景淡出 = true;

        public bool LeaveScene
        {
            get {
                // Becomes true in ChangeScene and marks that a scene switch has been requested.
                return mLeaveScene;
            }
        }

        protected virtual bool InitImpl()
        {
            return false;
        }

        protected AsyncOperation mSceneAsuncOpt;

        protected bool mBeginFadeOutMask;
        protected bool mLeaveScene;
        protected string mLoadLevelName = string.Empty;

        /// <summary>
        /// The instance is published and registered for network messages before the bootstrap and
        /// AwakeImpl run. When AwakeImpl fails, a popup is shown and an error logged, but the
        /// object stays registered.
        /// </summary>
        private void Awake()
        {
            mInstance = this as T;
            AutoSingleT<TcpIPNetwork>.Inst.RegisterRecvDelegate(this);

            if (ApplicationFocusFirst)
            {
                OnApplicationFocus(true);
            }

            // Subclasses return false from AwakeImpl to report that setup failed.
            if (!AwakeImpl())
            {

                PopupDialogView.Popup(弹框类型.错误提示, "错误", "逻辑初始化失败！！！");
                Debug.LogError(string.Format("[{0}]逻辑初始化失败！！！", this.GetType().ToString()));
                return;
            }
        }

        protected virtual bool AwakeImpl()
        {
            return true;
        }

        protected virtual void StartImpl()
        {

        }

        private void Start()
        {
            StartImpl();
        }

        /// <summary>
        /// While a fade-out is pending, DoFadeOut runs each frame in place of the fade-in.
        /// Otherwise, while 场景淡入 is true, OnFadeIned is called every frame. UpdateImpl runs every
        /// frame in both cases.
        /// </summary>
        private void Update()
        {
            if (mBeginFadeOutMask)
            {
                DoFadeOut();
            }
            else if (场景淡入)
            {
                DoFadeIn();
            }
            UpdateImpl();
        }

        public virtual void UpdateImpl()
        {
        }

        public virtual void ActiveLogic()
        {
        }

        public virtual void DeActiveLogic()
        {
        }

        protected virtual void OnFadeOuted()
        {
            // Application.LoadLevel replaces the current scene with the one stored by ChangeScene.
            Application.LoadLevel(mLoadLevelName);
        }

        protected virtual void OnFadeIned()
        {
        }

        protected virtual void DoFadeOut()
        {
            // The base version has no animation and finishes the fade-out at once; overrides can
            // animate first and call OnFadeOuted when done.
            OnFadeOuted();
        }

        private void DoFadeIn()
        {
            OnFadeIned();
        }

        /// <summary>
        /// Records the target scene. With 场景淡出 on and no force, loading waits for Update's fade-out
        /// step; otherwise the level loads right away.
        /// </summary>
        protected virtual void ChangeScene(string level, bool force = false)
        {
            mLeaveScene = true;
            mLoadLevelName = level;
            if (场景淡出 && !force)
            {
                mBeginFadeOutMask = true;
            }
            else
            {
                OnFadeOuted();
            }
        }

        protected virtual void OnDestroy()
        {
            // Unregisters before subclass cleanup so no message arrives during teardown. The final
            // UnloadUnusedAssets call is not waited on.
            AutoSingleT<TcpIPNetwork>.Inst.UnRegisterRecvDelegate(this);
            DestroydImpl();
            mInstance = null;
            Resources.UnloadUnusedAssets();
        }

        protected virtual void DestroydImpl()
        {
        }

        /// <summary>
        /// Prompt messages always return true, and only the error mode acts; during login it also
        /// unlocks the network screen lock. Login replies go to HandleLoginedImpl and all other
        /// messages to HandleMsgImpl. A false result from either is logged as unhandled and
        /// returned as false.
        /// </summary>
        public bool HandleMessage(IS2C_Msg msg)
        {
            if (msg.MessageID == (int)接收消息类型.提示信息)
            {
                var s2c = msg as S2C_Prompt;
                switch (s2c.mode)
                {
                    case S2CPromptMode.错误信息:
                        if (LocalPlayer.Inst.InLoginState)
                        {
                            AutoSingleT<TcpIPNetwork>.Inst.UnLockNetMsgScreenLocked();
                        }
                        HandlePromptError(s2c.mode, s2c.Hints);
                        break;
                    case S2CPromptMode.电视公告:
                        break;
                    case S2CPromptMode.滚动公告:
                        break;
                    case S2CPromptMode.系统信息:
                        break;
                }
                return true;
            }
            else if (msg.MessageID == (int)接收消息类型.注册登录)
            {
                if (!HandleLoginedImpl(msg as S2C_LoginOrRegister))
                {
                    Debug.LogWarning("未处理的消息:" + ((接收消息类型)msg.MessageID).ToString() + ", 当前逻辑:" + this.ToString());
                    return false;
                }
                return true;
            }
            else if (!HandleMsgImpl(msg))
            {
                Debug.LogWarning("未处理的消息:" + ((接收消息类型)msg.MessageID).ToString() + ", 当前逻辑:" + this.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows the hint text in an error popup when the mode is 错误信息, and returns true in every
        /// case.
        /// </summary>
        protected virtual bool HandlePromptError(S2CPromptMode mode, string hints)
        {
            if (mode == S2CPromptMode.错误信息)
            {
                PopupDialogView.Popup(弹框类型.错误提示, hints);
            }
            return true;
        }
        
        protected virtual bool HandleLoginedImpl(S2C_LoginOrRegister msg)
        {
            // Stores the login keys and server list as singletons; the 切换场景 branch of
            // HandleCharaListMsgs destroys them once the player enters a scene.
            SingletonT<SharedLoginGameKeys>.Create(msg.SystemID, msg.TimeStamp, msg.SignKeys, string.Empty);
            SingletonT<SharedServerList>.Create(msg.ServerList);

            return true;
        }

        /// <summary>
        /// Returns false by default, so every other message is logged as unhandled unless a
        /// subclass overrides this.
        /// </summary>
        protected virtual bool HandleMsgImpl(IS2C_Msg msg)
        {
            return false;
        }

        /// <summary>
        /// 处理人物列表、场景切换相关的消息处理
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="logic">这个参数用来切换场景</param>
        public static bool HandleCharaListMsgs(IS2C_Msg msg, LogicModelBase<T> logic)
        {
            // Returns true for the message types it consumes and false for all others, so a caller
            // can fall back to its own handling.
            switch ((接收消息类型)msg.MessageID)
            {
                case 接收消息类型.角色列表:
                    {
                        var m = msg as S2C_CharacterList;
                        // A null character list sends the player to scene table entry 3. Otherwise
                        // only the first character is copied into LocalPlayer, and an enter-game
                        // request is sent through the lock-screen wrapper.
                        if (null == m.CharaList)
                        {
                            logic.ChangeScene(SceneLuaTable.Inst[3].Name);
                        }
                        else
                        {
                            var baseInfo = new BaseCharacterInfo();
                            var chara = m.CharaList[0];
                            baseInfo.actorId = chara.actorID;
                            baseInfo.Name = chara.name ;
                            baseInfo.Job = chara.job;
                            baseInfo.Lv = chara.lv;
                            LocalPlayer.Inst.BaseInfo = baseInfo;

                            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_EnterGame>.Create(baseInfo.actorId, 1, 
                                                                        SingletonT<SharedLoginGameKeys>.Inst.LoginInfo, 0));
                        }
                    }
                    return true;

                case 接收消息类型.切换场景:
                    {
                        // Copies the scene, instance, line, timer, position and vital state into
                        // LocalPlayer and destroys whichever login-time singletons exist. It then
                        // forces the change to scene table entry 90 without a fade.
                        var m = msg as S2C_ChangeScene;
                        var localPlayer = LocalPlayer.Inst;
                        localPlayer.InSceneID = m.InSceneID;
                        localPlayer.InCopySceneID = m.InInstID;
                        localPlayer.SetCopySceneTimer(m.Timer, 0);
                        localPlayer.InLineID = m.InLineID;

                        localPlayer.BaseInfo.X = m.PosX;
                        localPlayer.BaseInfo.Y = m.PosY;
                        localPlayer.BaseInfo.HP = m.HP;
                        localPlayer.BaseInfo.MaxHP = m.MaxHP;
                        localPlayer.BaseInfo.Death = m.Death;
                        localPlayer.BaseInfo.Flying = m.Flying;

                        if (null != SingletonT<SharedLoginGameKeys>.Inst)
                        {
                            SingletonT<SharedLoginGameKeys>.Inst.DestoryT();
                        }
                        if (null != SingletonT<SharedLoginCharaList>.Inst)
                        {
                            SingletonT<SharedLoginCharaList>.Inst.DestoryT();
                        }
                        if (null != SingletonT<SharedServerList>.Inst)
                        {
                            SingletonT<SharedServerList>.Inst.DestoryT();
                        }

                        logic.ChangeScene(SceneLuaTable.Inst[90].Name, true);
                    }
                    return true;
                case 接收消息类型.更新消耗性数值:
                    // Consume and combat info are replaced as whole objects, not merged field by
                    // field.
                    var m2 = msg as S2C_UpdatePlayerConsumeInfo;
                    LocalPlayer.Inst.ConsumeInfo = m2.ConsumeInfo;
                    return true;
                case 接收消息类型.更新战斗属性:
                    var m3 = msg as S2C_UpdatePlayerCombatInfo;
                    LocalPlayer.Inst.CombatInfo = m3.CombatInfo;
                    return true;
                // These are accepted without any action, so callers do not log them as unhandled.
                case 接收消息类型.刷新背包:
                case 接收消息类型.更新技能信息:
                case 接收消息类型.副本进度信息:
                    return true;

                default:
                    return false;
            }
        }
    }
}
