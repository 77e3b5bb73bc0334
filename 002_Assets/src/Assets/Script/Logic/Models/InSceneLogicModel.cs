/*
 * Runs the in-game scene logic for the client: it loads and tears down 2D scenes, dispatches
 * server messages to actors, shared data and open views, and spawns dropped-item effects. A scene
 * change always goes through DoChangeScene, which waits for the loading view, calls ClearScene,
 * and hands an AsyncMap2DLoader this model, whose IAsyncMap2DLoaderLogic members expose the scene
 * fields. OnSceneLoaded then opens the views for the scene type, starts the OnEnterScene coroutine
 * and rebuilds the local player controller. HandleMsgImpl switches on the message ID and updates
 * managers, LocalPlayer and views, while UpdateAfter drains the queued item drops each frame and
 * counts down the copy-scene timers. A single live instance is published through the static Inst
 * between AwakeImpl and DestroydImpl.
 */
using UnityEngine;

using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using Assets.Script.Tools;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Shared;
using Assets.Script.Objects;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Login;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.Chat;
using Assets.Script.UIView.Society;
using Assets.Script.UIView.Skill;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Task;
using Assets.Script.UIView.CopyScene;
using Assets.Script.UIView.Activity;
using Assets.Script.UIView.PVP;
using Assets.Script.UIView.Chara;
using Assets.Script.UIView.VIP;
using Assets.Script.UIView.Intro;
using Assets.Script.Controllers;
using Assets.Script.Objects.Characters;
using Assets.Script.Objects.Movables;
using Assets.Script.Effects.RenderTargert;
using Assets.Script.Effect;
using Assets.Script.Loader;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Events;
using Assets.Script.Text;
using Assets.Script.U3DGUI;

namespace Assets.Script.Logic.Models
{
    public class InSceneLogicModel : LogicModel, IAsyncMap2DLoaderLogic
    {
        #region Delegate
        /// <summary>
        /// Handler type for the bag and consume-info events; within this class both events are
        /// raised with no arguments and their bool results are ignored.
        /// </summary>
        public delegate bool BagEventHandler(params object[] ps);
        /// <summary>
        /// Raised once for each level transfer point that is activated when the 通关后显示传送阵 message
        /// arrives.
        /// </summary>
        public event TPEventHandler OnTransPointEnter;
        public event BagEventHandler OnUpdateItemBag;
        public event BagEventHandler OnUpdateConsumeInfo;
        public delegate void TPEventHandler(SceneTransPoint tp);

        /// <summary>
        /// Snapshot of all players built when an endless-challenge wave batch is cleared; it is
        /// static, so every instance shares it, and OnSceneLoaded replays it into HandleMsgImpl
        /// after the reload and then resets it to null.
        /// </summary>
        static IS2C_Msg mToNextSceneEnterPlayerMsg = null;
        #endregion

        public Transform 场景Root;
        public Rect[] 地面阻挡层;
        public GameObject 场景地图;
        public GameObject 雷达地图地面;
        public GameObject 本地玩家模板;
        public H2DCameraBoundsController 主相机;
        public GameObject 控制器模板对象;

        /// <summary>
        /// Starts as 场景类型.max until a 切换场景 message or the SceneType setter assigns the real type;
        /// most view and cleanup choices in this class branch on it.
        /// </summary>
        public 场景类型 类型 = 场景类型.max;
        public Rect 场景边界 = new Rect(0f, 0f, 0f, 0f);
        /// <summary>
        /// Transfer points registered as 传送点类型.副本内; they are activated and announced only when the
        /// server reports the stage cleared, and ClearScene empties the list.
        /// </summary>
        public List<SceneTransPoint> 关卡传送阵 = new List<SceneTransPoint>();
        /// <summary>
        /// Every other transfer point passed to AddTransPoint lands here, holding the result of the
        /// SceneTransPoint cast.
        /// </summary>
        public List<SceneTransPoint> 场景传送阵 = new List<SceneTransPoint>();

        /// <summary>
        /// Holds the scene type that was in effect just before the last 切换场景 message overwrote 类型.
        /// </summary>
        private 场景类型 mPreSceneType = 场景类型.max;
        public 场景类型 PreSceneType { get { return mPreSceneType; } }

        /// <summary>
        /// Shared parent for characters, effects and head panels; it is created lazily by the Add
        /// methods and destroyed in DestroydImpl, not in ClearScene, so it outlives scene changes.
        /// </summary>
        private GameObject mCharaRoot;
        public GameObject CharaRoot { get { return mCharaRoot; } }

        /// <summary>
        /// Parents a character object under the shared root, creating that root on first use as
        /// "CharaRootNode" on layer 8 with a UIPanel; a null ctrl still creates the root but
        /// attaches nothing.
        /// </summary>
        public void AddCharacter(GameObject ctrl)
        {
            if (null == mCharaRoot)
            {
                mCharaRoot = new GameObject("CharaRootNode");
                mCharaRoot.layer = 8;
                mCharaRoot.AddComponent<UIPanel>();
            }

            if (null != ctrl)
            {
                ctrl.transform.parent = mCharaRoot.transform;
            }
        }

        /// <summary>
        /// Same lazy root creation as AddCharacter, used to keep effect objects under the same
        /// shared parent.
        /// </summary>
        public void AddEffect(GameObject effect)
        {
            if (null == mCharaRoot)
            {
                mCharaRoot = new GameObject("CharaRootNode");
                mCharaRoot.layer = 8;
                mCharaRoot.AddComponent<UIPanel>();
            }

            if (null != effect)
            {
                effect.transform.parent = mCharaRoot.transform;
            }
        }

        /// <summary>
        /// Creates a new empty GameObject named n under the shared root and returns it; the nested
        /// initializer has no new, so it sets parent on the new object's existing transform instead
        /// of replacing the transform.
        /// </summary>
        public GameObject AddCharaHeadPanel(string n)
        {
            if (null == mCharaRoot)
            {
                mCharaRoot = new GameObject("CharaRootNode");
                mCharaRoot.layer = 8;
                mCharaRoot.AddComponent<UIPanel>();
            }

            return new GameObject(n)
            {
                transform = 
                {
                    parent = mCharaRoot.transform
                }
            };
        }
        #region ISceneMap2DProperty
        /// <summary>
        /// These properties map the loader interface onto the public scene fields, so values the
        /// loader writes land directly in 类型, 场景边界 and the other fields that ClearScene later
        /// resets.
        /// </summary>
        public 场景类型 SceneType { get { return 类型; } set { 类型 = value; } }
        public Rect SceneEdge { get { return 场景边界; } set { 场景边界 = value; } }
        /// <summary>
        /// LoadCharaTemplate, CreateCtrlsTemplate and MainCamera are fixed to true and WorldOffset
        /// to zero; none of them can be changed from this class.
        /// </summary>
        public bool LoadCharaTemplate { get { return true; } }
        public Transform SceneRoot { get { return 场景Root; } set { 场景Root = value; } }
        public Rect[] Grounds { get { return 地面阻挡层; } set { 地面阻挡层 = value; } }
        public GameObject Map2D { get { return 场景地图; } set { 场景地图 = value; } }
        public GameObject RadarMapRoot { get { return 雷达地图地面; } set { 雷达地图地面 = value; } }
        public GameObject LocalPlayerTemplate { get { return 本地玩家模板; } set { 本地玩家模板 = value; } }
        public bool CreateCtrlsTemplate { get { return true; } }
        public GameObject CtrlsTemplate { get { return 控制器模板对象; } set { 控制器模板对象 = value; } }
        public bool MainCamera { get { return true; } }
        public H2DCameraBoundsController CameraController { get { return 主相机; } set { 主相机 = value; } }
        public Vector3 WorldOffset { get { return Vector3.zero; } }
        #endregion

        /// <summary>
        /// Explicit interface indexer with only a setter; it forwards each assignment to the
        /// class's own indexer with the same ResourceType key.
        /// </summary>
        Dictionary<string, string> IAsyncMap2DLoaderLogic.this[ResourceType t]
        {
            set { this[t] = value; }
        }

        /// <summary>
        /// Only a 副本内 point that is also a SceneTransPoint goes to the level list; any other case,
        /// including a 副本内 point of another type, is added to 场景传送阵 as the cast result.
        /// </summary>
        public void AddTransPoint(传送点类型 t, ITransPoint pt)
        {
            if (t == 传送点类型.副本内 && pt is SceneTransPoint)
            {
                关卡传送阵.Add(pt as SceneTransPoint);
            }
            else
            {
                场景传送阵.Add(pt as SceneTransPoint);
            }
        }
        #region 怪物ID到敌人ID和出生点ID的映射表
        /// <summary>
        /// Both maps key an int ID to a (int, byte) pair; they are filled per scene through the Add
        /// methods and emptied in ClearScene.
        /// </summary>
        Dictionary<int, TwoData<int, byte>> mMonsterMapper = new Dictionary<int, TwoData<int, byte>>();
        Dictionary<int, TwoData<int, byte>> mInst2ChapterMapper = new Dictionary<int, TwoData<int, byte>>();
        /// <summary>
        /// Keeps the first mapping registered for a monster ID; a duplicate only logs a warning and
        /// leaves the stored pair unchanged.
        /// </summary>
        public void AddMonsterMapper(int mid, int cid, byte ii)
        {
            if (mMonsterMapper.ContainsKey(mid))
            {
                Debug.LogWarning("重复的怪物映射ID:" + mid + "," + cid + "," + ii);
                return;
            }

            mMonsterMapper.Add(mid, new TwoData<int, byte>(cid, ii));
        }
        /// <summary>
        /// Same first-wins rule as AddMonsterMapper, applied to the instance-ID map.
        /// </summary>
        public void AddInst2ChapterMapper(int iid, int cid, byte ii)
        {
            if (mInst2ChapterMapper.ContainsKey(iid))
            {
                Debug.LogWarning("重复的怪物映射ID:" + iid + "," + cid + "," + ii);
                return;
            }

            mInst2ChapterMapper.Add(iid, new TwoData<int, byte>(cid, ii));
        }
        /// <summary>
        /// Returns the stored pair, or null when the ID was never registered or the map was cleared
        /// by a scene change.
        /// </summary>
        public TwoData<int, byte> GetMonsterMapper(int id)
        {
            if (mMonsterMapper.ContainsKey(id))
            {
                return mMonsterMapper[id];
            }

            return null;
        }
        public TwoData<int, byte> GetInst2ChapMapper(int id)
        {
            if (mInst2ChapterMapper.ContainsKey(id))
            {
                return mInst2ChapterMapper[id];
            }

            return null;
        }
        #endregion

        static InSceneLogicModel mInstance = null;
        public static InSceneLogicModel Inst { get { return mInstance; } }
        /// <summary>
        /// Publishes this object as Inst, creates the NGUI root view under this transform when none
        /// exists yet, and subscribes to player and monster manager changes; DestroydImpl removes
        /// the same two handlers.
        /// </summary>
        protected override bool AwakeImpl()
        {
            mInstance = this;

            //Loading界面
            if (null == SingletonMBT<NGUI2DRootPanel>.Inst)
            {
                SharedUIViewData.LoadRootView(transform);
            }

            //角色事件
            AutoSingleT<PlayerManager>.Inst.OnObjectChanged += OnPlayerObjChanged;
            //怪物事件
            AutoSingleT<MonsterManager>.Inst.OnObjectChanged += OnMonsterObjChanged;

            return true;
        }

        /// <summary>
        /// Loads the scene the local player is in; StartCoroutine runs DoAsyncChangeScene up to its
        /// first yield at once, so Loading turns back to true within this call.
        /// </summary>
        void Start()
        {
            Loading = false;
            DoChangeScene(LocalPlayer.Inst.InSceneID);
        }

        /// <summary>
        /// Undoes AwakeImpl: unsubscribes both handlers so the managers stop calling into a
        /// destroyed object, destroys the character root and clears Inst.
        /// </summary>
        protected override void DestroydImpl()
        {
            //角色事件
            AutoSingleT<PlayerManager>.Inst.OnObjectChanged -= OnPlayerObjChanged;
            //怪物事件
            AutoSingleT<MonsterManager>.Inst.OnObjectChanged -= OnMonsterObjChanged;
            //角色根节点随场景逻辑一起销毁
            if (null != mCharaRoot) GameObject.Destroy(mCharaRoot);

            mInstance = null;
        }

