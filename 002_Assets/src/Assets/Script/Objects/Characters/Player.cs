/*
 * Represents another player's character in the scene. Its state comes from a BaseCharacterInfo,
 * plus consume and combat info objects that are attached later. BuildController turns that state
 * into a Unity controller with a collision capsule, a ground shadow and a header view. After that,
 * change events from the three info objects update the header, ring views, HUD experience bars and
 * floating gain text. OnChat shows a speech bubble only when the player is near the local player.
 * PlayerManager keeps players keyed by actor ID string: scene-enter messages create or refresh
 * them, and scene-leave messages remove them.
 */
using Assets.Script.Controllers;
using Assets.Script.Effects;
using Assets.Script.Events;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Loader;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.U3DGUI;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Chara;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.PVP;
using UnityEngine;

namespace Assets.Script.Objects.Characters
{
    public class Player : CharacterActor, IPlayer, IAttribute
    {
        /// <summary>
        /// The default constructor fills BaseInfo with placeholder values, so property reads work
        /// before real info arrives from the server.
        /// </summary>
        public Player()
        {
            BaseInfo = new BaseCharacterInfo();
            BaseInfo.SetName("[NOINFO]");
            BaseInfo.SetJob(0);
            BaseInfo.SetLv(0);
            BaseInfo.SetEnemyID(30001);
        }

        /// <summary>
        /// Takes the given info object as it is. PlayerManager uses this overload for players
        /// announced by the server.
        /// </summary>
        public Player(BaseCharacterInfo info)
        {
            BaseInfo = info;
        }

        public PlayerChatDialog PopChatDialog { get { return mPopChatDialog; } }

        private PlayerConsumeInfo mConsumeInfo;
        private PlayerCombatInfo mCombatInfo;
        private bool mInOfflineWorks = false;
        private PlayerChatDialog mPopChatDialog = null;

