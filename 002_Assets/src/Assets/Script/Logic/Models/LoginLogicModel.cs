/*
 * Drives the pre-game flow as a state machine over 状态类型. Each ChangeState call closes the login,
 * server-list and character-creation views as needed and stores the new state, then OnChangeState
 * opens the matching view. For 场景 it instead hands the UI root to a new InSceneLogicModel and
 * destroys this object. Startup runs AwakeImpl, which registers the static instance and resets the
 * local player and shared caches; once resources are found, DoStartLogin enters 返回类型. Server
 * replies come through HandleLoginedImpl, which moves 登陆 to 选服, and HandleMsgImpl, which handles
 * the character list, fills LocalPlayer from the scene-change message and then enters 场景.
 */
using UnityEngine;
using Assets.Script.Network.Messages;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Login;
using Assets.Script.UIView.Intro;
using Assets.Script.Objects.Characters;
using Assets.Script.UIView.Main;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.TcpIP;
using Assets.Script.Tools;
using Assets.Script.Effect;
using Assets.Script.Objects;
using Assets.Script.Text;
using Assets.Script.Shared;
using Assets.Script.UIView.Popup;

namespace Assets.Script.Logic.Models
{
    /// <summary>
    /// 游戏登陆逻辑
    /// </summary>
    public class LoginLogicModel : LogicModel
    {
        /// <summary>
        /// max is the sentinel for no state yet; mState starts there, so the first ChangeState
        /// never returns early and always runs OnChangeState.
        /// </summary>
        public enum 状态类型
        {
            登陆,
            选服,
            建角,
            场景,
            离开,
            max,
        }

        /// <summary>
        /// State that DoStartLogin enters; it is public, defaults to 登陆 and is read only in
        /// DoStartLogin.
        /// </summary>
        public 状态类型 返回类型 = 状态类型.登陆;

        /// <summary>
        /// Set in AwakeImpl and reset to null in DestroydImpl, so Inst is null before awake and
        /// after this object is destroyed.
        /// </summary>
        static LoginLogicModel mInstance = null;
        public static LoginLogicModel Inst
        {
            get { return LoginLogicModel.mInstance; }
        }

        状态类型 mState = 状态类型.max;
        /// <summary>
        /// Scene type copied from the last 切换场景 message; it stays max until one arrives, and
        /// OnChangeState hands it to the new InSceneLogicModel.
        /// </summary>
        场景类型 mLastToSceneType = 场景类型.max;

        public 状态类型 NowState
        {
            get { return mState; }
        }

        /// <summary>
        /// Registers the instance first so Inst is usable for the rest of startup, then returns the
        /// local player to its login state and clears cached popup, offline-experience,
        /// message-button and new-item data, so nothing cached carries into this login.
        /// </summary>
        protected override bool AwakeImpl()
        {
            mInstance = this;
            if (null != LocalPlayer.Inst)
                LocalPlayer.Inst.DoDestroy();

            LocalPlayer.Inst.BackToLogin();

            ClearSharedData();

            return true;
        }

        void ClearSharedData()
        {
            PopupDialogView.ClearWaitDialogs();
            AutoSingleT<SharedOfflineExpInfo>.Inst.Clear();
            AutoSingleT<SharedMessageBtns>.Inst.Clear();
            AutoSingleT<SharedItemBag>.Inst.ClearNewItem();
        }

        /// <summary>
        /// Login startup waits for resource lookup to finish and begins from this callback.
        /// </summary>
        protected override void OnResFinderLoadOvered()
        {
            DoStartLogin();
        }

        /// <summary>
        /// Takes the packet queue only if none is set and loads the root view only when no
        /// NGUI2DRootPanel exists, so a second call does not duplicate them. It ends with
        /// ChangeState(返回类型), which does nothing if that state is already current.
        /// </summary>
        public void DoStartLogin()
        {
            if (null == mNetPacket)
                mNetPacket = TcpIPPacketQueue.Inst;
            SharedVipInfo.FisrtRecvVipInfo = true;
            if (null == SingletonMBT<NGUI2DRootPanel>.Inst)
                SharedUIViewData.LoadRootView(transform);
            PlayMusic();
            // Cleared here; the 切换场景 handler sets it back to true before leaving for the scene.
            Loading = false;
            ChangeState(返回类型);
        }