        /// <summary>
        /// Any attach, detach, remove or clear of a player refreshes the arena player display, but
        /// only in an arena scene while FightingMainView is open; other change types are ignored.
        /// </summary>
        void OnPlayerObjChanged(ObjectChangeType t, string k, Player o)
        {
            switch (t)
            {
                case ObjectChangeType.attach:
                case ObjectChangeType.detach:
                case ObjectChangeType.remove:
                case ObjectChangeType.clear:
                    if (SceneType == 场景类型.竞技场 && null != UISingleViewFadePanel<FightingMainView>.Inst)
                    {
                        UISingleViewFadePanel<FightingMainView>.Inst.OnUpdateArenaPlayer();
                    }
                    break;
            }
        }
        /// <summary>
        /// Only monster removal matters here, and only in 场景类型.无尽挑战, where removing the last
        /// monster may trigger a reload for the next wave batch.
        /// </summary>
        void OnMonsterObjChanged(ObjectChangeType t, string k, Monster o)
        {
            switch (t)
            {
                case ObjectChangeType.attach:
                case ObjectChangeType.detach:
                    break;
                case ObjectChangeType.remove:
                    if (SceneType == 场景类型.无尽挑战)
                    {
                        // Fires when no monsters remain and the wave number ends in 9: wave 19
                        // gives 19 % 10 = 9 and triggers, while wave 20 gives 0 and does not.
                        if (AutoSingleT<MonsterManager>.Inst.AllObjs.Length <= 0 &&
                            (AutoSingleT<SharedActivityInfo>.Inst.ForeverWave % 10) == 9)
                        {
                            Player[] ps = AutoSingleT<PlayerManager>.Inst.AllObjs;
                            // Slot 0 holds the local player and slots 1..n hold the managed
                            // players in order, so the array is one longer than the player list.
                            BaseCharacterInfo[] pls = new BaseCharacterInfo[ps.Length + 1];
                            pls[0] = new BaseCharacterInfo();
                            LocalPlayer.Inst.BaseInfo.SetTo(pls[0]);
                            // The local player's position comes from its controller transform, so
                            // the snapshot keeps where the player actually stands rather than the
                            // last stored base info.
                            pls[0].Pos = Assets.Script.Controllers.H2DLocalPlayerController.LocalPlayerController.CacheTrans.localPosition;
                            for (int i = 0; i < ps.Length; ++i)
                            {
                                pls[i + 1] = new BaseCharacterInfo();
                                ps[i].BaseInfo.SetTo(pls[i + 1]);
                                // A player without a controller or cached transform keeps whatever
                                // position SetTo copied from its base info.
                                if (null != ps[i].Controller)
                                {
                                    H2DPlayerController c = ps[i].Controller.GetComponent<H2DPlayerController>();
                                    if (null != c && null != c.CacheTrans)
                                    {
                                        pls[i + 1].Pos = c.CacheTrans.localPosition;
                                    }
                                }
                            }
                            // The snapshot is wrapped as an enter-scene message and the same scene
                            // is reloaded; OnSceneLoaded replays the message so everyone reappears
                            // where they stood.
                            mToNextSceneEnterPlayerMsg = S2C_CharacterEnterScene.Builder(pls);
                            DoChangeScene(LocalPlayer.Inst.InSceneID);

                            // The flag makes OnSceneLoaded skip the pre-fight preview view for
                            // this automatic reload.
                            LocalPlayer.ForeverAutoChangedScene = true;
                        }
                    }
                    break;
                case ObjectChangeType.clear:
                    break;
            }
        }

        /// <summary>
        /// Resets time scale to 1 and releases every per-scene cache, actor, resource and map
        /// object; clearUI is false during a scene change so the loading view stays up, and true
        /// also clears the NGUI root's UI.
        /// </summary>
        public void ClearScene(bool clearUI)
        {
            Time.timeScale = 1f;
            SoundController.ClearCachedSound();

            // The radar root is static, so it is destroyed and nulled here; otherwise the next
            // scene would still see the old one.
            if (null != RadarMapRenderTarget.RadarMapRoot)
            {
                GameObject.Destroy(RadarMapRenderTarget.RadarMapRoot.gameObject);
                RadarMapRenderTarget.RadarMapRoot = null;
            }
            EffectResourceManager.Clear();

            //清除Res加载的纹理
            U3DSprite.ClearAllCached();

            //清除Res加载的字形纹理
            U3DText.U3DTextCache.ClearAllCached();

            //清除与场景动态特效相关的事件
            EffectEventFactory.ClearEffectCached();

            //删除渲染到纹理对象
            RenderTargetManager.EndAll();

            //清除缓存的怪物
            AutoSingleT<SharedScenesInfo>.Inst.ClearMonsterBP();

            //清除玩家控制器
            LocalPlayer.Inst.DestoryController();

            //清除所有玩家
            AutoSingleT<PlayerManager>.Inst.RemoveAllPlayer();

            //清除所有怪物
            AutoSingleT<MonsterManager>.Inst.RemoveAllMonster();

            //清除所有NPC
            AutoSingleT<NpcManager>.Inst.RemoveAllNpc();

            //清除所有隐藏武器
            AutoSingleT<HideWeaponManager>.Inst.RemoveAllWeapon();

            //清除加载的资源
            ModelResourceManager mrm = ModelResourceManager.FindManager();
            mrm.ClearLoaded();

            地面阻挡层 = null;

            //关卡传送阵
            关卡传送阵.Clear();

            //场景传送阵
            场景传送阵.Clear();

            //怪物对应信息
            mMonsterMapper.Clear();
            mInst2ChapterMapper.Clear();

            //清空地图对象
            if (null != 场景地图)
            {
                // Each renderer's material textures and materials are destroyed before the
                // renderer and then the map object, one renderer at a time.
                Renderer[] mrs = 场景地图.GetComponentsInChildren<Renderer>() as Renderer[];
                for (int i = 0; i < mrs.Length; ++i)
                {
                    Material[] ms = mrs[i].materials as Material[];
                    for (int j = 0; j < ms.Length; ++j)
                    {
                        GameObject.Destroy(ms[j].mainTexture);
                        GameObject.Destroy(ms[j]);
                    }
                    GameObject.Destroy(mrs[i]);
                }

                GameObject.Destroy(场景地图);
                场景地图 = null;
            }

            //清空场景模板
            if (null != 场景Root)
            {
                // The scene root is released the same way as the map: textures, materials and
                // renderers first, then its GameObject, and the field is nulled.
                Renderer[] mrs = 场景Root.GetComponentsInChildren<Renderer>() as Renderer[];
                for (int i = 0; i < mrs.Length; ++i)
                {
                    Material[] ms = mrs[i].materials as Material[];
                    for (int j = 0; j < ms.Length; ++j)
                    {
                        GameObject.Destroy(ms[j].mainTexture);
                        GameObject.Destroy(ms[j]);
                    }
                    GameObject.Destroy(mrs[i]);
                }
                GameObject.Destroy(场景Root.gameObject);
                场景Root = null;
            }

            //清除静态的测试阻挡用线段数据
            H2DColliderController.StaticSegments = null;

            //清除UI元素
            if (clearUI && null != SingletonMBT<NGUI2DRootPanel>.Inst) SingletonMBT<NGUI2DRootPanel>.Inst.ClearUI();

            //清空旁白
            AutoSingleT<IntroTextManager>.Inst.ClearClobber();
        }

        /// <summary>
        /// Entry point for every scene change; it runs the change as a coroutine on this object, so
        /// destroying the object stops a change in progress.
        /// </summary>
        public void DoChangeScene(int sceneID)
        {
            StartCoroutine(DoAsyncChangeScene(sceneID));
        }

        /// <summary>
        /// Marks the model as loading, freezes the local player, fades the music and waits frame by
        /// frame until the loading view reports Loaded before clearing the old scene.
        /// </summary>
        IEnumerator DoAsyncChangeScene(int sceneID)
        {
            //标记正在跳转场景中
            Loading = true;

            //停止当前角色行为
            LocalPlayer.Inst.Loading();

            //等待Loading界面准备好
            MusicController.OnFadeOut();
            LoadingSceneUIView view = SharedUIViewData.LoadUIViewRes<LoadingSceneUIView>(界面类型.场景Loading界面, null);
            while (!view.Loaded)
            {
                yield return 0;
            }

            //清除场景资源(除了UI)
            ClearScene(false);

            //清除除Loading界面与通知界面外的所有界面
            if (null != SingletonMBT<NGUI2DRootPanel>.Inst) SingletonMBT<NGUI2DRootPanel>.Inst.ClearUI(界面类型.场景Loading界面);

            //加载新地图
            GameObject loaderObj = new GameObject("SceneLoader");
            AsyncMap2DLoader loader = loaderObj.AddComponent<AsyncMap2DLoader>();
            loader.场景ID = sceneID;
            loader.场景逻辑模块 = this;
        }
        /// <summary>
        /// Finishes a scene load: it resets time scale, records the loading time, activates the
        /// camera, opens the main views for the scene type, replays any pending endless-challenge
        /// snapshot, rebuilds the local controller and fades out the loading view.
        /// </summary>
        public void OnSceneLoaded()
        {
            Time.timeScale = 1f;
            FightingMainView.RecordLastLoadingTime(LOADSCENE_TIME);

            CameraController.gameObject.SetActive(true);

            //加载战斗模式界面
            if (SceneType == 场景类型.城镇)
            {
                // In a town the SDK toolbar is shown and the non-fight main view loaded;
                // RecvListOpenView is cleared before the activity list request, so the reply only
                // refreshes views and does not open the activity view.
                PlatformSDKInterface.SDKShowToolBar();
                SharedUIViewData.LoadUIViewRes<NoFightMainView>(界面类型.非战斗主界面, null);

                // Level 1 or lower also gets the welcome dialog, stored in WelcomeDialog.Inst.
                if (LocalPlayer.Inst.Lvl <= 1)
                {
                    WelcomeDialog.Inst = PopupDialogView.Popup(弹框类型.欢迎) as WelcomeDialog;
                }

                SharedActivityInfo.RecvListOpenView = false;
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_GetActivityList>.Create());
            }
            else
            {
                PlatformSDKInterface.SDKHideToolBar();
                // For scene types other than 竞技场, 切磋 and 擂台, the preview shows only on the
                // instance's first scene: with SceneIDs {101, 102}, scene 101 gives index 0 and
                // shows it, 102 gives 1, and an ID that is not in the list gives -1.
                if (SceneType != 场景类型.竞技场 && SceneType != 场景类型.切磋 && SceneType != 场景类型.擂台)
                {
                    InstanceLuaTable.ValDesc copySceneVald = InstanceLuaTable.Inst[LocalPlayer.Inst.InCopySceneID];
                    if (null != copySceneVald)
                    {
                        List<int> sceneids = new List<int>();
                        sceneids.AddRange(copySceneVald.SceneIDs);
                        int index = sceneids.IndexOf(LocalPlayer.Inst.InSceneID);
                        if (index == 0 && !LocalPlayer.ForeverAutoChangedScene)
                        {
                            SharedUIViewData.LoadUIViewRes<FightingPreviewView>(界面类型.战前预览界面, null);
                            LocalPlayer.ForeverAutoChangedScene = false;
                        }
                    }
                }
                else
                {
                    // The arena-like types show the preview on every load unless the
                    // endless-challenge reload flag is set.
                    if (!LocalPlayer.ForeverAutoChangedScene)
                    {
                        SharedUIViewData.LoadUIViewRes<FightingPreviewView>(界面类型.战前预览界面, null);
                        LocalPlayer.ForeverAutoChangedScene = false;
                    }
                }


                //判断是否要加载引导
                if (LocalPlayer.Inst.Lvl <= 1)
                {
                    SharedUIViewData.LoadUIViewRes<FirstFightGuideView>(界面类型.战前指导界面, null);
                }
                SharedUIViewData.LoadUIViewRes<FightingMainView>(界面类型.战斗主界面, null);
            }

            // StartCoroutine runs OnEnterScene up to its first yield now, so the settlement type
            // and copy-scene timer are set before the snapshot replay and the controller build
            // below.
            StartCoroutine(OnEnterScene());

