/*
 * Extends the character controller for players and monsters with jumps, attacks, a jump height
 * lock, weapon effects and status visuals. OnJumping sets the launch speed from 跳跃高度, and the
 * OnJumpStarted override counts jumps up to a double jump. An attack goes through
 * OperationsController.DoAttack, which calls back OnStartAttack to choose the animation and the
 * duration that locks operation. UpdateImpl counts that lock down and calls OnAttackOvered, which
 * clears the state and restores the animation. Dropping skills wait for ground before ending and
 * continue their animation on landing.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Events;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Objects.Characters;
using Assets.Script.Objects.Movables;
using Assets.Script.UIView;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Popup;

namespace Assets.Script.Controllers
{
    /// <summary>
    /// 玩家和怪物的控制器：跳跃（含二段跳）、攻击和技能（由OperationsController发起）、跳跃高度锁定、
    /// 武器属性特效、修炼和摆擂状态
    /// </summary>
    public class H2DPlayerController : H2DCharacterController
    {
        protected int mComboWithJumpCount;
        protected float mJumpHeight;
        /// <summary>
        /// A jump request that the next UpdateImpl takes as a player jump.
        /// </summary>
        protected bool mUpdateCanJump;
        /// <summary>
        /// 攻击剩余时间，期间锁定操作
        /// </summary>
        protected float mOperationLockedTimer;
        protected bool mInTransToPoint;
        protected float mInTransToPointStartTime;

        private H2DOperationsController mOperationsController;
        /// <summary>
        /// The lock height is a world y, fixed when the lock is set.
        /// </summary>
        private bool mInMoveLockEndedHeight;
        private float mMoveLockEndedHeight;
        /// <summary>
        /// The handle arrives through the factory's callback and is kept so the effect can be
        /// broken later.
        /// </summary>
        private EffectEvent mOfflineWorksEffect;

        /// <summary>
        /// 连跳计数：0 在地面，1 一段跳（或从高处掉落），2 二段跳
        /// </summary>
        public int ComboWithJumpCount
        {
            get { return mComboWithJumpCount; }
            set { mComboWithJumpCount = value; }
        }

        public H2DOperationsController OperationsController
        {
            get
            {
                // Created on first access.
                if (null == mOperationsController)
                {
                    mOperationsController = new H2DOperationsController(this);
                }
                return mOperationsController;
            }
        }

        /// <summary>
        /// 可移动的边界：场景的边界
        /// </summary>
        public override Rect InSceneRect
        {
            // An empty rect is returned when no scene model exists.
            get { return null == Assets.Script.Logic.Models.InSceneLogicModel.Inst ? new Rect() : Assets.Script.Logic.Models.InSceneLogicModel.Inst.SceneEdge; }
        }

        /// <summary>
        /// 场景尺寸
        /// </summary>
        public virtual Vector2 InSceneSize
        {
            get
            {
                Rect r = InSceneRect;
                // For x 2, width 50, y 20 and height 0, this gives (48, 20).
                return new Vector2(Mathf.Abs(r.width - r.x), Mathf.Abs(r.y - r.height));
            }
        }

        public override bool IsLockedOperate
        {
            get { return mOperationLockedTimer > 0f || base.IsLockedOperate; }
        }

        public override float AttackHSmooth
        {
            get { return OperationsController.SmoothSpeed; }
        }

        public override bool IsNowSkill_PIG_1000KG
        {
            get { return OperationsController.InAttack && OperationsController.DropingMode; }
        }

        public override bool Is_PIG_1000KG_DropInGround
        {
            get { return IsNowSkill_PIG_1000KG && Grounded; }
        }

        #region 初始化
        protected virtual void InitImpl()
        {
        }

        protected virtual void InitOperation()
        {
        }

        protected override bool StartImpl()
        {
            // Operations start before the subclass setup, and both run before the base start.
            InitOperation();
            InitImpl();
            return base.StartImpl();
        }
        #endregion

        #region 跳跃
        protected virtual bool UpdateCanJump
        {
            get { return mUpdateCanJump; }
            set { mUpdateCanJump = value; }
        }

        /// <summary>
        /// 起跳（在空中时为二段跳），operate为玩家操作
        /// </summary>
        public void OnJumping(bool operate)
        {
            // A third jump is refused. Only player-made jumps respect the operation lock.
            if (mComboWithJumpCount >= 2 || (operate && IsLockedOperate))
            {
                return;
            }
            mJumpHeight = 跳跃高度;
            // Height 2 with gravity -20 gives a launch speed of about 8.94.
            VerticalStartSpeed = H2DMovableController.CalculateJumpVerticalSpeed(mJumpHeight, Gravity);
        }

        protected override void OnJumpStarted()
        {
            base.OnJumpStarted();
            ++mComboWithJumpCount;
            Grounded = false;
            // The jump animation is skipped during an attack, so the attack animation keeps
            // playing.
            if (null != mAnimController && !OperationsController.InAttack)
            {
                ChangeAnim(AnimType.跳1, true);
            }
        }

        protected override void OnBeginDrop()
        {
            base.OnBeginDrop();
            if (null != mAnimController && !OperationsController.InAttack && !mBeAttackIsClobbered)
            {
                ChangeAnim(AnimType.跳1, 3);
            }
        }

        protected override void OnDropEnded()
        {
            base.OnDropEnded();
            // A dropping skill goes on with its landing part once it touches ground.
            if (IsNowSkill_PIG_1000KG)
            {
                ContinueSkill_PIG_1000KG();
            }
        }

        /// <summary>
        /// 锁定本次跳跃的最高点
        /// </summary>
        protected void LockMoveEndedHeight(float height)
        {
            mInMoveLockEndedHeight = true;
            // y 1 with height 2 locks at 3, and Movement stops the rise there.
            mMoveLockEndedHeight = CacheTrans.position.y + height;
        }

        protected void UnLockMoveEndedHeight()
        {
            mInMoveLockEndedHeight = false;
        }

        public override bool InMoveLockEndedHeight
        {
            get { return mInMoveLockEndedHeight; }
        }

        public override float MoveLockEndedHeight
        {
            get { return mMoveLockEndedHeight; }
        }
        #endregion

        #region 攻击
        /// <summary>
        /// 开始攻击：skillID为-1时为普通攻击（地面三连击，空中为空中攻击），否则按技能表播放技能动作
        /// </summary>
        public virtual bool OnStartAttack(int skillID, int skillLv, ref float time, ref float smoothDelayTime,
            ref float smoothTime, ref bool isDropingMode)
        {
            if (null == mAnimController)
            {
                return false;
            }
            AnimType anim;
            if (skillID < 0)
            {
                // Grounded attacks advance the combo cycle; an air attack uses 空中攻击1 without
                // advancing it.
                anim = Grounded ? OperationsController.NextNormalAttack() : AnimType.空中攻击1;
                AnimationClipInfo info = ThisAnim[anim];
                if (null == info)
                {
                    return false;
                }
                time = 0f;
                for (int i = 0; i < info.clip.Length; ++i)
                {
                    // Each clip's length is divided by its speed, floored at 0.01. Clips of 0.5
                    // and 0.3 at speeds 1 and 2 give 0.65.
                    time += info.clip[i].length / Mathf.Max(0.01f, info.aSpeed[i]);
                }
            }
            else
            {
                SkillLuaTable.ValDesc sd = SkillLuaTable.Inst[skillID];
                if (null == sd)
                {
                    return false;
                }
                anim = AnimationLuaTable.AnimType(sd.AnimID);
                time = sd.Time;
                smoothDelayTime = sd.SmoothStartTime;
                smoothTime = sd.SmoothTime;
                // Drop mode applies only to skills started in the air with DownGravity above
                // 0.001.
                isDropingMode = !Grounded && sd.DownGravity > 0.001f;
            }
            if (!ChangeAnim(anim, true))
            {
                return false;
            }
            // Operation stays locked for the attack duration, counted down in UpdateImpl.
            mOperationLockedTimer = time;
            if (null != Actor)
            {
                Actor.NowSkillID = skillID;
                Actor.OnSkillStart(skillID, skillLv);
            }
            return true;
        }

        /// <summary>
        /// 攻击结束，不在攻击中时返回false
        /// </summary>
        public virtual bool OnAttackOvered(bool timeOver, float overplusTime)
        {
            if (!OperationsController.InAttack)
            {
                return false;
            }
            // The skill id is read before Overed resets it to -1.
            int skillID = OperationsController.NowSkillID;
            OperationsController.Overed();
            mOperationLockedTimer = 0f;
            if (null != Actor)
            {
                Actor.NowSkillID = -1;
                Actor.OnSkillEnded(skillID);
            }
            if (null != mAnimController)
            {
                if (Grounded)
                {
                    ChangeAnim(Moving ? AnimType.跑1 : AnimType.待机1, false);
                }
                else
                {
                    ChangeAnim(AnimType.跳1, 3);
                }
            }
            return true;
        }

        /// <summary>
        /// 下砸类技能落地后接着播放落地段
        /// </summary>
        public void ContinueSkill_PIG_1000KG()
        {
            ChangeAnim(NowAnimType, 4);
        }
        #endregion

        #region 状态表现
        public void OnUpdateWeaponEffect(string job, double w, double f, double t)
        {
            H2DCharacterModelAnimation modelAnim = GetComponentInChildren<H2DCharacterModelAnimation>();
            if (null != modelAnim)
            {
                modelAnim.UpdateAttrEffect(job, w, f, t);
            }
        }

        /// <summary>
        /// 修炼状态：显示或结束修炼特效
        /// </summary>
        public void OnOfflineWorksChanged(bool inWorks)
        {
            if (inWorks)
            {
                if (null == mOfflineWorksEffect)
                {
                    // The effect is stored when the factory calls back.
                    EffectEventFactory.Create(事件特效类型.修炼, Actor as MovableBase, null, e => mOfflineWorksEffect = e);
                }
            }
            else if (null != mOfflineWorksEffect)
            {
                mOfflineWorksEffect.Break();
                mOfflineWorksEffect = null;
            }
        }

        /// <summary>
        /// 摆擂状态：进入时停止移动
        /// </summary>
        public void OnRingStateChanged(bool inRing)
        {
            if (inRing)
            {
                ForceMoveValue = 0f;
            }
        }
        #endregion

        public override void OnModelLoadOvered(GameObject obj, float scale)
        {
            base.OnModelLoadOvered(obj, scale);
            // Unity's == reports a destroyed component as null, so a model that finishes loading
            // after destruction is ignored.
            if (null == this)
            {
                return;
            }
            // The model's animation component is initialized with this controller's animation
            // data.
            mModelController = obj.GetComponentInChildren<H2DCharacterModelAnimation>();
            if (null != mModelController)
            {
                mModelController.Init(ThisAnim);
            }
            if (null == mAnimController)
            {
                ThisAnim.Init();
            }
        }

        protected override bool UpdateImpl()
        {
            // A pending jump is handled before the attack timers.
            if (UpdateCanJump)
            {
                mUpdateCanJump = false;
                OnJumping(true);
            }
            if (OperationsController.InAttack)
            {
                OperationsController.Update();
                mOperationLockedTimer -= Time.deltaTime;
                // Drop-mode attacks outlast their timer until grounded. The overrun is passed on
                // as positive time, so -0.03 becomes 0.03.
                if (mOperationLockedTimer <= 0f && (!OperationsController.DropingMode || Grounded))
                {
                    OnAttackOvered(true, -mOperationLockedTimer);
                }
            }
            return base.UpdateImpl();
        }

        /// <summary>
        /// 点击其他玩家：在他的位置打开场景对象列表，选中他打开玩家功能列表
        /// </summary>
        void OnClick()
        {
            Player player = Actor as Player;
            // Only other players open the list, and only while the main view exists. The list
            // holds just this player and no NPCs.
            if (null != player && !(player is LocalPlayer) && null != UISingleViewFadePanel<NoFightMainView>.Inst)
            {
                PopupDialogView.Popup(弹框类型.场景对象列表, UISingleViewFadePanel<NoFightMainView>.Inst.gameObject,
                    CacheTrans.position, new List<Npc>(), new List<Player> { player });
            }
        }
    }
}