        public void PlayMusic()
        {
            MusicController.CreateMusic(1);
        }


        protected override void DestroydImpl()
        {
            mInstance = null;
        }

        /// <summary>
        /// Returns true on every path; when t equals the current state, no view is closed or
        /// reopened.
        /// </summary>
        public bool ChangeState(状态类型 t)
        {
            if (mState == t)
                return true;

            // The login view is closed unless its 更新流程 flag is set, and the flag is reset either
            // way, so it spares the view for one transition only.
            if (null != UISingleViewFadePanel<LoginUIView>.Inst)
            {
                if (!UISingleViewFadePanel<LoginUIView>.Inst.更新流程)
                    UISingleViewFadePanel<LoginUIView>.Inst.OnClose();
                UISingleViewFadePanel<LoginUIView>.Inst.更新流程 = false;
            }
            // The server list and character creation views stay open when entering 场景; the nested
            // ChangeState(离开) issued from OnChangeState then closes them, because 离开 is not 场景.
            if (null != UISingleViewFadePanel<ServerListUIView>.Inst && t != 状态类型.场景)
            {
                UISingleViewFadePanel<ServerListUIView>.Inst.OnClose();
            }
            if (null != UISingleViewFadePanel<CreateCharaUIView>.Inst && t != 状态类型.场景)
            {
                UISingleViewFadePanel<CreateCharaUIView>.Inst.OnClose();
            }

            // The state is stored before OnChangeState so that the handler, and any ChangeState it
            // calls, sees the new value.
            mState = t;

            OnChangeState();
            return true;
        }


        /// <summary>
        /// 离开 and max have no case, so switching to them only closes views in ChangeState.
        /// </summary>
        void OnChangeState()
        {
            switch (mState)
            {
                case 状态类型.登陆:
                    LocalPlayer.Inst.BackToLogin();
                    SharedUIViewData.LoadUIViewRes<LoginUIView>(界面类型.登陆游戏界面);
                    PlatformSDKInterface.BackToLogin();
                    // The intro panel is added only when the root panel has none among its
                    // children, so repeated returns to 登陆 keep a single one.
                    IntroRootTemplate introTemplate = SingletonMBT<NGUI2DRootPanel>.Inst.GetComponentInChildren<IntroRootTemplate>();
                    if (null == introTemplate)
                        SingletonMBT<NGUI2DRootPanel>.Inst.IntroRoot = SharedUIViewData.AddIntroPanel();
                    OnClearSharedData();
                    break;
                case 状态类型.选服:
                    SharedUIViewData.LoadUIViewRes<ServerListUIView>(界面类型.服务器选择界面);
                    // The login-server connection is closed once the server list opens;
                    // OnCreateChara connects to the selected game server if no connection is open.
                    AutoSingleT<TcpIPNetwork>.Inst.Close();
                    break;
                case 状态类型.建角:
                    LocalPlayer.Inst.GoToCreateChara();
                    SharedUIViewData.LoadUIViewRes<CreateCharaUIView>(界面类型.创建角色界面);
                    break;

                case 状态类型.场景:
                    {
                        // Order matters here: the new InSceneLogicModel gets the scene type, the
                        // root panel is reparented under it so it is not destroyed along with this
                        // object, the state moves to 离开, and only then is this object destroyed.
                        GameObject newobj = new GameObject("InSceneLogicModel");
                        InSceneLogicModel ilm = newobj.AddComponent<InSceneLogicModel>();
                        ilm.SceneType = mLastToSceneType;
                        IntroRootTemplate template = SingletonMBT<NGUI2DRootPanel>.Inst.GetComponentInChildren<IntroRootTemplate>();
                        if (null == template)
                            SingletonMBT<NGUI2DRootPanel>.Inst.IntroRoot = SharedUIViewData.AddIntroPanel();
                        SingletonMBT<NGUI2DRootPanel>.Inst.transform.parent = newobj.transform;
                        ChangeState(状态类型.离开);
                        GameObject.Destroy(gameObject);
                        break;
                    }
            }
        }