        /// <summary>
        /// The setter only acts when the value really changes. It then pushes the new flag to the
        /// header view and to the H2DPlayerController, if either exists.
        /// </summary>
        public bool InOfflineWorks
        {
            get
            {
                return mInOfflineWorks;
            }
            set
            {
                if (mInOfflineWorks != value)
                {
                    mInOfflineWorks = value;

                    if (null != mHeaderView)
                    {
                        mHeaderView.OnUpdateOfflineWorks(mInOfflineWorks);
                    }

                    if (null != Controller)
                    {
                        var ctrl = Controller.GetComponent<H2DPlayerController>();
                        if (null != ctrl)
                        {
                            ctrl.OnOfflineWorksChanged(mInOfflineWorks);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every Player reports OtherPlayer here, whatever the value of IsPlayer.
        /// </summary>
        public override CharacterType CharaType
        {
            get
            {
                return CharacterType.OtherPlayer;
            }
        }

        public override bool IsPlayer
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Looks up the role row for the current job and level, and returns false when the table
        /// has no such row.
        /// </summary>
        public bool IsMan
        {
            get
            {
                var vd = RoleLuaTable.Inst[BaseInfo.Job, BaseInfo.Lv];

                if (null == vd)
                {
                    return false;
                }

                return vd.IsMan;
            }
        }

        public int Job
        {
            get { return BaseInfo.Job; }
        }

        public int Lvl
        {
            get { return BaseInfo.Lv; }
        }

        /// <summary>
        /// The three known jobs map to their own display strings. Any other job number shows the
        /// unknown string joined to the role string.
        /// </summary>
        public string JobName
        {
            get
            {
                switch ((职业类型)Job)
                {
                    case 职业类型.孙悟空:
                        return SharedShowStrings.孙悟空.ToString();
                    case 职业类型.猪八戒:
                        return SharedShowStrings.猪八戒.ToString();
                    case 职业类型.嫦娥:
                        return SharedShowStrings.嫦娥.ToString();
                    default:
                        return SharedShowStrings.未知.ToString() + SharedShowStrings.角色.ToString();
                }
            }
        }

        public virtual int HP
        {
            get
            {
                return BaseInfo.HP;
            }
            set
            {
                BaseInfo.HP = value;
            }
        }

        /// <summary>
        /// Returns the height of the role's movement box, or 0 when no role row matches the job and
        /// level.
        /// </summary>
        public float HeadHeight
        {
            get
            {
                var vd = RoleLuaTable.Inst[BaseInfo.Job, BaseInfo.Lv];

                if (null == vd)
                {
                    return 0f;
                }

                return vd.MoveBoxSize.y;
            }
        }

        /// <summary>
        /// The first non-null value becomes the kept instance and gets OnConsumeInfoChanged
        /// subscribed. Later assignments don't replace it; instead value.SetTo is called with the
        /// kept instance. Every non-null value also copies its Level into BaseInfo.Lv.
        /// </summary>
        public PlayerConsumeInfo ConsumeInfo
        {
            get { return mConsumeInfo; }
            set
            {
                if (null == mConsumeInfo)
                {
                    mConsumeInfo = value;

                    if (null != mConsumeInfo)
                    {
                        mConsumeInfo.OnInfoChanded += this.OnConsumeInfoChanged;
                    }
                }

                if (null != value)
                {
                    value.SetTo(mConsumeInfo);
                    BaseInfo.Lv = value.Level;
                }
            }
        }

        /// <summary>
        /// Works like ConsumeInfo: the first non-null value is kept and gets OnCombatInfoChanged
        /// subscribed. Later values are passed to SetTo with the kept instance, and null is
        /// ignored.
        /// </summary>
        public PlayerCombatInfo CombatInfo
        {
            get { return mCombatInfo; }
            set
            {
                if (null == mCombatInfo)
                {
                    mCombatInfo = value;

                    if (null != mCombatInfo)
                    {
                        mCombatInfo.OnInfoChanded += this.OnCombatInfoChanged;
                    }
                }

                if (null != value)
                {
                    value.SetTo(mCombatInfo);
                }
            }
        }

        public bool InAutoFight
        {
            set
            {
                BaseInfo.AutoFight = value;
            }

            get
            {
                return BaseInfo.AutoFight;
            }
        }

        /// <summary>
        /// Rebuilds the visual controller. It returns false when the model table or the model
        /// loader fails, and it needs ModelID and BaseInfo to be set first.
        /// </summary>
        public override bool BuildController()
        {
            if (null != FightingMainView.Inst)
            {
                FightingMainView.Inst.OnUpdatePlayersInfo();
            }

            Vector3 pos = BaseInfo.Pos;
            // When a controller already exists, its current local position is saved into
            // BaseInfo.Pos and then reused. That way a rebuild doesn't snap the character back to
            // the position it had when it entered.
            if (null != Controller)
            {
                BaseInfo.Pos = pos = CtrlTrans.localPosition;
                DestoryController();
            }

            var vm = ModelLuaTable.Inst[ModelID];
            if (null == vm)
            {
                return false;
            }

            var mrm = ModelResourceManager.FindManager();
            H2DPlayerController ctrl = mrm.LoadCharaModel<H2DPlayerController>(vm.PrefabModelName, ModelName, vm.Scale, this, false);

            if (null == ctrl)
            {
                return false;
            }

            Controller = ctrl.gameObject;

            var vRole = RoleLuaTable.Inst[Job, Lvl];

            // An unknown job or level falls back to job 0, level 1, so the collision and movement
            // values below still come from a table row. The error is logged after the fallback.
            if (null == vRole)
            {
                BaseInfo.SetJob(0);
                BaseInfo.SetLv(1);
                vRole = RoleLuaTable.Inst[Job, Lvl];

                Debug.LogError("创建本地玩家失败, 未知的角色：" + Job + ", " + Lvl);
            }

            // Subscribing lets OnControllerDestory clear Controller if the game object is
            // destroyed elsewhere.
            ctrl.OnControllerDestroy += this.OnControllerDestory;
            Controller.name = this.ActorName;
            CtrlTrans.localPosition = pos;
            CtrlTrans.localScale = new Vector3(2f, 2f, 2f);

            CharacterController chCtrl = ctrl.GetComponent<CharacterController>();
            if (null == chCtrl)
            {
                chCtrl = Controller.AddComponent<CharacterController>();
            }

            // The movement box is halved, and the radius is halved once more. For example, a box
            // of (2, 4) gives moveSize (1, 2), radius 0.5 and height 2. The center is then raised
            // by 1.0001 so the capsule sits on the controller origin.
            Vector2 moveSize = vRole.MoveBoxSize / 2;
            chCtrl.radius = moveSize.x / 2; //碰撞直径缩小一倍
            chCtrl.height = moveSize.y;
            chCtrl.center = new Vector3(chCtrl.center.x, chCtrl.center.y + chCtrl.height / 2 + 0.0001f, chCtrl.center.z);

            ctrl.生物移动碰撞宽度 = vRole.MoveBoxSize.x;

            // The shadow sprite is parented to the controller and scaled to 0.01, so its
            // pixel-sized image matches the world scale.
            U3DSprite shadow = U3DSprite.CreateSprite(UI图包类型.UI_主界面通用, "Shadow(107X40)",
                                10, CtrlTrans, 0, 0, 0);
            shadow.Pivot = U3DSprite.Pivot_Center;

            CharacterGroundShadow cgs = shadow.gameObject.AddComponent<CharacterGroundShadow>();
            cgs.CacheTrans = cgs.transform;
            cgs.name = "Shadow";
            cgs.gameObject.isStatic = true;

            cgs.图片 = shadow;
            cgs.所属生物 = ctrl;

            cgs.CacheTrans.localPosition = new Vector3(0, 0, 1f);
            cgs.CacheTrans.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            cgs.CacheTrans.localRotation = SharedGlobalParams.IdentityQuat;

            ctrl.重力 = vRole.Gravity;
            // The move speed is stored in pixel units and converted to Unity units. The same value
            // is also kept as the original speed.
            ctrl.跑动速度 = (float)SharedGlobalParams.PixelUnit2U3D(BaseInfo.MoveSpeed);
            ctrl.原始移动速度 = ctrl.跑动速度;
            ctrl.跳跃高度 = vRole.JumpHeight;

            // The header view must exist before the offline-works flag is pushed below.
            // OnBaseInfoChanged and the property setters also rely on mHeaderView.
            mHeaderView = CharacterHeaderView.Create(this);

            CheckEnterBuffers();

            if (null != ctrl)
            {
                ctrl.OnOfflineWorksChanged(this.InState(ActorState.OfflineWorks));
            }

            return true;
        }

        /// <summary>
        ///  int 1,为原画状态朝向右边；-1为右边朝向左边
        /// </summary>
        public override int FaceDirection
        {
            get
            {
                if (null == Controller)
                {
                    return 1;
                }

                H2DPlayerController h2dCtrl = Controller.GetComponent<H2DPlayerController>();

                Vector3 faceDir = Camera.main.transform.TransformDirection(Vector3.right);

                // Returns 1 only when the controller's facing vector exactly equals the camera's
                // right axis in world space; any other vector gives -1. With no controller it
                // returns 1.
                return h2dCtrl.FaceDirection == faceDir ? 1 : -1;
            }
        }

        /// <summary>
        /// <para>true为摆擂中,false为非摆擂</para>
        /// </summary>
        /// <param name="b"></param>
        public virtual void OnRingStateChanged(bool b)
        {
            if (null != mHeaderView)
            {
                mHeaderView.OnUpdateRingState(b);
            }

            H2DPlayerController ctrl = null != Controller ? Controller.GetComponent<H2DPlayerController>() : null;
            if (null != ctrl)
            {
                ctrl.OnRingStateChanged(b);
            }

            // Leaving the ring closes the ring room view and this player's chat bubble. Entering
            // the ring only updates the header and the controller.
            if (!b)
            {
                if (null != RingRoomView.Inst)
                {
                    RingRoomView.Inst.OnClose();
                }
                if (null != PopChatDialog)
                {
                    PopChatDialog.OnClose();
                }
            }
        }

        /// <summary>
        /// Only the Ring and OfflineWorks states are tracked here; every other state reports false.
        /// </summary>
        public override bool InState(ActorState st)
        {
            switch (st)
            {
                case ActorState.Ring:
                    {
                        if (null == BaseInfo)
                        {
                            return false;
                        }

                        return BaseInfo.InRing;
                    }
                case ActorState.OfflineWorks:
                    return InOfflineWorks;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The base handler runs first, then the change type is dispatched. VIP level refreshes the
        /// header, ring state calls OnRingStateChanged, ring settings refresh the open ring room,
        /// and combat power resets the room only when it is showing this player.
        /// </summary>
        protected override void OnBaseInfoChanged(属性项类型 t, object o, object n)
        {
            base.OnBaseInfoChanged(t, o, n);

            switch (t)
            {
                case 属性项类型.VIP等级:
                    {
                        if (null != mHeaderView)
                        {
                            mHeaderView.UpdateVipLv((byte)n);
                        }
                        break;
                    }
                case 属性项类型.摆擂状态:
                    {
                        OnRingStateChanged((bool)n);
                        break;
                    }
                case 属性项类型.摆擂铜钱:
                case 属性项类型.摆擂元宝:
                case 属性项类型.摆擂宣言:
                case 属性项类型.擂台胜利场次:
                    {
                        if(null != RingRoomView.Inst)
                        {
                            RingRoomView.Inst.OnUpdateRingInfo();
                        }
                        break;
                    }
                case 属性项类型.战斗力:
                    {
                        if (InState(ActorState.Ring) && null != RingRoomView.Inst && RingRoomView.Inst.Player == this)
                        {
                            RingRoomView.Inst.ResetPlayerInfo();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// The o and n arguments are the old and new values. Their casts must match how each field
        /// is stored: experience and coins as long, skill experience as int.
        /// </summary>
        protected virtual void OnConsumeInfoChanged(属性项类型 t, object o, object n)
        {
            switch (t)
            {
                case 属性项类型.等级:
                    break;
                case 属性项类型.角色经验:
                    {
                        // Only the local player's HUD shows the experience bar. It needs the
                        // level-up requirement from the role row for the current job and level.
                        if (IsLocalPlayer)
                        {
                            var vd = RoleLuaTable.Inst[Job, Lvl];

                            if (null != FightingMainView.Inst)
                            {
                                FightingMainView.Inst.OnUpdateExp(ConsumeInfo.Exp, vd.LvlUpNeedExp);
                            }

                            if (null != NoFightMainView.Inst)
                            {
                                NoFightMainView.Inst.OnUpdateExp(ConsumeInfo.Exp, vd.LvlUpNeedExp);
                            }
                        }

                        // Only gains show floating text. For example, experience going from 1200
                        // to 1500 shows 300, while a drop or no change shows nothing.
                        long v = (long)n - (long)o;
                        if (v > 0)
                        {
                            EffectEventFactory.Create(事件特效类型.获得经验冒字, this, null, null, v);
                        }
                        break;
                    }
                case 属性项类型.技能经验:
                    {
                        int v = (int)n - (int)o;
                        if (v > 0)
                        {
                            EffectEventFactory.Create(事件特效类型.技能经验冒字, this, null, null, v);
                        }
                        break;
                    }
                case 属性项类型.元宝:
                    {
                        break;
                    }
                case 属性项类型.铜钱:
                    {
                        long v = (long)n - (long)o;
                        if (v > 0)
                        {
                            EffectEventFactory.Create(事件特效类型.获得铜钱冒字, this, null, null, v);
                        }
                        break;
                    }
                case 属性项类型.荣誉:
                    {
                        if (null != ArenaMainView.Inst)
                        {
                            ArenaMainView.Inst.OnUpdateHonnerValue();
                        }
                        break;
                    }
                case 属性项类型.被动技能点:
                case 属性项类型.技能进阶点:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Here v is the old value and c is the new one. A move speed change converts c from pixel
        /// units and resets both the run speed and the original speed on the controller.
        /// </summary>
        protected virtual void OnCombatInfoChanged(属性项类型 t, object v, object c)
        {
            switch (t)
            {
                case 属性项类型.移动速度:
                    if (null != Controller)
                    {
                        H2DCharacterController ctrl = Controller.GetComponent<H2DCharacterController>();

                        if (null != ctrl)
                        {
                            ctrl.跑动速度 = (float)SharedGlobalParams.PixelUnit2U3D((double)c);
                            ctrl.原始移动速度 = ctrl.跑动速度;
                        }
                    }
                    break;

                case 属性项类型.战斗力:
                    {
                        if (InState(ActorState.Ring) && null != RingRoomView.Inst && RingRoomView.Inst.Player == this)
                        {
                            RingRoomView.Inst.ResetPlayerInfo();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns false when there is no local player, no local controller, or neither main view.
        /// Otherwise the bubble only appears when the two players are less than 5 units apart.
        /// </summary>
        public bool OnChat(ChatMessage msg)
        {
            if (null == LocalPlayer.Inst ||
                null == LocalPlayer.Inst.Controller ||
                (null == NoFightMainView.Inst && null == FightingMainView.Inst))
            {
                return false;
            }

            Vector3 localPos = LocalPlayer.Inst.CtrlTrans.position;
            Vector3 otherPlayerPos = CtrlTrans.position;

            // Depth is zeroed so that only the on-screen X/Y distance is compared.
            localPos.z = otherPlayerPos.z = 0;

            float dis = (localPos - otherPlayerPos).magnitude;

            if (5f > dis)
            {
                if (null == mPopChatDialog)
                {
                    // The bubble is parented to the non-fight view when it exists, otherwise to
                    // the fight view.
                    GameObject parent = null;
                    if (null != NoFightMainView.Inst)
                    {
                        parent = NoFightMainView.Inst.gameObject;
                    }
                    else if (null != FightingMainView.Inst)
                    {
                        parent = FightingMainView.Inst.gameObject;
                    }

                    mPopChatDialog = PopupDialogView.Popup(弹框类型.玩家对话气泡, parent, this, msg) as PlayerChatDialog;

                    // Clearing the field when the dialog is destroyed makes the next nearby chat
                    // create a new bubble rather than call ChangeText on a dead one.
                    mPopChatDialog.OnDestroyed += delegate
                    {
                        mPopChatDialog = null;
                    };
                }
                else
                {
                    mPopChatDialog.ChangeText(msg);
                }

                return true;
            }

            return false;
        }

        #region IActor Implement

        /// <summary>
        /// The event is ignored if it comes from a controller other than the current one. This
        /// matters after BuildController has already swapped in a new controller.
        /// </summary>
        protected virtual void OnControllerDestory(ControllerBase sender)
        {
            if (sender.gameObject == Controller)
            {
                Controller = null;
            }
        }

        public override bool DestroyObject()
        {
            if (null != PopChatDialog)
            {
                PopChatDialog.OnClose();
            }

            return true;
        }

        /// <summary>
        /// Destroys the header view first, then unsubscribes from the controller's destroy event.
        /// If there is no controller, it stops before refreshing the fight view's player list.
        /// </summary>
        public override void OnDestoryImpl()
        {
            if (null != mHeaderView)
            {
                Object.Destroy(mHeaderView.gameObject);
            }

            if (null == Controller)
            {
                return;
            }

            var ctrl = Controller.GetComponent<H2DPlayerController>();
            if (null != ctrl)
            {
                ctrl.OnControllerDestroy -= this.OnControllerDestory;
            }

            if (null != FightingMainView.Inst)
            {
                FightingMainView.Inst.OnUpdatePlayersInfo();
            }
        }

        #endregion
    }

    public class PlayerManager : ObjectManager<PlayerManager, Player, string>
    {
        public PlayerManager()
        {
        }

        /// <summary>
        /// The local player's own entry replaces its BaseInfo. Every other entry is created or
        /// refreshed through NewPlayer without attaching it. A null player array does nothing.
        /// </summary>
        public static void HandlePlayerEnterSceneMsg(S2C_CharacterEnterScene msg)
        {
            LocalPlayer local = LocalPlayer.Inst;

            if (null != msg.Players)
            {
                for (int i = 0; i < msg.Players.Length; ++i)
                {
                    BaseCharacterInfo other = msg.Players[i];

                    if (other.actorId == local.BaseInfo.actorId)
                    {
                        local.BaseInfo = other;
                    }
                    else
                    {
                        AutoSingleT<PlayerManager>.Inst.NewPlayer(other.actorId, other, false);
                    }
                }
            }
        }

        public static void HandlePlayerLeaveSceneMsg(S2C_CharacterLeaveScene msg)
        {
            AutoSingleT<PlayerManager>.Inst.RemovePlayer(msg.actorId);
        }

        /// <summary>
        /// An existing player keeps its object and only gets the new info. A new one is constructed
        /// with that info and added under actorID.
        /// </summary>
        public Player NewPlayer(string actorID, BaseCharacterInfo info, bool attach = true)
        {
            var p = FindPlayer(actorID);

            if (null == p)
            {
                p = new Player(info);
                Add(actorID, p, attach);
            }
            else
            {
                p.BaseInfo = info;
            }

            return p;
        }

        /// <summary>
        /// Returns false when the ID isn't known; otherwise returns the result of Remove.
        /// </summary>
        public bool RemovePlayer(string actorID)
        {
            var p = Find(actorID);

            if (null == p)
            {
                return false;
            }

            var bRet = Remove(actorID);

            return bRet;
        }

        public void RemoveAllPlayer()
        {
            RemoveAll();
        }

        /// <summary>
        /// When the ID is missing and ps holds exactly one argument whose runtime type is exactly
        /// BaseCharacterInfo, a player is created and attached from it. Otherwise the lookup
        /// result, possibly null, is returned.
        /// </summary>
        public Player FindPlayer(string actorID, params object[] ps)
        {
            var player = Find(actorID);
            if (null == player && null != ps && ps.Length == 1 && ps[0].GetType() == typeof(BaseCharacterInfo))
            {
                return NewPlayer(actorID, (ps[0] as BaseCharacterInfo));
            }

            return player;
        }

        /// <summary>
        /// Returns true only when Attach returns the same player object.
        /// </summary>
        public bool AttachPlayer(Player p)
        {
            var bRet = (p == Attach(p));
            return bRet;
        }

        /// <summary>
        /// Returns true when Detach returns the same player object.
        /// </summary>
        public bool DetachPlayer(Player p)
        {
            var bRet = (p != Detach(p));
            return !bRet;
        }
    }
}
