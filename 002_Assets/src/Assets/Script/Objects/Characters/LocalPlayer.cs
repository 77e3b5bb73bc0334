/*
 * Keeps one lazily created instance of the player this client controls, tracks which phase it is
 * in (login, character creation, loading or in scene), and holds per-copy-scene hit counters and
 * timers. BuildController rebuilds the visible character from the model and role tables, adding
 * camera, collision capsule, ground shadow, trigger box and header view, then replays buff
 * effects. The input handlers send move, jump and attack messages over TcpIPNetwork when asked to,
 * and update local state. An attack or skill records a start position and a waiting flag, which
 * OnNowSkillResult uses to undo a rejected skill and to hand queued fight events on. The
 * attribute-change hooks work out a numeric delta and report each non-zero one to the intro text
 * manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Assets.Script.UIHlp;
using Assets.Script.Loader;
using Assets.Script.Network.Messages;
using Assets.Script.UIView;
using Assets.Script.UIView.Chara;
using Assets.Script.UIView.Intro;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.Task;
using Assets.Script.UIView.VIP;
using Assets.Script.Network.TcpIP;
using Assets.Script.Tools;
using Assets.Script.Events;
using Assets.Script.Controllers;
using Assets.Script.Effects;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.U3DGUI;
using Assets.Script.Logic.Models;
using Assets.Script.Text;
using Assets.Script.Objects;
using Assets.Script.Shared;
using Assets.Script.UIView.Activity;
using SceneType = Assets.Script.LuaSupport.LuaDataTable.场景类型;

namespace Assets.Script.Objects.Characters
{
    //本地玩家，单例
    public class LocalPlayer : Player
    {
        /// <summary>
        /// Phase of the local player. mState starts at inLogin and is set only by EnterScene,
        /// Loading, BackToLogin and GoToCreateChara, none of which checks the current phase first.
        /// </summary>
        public enum State
        {
            inLogin = 0, inCreateChara = 1, inLoading = 2, inScene = 3,  
        }

        /// <summary>
        /// Backing field for the singleton. DoDestroy sets it back to null, so the next read of
        /// Inst builds a fresh player whose state is inLogin again.
        /// </summary>
        static LocalPlayer mInst = null;
        public static LocalPlayer Inst 
        {
            // The instance is created on the first read rather than at type load.
            get { if (mInst == null) { mInst = new LocalPlayer(); } return mInst; }
        }

        public static bool ForeverAutoChangedScene = false; //无限火力自动切换场景，先用这个临时解决

        public static int hwID;

        //部分服务器数据
        int mOfflineWorksTime;  //后台工作时间
        public int OfflineWorksTime{ get { return mOfflineWorksTime; } set { mOfflineWorksTime = value; }}
        /// <summary>
        /// Starts at -1 until the server data assigns a map.
        /// </summary>
        int mInSceneID = -1; //当前地图ID
        public int InSceneID { get { return mInSceneID; } set { mInSceneID = value; } }
        int mInCopySceneID = -1; //当前副本地图ID
        public int InCopySceneID
        {
            get { return mInCopySceneID; }
            set
            {
                // Only a real change of copy scene resets the hit counters and the combo display
                // cursor. For example, going from -1 to 5 resets them, while assigning 5 again
                // while already at 5 keeps them.
                if (mInCopySceneID != value)
                {
                    mBeAttackNum = 0;
                    mBeClobberNum = 0;
                    mNowShowingClobberNum = 1;
                    mMaxClobberNum = 0;
                }

                mInCopySceneID = value;
            }
        }
        float mCopySceneLifeTimer = 0.0f;   //副本怪物全部死亡后 退出副本倒计时计数
        public float CopySceneLifeTimer { get { return mCopySceneLifeTimer; } set { mCopySceneLifeTimer = value; } }

        float mCopySceneBossTimer = 0.0f;   //副本怪物全部死亡前 刷新Boss倒计时计数
        public float CopySceneBossTimer { get { return mCopySceneBossTimer; } set { mCopySceneBossTimer = value; } }

        /// <summary>
        /// Sets both copy-scene countdowns in one call. The first argument goes to the life timer
        /// and the second to the boss timer.
        /// </summary>
        public void SetCopySceneTimer(float t1, float t2)
        {
            mCopySceneLifeTimer = t1;
            mCopySceneBossTimer = t2;
        }

        int mInLineID = 0;  //当前线路，服务器从0开始
        public int InLineID { get { return mInLineID; } set { mInLineID = value; } }

        State mState = State.inLogin;   //内部状态
        public bool InLoginState { get { return mState == State.inLogin; } }
        public bool InCreateChara { get { return mState == State.inCreateChara; } }
        public bool InSceneState { get { return mState == State.inScene; } } //this template just for enter one time
        /// <summary>
        /// Reading this property has a side effect. When BaseInfo.InRing is true it pops an error
        /// dialog before returning true, so each read while in that state shows another dialog.
        /// Read it only where that popup is wanted.
        /// </summary>
        public bool InRingState
        {
            get
            {
                if (BaseInfo.InRing)
                {
                    PopupDialogView.Popup(弹框类型.错误提示,
                        new object[] { SharedShowStrings.您当前正处于摆擂状态.ToString() + "，" + SharedShowStrings.不可进行此操作.ToString() + "！" });

                    return true;
                }

                return false;
            }
        }

        public override CharacterType CharaType
        {
            get { return CharacterType.LcoalPlayer; }
        }

        public override bool IsLocalPlayer	
        {
            get { return true;}
        }

        public void EnterScene()
        {
            mState = State.inScene;
        }

        public void Loading()
        {
            mState = State.inLoading;
        }

        public void BackToLogin()
        {
            mState = State.inLogin;
        }

        public void GoToCreateChara()
        {
            mState = State.inCreateChara;
        }

        /// <summary>
        /// Returns true without building anything when there is no scene model. It returns false
        /// when the model table has no entry for ModelID or the prefab fails to load, and in those
        /// cases the previous controller has already been destroyed by that point.
        /// </summary>
        public override bool BuildController()
        {
            //确认是否在场景中
            if (null == InSceneLogicModel.Inst)
                return true;

            //刷新玩家信息显示
            if (null != UISingleViewFadePanel<FightingMainView>.Inst)
                UISingleViewFadePanel<FightingMainView>.Inst.OnUpdatePlayersInfo();

            //销毁旧的角色
            Vector3 vFixedPos = BaseInfo.Pos;
            if (null != Controller)
            {
                // The old controller's local position is copied into BaseInfo.Pos and reused for
                // the new one, so a rebuild (for example from ChangeJob) keeps the character where
                // it stood.
                BaseInfo.Pos = vFixedPos = CtrlTrans.localPosition;
                DestoryController();
            }
            ModelLuaTable.ValDesc vDesc = ModelLuaTable.Inst[ModelID];
            if (null == vDesc)
            {
                return false;
            }

            //创建载入角色
            ModelResourceManager vRM = ModelResourceManager.FindManager();
            H2DLocalPlayerController vController = vRM.LoadCharaModel<H2DLocalPlayerController>(vDesc.PrefabModelName, ModelName,
                                    vDesc.Scale, this, false);
            if (null == vController)
            {
                return false;
            }

            Controller = vController.gameObject;

            // When the job/level pair is missing from the role table, the job is forced to 0 and
            // the level to 1, and the lookup is repeated with those values.
            RoleLuaTable.ValDesc rcd = RoleLuaTable.Inst[Job, Lvl];
            if (rcd == null)
            {
                UnityEngine.Debug.LogError("创建本地玩家失败, 未知的角色：" + Job + ", " + Lvl);
                BaseInfo.SetJob(0);
                BaseInfo.SetLv(1);
                rcd = RoleLuaTable.Inst[Job, Lvl];
            }
            Controller.AddComponent<H2DCameraController>();
            // This handler is removed again in OnDestoryImpl while the controller still exists.
            vController.OnControllerDestroy += OnControllerDestory;

            Controller.name = ActorName;

            var vPos = vFixedPos;
            CtrlTrans.localPosition = vPos;
            CtrlTrans.localScale = new Vector3(2, 2, 2);

            //挪动碰撞体
            CharacterController vCtrl = vController.GetComponent<CharacterController>();
            if (null == vCtrl)
            {
                vCtrl = Controller.AddComponent<CharacterController>();
            }

            // The capsule is sized from a quarter of the move box width and half its height. For
            // example, with MoveBoxSize (2, 4), half is (1, 2), so radius = 0.5 and height = 2.
            // The center is then raised by half the height, which puts the capsule's bottom at the
            // old center height.
            Vector2 half = rcd.MoveBoxSize / 2;
            vCtrl.radius = half.x / 2;
            vCtrl.height = half.y;
            vCtrl.center = new Vector3(vCtrl.center.x, vCtrl.center.y + vCtrl.height / 2 + 0.0001f, vCtrl.center.z);

            vController.生物移动碰撞宽度 = rcd.MoveBoxSize.x;

            //创建阴影
            U3DSprite usprite = U3DSprite.CreateSprite(UI图包类型.UI_主界面通用, "Shadow(107X40)", 10, CtrlTrans, 0, 0, 0);
            usprite.Pivot = U3DSprite.Pivot_Center;
            var vGroundShadow = usprite.gameObject.AddComponent<CharacterGroundShadow>();
            vGroundShadow.CacheTrans = vGroundShadow.transform;
            vGroundShadow.name = "Shadow";
            vGroundShadow.gameObject.isStatic = true;
            vGroundShadow.图片 = usprite;
            vGroundShadow.所属生物 = vController;
            vGroundShadow.CacheTrans.localPosition = new Vector3(0, 0, 1f);
            vGroundShadow.CacheTrans.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            vGroundShadow.CacheTrans.localRotation = SharedGlobalParams.IdentityQuat;

            //同步的属性
            vController.重力 = rcd.Gravity;
            // The server combat speed is preferred and converted from pixel units via
            // PixelUnit2U3D. The role-table speed is used only when there is no combat info.
            // 原始移动速度 keeps the chosen value as the baseline.
            if (CombatInfo != null)
            {
                vController.跑动速度 = (float)SharedGlobalParams.PixelUnit2U3D(CombatInfo.MoveSpeed);
            }
            else
            {
                vController.跑动速度 = rcd.MoveSpeed;
            }
            vController.原始移动速度 = vController.跑动速度;
            vController.跳跃高度 = rcd.JumpHeight;

            //大角色碰撞
            var vTPCollider = new GameObject("TPColloder");
            vTPCollider.transform.parent = CtrlTrans;
            vTPCollider.transform.localPosition = Vector3.zero;
            vTPCollider.transform.localScale = Vector3.one;
            vTPCollider.transform.localRotation = SharedGlobalParams.IdentityQuat;
            vTPCollider.layer = 12;
            var vBoxCollider = vTPCollider.AddComponent<BoxCollider>();
            vBoxCollider.isTrigger = true;
            vBoxCollider.center = Vector3.zero;
            // The two-argument Vector3 gives z = 0. With MoveBoxSize (2, 4) the box becomes (1,
            // 0.8, 0).
            vBoxCollider.size = new Vector3(rcd.MoveBoxSize.x * 0.5f, rcd.MoveBoxSize.y * 0.2f);
            var vRigidbody = vTPCollider.AddComponent<Rigidbody>();
            vRigidbody.useGravity = false;
            vRigidbody.constraints = RigidbodyConstraints.FreezeAll;

            //这玩意要在这儿创建，要不在外面没意义
            mHeaderView = CharacterHeaderView.Create(this);

            //检查Buff特效
            CheckEnterBuffers();

            return true;
        }

        /// <summary>
        /// In a 主城 scene the fight buff list is emptied, so none of its effects are recreated.
        /// Elsewhere, each fight buff without an effect gets a state effect plus floating text.
        /// Every entry of the normal buff list without an effect gets a state effect, but its
        /// floating text appears only in a 主城 scene.
        /// </summary>
        protected override void CheckEnterBuffers()
        {
            base.CheckEnterBuffers();

            if ((int)InSceneLogicModel.Inst.SceneType == (int)SceneType.主城)
            {
                mFightBufferList.Clear(); //爽快战斗清理战斗Buffer特效
            }
            else
            {
                foreach (var v in mFightBufferList.Values)
                {
                    // The per-entry copy is what the callback captures, so an effect delivered
                    // later is written back into that same buff entry.
                    var c = v;

                    if (null == c.effect)
                    {
                        c.effect = EffectEventFactory.Create(事件特效类型.获得状态特效, this, null, (e) => { c.effect = e; }, c.gid);
                        EffectEventFactory.Create(事件特效类型.获得状态冒字, this, null, null, c.gid);
                    }
                }
            }

            foreach (var v in mBufferList.Values)
            {
                var c = v;

                if (null == c.effect)
                {
                    c.effect = EffectEventFactory.Create(事件特效类型.获得状态特效, this, null, (e) => { c.effect = e; }, c.gid);
                    if ((int)InSceneLogicModel.Inst.SceneType == (int)SceneType.主城)
                        EffectEventFactory.Create(事件特效类型.获得状态冒字, this, null, null, c.gid);
                }
            }
        }

        /// <summary>
        /// Clears the current skill and the model ID before the base teardown, so a later
        /// BuildController starts from an unset model.
        /// </summary>
        public override bool DestoryController()
        {
            NowSkillID = -1;
            ModelID = -1;

            return base.DestoryController();
        }

        /// <summary>
        /// The controller component is fetched before the base call so its force-move value can be
        /// checked after the position is fixed.
        /// </summary>
        public override Vector3 DoForceFixedPos(Vector3 pos, double verticalSpeed, bool sendMsg)
        {
            //记录原有受击力数值
            var vOCtrller = Controller.GetComponent<H2DLocalPlayerController>();

            var vV = base.DoForceFixedPos(pos, verticalSpeed, sendMsg);
            //通知服务器当前位置<----服务器根本不需要位置，发这个消息没意义
            if (sendMsg)
            {
                // The message carries no payload. It is sent only when sendMsg is true, and
                // OnNowSkillResult calls this method with false.
                TcpIPNetwork.Inst.SendMessage(
                    C2S_Msg_NoLock<C2S_BackFixedPos>.Create()
                    );
            }

            //计算玩家自身的受击力加速度的影响
            if (Mathf.Abs(vOCtrller.ForceMoveValue) > 0.001f)
            {
                // If a knock-back force is still active after the fix, movement restarts locally
                // with sendMsg false, so no extra move message is sent from here.
                OnStartMove(vOCtrller.ForceMoveValue, vOCtrller.transform.position, false);
            }

            return vV;
        }

        //操作 和 动作
        public override void DoMoveAction(ActorMoveDir dir, Vector2 pos2D)
        {
            base.DoMoveAction(dir, pos2D);

            // Directions other than stop, right and left leave mMoving as it was.
            switch (dir)
            {
                case ActorMoveDir.stop:
                    mMoving = false;
                    break;
                case ActorMoveDir.right:
                    {
                        mMoving = true;
                    }
                    break;
                case ActorMoveDir.left:
                    mMoving = true;
                    break;
            }

            if (mMoving)
            {
                //玩家手动移动了，取消自动寻路
                var ctrller = H2DLocalPlayerController.LocalPlayerController;
                if (null != ctrller)
                    ctrller.AutoMoving = true;
            }
        }

        public override void DoJumpAction(Vector2 pos, bool secondJump)
        {
            base.DoJumpAction(pos, secondJump);

            //玩家手动跳了，取消自动寻路
            var ctrller = H2DLocalPlayerController.LocalPlayerController;
            if (null != ctrller)
                ctrller.AutoMoving = true;
        }

        public override void DoAttackAction(int skillID, int skillLv, bool faceRight, bool isNormal)
        {
            base.DoAttackAction(skillID, skillLv, faceRight, isNormal);

            //玩家放技能了，取消自动寻路
            var ctrller = H2DLocalPlayerController.LocalPlayerController;
            // While IsNowSkill_PIG_1000KG is true, the controller's AutoMoving flag is left
            // untouched.
            if (null != ctrller && !ctrller.IsNowSkill_PIG_1000KG)
            {
                ctrller.AutoMoving = true;
            }
        }

        //我自己的按键操作
        public void OnStartMove(float dirSpeed, Vector3 pos, bool sendMsg)
        {
            //检测是否销毁
            if (null == Controller)
                return;

            // Vertical speed is reported only while airborne. On the ground it stays 0.
            var vVerticalSpeed = 0.0f;
            //获取控制器速度
            var vCtroller = Controller.GetComponent<H2DLocalPlayerController>();
            if (!vCtroller.Grounded)
                vVerticalSpeed = vCtroller.VerticalSpeed;

            //通知服务器在线玩家动作
            if (sendMsg)
            {
                // The direction code is 1 for a negative dirSpeed and 2 otherwise, so a dirSpeed
                // of -3 sends 1, and a dirSpeed of 0 or 3 sends 2. Position is updated only
                // together with the message.
                TcpIPNetwork.Inst.SendMessage(
                    C2S_Msg_NoLock<C2S_LocalPlayerMove>.Create(((dirSpeed < 0) ? 1 : 2), pos, vVerticalSpeed));

				Position = pos;
            }

            // mMoving is set even when no message is sent. OnStopMove relies on it to decide
            // whether a stop is needed.
            mMoving = true;

            if (null != mSkillTextView)
                mSkillTextView.UpdateFollowDir(FaceDirection);
        }

        public void OnAttackOperate(bool sendMsg)
        {
            //检测是否销毁
            if (null == Controller)
                return;

            //朝向
            Vector3 vDir = Camera.main.transform.TransformDirection(Vector3.right);
            // The facing is taken from the controller and stored as NowSkillDir. The sent message
            // uses it together with NowSkillID and NowSkillCode as they are already set on the
            // player.
            NowSkillDir = (int)(Controller.GetComponent<H2DLocalPlayerController>().FaceRight ? ActorFaceRight.Right : ActorFaceRight.Left);
            // This start position is what OnNowSkillResult moves the character back to when the
            // server rejects the skill.
            mSkillStartPos = Controller.transform.localPosition;    // 技能失败时拉回起点

            //通知服务器在线玩家动作
            if (sendMsg)
            {
                mSkillResultWaitting = true;
                //我放技能才发送
                TcpIPNetwork.Inst.SendMessage(
                    C2S_Msg_NoLock<C2S_LocalPlayerAttack>.Create(this.NowSkillDir, NowSkillID, NowSkillCode));
            }
        }

        /// <summary>
        /// Mirrors OnAttackOperate and sends the same attack message built from NowSkillDir,
        /// NowSkillID and NowSkillCode.
        /// </summary>
        public void OnSkillOperate(int skillID, int skillLv, bool sendMsg)
        {
            //检测是否销毁
            if (null == Controller)
                return;

            //朝向
            Vector3 vDir = Camera.main.transform.TransformDirection(Vector3.right);
            NowSkillDir = (int)(Controller.GetComponent<H2DLocalPlayerController>().FaceRight ? ActorFaceRight.Right : ActorFaceRight.Left);
            mSkillStartPos = Controller.transform.localPosition;    // 技能失败时拉回起点

            //通知服务器在线玩家动作
            if (sendMsg)
            {
                //我放技能才发送
                TcpIPNetwork.Inst.SendMessage(
                    C2S_Msg_NoLock<C2S_LocalPlayerAttack>.Create(this.NowSkillDir, NowSkillID, NowSkillCode));

                mSkillResultWaitting = true;
            }
        }

        public void OnStopMove(Vector3 pos, bool sendMsg)
        {
            //检测是否销毁
            if (null == Controller)
                return;

            // A stop while not moving returns early, so repeated stop calls send only one stop
            // message.
            if (!mMoving)
                return;

            var vVerticalSpeed = 0.0f;
            //获取控制器速度
            var vCtroller = Controller.GetComponent<H2DLocalPlayerController>();
            if (!vCtroller.Grounded)
                vVerticalSpeed = vCtroller.VerticalSpeed;

            //通知服务器在线玩家动作
            if (sendMsg)
            {
                // Direction code 0 marks a stop, as opposed to 1 and 2 sent by OnStartMove.
                TcpIPNetwork.Inst.SendMessage(
                    C2S_Msg_NoLock<C2S_LocalPlayerMove>.Create(0, pos, vVerticalSpeed));

				Position = pos;
            }

            mMoving = false;
        }

        /// <summary>
        /// Unlike the move handlers, a jump does not change mMoving.
        /// </summary>
        public void OnJumpOperate(Vector3 pos, int step, bool sendMsg)
        {
            //检测是否销毁
            if (null == Controller)
                return;

            //通知服务器在线玩家动作
            if (sendMsg)
            {
                TcpIPNetwork.Inst.SendMessage(
                    C2S_Msg_NoLock<C2S_LocalPlayerJump>.Create(pos, step));

				Position = pos;
            }
        }

        /// <summary>
        /// Starts at -1. OnNowSkillResult compares the reply code with this value to tell whether
        /// the reply belongs to the current skill.
        /// </summary>
        int mNowSkillCode = -1;
        public int NowSkillCode
        {
            get
            {
                return mNowSkillCode;
            }
            set
            {
                mNowSkillCode = value;
            }
        }

        Vector3 mSkillStartPos = Vector3.zero;
        public Vector3 SkillStartPos
        {
            get { return mSkillStartPos; }
            set { mSkillStartPos = value; }
        }

        /// <summary>
        /// Updated only when a result's code matches NowSkillCode.
        /// </summary>
        bool mNowSkillSuccessed = false;
        public bool NowSkillSuccessed
        {
            get { return mNowSkillSuccessed; }
        }

        /// <summary>
        /// Set when an attack or skill message is sent, and cleared by OnNowSkillResult whatever
        /// code the reply carries.
        /// </summary>
        bool mSkillResultWaitting = false;
        public bool SkillResultWaitting
        {
            get { return mSkillResultWaitting; }
        }

        /// <summary>
        /// Fight events queued while a skill result is pending. Each call to OnNowSkillResult
        /// empties the list.
        /// </summary>
        List<IFightEvent> mFightEventList = new List<IFightEvent>();
        public void AddFightEvent(IFightEvent f)
        {
            mFightEventList.Add(f);
        }

        /// <summary>
        /// A reply whose code does not match NowSkillCode only clears the waiting flag and the
        /// queued events. A matching failure rolls the skill back: it ends any transport move,
        /// resets the skill cooldown, ends the attack, moves the collider and the character back to
        /// mSkillStartPos without messaging the server, and hands the queued events to
        /// CharaActorManager.HandleFightEvents.
        /// </summary>
        public void OnNowSkillResult(int code, bool successed)
        {
            mSkillResultWaitting = false;

            if (code == NowSkillCode)
            {
                mNowSkillSuccessed = successed;

                var vController = Controller.GetComponent<H2DLocalPlayerController>();

                if (!successed)
                {
                    vController.TransToPointEnded();
                    SkillBtnAction.ResetSkillCD(NowSkillID);

                    vController.OnAttackOvered(true, 0);

                    vController.ColliderController.ResetTest(mSkillStartPos);
                    // sendMsg is false, so the rollback is local only.
                    DoForceFixedPos(mSkillStartPos, 0, false);

                    AutoSingleT<IntroTextManager>.Inst.AddDebugIntro("[ff0000]释放技能[{0}]失败!", NowSkillID);
                    for (int i = 0; i < mFightEventList.Count; ++i)
                    {
                        AutoSingleT<IntroTextManager>.Inst.AddDebugIntro("[ff0000]释放技能失败，继续处理打断事件[{0}]",
                                                                         mFightEventList[i].eType.ToString());
                    }

                    CharaActorManager.HandleFightEvents(mFightEventList); //处理甩开事件，失败还可能带来净化等功能
                }
            }

            for (int i = 0; i < mFightEventList.Count; ++i)
            {
                AutoSingleT<IntroTextManager>.Inst.AddDebugIntro("释放技能成功，忽略打断事件[{0}]",
                                                                 mFightEventList[i].eType.ToString());
                Debug.Log("释放技能成功，忽略打断事件[" + mFightEventList[i].eType.ToString() + "]");
            }

            // Clearing here means each queued event is handled at most once, whatever the result.
            mFightEventList.Clear(); //打断事件，成功则忽略，失败则已经处理了
        }

        //-----------------------------
        //换职业
        //-----------------------------
        public void ChangeJob(int newJob)
        {
            ModelID = -1;
            BaseInfo.Job = newJob;
            Inst.BuildController();
        }

        //战斗/状态属性变化
        protected override void OnConsumeInfoChanged(属性项类型 t, object o, object n)
        {
            base.OnConsumeInfoChanged(t, o, n);
            switch (t)
            {
                case 属性项类型.铜钱:
                    if (UISingleViewFadePanel<NoFightMainView>.Inst)
                        UISingleViewFadePanel<NoFightMainView>.Inst.OnUpdateCanSkillIcon(true);
                    break;
                case 属性项类型.技能经验:
                case 属性项类型.被动技能点:
                case 属性项类型.技能进阶点:
                    if (UISingleViewFadePanel<NoFightMainView>.Inst)
                        UISingleViewFadePanel<NoFightMainView>.Inst.OnUpdateCanSkillIcon(true);
                    break;
                case 属性项类型.VIP经验:
                    // While FisrtRecvVipInfo is true, a VIP experience change only clears that
                    // flag. Later changes call ReadyVipExpChanged.
                    if (!SharedVipInfo.FisrtRecvVipInfo)
                    {
                        //弹出VIP升级提示框
                        SingletonMBT<NGUI2DRootPanel>.Inst.ReadyVipExpChanged();
                    }
                    else
                    {
                        SharedVipInfo.FisrtRecvVipInfo = false;
                    }
                    if (UISingleViewFadePanel<NoFightMainView>.Inst)
                        UISingleViewFadePanel<NoFightMainView>.Inst.OnUpdateFirstRechargeState();
                    if (UISingleViewFadePanel<VIPRechargeView>.Inst)
                        UISingleViewFadePanel<VIPRechargeView>.Inst.OnRefushUI();
                    break;
            }

            // The delta follows the runtime type of n, and o is unboxed to that same type, so o
            // must be boxed as the same type or the cast throws InvalidCastException. For example,
            // int 100 to 150 gives 50. Byte values are promoted to int before subtracting, so 5 to
            // 3 gives -2 rather than wrapping.
            double vValue = 0f;

            if (n is int)
            {
                vValue = (int)n - (int)o;
            }
            else if (n is long)
            {
                vValue = (long)n - (long)o;
            }
            else if (n is short)
            {
                vValue = (short)n - (short)o;
            }
            else if (n is byte)
            {
                vValue = (byte)n - (byte)o;
            }
            else if (n is double)
            {
                vValue = (double)n - (double)o;
            }
            else if (n is float)
            {
                vValue = (float)n - (float)o;
            }
            else
            {
                // For an unknown type the delta stays 0, so nothing is reported for that change.
                UnityEngine.Debug.LogError("OnConsumeInfoChanged中未知的属性项变化类型:" + t + "-" + n);
            }

            if (vValue != 0)
            {
                AutoSingleT<IntroTextManager>.Inst.AddLPAttrChange(t, vValue);
            }
        }

        /// <summary>
        /// Same delta rule as OnConsumeInfoChanged, but with no view refresh before reporting.
        /// </summary>
        protected override void OnCombatInfoChanged(属性项类型 t, object o, object n)
        {
            base.OnCombatInfoChanged(t, o, n);

            double vValue = 0f;

            if (n is int)
            {
                vValue = (int)n - (int)o;
            }
            else if (n is long)
            {
                vValue = (long)n - (long)o;
            }
            else if (n is short)
            {
                vValue = (short)n - (short)o;
            }
            else if (n is byte)
            {
                vValue = (byte)n - (byte)o;
            }
            else if (n is double)
            {
                vValue = (double)n - (double)o;
            }
            else if (n is float)
            {
                vValue = (float)n - (float)o;
            }
            else
            {
                UnityEngine.Debug.LogError("OnCombatInfoChanged中未知的属性项变化类型:" + t + "-" + n);
            }

            if (vValue != 0)
            {
                AutoSingleT<IntroTextManager>.Inst.AddLPAttrChange(t, vValue);
            }
        }

        public void OnLevelChanged(int olv, int nlv)
        {
            //1.检测等级相关开放的功能
            //2.将自己的新数据广播
            InSceneLogicModel.OnEnterNoFightOrLvup();
        }

        /// <summary>
        /// The header shows the auto-path flag, and the guide is shown only when auto movement is
        /// off.
        /// </summary>
        public void OnUpdateAutoMoving(bool auto)
        {
            if (null != mHeaderView)
                mHeaderView.OnUpdateAutoFindWay(auto);

            var vNoFightView = UISingleViewFadePanel<NoFightMainView>.Inst;

            if (null != vNoFightView)
                vNoFightView.OnUpdateGuide(!auto, false);
        }

        public override void OnDeath()
        {
            int foreverFightInstanceID = ConstLuaTable.Inst.IntValue(ConstName.FOREVER_FIGHT_INSTANCE_ID);
            int goldGodInstanceID = ConstLuaTable.Inst.IntValue(ConstName.GOLD_GOD_INSTANCE_ID);
            // The ending view is loaded when the copy scene matches either instance ID read from
            // ConstLuaTable, before the base death handling runs.
            if (InCopySceneID == foreverFightInstanceID || InCopySceneID == goldGodInstanceID)
            {
                UIHlp.SharedUIViewData.LoadUIViewRes<ActivityCSEndingView>(界面类型.活动结算界面);
            }
            base.OnDeath();
        }

        public void UpdateTitles(Dictionary<int, PlayerBufferData> list)
        {
            if (null != mHeaderView)
                mHeaderView.OnUpdateBuffTitle(list);
        }

        /// <summary>
        /// These counters are reset whenever InCopySceneID changes to a different value.
        /// </summary>
        int mBeAttackNum = 0;
        int mBeClobberNum = 0;
        int mMaxClobberNum = 0;

        /// <summary>
        /// Each hit increments its own counter and reports the new count. For example, the third
        /// beAttack in a copy scene reports 3. totalClobber returns without counting or reporting.
        /// </summary>
        public void OnRecordBeAttacked(SkillAttackType t)
        {
            int vCount = 0;
            switch (t)
            {
                case SkillAttackType.beAttack:
                    vCount = ++mBeAttackNum;
                    break;
                case SkillAttackType.beClobber:
                    vCount = ++mBeClobberNum;
                    break;
                case SkillAttackType.totalClobber:
                    return; //never used
            }

            SharedTaskInfo.AddTaskSkillAttackIntro(t, vCount);
        }

        /// <summary>
        /// Keeps only the highest combo count seen. Lower counts are ignored.
        /// </summary>
        public void OnRecordClobber(int count)
        {
            if (count > mMaxClobberNum)
                mMaxClobberNum = count;
        }

        int mNowShowingClobberNum = 1;
        /// <summary>
        /// Reports one combo step per call, from the cursor up to the maximum. With a maximum of 3,
        /// successive calls report 1, 2 and 3, then nothing until a higher combo is recorded. A
        /// copy scene change sets the cursor back to 1.
        /// </summary>
        public void CheckClobberNum()
        {
            if (mNowShowingClobberNum <= mMaxClobberNum)
            {
                SharedTaskInfo.AddTaskSkillAttackIntro(SkillAttackType.totalClobber, mNowShowingClobberNum++);
            }
        }

        /// <summary>
        /// 亲密 and any value not listed fall through and return 0.
        /// </summary>
        public Int64 GetHasedCoinNum(货币类型 t)
        {
            switch (t)
            {
                case 货币类型.铜钱:
                    return ConsumeInfo.Money;
                case 货币类型.元宝:
                    return ConsumeInfo.Gold;
                case 货币类型.荣誉:
                    return ConsumeInfo.Honour;
                case 货币类型.亲密:
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Tears down the controller first and then drops the singleton, so the next Inst read
        /// yields a new player in the inLogin state.
        /// </summary>
        public void DoDestroy()
        {
            DestoryController();
            mInst = null;
        }

        /// <summary>
        /// The header view is destroyed even when no controller exists. The destroy handler is
        /// removed only when the controller still carries its H2DLocalPlayerController.
        /// </summary>
        public override void OnDestoryImpl()
        {
            if (null != mHeaderView)
                UnityEngine.Object.Destroy(mHeaderView.gameObject);

            if (null == Controller)
                return;

            var vController = Controller.GetComponent<H2DLocalPlayerController>();
            if (null != vController)
                vController.OnControllerDestroy -= OnControllerDestory;
        }
    }
}