        void OnClearSharedData()
        {
            AutoSingleT<SharedGuideList>.Inst.ClearGuideList();
        }

        /// <summary>
        /// Connects to the login server from SharedGlobalParams before sending, so a new connection
        /// is requested on every attempt.
        /// </summary>
        public void OnRegister(string n, string p)
        {
            AutoSingleT<TcpIPNetwork>.Inst.ConnectLoginServer(SharedGlobalParams.LoginHost, SharedGlobalParams.LoginPort);
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_Register>.Create(n, p));
        }

        /// <summary>
        /// Same steps as OnRegister with a login request; the S2C_LoginOrRegister reply reaches
        /// HandleLoginedImpl.
        /// </summary>
        public void OnLogin(string n, string p)
        {
            AutoSingleT<TcpIPNetwork>.Inst.ConnectLoginServer(SharedGlobalParams.LoginHost, SharedGlobalParams.LoginPort);
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_Login>.Create(n, p));
        }

        /// <summary>
        /// Connects to the server selected in SharedServerList only when no connection is open. If
        /// that connect fails, it shows an error popup and returns without sending; the job enum is
        /// sent as its int value.
        /// </summary>
        public void OnCreateChara(string name, 职业类型 j, CharaLoginInfo i)
        {
            if (!AutoSingleT<TcpIPNetwork>.Inst.Connected)
                if (!AutoSingleT<TcpIPNetwork>.Inst.ConnectGameServer(SingletonT<SharedServerList>.Inst.Selected.serverIp, SingletonT<SharedServerList>.Inst.Selected.serverPort))
                {
                    PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.连接游戏服务器失败);
                    return;
                }

            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_CreateChara>.Create(name, (int)j, i, 0));
        }

        /// <summary>
        /// Runs the base handler first and returns its result; the rest applies only in 登陆. With
        /// the register dialog open, its values go to both SharedUserConfig and SharedLoginGameKeys
        /// and the dialog fades out. Otherwise only SharedUserConfig gets the login view's values,
        /// and nothing is saved if neither view exists. 选服 follows in both cases.
        /// </summary>
        protected override bool HandleLoginedImpl(S2C_LoginOrRegister msg)
        {
            bool flag = base.HandleLoginedImpl(msg);
            if (状态类型.登陆 == mState)
            {
                RegisterPopupDialog rpd = RegisterPopupDialog.Inst;
                if (null != rpd)
                {
                    AutoSingleT<SharedUserConfig>.Inst["account"] = rpd.账号输入框.value;
                    AutoSingleT<SharedUserConfig>.Inst["password"] = rpd.密码输入框.value;

                    SingletonT<SharedLoginGameKeys>.Inst.Account = rpd.账号输入框.value;
                    SingletonT<SharedLoginGameKeys>.Inst.Password = rpd.密码输入框.value;

                    rpd.FadeOut();
                }
                else
                {
                    LoginUIView luiv = UISingleViewFadePanel<LoginUIView>.Inst;
                    if (null != luiv)
                    {
                        AutoSingleT<SharedUserConfig>.Inst["account"] = luiv.账号输入框.value;
                        AutoSingleT<SharedUserConfig>.Inst["password"] = luiv.密码输入框.value;
                    }
                }
                ChangeState(状态类型.选服);
            }

            return flag;
        }
        void OnChangeToInScene(int sceneID, int lineID)
        {
            ChangeState(状态类型.场景);
        }

        /// <summary>
        /// Every recognised ID sets handled and returns true; an unrecognised ID returns false and
        /// leaves both flags untouched.
        /// </summary>
        protected override bool HandleMsgImpl(IS2C_Msg msg, ref bool handled, ref bool breaked)
        {
            switch ((接收消息类型)msg.MessageID)
            {
                case 接收消息类型.角色列表:
                    S2C_CharacterList msg2 = msg as S2C_CharacterList;
                    // A null list leads to 建角 after the server list is saved. Otherwise only the
                    // first character is used: its id, name, job and level become
                    // LocalPlayer.BaseInfo, and the enter-game request goes out at once with an
                    // empty md5 key.
                    if (null == msg2.CharaList)
                    {
                        ChangeState(状态类型.建角);
                        SingletonT<SharedServerList>.Inst.SaveServerInfos();
                    }
                    else
                    {
                        BaseCharacterInfo info = new BaseCharacterInfo();
                        CharaInfoBase cInfo = msg2.CharaList[0];
                        info.actorId = cInfo.actorID;
                        info.Name = cInfo.name;
                        info.Job = cInfo.job;
                        info.Lv = cInfo.lv;

                        LocalPlayer.Inst.BaseInfo = info;
                        string md5key = string.Empty;

                        AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_EnterGame>.Create(info.actorId, (int)场景进入方式.角色登录,
                             SingletonT<SharedLoginGameKeys>.Inst.LoginInfo, 0, md5key));
                    }
                    handled = true;
                    return true;

                // Copies position, HP, death, flying, line, instance and timer data into
                // LocalPlayer and records the scene type for InSceneLogicModel. It drops the
                // character and server lists before ChangeState(场景), which destroys this object;
                // unlike the other cases it also sets breaked.
                case 接收消息类型.切换场景:
                    {
                        S2C_ChangeScene msg3 = msg as S2C_ChangeScene;
                        Loading = true;
                        SingletonT<SharedServerList>.Inst.SaveServerInfos();
                        LocalPlayer lp = LocalPlayer.Inst;
                        lp.InSceneID = msg3.InSceneID;
                        lp.InCopySceneID = msg3.InInstID;
                        lp.SetCopySceneTimer(msg3.Timer, 0);
                        lp.InLineID = msg3.InLineID;
                        lp.BaseInfo.X = msg3.PosX;
                        lp.BaseInfo.Y = msg3.PosY;
                        lp.BaseInfo.HP = msg3.HP;
                        lp.BaseInfo.MaxHP = msg3.MaxHP;
                        lp.BaseInfo.Death = msg3.Death;
                        lp.BaseInfo.Flying = msg3.Flying;
                        lp.OfflineWorksTime = msg3.OfflineWorksTime;
                        mLastToSceneType = msg3.SceneType;
                        if (null != SingletonT<SharedLoginCharaList>.Inst)
                            SingletonT<SharedLoginCharaList>.Inst.DestoryT();
                        if (null != SingletonT<SharedServerList>.Inst)
                            SingletonT<SharedServerList>.Inst.ClearList();
                        ChangeState(状态类型.场景);
                        handled = true;
                        breaked = true;
                        return true;
                    }
                // An entry whose actorId matches the local player replaces its BaseInfo and turns
                // off auto-fight. Any other entry becomes a player when EnemyID is 0 or a monster
                // otherwise, and takes the buff list at the same index. For 开始修炼, each non-local
                // Player is also marked InOfflineWorks.
                case 接收消息类型.进入场景:
                case 接收消息类型.开始修炼:
                    {
                        S2C_CharacterEnterScene msg4 = msg as S2C_CharacterEnterScene;

                        LocalPlayer lp = LocalPlayer.Inst;
                        if (null != msg4.Players)
                            for (int i = 0; i < msg4.Players.Length; i++)
                            {
                                BaseCharacterInfo chara = msg4.Players[i];
                                CharacterActor character = null;
                                if (chara.actorId == lp.BaseInfo.actorId)
                                {
                                    lp.BaseInfo = chara;
                                    character = lp;
                                    lp.InAutoFight = false;
                                    AutoSingleT<SharedUserConfig>.Inst.InitSoundConfig();
                                    PlatformSDKInterface.SDKSaveRoleInfo();
                                }
                                else
                                {
                                    if (chara.EnemyID == 0)
                                        character = AutoSingleT<PlayerManager>.Inst.NewPlayer(chara.actorId, chara, false);
                                    else
                                        character = AutoSingleT<MonsterManager>.Inst.NewMonster(chara.actorId, chara, false);
                                    character.EnterBuffers = msg4.Buffs[i];
                                }
                                if (character != null)
                                {
                                    character.UpdateWeaponEffect();
                                }
                                if (msg.MessageID == (int)接收消息类型.开始修炼 && character is Player && !(character is LocalPlayer))
                                {
                                    (character as Player).InOfflineWorks = true;
                                    Debug.Log("[" + character.ActorName + "]进入修炼状态!!!");
                                }
                            }
                        handled = true;
                        return true;
                    }
                // The leaver is looked up only to clear InOfflineWorks on a non-local player for
                // 取消修炼. Removal from the intro text manager and from both the player and monster
                // managers is called for the id whether or not a player was found.
                case 接收消息类型.离开场景:
                case 接收消息类型.取消修炼:
                    S2C_CharacterLeaveScene msg5 = msg as S2C_CharacterLeaveScene;
                    Player leaver = null;
                    if (msg5.actorId == LocalPlayer.Inst.ActorID)
                    {
                        leaver = LocalPlayer.Inst;
                    }
                    else
                    {
                        leaver = AutoSingleT<PlayerManager>.Inst.FindPlayer(msg5.actorId);
                    }
                    AutoSingleT<IntroTextManager>.Inst.RemoveColbber(msg5.actorId);
                    if (msg.MessageID == (int)接收消息类型.取消修炼
                        && leaver != null
                        && leaver != LocalPlayer.Inst)
                    {
                        leaver.InOfflineWorks = false;
                        Debug.Log("[" + leaver.ActorName + "]离开修炼状态!!!");
                    }

                    AutoSingleT<PlayerManager>.Inst.RemovePlayer(msg5.actorId);
                    AutoSingleT<MonsterManager>.Inst.RemoveMonster(msg5.actorId);
                    handled = true;
                    return true;

                // This case and the next replace the local player's consume and combat info with
                // the objects carried by the message.
                case 接收消息类型.更新消耗性数值:
                    S2C_UpdatePlayerConsumeInfo consumeInfoMsg = msg as S2C_UpdatePlayerConsumeInfo;
                    LocalPlayer.Inst.ConsumeInfo = consumeInfoMsg.ConsumeInfo;
                    handled = true;
                    return true;

                case 接收消息类型.更新战斗属性:
                    S2C_UpdatePlayerCombatInfo combatInfoMsg = msg as S2C_UpdatePlayerCombatInfo;
                    LocalPlayer.Inst.CombatInfo = combatInfoMsg.CombatInfo;
                    handled = true;
                    return true;

                case 接收消息类型.更新在线礼包:
                    S2C_UpdateOnlineGift UpdateOnlineGiftMsg = msg as S2C_UpdateOnlineGift;
                    NoFightMainView.OnUpdateOnlineGift(UpdateOnlineGiftMsg.giftID, UpdateOnlineGiftMsg.Delay);
                    handled = true;
                    return true;

                case 接收消息类型.更新道具CD:
                    S2C_UpdateItemCD UpdateItemCDMsg = msg as S2C_UpdateItemCD;
                    AutoSingleT<SharedItemBag>.Inst.SetItemCDs(UpdateItemCDMsg.cds, 0);
                    handled = true;
                    return true;

                // These IDs are marked handled with no further action in this model.
                case 接收消息类型.刷新赌博商店:
                case 接收消息类型.商城可领取物品:
                case 接收消息类型.刷新商城物品:
                case 接收消息类型.更新物品格子:
                case 接收消息类型.删除物品:
                case 接收消息类型.更新竞技场:
                case 接收消息类型.竞技场报名:
                case 接收消息类型.竞技荣誉结算:
                case 接收消息类型.竞技场倒计时:
                case 接收消息类型.竞技场记录信息:
                case 接收消息类型.好友列表:
                case 接收消息类型.申请好友:
                case 接收消息类型.刷新背包:
                case 接收消息类型.刷新任务信息:
                case 接收消息类型.更新技能信息:
                case 接收消息类型.副本进度信息:
                case 接收消息类型.更新VIP信息:
                case 接收消息类型.邮件列表:
                case 接收消息类型.更新活跃度:
                case 接收消息类型.连续登陆信息:
                    handled = true;
                    return true;
                case 接收消息类型.引导提示ID:
                    handled = true;
                    return true;
                case 接收消息类型.离线经验信息:
                    handled = true;
                    return true;
            }

            return false;
        }

    }
}