            // The snapshot is replayed only if the loaded scene is still 场景类型.无尽挑战; in every case
            // it is dropped afterwards so it cannot be applied to a later scene.
            if (null != mToNextSceneEnterPlayerMsg)
            {
                if (SceneType == 场景类型.无尽挑战)
                {
                    bool handled = false;
                    bool breaked = false;
                    // The handled and breaked flags are local and their results are discarded; the
                    // call exists only for its effect on the player managers.
                    HandleMsgImpl(mToNextSceneEnterPlayerMsg, ref handled, ref breaked);
                }

                mToNextSceneEnterPlayerMsg = null;
            }

            // The local controller is rebuilt after the replay, and every managed player is marked
            // alive together with the local one.
            LocalPlayer.Inst.BuildController();
            LocalPlayer.Inst.Alive = true;
            Player[] pls = AutoSingleT<PlayerManager>.Inst.AllObjs;
            for (int i = 0; i < pls.Length; ++i)
            {
                Player p = pls[i];
                if (null != p)
                {
                    p.Alive = true;
                }
            }

            //重挂暂时未隐藏的人物
            AutoSingleT<NpcManager>.Inst.AttachNoActiveObjects();

            //场景准备好了，关闭Loading界面
            if (null != UISingleViewFadePanel<LoadingSceneUIView>.Inst) UISingleViewFadePanel<LoadingSceneUIView>.Inst.FadeOut();

            //播放BGM
            PlayMusic();
        }

        /// <summary>
        /// 播放BGM
        /// </summary>
        public void PlayMusic()
        {
            // Looks up the current scene in SceneLuaTable and passes its music list to
            // MusicController; the entry is used without a null check.
            SceneLuaTable.ValDesc scenevd = SceneLuaTable.Inst[LocalPlayer.Inst.InSceneID];
            MusicController.CreateMusic(scenevd.Musics);
        }
        /// <summary>
        /// Completes entry after the loading view is gone: it sets the settlement type, starts the
        /// copy-scene timers, shows post-death and level-up prompts, sends a heartbeat and clears
        /// Loading.
        /// </summary>
        IEnumerator OnEnterScene()
        {
            InstanceLuaTable.ValDesc insData = InstanceLuaTable.Inst[LocalPlayer.Inst.InCopySceneID];
            if (insData == null)
            {
                // A scene outside any instance table entry gets 副本结算类型.max, which the
                // leader-assignment settlement code compares against 副本结算类型.单人.
                SharedCopyScenesInfo.结算类型 = 副本结算类型.max;
            }
            else
            {
                SharedCopyScenesInfo.结算类型 = insData.IntoType;
            }

            //开启副本时间条
            LocalPlayer locPlayer = LocalPlayer.Inst;
            // An InCopySceneID of -1 means no copy scene, so no timer is started.
            if (locPlayer.InCopySceneID != -1 && null != UISingleViewFadePanel<FightingMainView>.Inst)
            {
                UISingleViewFadePanel<FightingMainView>.Inst.BeginCopySceneTimer(locPlayer.CopySceneLifeTimer, locPlayer.CopySceneBossTimer);
            }

            //等待界面加载完成
            while (null != UISingleViewFadePanel<LoadingSceneUIView>.Inst)
            {
                yield return 0;
            }

            //弹出我要对话界面
            if (SceneType == 场景类型.城镇 && SharedCopyScenesInfo.死亡状态退出副本)
            {
                    SharedUIViewData.LoadUIViewRes<GotoStrengthenView>(界面类型.我要变强界面, null);
                    SharedCopyScenesInfo.死亡状态退出副本 = false;
            }

            //检查升级，可学新技能
            OnEnterNoFightOrLvup();

            //重挂暂时未隐藏的界面
            if (null != SingletonMBT<NGUI2DRootPanel>.Inst) SingletonMBT<NGUI2DRootPanel>.Inst.CheckAutoLastUIs();

            // Loading is cleared last, after the local player's EnterScene call, so the whole
            // entry sequence runs while the model still reports loading.
            TcpIPPacketQueue.SendHeart();

            LocalPlayer.Inst.EnterScene();
            Loading = false;
        }
        /// <summary>
        /// Marks new-item hints for gift items the player's level now unlocks and for intimacy
        /// spell items the player holds enough of, then refreshes the hint icons on whichever views
        /// are open; it is static and reads only singletons.
        /// </summary>
        public static void OnEnterNoFightOrLvup()
        {
            //背包里物品逐个筛选出礼包物品，看是否升级到此等级的礼包
            SharedItemBag bag = AutoSingleT<SharedItemBag>.Inst;
            ItemLuaTable iLt = ItemLuaTable.Inst;
            LocalPlayer lp = LocalPlayer.Inst;
            // The bag indexer with a filter returns the slot keys of that category, and indexing
            // by a key gives the item data.
            List<short> allItems = bag[背包筛选类型.消耗品];
            for (int i = 0; i < allItems.Count; ++i)
            {
                ItemBaseData ibd = bag[allItems[i]];
                ItemLuaTable.ValDesc itemval = iLt[ibd.id];
                if (null == itemval || itemval.ItemType != 物品类型.礼包)
                {
                    continue;
                }

                // A gift with LimitLV 10 flags at level 10 or 12 but not at 9; each flagged gift
                // calls AddNewItem once.
                if (lp.Lvl >= itemval.LimitLV)
                {
                    SharedItemBag.AddNewItem(背包筛选类型.消耗品);
                }
            }

            //筛选出亲密度咒文，看是否升级到此等级的赠送所需的咒文数目
            allItems = bag[背包筛选类型.咒文];
            for (int i = 0; i < allItems.Count; ++i)
            {
                ItemBaseData ibd = bag[allItems[i]];
                ItemLuaTable.ValDesc itemval = iLt[ibd.id];
                if (null == itemval || itemval.PaterType != 咒文物品类型.亲密度)
                {
                    continue;
                }

                int extype = 0;
                // ExchangeNeedCount gives the count needed for an exchange, and FindItems adds the
                // held count of that ID into hascount, which starts at 0: needing 5 while holding
                // 6 flags the category.
                int ncount = ItemLuaTable.ExchangeNeedCount(ibd.id, ref extype);
                int hascount = 0;
                bag.FindItems(ibd.id, ref hascount);

                if (hascount >= ncount)
                {
                    SharedItemBag.AddNewItem(背包筛选类型.咒文);
                }
            }

            //更新UI元素
            NoFightMainView nf = UISingleViewFadePanel<NoFightMainView>.Inst;
            if (null != nf)
            {
                nf.OnUpdateNewItemIcon();   //更新背包图标光效
                nf.OnUpdateCanSkillIcon(true);
                nf.OnUpdateCanEnterCS();
                nf.OnUpdateCanEnterActivity(ActivityView.CanEnterD2D(), ActivityView.CanRewardTimer());
                nf.OnUpdateCanRewardTask();   //更新是否可领取任务奖励
            }

            if (null != UISingleViewFadePanel<CharacterAttributeView>.Inst)
            {
                UISingleViewFadePanel<CharacterAttributeView>.Inst.OnUpdateNewItemIcon();
            }

            if (null != UISingleViewFadePanel<CharacterBagView>.Inst)
            {
                UISingleViewFadePanel<CharacterBagView>.Inst.OnUpdateNewItemIcon();
            }

        }

        /// <summary>
        /// Runs the base handling first, then copies plain prompts of mode 提示 into the system chat;
        /// it returns true for every mode.
        /// </summary>
        protected override bool HandlePromptError(S2CPromptMode mode, string hints)
        {
            base.HandlePromptError(mode, hints);

            if (S2CPromptMode.提示 == mode)
            {
                AutoSingleT<SharedChatMessages>.Inst.AddSystemMessage(hints);
            }

            return true;
        }

        /// <summary>
        /// Popup button callback; only the confirm button starts the return to login, and the
        /// coroutine is started by name.
        /// </summary>
        public bool BackToLoginScene(弹框按钮 bt, params object[] ps)
        {
            if (弹框按钮.确认 == bt)
            {
                StartCoroutine("DoWaitBackToLogin");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Guards DoWaitBackToLogin so a second confirm during the switch does nothing.
        /// </summary>
        bool mInBackToLogin = false;
        /// <summary>
        /// Shuts down loading and networking, covers the screen with the loading view, clears the
        /// scene, replaces any login logic object with a new one, moves the NGUI root under it and
        /// finally destroys this model.
        /// </summary>
        IEnumerator DoWaitBackToLogin()
        {
            if (!mInBackToLogin)
            {
                mInBackToLogin = true;

                //关闭网络和断开网络
                GameObject loaderObj = GameObject.Find("SceneLoader");
                // Destroying the SceneLoader object stops any map load that is still running.
                if (null != loaderObj) GameObject.Destroy(loaderObj);

                TcpIPPacketQueue packet = TcpIPPacketQueue.Inst;
                if (null != packet) GameObject.Destroy(packet.gameObject);
                // The packet queue is a Unity object, so this check turns true once its
                // destruction completes; the loop yields until then before the message queue is
                // cleared and the socket closed.
                while (null != packet)
                {
                    yield return 0;
                }
                TcpIPMessageQueue.Clear();

                AutoSingleT<TcpIPNetwork>.Inst.Close(false);

                //停止当前角色行为
                LocalPlayer.Inst.Loading();

                //等待Loading界面准备好
                MusicController.OnFadeOut();
                LoadingSceneUIView view = SharedUIViewData.LoadUIViewRes<LoadingSceneUIView>(界面类型.场景Loading界面, null);
                while (!view.Loaded)
                {
                    yield return 0;
                }

                //清除场景资源(除了UI)
                ClearScene(false);
                // Progress values 0.5 to 1 only drive the loading bar and have no effect on the
                // steps between them.
                view.SetProgress(0.5f);
                yield return 0;
                //清除除界面与通知界面外的所有界面
                if (null != SingletonMBT<NGUI2DRootPanel>.Inst) SingletonMBT<NGUI2DRootPanel>.Inst.ClearUI(界面类型.场景Loading界面);

                view.SetProgress(0.6f);
                yield return 0;
                //进入登陆场景及逻辑模块
                GameObject loginLogic = GameObject.Find("LoginLogicModel");
                // GameObject.Destroy takes effect at the end of the frame, so the loop yields once
                // per destroy and searches again until no LoginLogicModel object remains.
                while (null != loginLogic)
                {
                    GameObject.Destroy(loginLogic);
                    yield return 0;
                    loginLogic = GameObject.Find("LoginLogicModel");
                }
                loginLogic = new GameObject("LoginLogicModel");
                LoginLogicModel logic = loginLogic.AddComponent<LoginLogicModel>();
                // The UI root is moved under the new login object before this model's GameObject
                // is destroyed below.
                SingletonMBT<NGUI2DRootPanel>.Inst.transform.parent = logic.transform;

                view.SetProgress(0.7f);
                logic.DoStartLogin();

                view.SetProgress(0.9f);
                yield return 0;

                view.SetProgress(1f);

                GameObject.Destroy(gameObject);

                // The flag is reset after Destroy was requested; destruction only happens at the
                // end of the frame, so this line still runs.
                mInBackToLogin = false;
            }
        }

        #region 掉落物与包裹
        /// <summary>
        /// Queues a drop for the next UpdateAfter: a null player goes to mNoTargetItems, otherwise
        /// the item is appended to that player's list; a null item is ignored.
        /// </summary>
        public void AddDropedItem(Player p, ItemGottaFightEvent item)
        {
            if (null == item)
            {
                return;
            }

            if (null == p)
            {
                mNoTargetItems.Add(item);
            }
            else
            {
                if (mDropedItemList.ContainsKey(p))
                {
                    mDropedItemList[p].Add(item);
                }
                else
                {
                    mDropedItemList.Add(p, new List<ItemGottaFightEvent>() { item });
                }
            }
        }
        /// <summary>
        /// Spawns one dropped-item object after a random wait of 0.01 to 0.02 seconds; target is a
        /// Player to follow, a boxed Vector3 to fly to, or null for no following.
        /// </summary>
        IEnumerator DoStartDropItem(ItemGottaFightEvent item, object target)
        {
            float waitTime = UnityEngine.Random.Range(0.01f, 0.02f);
            yield return new WaitForSeconds(waitTime);

            float randr = 0.5f;
            // The start point is 0.5 above the drop position plus a random offset inside a sphere
            // of radius 0.5, so it lies between 0 and 1 unit above the drop point.
            Vector3 randPos = UnityEngine.Random.insideUnitSphere;
            randPos *= randr;
            Vector3 pos = item.Pos + Vector3.up * 0.5f;
            pos += randPos;

            //根据人物的运动属性来播放掉落物品效果
            Player p = target as Player;

            GameObject obj = new GameObject("DropedItem");

            DropedItemFollow follow = obj.AddComponent<DropedItemFollow>();
            if (null == target)
            {
                follow.是否跟随 = false;
            }
            else
            {
                if (null != p)
                {
                    follow.跟随目标 = p.Controller;
                }
                else
                {
                    // Any non-null target that is not a Player is unboxed as a Vector3;
                    // UpdateAfter only passes players, Vector3 values or null.
                    follow.跟随位置 = (Vector3)target;
                }
            }

            follow.物品ID = item.itemId;
            follow.物品数量 = item.num;

            obj.transform.localPosition = pos;
        }
        /// <summary>
        /// Runs each frame after the base update: it turns all queued drops into DoStartDropItem
        /// coroutines, empties the three queues and counts down the copy-scene timers.
        /// </summary>
        protected override void UpdateAfter()
        {
            if (mDropedItemList.Count > 0)
            {
                foreach (Player p in mDropedItemList.Keys)
                {
                    List<ItemGottaFightEvent> ls = mDropedItemList[p];
                    for (int i = 0; i < ls.Count; ++i)
                    {
                        StartCoroutine(DoStartDropItem(ls[i], p));
                    }
                }
                mDropedItemList.Clear();
            }
            if (mLostTargetDropedItems.Count > 0)
            {
                for (int i = 0; i < mLostTargetDropedItems.Count; ++i)
                {
                    // These entries come from players who left the scene with drops pending; their
                    // items fly to the position the player had when leaving.
                    TwoData<List<ItemGottaFightEvent>, Vector3> ls = mLostTargetDropedItems[i];
                    for (int j = 0; j < ls.First.Count; ++j)
                    {
                        StartCoroutine(DoStartDropItem(ls.First[j], ls.Second));
                    }
                }
                mLostTargetDropedItems.Clear();
            }
            if (mNoTargetItems.Count > 0)
            {
                for (int i = 0; i < mNoTargetItems.Count; ++i)
                {
                    StartCoroutine(DoStartDropItem(mNoTargetItems[i], null));
                }
                mNoTargetItems.Clear();
            }

            //递减副本计时
            LocalPlayer lp = LocalPlayer.Inst;
            // Both timers drop by the frame time and are clamped at 0, e.g. 0.3 seconds left and a
            // 0.5-second frame gives 0, not -0.2.
            if (null != lp && lp.InCopySceneID != -1)
            {
                lp.CopySceneLifeTimer -= Time.deltaTime;
                lp.CopySceneBossTimer -= Time.deltaTime;

                if (lp.CopySceneLifeTimer < 0f)
                {
                    lp.CopySceneLifeTimer = 0f;
                }
                if (lp.CopySceneBossTimer < 0f)
                {
                    lp.CopySceneBossTimer = 0f;
                }
            }
        }
        #endregion

        #region 隐藏武器
        /// <summary>
        /// Pending drops per player; the 离开场景 handler moves a leaving player's list into
        /// mLostTargetDropedItems so the items still spawn.
        /// </summary>
        private Dictionary<Player, List<ItemGottaFightEvent>> mDropedItemList =
            new Dictionary<Player, List<ItemGottaFightEvent>>();

        private List<TwoData<List<ItemGottaFightEvent>, Vector3>> mLostTargetDropedItems =
            new List<TwoData<List<ItemGottaFightEvent>, Vector3>>();

        private List<ItemGottaFightEvent> mNoTargetItems = new List<ItemGottaFightEvent>();

        /// <summary>
        /// Waits until the hidden weapon's effect has ended before deleting it by ID; an unknown ID
        /// does nothing.
        /// </summary>
        IEnumerator DoWaitHideWeaponDelete(string id)
        {
            HideWeaponObject hwo = AutoSingleT<HideWeaponManager>.Inst.Find(id);
            if (null != hwo)
            {
                while (!hwo.IsEffectOvered)
                {
                    yield return 0;
                }

                AutoSingleT<HideWeaponManager>.Inst.Delete(id);
            }
        }
        #endregion

        #region 收消息
        /// <summary>
        /// Dispatches one server message by ID; each listed case sets handled and returns true, and
        /// only 切换场景 also sets breaked; any other ID returns false with the flags untouched.
        /// </summary>
        protected override bool HandleMsgImpl(IS2C_Msg msg, ref bool handled, ref bool breaked)
        {
            switch ((接收消息类型)msg.MessageID)
            {
                case 接收消息类型.角色列表:
                    handled = true;
                    break;
                #region 场景处理
                case 接收消息类型.切换场景:     //服务器要求切换场景
                    {
                        //玩家如果退出副本就将副本界面隐藏
                        SingletonMBT<NGUI2DRootPanel>.Inst.ForceDestroyUI(界面类型.副本房间界面);
                        SingletonMBT<NGUI2DRootPanel>.Inst.ForceDestroyUI(界面类型.单人副本结算);
                        SingletonMBT<NGUI2DRootPanel>.Inst.ForceDestroyUI(界面类型.队长分配界面);
                        SingletonMBT<NGUI2DRootPanel>.Inst.ForceDestroyUI(界面类型.掷点分配界面);

                        //对话界面消失
                        if (null != DeathPopupDialog.Inst && !DeathPopupDialog.Inst.IsClosed)
                        {
                            DeathPopupDialog.Inst.RootPanel.alpha = 0;
                            GameObject.Destroy(DeathPopupDialog.Inst.gameObject);
                        }

                        LocalPlayer lp = LocalPlayer.Inst;
                        S2C_ChangeScene castMsg = msg as S2C_ChangeScene;
                        // Scene, instance, line, position and health fields are copied to the
                        // local player before DoChangeScene, because the load and OnSceneLoaded
                        // read them from LocalPlayer.
                        lp.InSceneID = castMsg.InSceneID;
                        lp.InCopySceneID = castMsg.InInstID;
                        lp.SetCopySceneTimer(castMsg.Timer, 0f);
                        lp.InLineID = castMsg.InLineID;
                        lp.BaseInfo.X = castMsg.PosX;
                        lp.BaseInfo.Y = castMsg.PosY;
                        lp.BaseInfo.HP = castMsg.HP;
                        lp.BaseInfo.MaxHP = castMsg.MaxHP;
                        lp.BaseInfo.Death = castMsg.Death;
                        lp.BaseInfo.Flying = castMsg.Flying;

                        // The old type is saved before overwriting, which is how PreSceneType
                        // reports the previous scene.
                        mPreSceneType = SceneType;
                        SceneType = castMsg.SceneType;
                        DoChangeScene(lp.InSceneID);

                        handled = true;
                        breaked = true;
                    }
                    return true;
                case 接收消息类型.进入场景:
                // Enter-scene and start-training messages share one payload type: each entry
                // updates the local player, a player (EnemyID 0) or a monster, creating managed
                // actors that do not exist yet.
                case 接收消息类型.开始修炼:        //玩家进入离线修炼状态
                    {
                        S2C_CharacterEnterScene castMsg = msg as S2C_CharacterEnterScene;
                        LocalPlayer lp = LocalPlayer.Inst;
                        if (null != castMsg.Players)
                        {
                            for (int i = 0; i < castMsg.Players.Length; ++i)
                            {
                                BaseCharacterInfo pi = castMsg.Players[i];
                                CharacterActor enterC = null;
                                // A matching actor ID replaces the local player's whole BaseInfo
                                // with the entry; buffs are not applied to the local player in
                                // this branch.
                                if (pi.actorId == lp.BaseInfo.actorId)
                                {
                                    #region 服务器通知本地玩家进入的消息
                                    lp.BaseInfo = pi;
                                    enterC = lp;

                                    //如果不是副本意味着退出副本，将自动战斗取消
                                    if (SceneType == 场景类型.城镇)
                                    {
                                        lp.InAutoFight = false;
                                        lp.Alive = true;
                                    }

                                    AutoSingleT<SharedUserConfig>.Inst.InitSoundConfig();

                                    //通知SDK，服务器进入游戏
                                    PlatformSDKInterface.SDKSaveRoleInfo();
                                    #endregion
                                }
                                else
                                {
                                    #region 服务器通知其他家庭成员进入的消息
                                    if (pi.EnemyID == 0)
                                    {
                                        Player player = AutoSingleT<PlayerManager>.Inst.FindPlayer(pi.actorId);
                                        if (null != player)
                                        {
                                            player.BaseInfo = pi;
                                            // An existing actor keeps its object and is moved to
                                            // the new position, while an unknown ID gets a new
                                            // actor built from the entry.
                                            player.DoForceFixedPos(pi.Pos, 0, false);
                                        }
                                        else
                                        {
                                            player = AutoSingleT<PlayerManager>.Inst.NewPlayer(pi.actorId, pi);
                                        }

                                        if (SceneType == 场景类型.城镇)
                                        {
                                            player.BaseInfo.AutoFight = false;
                                            player.Alive = true;
                                        }
                                        enterC = player;
                                    }
                                    else
                                    {
                                        Monster monster = AutoSingleT<MonsterManager>.Inst.FindMonster(pi.actorId);
                                        if (null != monster)
                                        {
                                            monster.BaseInfo = pi;
                                            monster.DoForceFixedPos(pi.Pos, 0, false);
                                        }
                                        else
                                        {
                                            monster = AutoSingleT<MonsterManager>.Inst.NewMonster(pi.actorId, pi);
                                        }
                                        enterC = monster;
                                    }
                                    //绑定效果消息
                                    enterC.EnterBuffers = castMsg.Buffs[i];

                                    #endregion
                                }

                                //更新人物武器效果
                                if (null != enterC) enterC.UpdateWeaponEffect();

                                //处理进入玩家修炼状态
                                if (msg.MessageID == (ushort)接收消息类型.开始修炼 && enterC is Player && !(enterC is LocalPlayer))
                                {
                                    (enterC as Player).InOfflineWorks = true;
                                    Debug.Log("[" + enterC.ActorName + "]进入修炼状态!!!");
                                }
                            }
                        }

                        // After all entries are applied, both managers attach their waiting
                        // objects once, not once per entry.
                        AutoSingleT<PlayerManager>.Inst.AttachNoActiveObjects();
                        AutoSingleT<MonsterManager>.Inst.AttachNoActiveObjects();
                        handled = true;
                    }
                    return true;
                case 接收消息类型.离开场景:
                // Leave and stop-training messages share one payload; the actor is looked up as
                // the local player or a managed player so its pending drops can be redirected.
                case 接收消息类型.取消修炼:        //玩家离开离线修炼状态
                    {
                        S2C_CharacterLeaveScene castMsg = msg as S2C_CharacterLeaveScene;

                        Player p = null;
                        if (castMsg.actorId == LocalPlayer.Inst.ActorID)
                        {
                            p = LocalPlayer.Inst;
                        }
                        else
                        {
                            p = AutoSingleT<PlayerManager>.Inst.FindPlayer(castMsg.actorId);
                        }

                        AutoSingleT<IntroTextManager>.Inst.RemoveColbber(castMsg.actorId);
                        if (null != p)
                        {
                            // Pending drops of the leaving player are moved with its current
                            // transform position, so UpdateAfter still spawns them at the spot
                            // where it left.
                            if (mDropedItemList.ContainsKey(p))
                            {
                                List<ItemGottaFightEvent> ls = mDropedItemList[p];
                                mLostTargetDropedItems.Add(
                                    new TwoData<List<ItemGottaFightEvent>, Vector3>(
                                        ls, p.CtrlTrans.localPosition));
                                mDropedItemList.Remove(p);
                            }
                        }

                        //处理退出玩家修炼状态
                        if (msg.MessageID == (ushort)接收消息类型.取消修炼 && p != null && p != LocalPlayer.Inst)
                        {
                            (p as Player).InOfflineWorks = false;
                            Debug.Log("[" + p.ActorName + "]离开修炼状态!!!");
                        }

                        // The ID is removed from both managers, since it may belong to a player or
                        // a monster and removal of an absent ID is attempted anyway.
                        AutoSingleT<PlayerManager>.Inst.RemovePlayer(castMsg.actorId);
                        AutoSingleT<MonsterManager>.Inst.RemoveMonster(castMsg.actorId);
                        AutoSingleT<PlayerManager>.Inst.AttachNoActiveObjects();
                        AutoSingleT<MonsterManager>.Inst.AttachNoActiveObjects();

                        // Outside towns, unused model resources are released once no monsters
                        // remain.
                        if (SceneType != 场景类型.城镇 && AutoSingleT<MonsterManager>.Inst.Count <= 0)
                        {
                            ModelResourceManager.ClearUnusedRes();
                        }

                        handled = true;
                    }
                    return true;
                #endregion

                #region 生物行为
                case 接收消息类型.生物移动:        //生物移动
                    {
                        S2C_CharacterMove castMsg = msg as S2C_CharacterMove;
                        IActor moveAc = Assets.Script.Objects.Characters.CharaActorManager.FindActor(castMsg.ActorID);
                        if (null != moveAc)
                        {
                            // The position is set directly, then forced with the vertical speed,
                            // then the move action plays from that position in the given
                            // direction.
                            Vector3 realPos = castMsg.Position;
                            moveAc.Position = realPos;
                            moveAc.DoForceFixedPos(realPos, castMsg.VerticalSpeed);
                            moveAc.DoMoveAction(castMsg.MoveDir, realPos);
                        }
                        handled = true;
                    }
                    return true;
                case 接收消息类型.生物跳跃:        //生物跳
                    {
                        S2C_CharacterJump castMsg = msg as S2C_CharacterJump;
                        IActor jumpAc = Assets.Script.Objects.Characters.CharaActorManager.FindActor(castMsg.ActorID);
                        if (null != jumpAc)
                        {
                            Vector3 realPos = castMsg.Position;
                            jumpAc.Position = realPos;
                            jumpAc.DoForceFixedPos(realPos);
                            jumpAc.DoJumpAction(realPos, castMsg.SecondJump);
                        }
                        handled = true;
                    }
                    return true;
                case 接收消息类型.生物攻击:        //生物攻击
                    {
                        S2C_CharacterAttack castMsg = msg as S2C_CharacterAttack;
                        IActor attackAc = Assets.Script.Objects.Characters.CharaActorManager.FindActor(castMsg.ActorID);
                        if (null != attackAc)
                        {
                            // Only an actor whose controller carries H2DLocalPlayerController has
                            // its wait-skill timer reset before the attack plays.
                            H2DLocalPlayerController cs = attackAc.Controller.GetComponent<H2DLocalPlayerController>();
                            if (null != cs) cs.DropedWaitSkillTimer = 0f;
                            attackAc.DoAttackAction(castMsg.SkillID, castMsg.SkillLv, castMsg.IsFaceRight, castMsg.IsNormalAttack);
                            if (attackAc is LocalPlayer)
                            {
                                LocalPlayer lp = attackAc as LocalPlayer;
                                // In auto-fight the skill button cooldown is started here because
                                // the skill was triggered by the server rather than by a button
                                // press.
                                if (lp.InAutoFight)
                                {
                                    Assets.Script.UIView.Main.SkillBtnAction.StartSkillCD(castMsg.SkillID);
                                }
                            }
                        }
                        handled = true;
                    }
                    return true;
                case 接收消息类型.强制拉回:        //强制拉回
                    {
                        S2C_ForceFixedPos castMsg = msg as S2C_ForceFixedPos;
                        // The local player is forced to the server position; true is passed here,
                        // while the move and enter handlers pass false or omit it.
                        LocalPlayer.Inst.DoForceFixedPos(castMsg.Position, castMsg.VerticalSpeed, true);
                        handled = true;
                    }
                    return true;
                case 接收消息类型.生物寻路:        //寻路
                    {
                        S2C_MoveToPoint castMsg = msg as S2C_MoveToPoint;
                        IActor moveAc = Assets.Script.Objects.Characters.CharaActorManager.FindActor(castMsg.actorId);
                        // Path points are applied only to monsters; any other actor type or an
                        // unknown ID just logs an error.
                        Monster monster = moveAc as Monster;
                        if (null != monster)
                        {
                            monster.DoMoveToPoint(castMsg.Points);
                        }
                        else
                        {
                            Debug.LogError(string.Format("寻路是没有找到怪物[{0}", castMsg.actorId));
                        }
                        handled = true;
                    }
                    return true;
                #endregion

                #region 更新玩家属性
                case 接收消息类型.更新实时数值:    //玩家数值更新
                    Assets.Script.Objects.Characters.CharaActorManager.UpdateCharacterDynamicInfo(msg);
                    handled = true;
                    return true;
                case 接收消息类型.更新消耗性数值:    //玩家消耗型数值更新
                    {
                        // The consume info is replaced wholesale, the event fires with no
                        // arguments, and each open view that shows prices or currency refreshes.
                        S2C_UpdatePlayerConsumeInfo castMsg = msg as S2C_UpdatePlayerConsumeInfo;
                        LocalPlayer.Inst.ConsumeInfo = castMsg.ConsumeInfo;
                        if (null != OnUpdateConsumeInfo)
                        {
                            OnUpdateConsumeInfo();
                        }

                        //更新背包界面消耗性数值信息
                        if (null != UISingleViewFadePanel<CharacterBagView>.Inst)
                        {
                            UISingleViewFadePanel<CharacterBagView>.Inst.OnRefushUI();
                        }

                        //更新商城里的金额
                        if (null != UISingleViewFadePanel<ItemMallView>.Inst)
                        {
                            UISingleViewFadePanel<ItemMallView>.Inst.OnUpdateGold();
                        }
                        //更新基础属性里的升级面板
                        if (null != UISingleViewFadePanel<CharacterAttributeView>.Inst)
                        {
                            UISingleViewFadePanel<CharacterAttributeView>.Inst.OnUpdatePrices();
                        }
                        //更新技能面板里的升级面板
                        if (null != UISingleViewFadePanel<SkillUIView>.Inst)
                        {
                            UISingleViewFadePanel<SkillUIView>.Inst.OnUpdatePrices();
                        }
                        //更新邮件面板里的附件接收面板
                        if (null != UISingleViewFadePanel<MailView>.Inst)
                        {
                            UISingleViewFadePanel<MailView>.Inst.OnUpdatePrices();
                        }

                        handled = true;
                    }
                    return true;
                case 接收消息类型.更新战斗属性:    //玩家战斗属性更新
                    {
                        S2C_UpdatePlayerCombatInfo castMsg = msg as S2C_UpdatePlayerCombatInfo;
                        LocalPlayer.Inst.CombatInfo = castMsg.CombatInfo;
                        if (null != UISingleViewFadePanel<CharacterAttributeView>.Inst)
                        {
                            UISingleViewFadePanel<CharacterAttributeView>.Inst.OnUpdateAttrs();
                        }
                        handled = true;
                    }
                    return true;
                #endregion

                #region 战斗事件
                case 接收消息类型.战斗事件:        //战斗事件
                    {
                        S2C_FightingEvent castMsg = msg as S2C_FightingEvent;
                        Assets.Script.Objects.Characters.CharaActorManager.HandleFightEvents(castMsg.Infos);
                        handled = true;
                    }
                    return true;
                #endregion

                #region 背包和装备和货币类
                // Item-slot updates, deletions and full bag refreshes share one path: it raises
                // the bag event, refreshes open item views, updates the weapon effect and closes
                // the three item-detail dialogs.
                case 接收消息类型.更新物品格子:    //物品变化更新
                case 接收消息类型.删除物品:        //删除物品
                case 接收消息类型.刷新背包:        //刷新背包
                    {
                        //更新背包界面
                        if (OnUpdateItemBag != null)
                        {
                            OnUpdateItemBag();
                        }

                        if (null != UISingleViewFadePanel<FightingMainView>.Inst)
                        {
                            UISingleViewFadePanel<FightingMainView>.Inst.OnUpdateMedicines();
                        }
                        if (null != UISingleViewFadePanel<CharacterAttributeView>.Inst)
                        {
                            UISingleViewFadePanel<CharacterAttributeView>.Inst.OnUpdateEquip();
                        }
                        if (null != UISingleViewFadePanel<CharacterBagView>.Inst)
                        {
                            UISingleViewFadePanel<CharacterBagView>.Inst.OnRefushUI();
                        }

                        //关闭物品详情
                        LocalPlayer.Inst.UpdateWeaponEffect();
                        PopupDialogView.CloseDialog(弹框类型.物品详情, true, true);
                        PopupDialogView.CloseDialog(弹框类型.镶嵌物品详情, true, true);
                        PopupDialogView.CloseDialog(弹框类型.礼包物品详情, true, true);

                        //更新新获取包裹
                        if (msg.MessageID == (ushort)接收消息类型.更新物品格子)
                        {
                            if (null != UISingleViewFadePanel<NoFightMainView>.Inst)
                            {
                                UISingleViewFadePanel<NoFightMainView>.Inst.OnUpdateNewItemIcon();
                            }

                            if (null != UISingleViewFadePanel<CharacterAttributeView>.Inst)
                            {
                                UISingleViewFadePanel<CharacterAttributeView>.Inst.OnUpdateNewItemIcon();
                            }
                        }

                        if (null != UISingleViewFadePanel<TaskMainUIView>.Inst)
                        {
                            UISingleViewFadePanel<TaskMainUIView>.Inst.OnRefushUI();
                        }

                        handled = true;
                    }
                    return true;
                #endregion

                #region 商品
                case 接收消息类型.刷新赌博商店:
                    if (null != UISingleViewFadePanel<GambleShopView>.Inst)
                    {
                        UISingleViewFadePanel<GambleShopView>.Inst.OnRefushUI();
                    }
                    handled = true;
                    return true;
                case 接收消息类型.商城可领取物品:
                    {
                        S2C_ItemMallCanReceiveItemInfo castMsg = msg as S2C_ItemMallCanReceiveItemInfo;
                        if (null != castMsg.UpdateList && castMsg.UpdateList.Count > 0)
                        {
                            // TwoData is a reference type, since the mapper getters return null
                            // for it, so setting Second on the fetched entry updates the message's
                            // own dictionary with a time relative to LOADSCENE_TIME.
                            foreach (int iid in castMsg.UpdateList.Keys)
                            {
                                TwoData<float, float> data = castMsg.UpdateList[iid];
                                data.Second = Time.realtimeSinceStartup - LOADSCENE_TIME;
                            }
                            if (null != UISingleViewFadePanel<ItemMallView>.Inst)
                            {
                                UISingleViewFadePanel<ItemMallView>.Inst.OnRefushUI();
                            }
                        }
                    }
                    handled = true;
                    return true;
                case 接收消息类型.刷新商城物品:
                    {
                        if (null != UISingleViewFadePanel<ItemMallView>.Inst)
                        {
                            UISingleViewFadePanel<ItemMallView>.Inst.OnRefushUI();
                        }
                        if (null != UISingleViewFadePanel<ArenaMainView>.Inst)
                        {
                            UISingleViewFadePanel<ArenaMainView>.Inst.OnUpdateShopList();
                        }
                    }
                    handled = true;
                    return true;
                case 接收消息类型.使用礼包反馈:
                    {
                        S2C_UseItemResult castMsg = msg as S2C_UseItemResult;
                        // The obtained-items popup opens only when the gift yielded at least one
                        // item.
                        if (castMsg.items != null && castMsg.items.Length > 0)
                        {
                            PopupDialogView.Popup(弹框类型.获得物品, castMsg.itemID, castMsg.items);
                        }
                    }
                    handled = true;
                    return true;
                #endregion

                #region 道具和技能
                case 接收消息类型.更新道具CD:     //更新CD
                    {
                        S2C_UpdateItemCD uiCD = msg as S2C_UpdateItemCD;
                        // The cooldowns are stored with LOADSCENE_TIME passed along, the same base
                        // that other handlers here subtract from realtimeSinceStartup.
                        AutoSingleT<SharedItemBag>.Inst.SetItemCDs(uiCD.cds, LOADSCENE_TIME);
                    }
                    handled = true;
                    return true;
                case 接收消息类型.更新技能信息:
                    {
                        SkillBtnAction.OnUpdateSkillList(false);

                        //更新技能信息
                        if (null != UISingleViewFadePanel<SkillUIView>.Inst)
                        {
                            UISingleViewFadePanel<SkillUIView>.Inst.OnUpdateSkills();
                        }
                        handled = true;
                    }
                    return true;
                case 接收消息类型.获得临时技能:
                    {
                        Assets.Script.Network.Messages.S2C_GottaATempSkill msgInfo = msg as Assets.Script.Network.Messages.S2C_GottaATempSkill;
                        SkillBtnAction.OnGottaTempSkill(msgInfo.Info);
                    }
                    handled = true;
                    return true;
                #endregion

                #region 副本
                case 接收消息类型.副本进度信息:
                    if (null != UISingleViewFadePanel<MultiCopySceneView>.Inst)
                    {
                        UISingleViewFadePanel<MultiCopySceneView>.Inst.OnRefushUI();
                        UISingleViewFadePanel<MultiCopySceneView>.Inst.OnUpdateNewItemIcon();
                    }
                    if (null != UISingleViewFadePanel<ActivityView>.Inst)
                    {
                        UISingleViewFadePanel<ActivityView>.Inst.OnUpdateD2DList();
                    }
                    if (null != UISingleViewFadePanel<NoFightMainView>.Inst)
                    {
                        UISingleViewFadePanel<NoFightMainView>.Inst.OnUpdateCanEnterCS();
                    }
                    handled = true;
                    return true;
                case 接收消息类型.查看副本房间列表:
                    {
                        if (null != UISingleViewFadePanel<MultiCopySceneView>.Inst)
                        {
                            UISingleViewFadePanel<MultiCopySceneView>.Inst.OnUpdateRooms();
                        }
                        if (null != UISingleViewFadePanel<MultiActivityCopySceneView>.Inst)
                        {
                            UISingleViewFadePanel<MultiActivityCopySceneView>.Inst.OnRefushUI();
                        }
                    }
                    handled = true;
                    return true;
                case 接收消息类型.进入副本房间:
                    {
                        CopySceneRoomView crv = null;
                        // Either room-list view is closed or told to go to the room before the
                        // room view loads; with neither open the room view just loads.
                        if (null != UISingleViewFadePanel<MultiCopySceneView>.Inst || null != UISingleViewFadePanel<MultiActivityCopySceneView>.Inst)
                        {
                            if (null != UISingleViewFadePanel<MultiCopySceneView>.Inst)
                            {
                                UISingleViewFadePanel<MultiCopySceneView>.Inst.OnClose();
                            }

                            if (null != UISingleViewFadePanel<MultiActivityCopySceneView>.Inst)
                            {
                                UISingleViewFadePanel<MultiActivityCopySceneView>.Inst.GoToRoom();
                            }
                            crv = SharedUIViewData.LoadUIViewRes<CopySceneRoomView>(界面类型.副本房间界面, null);
                        }
                        else
                        {
                            crv = SharedUIViewData.LoadUIViewRes<CopySceneRoomView>(界面类型.副本房间界面, null);
                        }

                        crv.OnRefushUI();

                        //发送喇叭消息
                        //需要开放等级
                        int openLv = 20;
                        // Level 20 is required, so level 19 never announces; a qualifying room
                        // must be in creation, owned by the local player and have no password.
                        if (LocalPlayer.Inst.Lvl >= openLv)
                        {
                            LocalPlayerCopySceneRoom curRoom = AutoSingleT<SharedCopyScenesInfo>.Inst.MyRoomData;
                            if (curRoom != null && curRoom.Creating && curRoom.IsMyRoom && string.IsNullOrEmpty(curRoom.Password))
                            {
                                ChatRichTextView.SendEnterRoomWorldChat(curRoom.InstID, curRoom.RoomID, curRoom.WaveNum);
                            }
                        }
                    }
                    handled = true;
                    return true;
                case 接收消息类型.离开副本房间:
                    {
                        if (null != UISingleViewFadePanel<CopySceneRoomView>.Inst)
                        {
                            UISingleViewFadePanel<CopySceneRoomView>.Inst.OnLeaveRoom();
                        }
                        // The last room's instance ID chooses which list view reopens: the two
                        // activity instance IDs from ConstLuaTable reopen the activity view with
                        // the matching 类型, any other reopens the copy-scene view at the last
                        // chapter and trial flag.
                        int instid = AutoSingleT<SharedCopyScenesInfo>.Inst.MyRoomData.InstID;
                        int day2dayInstID = ConstLuaTable.Inst.IntValue(ConstName.FOREVER_FIGHT_INSTANCE_ID);
                        int gongdeInstID = ConstLuaTable.Inst.IntValue(ConstName.GOLD_GOD_INSTANCE_ID);
                        if (instid == day2dayInstID || instid == gongdeInstID)
                        {
                            MultiActivityCopySceneView uiType = SharedUIViewData.LoadUIViewRes<MultiActivityCopySceneView>(界面类型.多人活动界面, null);
                            uiType.副本ID = instid;
                            if (instid == day2dayInstID)
                            {
                                uiType.类型 = 活动绑定功能类型.无尽挑战;
                            }
                            else if (instid == gongdeInstID)
                            {
                                uiType.类型 = 活动绑定功能类型.天降财神;
                            }
                        }
                        else
                        {
                            MultiCopySceneView uiType = SharedUIViewData.LoadUIViewRes<MultiCopySceneView>(界面类型.多人副本界面, null);

                            //设置副本项
                            uiType.自动选中章节 = AutoSingleT<SharedCopyScenesInfo>.Inst.LaseSelChaptID;

                            //进入副本进入试炼
                            uiType.跳到试炼 = AutoSingleT<SharedCopyScenesInfo>.Inst.LastInTrain;
                        }
                    }
                    handled = true;
                    return true;
                case 接收消息类型.邀请进房间:
                    {
                        S2C_InviteJoinTheysRoom castMsg = msg as S2C_InviteJoinTheysRoom;
                        // The invite is pushed onto the room message stack and the button count
                        // badge redraws from the updated dictionary.
                        AutoSingleT<SharedMessageBtns>.Inst.AddWithName(消息栈类型.房间, string.Empty, castMsg.Name, castMsg.Lv);
                        Dictionary<string, TwoData<string, byte>> btndic = AutoSingleT<SharedMessageBtns>.Inst[消息栈类型.房间];
                        if (null != btndic && null != UISingleViewFadePanel<NoFightMainView>.Inst)
                        {
                            NoFightMainView.OnUpdateMessageBtn(消息栈类型.房间, btndic.Count, UISingleViewFadePanel<NoFightMainView>.Inst.消息栈, UISingleViewFadePanel<NoFightMainView>.Inst.消息栈模板);
                        }
                    }
                    handled = true;
                    return true;
                case 接收消息类型.结算掷点分配:
                    {
                        //副本时等待结算界面获取服务器通知
                        if (SceneType != 场景类型.城镇)
                        {
                            ActivityCSEndingView csEnding = UISingleViewFadePanel<ActivityCSEndingView>.Inst;
                            if (null == csEnding)
                            {
                                int csId = LocalPlayer.Inst.InCopySceneID;
                                int foreverID = ConstLuaTable.Inst.IntValue(ConstName.FOREVER_FIGHT_INSTANCE_ID);
                                int goldenID = ConstLuaTable.Inst.IntValue(ConstName.GOLD_GOD_INSTANCE_ID);
                                if (csId == foreverID || csId == goldenID)
                                {
                                    csEnding = SharedUIViewData.LoadUIViewRes<ActivityCSEndingView>(界面类型.活动结算界面, null);
                                }
                            }

                            if (null != csEnding)
                            {
                                csEnding.OnStartTimer(AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.KickoutTimer);
                            }
                            else
                            {
                                // Without an ending view, one player or fewer with no assignment
                                // view open gets the single winner view; otherwise an open
                                // assignment view refreshes, or the dice view loads.
                                if (AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.Players.Length <= 1 &&
                                    null == UISingleViewFadePanel<ItemAssigningLeaderView>.Inst &&
                                    null == UISingleViewFadePanel<ItemAssigningCastDiceView>.Inst)
                                {
                                    SharedUIViewData.LoadUIViewRes<SingledCSWinnerView>(界面类型.单人副本结算, null);
                                }
                                else
                                {
                                    //掷点分配单人队伍时也会有结果到达
                                    if (null != UISingleViewFadePanel<ItemAssigningLeaderView>.Inst)
                                    {
                                        UISingleViewFadePanel<ItemAssigningLeaderView>.Inst.OnRefushUI();
                                    }
                                    else if (null != UISingleViewFadePanel<ItemAssigningCastDiceView>.Inst)
                                    {
                                        UISingleViewFadePanel<ItemAssigningCastDiceView>.Inst.OnRefushUI();
                                    }
                                    else
                                    {
                                        SharedUIViewData.LoadUIViewRes<ItemAssigningCastDiceView>(界面类型.掷点分配界面, null);
                                    }
                                }
                            }
                        }
                    }
                    handled = true;
                    return true;
                case 接收消息类型.结算队长分配:
                    {
                        //副本时等待结算界面获取服务器通知
                        if (SceneType != 场景类型.城镇)
                        {
                            ActivityCSEndingView csEnding = UISingleViewFadePanel<ActivityCSEndingView>.Inst;
                            if (null == csEnding)
                            {
                                int csId = LocalPlayer.Inst.InCopySceneID;
                                int foreverID = ConstLuaTable.Inst.IntValue(ConstName.FOREVER_FIGHT_INSTANCE_ID);
                                int goldenID = ConstLuaTable.Inst.IntValue(ConstName.GOLD_GOD_INSTANCE_ID);
                                if (csId == foreverID || csId == goldenID)
                                {
                                    csEnding = SharedUIViewData.LoadUIViewRes<ActivityCSEndingView>(界面类型.活动结算界面, null);
                                }
                            }

                            if (null != csEnding)
                            {
                                csEnding.OnStartTimer(AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.KickoutTimer);
                            }
                            else
                            {
                                // The leader case also treats 副本结算类型.单人 as solo and returns at
                                // once after loading the winner view; if an assignment view is
                                // already open it falls through to refresh it.
                                if (SharedCopyScenesInfo.结算类型 == 副本结算类型.单人 ||
                                    AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.Players.Length <= 1)
                                {
                                    if (null == UISingleViewFadePanel<ItemAssigningLeaderView>.Inst &&
                                        null == UISingleViewFadePanel<ItemAssigningCastDiceView>.Inst)
                                    {
                                        SharedUIViewData.LoadUIViewRes<SingledCSWinnerView>(界面类型.单人副本结算, null);
                                        handled = true;
                                        return true;
                                    }
                                }

                                //队长分配单人队伍时也会有结果到达
                                if (null != UISingleViewFadePanel<ItemAssigningLeaderView>.Inst)
                                {
                                    UISingleViewFadePanel<ItemAssigningLeaderView>.Inst.OnRefushUI();
                                }
                                else if (null != UISingleViewFadePanel<ItemAssigningCastDiceView>.Inst)
                                {
                                    UISingleViewFadePanel<ItemAssigningCastDiceView>.Inst.OnRefushUI();
                                }
                                else
                                {
                                    SharedUIViewData.LoadUIViewRes<ItemAssigningLeaderView>(界面类型.队长分配界面, null);
                                }
                            }
                        }
                    }
                    handled = true;
                    return true;
                case 接收消息类型.通关后显示传送阵:
                    {
                        // Every level transfer point becomes active and OnTransPointEnter is
                        // raised for each, in list order.
                        if (null != 关卡传送阵 && 关卡传送阵.Count > 0)
                        {
                            for (int i = 0; i < 关卡传送阵.Count; ++i)
                            {
                                关卡传送阵[i].gameObject.SetActive(true);
                                if (OnTransPointEnter != null)
                                {
                                    OnTransPointEnter(关卡传送阵[i]);
                                }
                            }
                        }
                        handled = true;
                    }
                    return true;
                #endregion

                #region 聊天
                case 接收消息类型.接收聊天:
                    {
                        S2C_Chat castMsg = msg as S2C_Chat;
                        // Each chat message is stored; only 世界 and 当前 channel messages also appear
                        // on the speaker, and only if the speaker is the local player or a managed
                        // player.
                        AutoSingleT<SharedChatMessages>.Inst.AddChatMessage(castMsg.msg);

                        if (castMsg.msg.Channel == 频道筛选.世界 || castMsg.msg.Channel == 频道筛选.当前)
                        {
                            if (castMsg.msg.actorId == LocalPlayer.Inst.ActorID)
                            {
                                LocalPlayer.Inst.OnChat(castMsg.msg);
                            }
                            else
                            {
                                Player p = AutoSingleT<PlayerManager>.Inst.FindPlayer(castMsg.msg.actorId);
                                if (null != p)
                                {
                                    p.OnChat(castMsg.msg);
                                }
                            }
                        }
                        handled = true;
                    }
                    return true;
                #endregion

                #region 竞技场
                case 接收消息类型.更新竞技场:
                    {
                        if (null != UISingleViewFadePanel<ArenaMainView>.Inst)
                        {
                            UISingleViewFadePanel<ArenaMainView>.Inst.OnUpdateOpened();
                        }
                        if (null != UISingleViewFadePanel<NoFightMainView>.Inst)
                        {
                            UISingleViewFadePanel<NoFightMainView>.Inst.OnUpdateArenaEffect();
                        }
                        handled = true;
                    }
                    return true;
                case 接收消息类型.竞技场报名:
                    {
                        S2C_ArenaSignup castMsg = msg as S2C_ArenaSignup;
                        SharedArenaInfo.LastSignedInQueue = castMsg.InQueue;
                        SharedArenaInfo.LastSignedCDTime = castMsg.CD;
                        // Both the wait-delay and CD start times get the same stamp relative to
                        // LOADSCENE_TIME.
                        SharedArenaInfo.LastSignedWaitDelayTime = SharedArenaInfo.LastSignedCDStartTime = Time.realtimeSinceStartup - LOADSCENE_TIME;
                        //报名成功
                        if (null != UISingleViewFadePanel<ArenaMainView>.Inst)
                        {
                            UISingleViewFadePanel<ArenaMainView>.Inst.UpdateArenaInfo();
                        }
                        handled = true;
                    }
                    return true;
                case 接收消息类型.竞技荣誉结算:
                    {
                        //保存时时
                        AutoSingleT<SharedArenaInfo>.Inst.EndDelayTime = Time.realtimeSinceStartup - LOADSCENE_TIME;
                        if (null == UISingleViewFadePanel<ArenaEndingView>.Inst)
                        {
                            SharedUIViewData.LoadUIViewRes<ArenaEndingView>(界面类型.竞技场结算界面, null);
                        }
                        else
                        {
                            UISingleViewFadePanel<ArenaEndingView>.Inst.OnRefushUI();
                        }
                        handled = true;
                    }
                    return true;
                case 接收消息类型.竞技场倒计时:
                    {
                        //根据服务器发的竞技场倒计时开始计时
                        S2C_ArenaTimer castMsg = msg as S2C_ArenaTimer;
                        // Stay time and ready delay are handed to SharedArenaInfo, which owns the
                        // countdown; the open arena view only redraws it.
                        AutoSingleT<SharedArenaInfo>.Inst.BeginTimer(castMsg.StayTime, castMsg.ReadyDelay);

                        if (null != UISingleViewFadePanel<ArenaMainView>.Inst)
                        {
                            UISingleViewFadePanel<ArenaMainView>.Inst.UpdateArenaTimer();
                        }
                        handled = true;
                    }
                    return true;
                case 接收消息类型.竞技场记录信息:
                    {
                        if (null != UISingleViewFadePanel<ArenaMainView>.Inst)
                        {
                            UISingleViewFadePanel<ArenaMainView>.Inst.UpdateArenaRecordInfo();
                        }
                        handled = true;
                    }
                    return true;
                #endregion

                #region 切磋
                case 接收消息类型.邀请切磋:
                    {
                        if (null != SingletonMBT<NGUI2DRootPanel>.Inst)
                        {
                            S2C_Interchange castMsg = msg as S2C_Interchange;
                            // The invite is passed on only while the NGUI root exists, and the job
                            // value is cast to 职业类型.
                            SingletonMBT<NGUI2DRootPanel>.Inst.ReadyInterchange(castMsg.sender, (职业类型)castMsg.job, castMsg.lv, castMsg.fv);
                        }
                        handled = true;
                    }
                    return true;
                #endregion

                #region 好友
                case 接收消息类型.好友列表:
                    {
                        if (null != UISingleViewFadePanel<FriendView>.Inst)
                        {
                            UISingleViewFadePanel<FriendView>.Inst.OnRefushUI();
                        }
                        handled = true;
                    }
                    return true;
                case 接收消息类型.申请好友:
                    {
                        // Uses the friend entries already in SharedMessageBtns to redraw the count
                        // badge.
                        Dictionary<string, TwoData<string, byte>> btndic = AutoSingleT<SharedMessageBtns>.Inst[消息栈类型.好友];
                        if (null != btndic && null != UISingleViewFadePanel<NoFightMainView>.Inst)
                        {
                            NoFightMainView.OnUpdateMessageBtn(消息栈类型.好友, btndic.Count, UISingleViewFadePanel<NoFightMainView>.Inst.消息栈, UISingleViewFadePanel<NoFightMainView>.Inst.消息栈模板);
                        }
                    }
                    handled = true;
                    return true;
                case 接收消息类型.更新好友信息:
                    {
                        S2C_UpdateFriendInfo castMsg = msg as S2C_UpdateFriendInfo;
                        if (null != UISingleViewFadePanel<FriendView>.Inst)
                        {
                            UISingleViewFadePanel<FriendView>.Inst.OnUpdateFriend(castMsg.Type, castMsg.ID);
                        }

                        string intro = string.Empty;
                        // Online notices are wrapped in an NGUI color tag and offline notices are
                        // not; when neither flag is set the intro stays empty and nothing is
                        // shown.
                        if (castMsg.JustOnline)
                        {
                            intro = "[00ff00]" + SharedShowStrings.你的好友 + castMsg.Name + SharedShowStrings.上线了 + "！[-]";
                        }
                        else if (castMsg.JustOffline)
                        {
                            intro = SharedShowStrings.你的好友 + castMsg.Name + SharedShowStrings.下线了 + "！";
                        }
                        if (!string.IsNullOrEmpty(intro))
                        {
                            AutoSingleT<IntroTextManager>.Inst.AddLeftIntro(intro);
                        }
                    }
                    handled = true;
                    return true;
                #endregion

                #region 邮件
                case 接收消息类型.邮件列表:
                    {
                        S2C_MailList castMsg = msg as S2C_MailList;
                        SharedMailInfo smi = AutoSingleT<SharedMailInfo>.Inst;
                        MailView mv = UISingleViewFadePanel<MailView>.Inst;
                        // Mail views update only while MailView is open; every known updated mail
                        // gets a RealTime relative to LOADSCENE_TIME and an OnUpdateMail call.
                        if (null != mv)
                        {
                            for (int i = 0; i < castMsg.UpdateIDs.Length; ++i)
                            {
                                MailInfo mi = smi[castMsg.UpdateIDs[i]];
                                if (null != mi)
                                {
                                    mi.RealTime = Time.realtimeSinceStartup - LOADSCENE_TIME;
                                    if (null != mv)
                                    {
                                        mv.OnUpdateMail(castMsg.Mode, castMsg.UpdateIDs[i], mi);
                                    }
                                }
                            }

                            // In 更新信息 mode the known mails are passed to OnUpdateMail a second
                            // time; any other mode ends with one call using ID 0 and a null mail.
                            if (castMsg.Mode == 邮件更新模式.更新信息)
                            {
                                for (int i = 0; i < castMsg.UpdateIDs.Length; ++i)
                                {
                                    MailInfo mi = smi[castMsg.UpdateIDs[i]];
                                    if (null != mi)
                                    {
                                        if (null != mv)
                                        {
                                            mv.OnUpdateMail(castMsg.Mode, castMsg.UpdateIDs[i], mi);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                mv.OnUpdateMail(castMsg.Mode, 0, null);
                            }
                        }

                        //更新主界面邮件数目
                        NoFightMainView.NoReadableCountMailCount = smi.NoReadableCount;

                        if (null != UISingleViewFadePanel<NoFightMainView>.Inst)
                        {
                            UISingleViewFadePanel<NoFightMainView>.Inst.OnUpdateMailCount();
                        }
                        handled = true;
                    }
                    return true;
                case 接收消息类型.写邮件结果:
                    {
                        S2C_WriteMailResult castMsg = msg as S2C_WriteMailResult;
                        if (null != UISingleViewFadePanel<MailView>.Inst)
                        {
                            UISingleViewFadePanel<MailView>.Inst.OnSendResult(castMsg.Sucessed);
                        }
                        handled = true;
                    }
                    return true;
                #endregion

                #region 排行
                case 接收消息类型.获取排行:
                    {
                        S2C_ResponsePageRanking castMsg = msg as S2C_ResponsePageRanking;
                        if (null != UISingleViewFadePanel<RankingView>.Inst)
                        {
                            // The same ranking page goes to both the ranking view and the arena
                            // view if either is open.
                            UISingleViewFadePanel<RankingView>.Inst.OnAlreadyPage(castMsg.Mode, castMsg.MyRank, castMsg.Page, castMsg.MaxPage);
                        }
                        if (null != UISingleViewFadePanel<ArenaMainView>.Inst)
                        {
                            UISingleViewFadePanel<ArenaMainView>.Inst.OnUpdateRankPage(castMsg.Mode, castMsg.MyRank, castMsg.Page, castMsg.MaxPage);
                        }
                    }
                    handled = true;
                    return true;
                #endregion

                #region 活动
                case 接收消息类型.获取活动列表:
                    if (null != UISingleViewFadePanel<NoFightMainView>.Inst)
                    {
                        UISingleViewFadePanel<NoFightMainView>.Inst.OnUpdateCanEnterActivity(ActivityView.CanEnterD2D(), ActivityView.CanRewardTimer());
                    }
                    if (null != UISingleViewFadePanel<ActivityView>.Inst)
                    {
                        UISingleViewFadePanel<ActivityView>.Inst.OnRefushUI();
                    }
                    else if (SharedActivityInfo.RecvListOpenView)
                    {
                        ActivityView av = SharedUIViewData.LoadUIViewRes<ActivityView>(界面类型.活动界面, null);
                        if (AutoSingleT<SharedGuideList>.Inst.ProcessType == GuideType.限时活动)
                        {
                            av.OnGuideToTimerTab();
                        }
                    }
                    handled = true;
                    return true;
                case 接收消息类型.获取活动信息:
                    {
                        ActivityView av = UISingleViewFadePanel<ActivityView>.Inst;
                        if (null != av)
                        {
                            S2C_ActivityInfo castMsg = msg as S2C_ActivityInfo;
                            ActivityInfo ai = AutoSingleT<SharedActivityInfo>.Inst[castMsg.id];
                            if (ai != null)
                            {
                                // Daily info updates only while the view shows the daily page,
                                // timed info only while it does not; anything else is dropped.
                                if (ai.Div == 活动类型.每日 && av.InD2DPage)
                                {
                                    av.OnUpdateD2DInfo(ai);
                                }
                                else if (ai.Div == 活动类型.限时 && !av.InD2DPage)
                                {
                                    av.OnUpdateTimerInfo(ai);
                                }
                            }
                        }
                    }
                    handled = true;
                    return true;
                #endregion

                #region VIP
                case 接收消息类型.更新VIP信息:
                    // The first VIP update after FisrtRecvVipInfo was set only clears the flag;
                    // later updates trigger the exp-change display.
                    if (!SharedVipInfo.FisrtRecvVipInfo)
                    {
                        SingletonMBT<NGUI2DRootPanel>.Inst.ReadyVipExpChanged();
                    }
                    else
                    {
                        SharedVipInfo.FisrtRecvVipInfo = false;
                    }

                    if (null != UISingleViewFadePanel<NoFightMainView>.Inst)
                    {
                        UISingleViewFadePanel<NoFightMainView>.Inst.OnUpdateFirstRechargeState();
                    }

                    if (null != UISingleViewFadePanel<VIPRechargeView>.Inst)
                    {
                        UISingleViewFadePanel<VIPRechargeView>.Inst.OnRefushUI();
                    }
                    handled = true;
                    return true;
                case 接收消息类型.信息查询:
                    // Uses the last queried player; if that player is in the scene and InRing is
                    // set the ring view opens, otherwise the attribute view opens in 查看其他玩家 mode.
                    OtherPlayerInfo lInfo = AutoSingleT<SharedPlayerInfo>.Inst.LastPlayerInfo;
                    if (null != lInfo)
                    {
                        Player lookingP = AutoSingleT<PlayerManager>.Inst.FindPlayer(lInfo.ID);
                        if (null != lookingP && null != lookingP.BaseInfo && lookingP.BaseInfo.InRing)
                        {
                            RingRoomView rrv = SharedUIViewData.LoadUIViewRes<RingRoomView>(界面类型.擂台界面, null);
                            rrv.SetSourceData(lInfo);
                        }
                        else
                        {
                            CharacterAttributeView cav = SharedUIViewData.LoadUIViewRes<CharacterAttributeView>(界面类型.人物属性界面, null);
                            cav.查看其他玩家 = true;
                        }
                    }
                    handled = true;
                    return true;
                #endregion

                #region 托管
                case 接收消息类型.托管:
                    {
                        S2C_LocalPlayerHosting castMsg = msg as S2C_LocalPlayerHosting;
                        IActor ac = CharaActorManager.FindActor(castMsg.ActorID);
                        // Hosting state applies only to player actors; other actor types and
                        // unknown IDs are ignored.
                        if (null != ac && ac is Player)
                        {
                            (ac as Player).InAutoFight = castMsg.IsStart;
                        }
                    }
                    handled = true;
                    return true;
                #endregion

                #region 线路
                case 接收消息类型.线路列表:
                    {
                        S2C_LineList castMsg = msg as S2C_LineList;
                        if (null != ChangeLineListDialog.Inst)
                        {
                            ChangeLineListDialog.Inst.OnUpdateList(castMsg.maxNum, castMsg.infos);
                        }
                    }
                    handled = true;
                    return true;
                #endregion

                #region 怪物个性
                case 接收消息类型.怪物换外形:
                    {
                        S2C_CharaChangeModel castMsg = msg as S2C_CharaChangeModel;
                        IActor monster = CharaActorManager.FindActor(castMsg.actorID);
                        if (null != monster)
                        {
                            // The actor switches to the given enemy ID; an unknown actor ID is
                            // ignored.
                            monster.DoChangeEnemy(castMsg.enemyID);
                        }
                    }
                    handled = true;
                    return true;
                case 接收消息类型.怪物喊话:
                    handled = true;
                    return true;
                #endregion

                #region 攻击反馈
                case 接收消息类型.攻击反馈:
                    S2C_LocalPlayerAttackResult castMsg0 = msg as S2C_LocalPlayerAttackResult;
                    // The code and success flag go to the local player's current skill.
                    LocalPlayer.Inst.OnNowSkillResult(castMsg0.Code, castMsg0.Successed);
                    handled = true;
                    return true;
                #endregion

                #region 场景
                case 接收消息类型.场景加载完毕:
                    {
                        S2C_SceneReady castMsg = msg as S2C_SceneReady;
                        if (null != UISingleViewFadePanel<FightingMainView>.Inst)
                        {
                            // The scene-ready timer starts only if the fight view is already open.
                            UISingleViewFadePanel<FightingMainView>.Inst.OnStartTimer(castMsg.Timer);
                        }
                    }
                    handled = true;
                    return true;
                #endregion

                #region 新手引导系统
                case 接收消息类型.更新在线礼包:
                    {
                        S2C_UpdateOnlineGift castMsg = msg as S2C_UpdateOnlineGift;
                        NoFightMainView.OnUpdateOnlineGift(castMsg.giftID, castMsg.Delay);
                    }
                    handled = true;
                    return true;
                #endregion

                #region 离线活动系统
                case 接收消息类型.更新活跃度:
                    {
                        // The shared daily badge is the OR of both reward checks, so it stays lit
                        // while either kind of reward can be claimed.
                        bool vitTips = Assets.Script.UIView.Activity.Day2DayView.CanRewardVitGifts();

                        bool canRewardTips = vitTips | Assets.Script.UIView.Activity.Day2DayView.CanRewardLoginGifts();
                        if (null != UISingleViewFadePanel<Assets.Script.UIView.Activity.Day2DayView>.Inst)
                        {
                            UISingleViewFadePanel<Assets.Script.UIView.Activity.Day2DayView>.Inst.OnUpdateVitality();
                            UISingleViewFadePanel<Assets.Script.UIView.Activity.Day2DayView>.Inst.OnUpdateCanRewardVitIcons(vitTips);
                        }

                        if (null != UISingleViewFadePanel<NoFightMainView>.Inst)
                        {
                            UISingleViewFadePanel<NoFightMainView>.Inst.OnUpdateCanRewardD2D(canRewardTips);
                        }
                    }
                    handled = true;
                    return true;
                case 接收消息类型.连续登陆信息:
                    {
                        bool loginTips = Assets.Script.UIView.Activity.Day2DayView.CanRewardLoginGifts();

                        // Mirrors the vitality handler with the login check as the primary value.
                        bool canRewardTips = loginTips | Assets.Script.UIView.Activity.Day2DayView.CanRewardVitGifts();
                        if (null != UISingleViewFadePanel<Assets.Script.UIView.Activity.Day2DayView>.Inst)
                        {
                            UISingleViewFadePanel<Assets.Script.UIView.Activity.Day2DayView>.Inst.OnUpdateD2DLogin();
                            UISingleViewFadePanel<Assets.Script.UIView.Activity.Day2DayView>.Inst.OnUpdateCanRewardLoginIcons(loginTips);
                        }

                        if (null != UISingleViewFadePanel<NoFightMainView>.Inst)
                        {
                            UISingleViewFadePanel<NoFightMainView>.Inst.OnUpdateCanRewardD2D(canRewardTips);
                        }
                    }
                    handled = true;
                    return true;
                #endregion

                #region 任务系统
                case 接收消息类型.刷新任务信息:
                    {
                        S2C_UpdateTaskList castMsg = msg as S2C_UpdateTaskList;
                        // Completion state is updated before the task badge refreshes, and the
                        // condition intros are queued afterwards.
                        SharedTaskInfo.UpdateCompleteComps(castMsg.changeConds);

                        if (null != UISingleViewFadePanel<NoFightMainView>.Inst)
                        {
                            UISingleViewFadePanel<NoFightMainView>.Inst.OnUpdateCanRewardTask();
                        }

                        SharedTaskInfo.AddTaskCondsIntro(castMsg.changeConds);
                    }
                    handled = true;
                    return true;
                #endregion

                #region 活动系统
                case 接收消息类型.无尽挑战波数:
                case 接收消息类型.无尽挑战结算:
                case 接收消息类型.天降财神结算:
                    {
                        // Only the wave message updates the wave counter; all three messages
                        // refresh an open activity ending view.
                        if (msg.MessageID == (ushort)接收消息类型.无尽挑战波数 && null != UISingleViewFadePanel<FightingMainView>.Inst)
                        {
                            UISingleViewFadePanel<FightingMainView>.Inst.OnUpdateWave(AutoSingleT<SharedActivityInfo>.Inst.ForeverWave);
                        }

                        if (null != UISingleViewFadePanel<ActivityCSEndingView>.Inst)
                        {
                            UISingleViewFadePanel<ActivityCSEndingView>.Inst.OnRefushUI();
                        }
                    }
                    handled = true;
                    return true;
                #endregion

                #region 新手引导
                case 接收消息类型.新手引导步骤:
                    handled = true;
                    return true;
                #endregion

                #region 充值信息
                case 接收消息类型.订单流水号:
                    {
                        S2C_GetPayOrderNumber castMsg = msg as S2C_GetPayOrderNumber;
                        // The SDK gets the pending item index plus one and the other pending
                        // values; a negative result shows an error with that code.
                        int result = PlatformSDKInterface.SDKUniPayAsyn(castMsg.sid,
                                                                        VIPRechargeItem.WaitPayOrderNumberIndex + 1,
                                                                        VIPRechargeItem.WaitPayOrderNumberGoldCount.ToString() + SharedShowStrings.个元宝,
                                                                        VIPRechargeItem.WaitPayOrderNumberNeedMoney,
                                                                        1,
                                                                        SingletonT<SharedServerList>.Inst.Selected.serverId,
                                                                        SingletonT<SharedServerList>.Inst.Selected.serverName,
                                                                        LocalPlayer.Inst.ActorID,
                                                                        LocalPlayer.Inst.ActorName,
                                                                        AutoSingleT<SharedVipInfo>.Inst.VipLv,
                                                                        LocalPlayer.Inst.Lvl);
                        if (result < 0)
                        {
                            PopupDialogView.Popup(弹框类型.错误提示, "输入参数错误！无法提交购买请求。错误码：" + result.ToString());
                        }

                        // The pending order values are reset whatever the SDK result.
                        VIPRechargeItem.WaitPayOrderNumberIndex = -1;
                        VIPRechargeItem.WaitPayOrderNumberNeedMoney = 0;
                        VIPRechargeItem.WaitPayOrderNumberGoldCount = 0;
                    }
                    handled = true;
                    return true;
                #endregion

                #region 新手引导上下箭头指引
                case 接收消息类型.引导提示ID:
                    {
                        if (null != UISingleViewFadePanel<NoFightMainView>.Inst)
                        {
                            UISingleViewFadePanel<NoFightMainView>.Inst.OnUpdateGuideBtn();
                        }
                    }
                    handled = true;
                    return true;
                #endregion

                #region 离线经验
                case 接收消息类型.离线经验信息:
                    handled = true;
                    return true;
                #endregion

                #region 擂台
                case 接收消息类型.自己摆擂成功:
                    {
                        // Own ring set up: the ring view binds the local player, InRing is set and
                        // the settings dialog closes; cancelling reverses the flag and closes
                        // both.
                        RingRoomView rrv = SharedUIViewData.LoadUIViewRes<RingRoomView>(界面类型.擂台界面, null);
                        rrv.BindPlayer(LocalPlayer.Inst);
                        LocalPlayer.Inst.BaseInfo.InRing = true;
                        if (null != RingSettingDialog.Inst)
                        {
                            RingSettingDialog.Inst.OnClose();
                        }
                    }
                    handled = true;
                    return true;
                case 接收消息类型.自己取消摆擂:
                    {
                        if (null != UISingleViewFadePanel<RingRoomView>.Inst)
                        {
                            UISingleViewFadePanel<RingRoomView>.Inst.OnClose();
                        }
                        LocalPlayer.Inst.BaseInfo.InRing = false;
                        if (null != RingSettingDialog.Inst)
                        {
                            RingSettingDialog.Inst.OnClose();
                        }
                    }
                    handled = true;
                    return true;
                #endregion
            }

            return false;
        }

        /// <summary>
        /// Deletion is deferred to DoWaitHideWeaponDelete so the disappear effect can finish first.
        /// </summary>
        public void OnHWDisappeared(HWDisappearEvent e)
        {
            StartCoroutine(DoWaitHideWeaponDelete(e.hwId));
        }
        #endregion

        #region 场景事件
        public void OnBossDeath()
        {
            StartCoroutine(DoBossDeath());
        }
        /// <summary>
        /// Slow motion at time scale 0.5 for two seconds of scaled time, about four real seconds,
        /// followed by a ramp back to 1.
        /// </summary>
        IEnumerator DoBossDeath()
        {
            float timer = 2f;
            Time.timeScale = 0.5f;
            while (timer > 0f)
            {
                yield return 0;
                // Time.deltaTime is already scaled, so the timer counts game time: at 60 frames a
                // second each step removes about 0.0083.
                timer -= Time.deltaTime;
            }

            // Each frame adds the scaled frame time to the scale, so going from 0.5 to 1 takes
            // half a second of scaled time and speeds up as the scale grows.
            while (Time.timeScale < 1f)
            {
                yield return 0;
                Time.timeScale += Time.deltaTime;
            }

            // The scale is set to exactly 1 because the last step can overshoot it.
            Time.timeScale = 1f;
        }
        #endregion
    }
}
