/*
 * Drives the locally controlled player character by turning keyboard horizontal input, an
 * on-screen slider and skill or jump buttons into movement, jump and attack calls on the base
 * player controller. Each start, stop, jump, attack and skill is reported to LocalPlayer.Inst.
 * Movement state is shared between the polled ForceMoveValue getter, which watches for changes in
 * rounded direction, and the slider callbacks, which set a flag that UpdateImpl consumes. The
 * DoFindWay coroutine walks toward a transition point or NPC position, sends the chosen ground
 * point to the server and waits until close. It then opens an NPC function, a task dialog or the
 * copy-scene view, and clearing AutoMoving stops it.
 */
using UnityEngine;
using System.Collections;
using Assets.Script.Objects.Characters;
using Assets.Script.Objects;
using Assets.Script.Logic.Models;
using Assets.Script.Logic.ViewModels;
using Assets.Script.Network.TcpIP;
using Assets.Script.Network.Messages;
using Assets.Script.Tools;
using Assets.Script.Tools.Maths;
using Assets.Script.Controllers;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.UIView.Intro;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView;
using Assets.Script.Text;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.CopyScene;
using Assets.Script.Shared;

namespace Assets.Script.Controllers
{
    /// <summary>
    /// Also serves as the IH2DCCamera source, giving the camera the grounded-time timer and the
    /// CharacterController bounds.
    /// </summary>
    public class H2DLocalPlayerController : H2DPlayerController, IH2DCCamera
    {
        public H2DCameraController mCameraCtrl;
        /// <summary>
        /// Raw horizontal input plus forced move value from the last ForceMoveValue read; its
        /// rounded value is the baseline for detecting direction changes on the next read.
        /// </summary>
        private float mLastInputAxisRaw;
        /// <summary>
        /// True between a reported start-move and the matching stop; used to report a stop only
        /// once when operation becomes locked.
        /// </summary>
        private bool mIsMoving = false;
        /// <summary>
        /// Set in OnJumpStarted and cleared in OnDropEnded, so the move-ended height is unlocked
        /// only after a jump that locked it, not after a plain fall.
        /// </summary>
        private bool mInJumping = false;
        /// <summary>
        /// Set by the slider's change callback and consumed in UpdateImpl once operation is no
        /// longer locked, so a change made during a lock is applied afterwards.
        /// </summary>
        private bool mMoveStackChanged = false;

        /// <summary>
        /// True while DoFindWay runs; the AutoMoving setter checks it to decide whether to stop the
        /// coroutine and the movement.
        /// </summary>
        private bool mInFindWay = false;
        private Vector3 mLastFindWayPos = Vector3.zero;
        private int mFindWayNpcID;
        /// <summary>
        /// Defaults to max, which falls outside the NPC-function range checked in DoFindWay, so the
        /// task-dialog branch is taken unless a function is set.
        /// </summary>
        private Npc功能类型 mFindWayEndFunc = Npc功能类型.max;
        private int mFindWayEndTaskID;
        private SceneTransPoint mFindWayTransPoint;
        private byte mFindWayInstIndex;
        /// <summary>
        /// Stays -1 when the single-argument OnFindWay overload is used.
        /// </summary>
        private int mFindWayChapterID = -1;

        private bool mAutoMoving;

        private static H2DLocalPlayerController mLocalPlayer = null;

        public UISlider 移动摇杆;
        /// <summary>
        /// StartMove reports a start only when the direction differs from this, so repeated slider
        /// changes in the same direction send nothing new.
        /// </summary>
        private ActorMoveDir mLastMoveDir;

        /// <summary>
        /// Accumulates time spent grounded with an unchanged moving state; reset to 0 when moving
        /// starts or stops on the ground, or while jumping.
        /// </summary>
        private float mLockCameraTimer = 0f;
        /// <summary>
        /// Counted down in UpdateImpl; while positive it keeps IsLockedOperate true, and on
        /// reaching zero the current attack is ended.
        /// </summary>
        protected float mDropedWaitSkillTimer = 0f;
        float IH2DCCamera.LockCameraTimer
        {
            get { return mLockCameraTimer; }
        }
        Bounds IH2DCCamera.Bounds
        {
            // Looks up the CharacterController on every read.
            get { return this.GetComponent<CharacterController>().bounds; }
        }
        public static H2DLocalPlayerController LocalPlayerController
        {
            get { return mLocalPlayer; }
        }

        public bool AutoMoving
        {
            get { return mAutoMoving; }
            // Acts only on an actual change; LocalPlayer is notified of every change, and turning
            // it off during find-way also cancels the coroutine and stops movement.
            set 
            {
                if (mAutoMoving != value)
                {
                    mAutoMoving = value;
                    if (!mAutoMoving && mInFindWay)
                    {
                        // Stopping by name works because DoFindWay is always started with the
                        // string form of StartCoroutine.
                        StopCoroutine("DoFindWay");
                        StopMove();
                    }

                    LocalPlayer lp = this.Actor as LocalPlayer;
                    lp.OnUpdateAutoMoving(mAutoMoving);
                }
            }
        }
        public SceneTransPoint FindWayTransPoint
        {
            get { return mFindWayTransPoint; }
            set { mFindWayTransPoint = value; }
        }

        protected override void InitImpl()
        {
            // Registers this instance as the static LocalPlayerController; OnDestroy clears it.
            mLocalPlayer = this;
        }
        protected override void OnDestroy()
        {
            mLocalPlayer = null;
            base.OnDestroy();

            // Reports a final stop at the current local position so the player is not left
            // recorded as moving.
            LocalPlayer.Inst.OnStopMove(this.CacheTrans.localPosition, true);
        }
        private void OnDisable()
        {
            LocalPlayer.Inst.OnStopMove(this.CacheTrans.localPosition, true);
        }
        public override bool IsLockedOperate
        {
            // Automatic movement or auto fight always count as unlocked; otherwise any running
            // lock timer, a base lock, a missing actor or a dead actor locks input.
            get
            {
                if (AutoMoving || LocalPlayer.Inst.InAutoFight)
                {
                    return false;
                }
                return mOperationLockedTimer > 0f || mDropedWaitSkillTimer > 0f
                    || base.IsLockedOperate || Actor == null || !Actor.Alive;
            }
        }

        #region 角色移动相关控制
        public override float ForceMoveValue
        {
            // Polled getter with side effects: it reads input, clears AutoMoving on keyboard input
            // and reports start or stop when the rounded direction changes.
            get
            {
                if (IsLockedOperate || LocalPlayer.Inst.InState(ActorState.Ring))
                {
                    // Reports the stop only once, because mIsMoving is cleared right after.
                    if (mIsMoving)
                    {
                        //强制设置移动为0，当锁住操作时，锁住操作前移动了，再锁住操作时，发现停止移动了，有时会出现移动卡住的现象。
                        LocalPlayer.Inst.OnStopMove(CacheTrans.position, !AutoMoving);
                        mIsMoving = false;
                    }
                    return 0f;
                }

                if (!LocalPlayer.Inst.InAutoFight)
                {
                    if (Input.GetAxisRaw("Horizontal") != 0f)
                    {
                        AutoMoving = false;
                    }

                    // Casting to int truncates toward zero, so adding or subtracting 0.5 first
                    // rounds away from zero at the half: 0.7 gives 1, -0.3 gives 0, -0.6 gives -1.
                    int oldV = (int)(mLastInputAxisRaw > 0f ? mLastInputAxisRaw + .5f : mLastInputAxisRaw - .5f)
                        + (int)(base.ForceMoveValue > 0f ? base.ForceMoveValue + .5f : base.ForceMoveValue - .5f);

                    float forceMoveValue = base.ForceMoveValue;
                    // The slider is read only when no forced value is set; its centre 0.5 means no
                    // movement, anything below is left (-1) and anything above is right (+1).
                    if (null != 移动摇杆 && forceMoveValue == 0f)
                    {
                        if (移动摇杆.value < 0.5f)
                        {
                            forceMoveValue = -1f;
                        }
                        else if (移动摇杆.value > 0.5f)
                        {
                            forceMoveValue = 1f;
                        }
                    }
                    mLastInputAxisRaw = Input.GetAxisRaw("Horizontal") + forceMoveValue;

                    int newV = (int)(mLastInputAxisRaw > 0f ? mLastInputAxisRaw + .5f : mLastInputAxisRaw - .5f)
                        + (int)(base.ForceMoveValue > 0f ? base.ForceMoveValue + .5f : base.ForceMoveValue - .5f);

                    // Example: previous raw value 0 and base 0 give oldV 0; pressing right gives
                    // raw 1 and newV 1, so a start-move is reported with 1.
                    if (oldV != newV)
                    {
                        if (newV == 0)
                        {
                            // While AutoMoving the stop report is skipped but mIsMoving is still
                            // cleared.
                            if (!AutoMoving)
                            {
                                LocalPlayer.Inst.OnStopMove(CacheTrans.position, !AutoMoving);
                            }

                            mIsMoving = false;
                        }
                        else
                        {
                            mIsMoving = true;
                            if (!AutoMoving)
                            {
                                LocalPlayer.Inst.OnStartMove(mLastInputAxisRaw, CacheTrans.position, !AutoMoving);
                            }
                        }
                    }
                    else if (!mIsMoving && newV != 0)
                    {
                        // The rounded value did not change but movement was not flagged, as after
                        // a lock cleared mIsMoving; report the start again.
                        mIsMoving = true;
                        LocalPlayer.Inst.OnStartMove(mLastInputAxisRaw, CacheTrans.position, !AutoMoving);
                    }
                }
                else
                {
                    // During auto fight player input is ignored and only the base forced value
                    // passes through, with no start or stop reports from here.
                    mLastInputAxisRaw = base.ForceMoveValue;
                }

                return mLastInputAxisRaw;
            }
            set
            {
                base.ForceMoveValue = value;
            }
        }
        public override float NowOperationDir
        {
            get
            {
                // Overwrites the baseline used by ForceMoveValue with keyboard input alone, which
                // affects the next change detection there.
                mLastInputAxisRaw = Input.GetAxisRaw("Horizontal");

                return mLastInputAxisRaw + base.ForceMoveValue;
            }
        }
        #endregion

        #region 可移动的边界外层范围设置
        public override Rect InSceneRect
        {
            get
            {
                // Falls back to the map view model's edge when InSceneLogicModel has no instance.
                if (null == InSceneLogicModel.Inst)
                {
                    //出现在城里时，InSceneLogicModel可能为空
                    if (null != LogicModelBase<场景10_模块_场景内通用>.Inst)
                    {
                        return SingletonMBT<Map2DDataViewModel>.Inst.SceneEdge;
                    }
                    else
                    {
                        // A zero rectangle when neither model instance exists.
                        return new Rect(0f, 0f, 0f, 0f);
                    }
                }

                return InSceneLogicModel.Inst.SceneEdge;
            }
        }
        public override Vector2 InSceneSize
        {
            get
            {
                // The camera controller is looked up lazily and cached; zero size is returned when
                // it or its bounds controller is missing.
                if (null == mCameraCtrl)
                {
                    mCameraCtrl = this.GetComponent<H2DCameraController>();
                }

                if (null == mCameraCtrl || null == mCameraCtrl.mBoundsController)
                {
                    return Vector2.zero;
                }

                return mCameraCtrl.mBoundsController.InSceneSize;
            }
        }
        #endregion

        #region 操作对应的事件处理
        /// <summary>
        /// Empty override; the base implementation is not called.
        /// </summary>
        protected override void InitOperation()
        {
        }

        /// <summary>
        /// Only the first press binds the slider and subscribes OnMoveStackChanged to it; later
        /// presses keep the already stored slider.
        /// </summary>
        public void OnMoveStackPressed(UISlider slider)
        {
            if (LocalPlayer.Inst.InRingState) //擂台模式按钮解锁
            {
                return;
            }

            if (LocalPlayer.Inst.InAutoFight)
            {
                // Auto fight blocks manual movement and shows a prompt instead.
                AutoSingleT<IntroTextManager>.Inst.AddIntroTimer
                    (SharedShowStrings.请先取消托管状态 + "，" + SharedShowStrings.方可进行手动操作, 2);
                return;
            }
            if (null == 移动摇杆)
            {
                移动摇杆 = slider;
                EventDelegate.Add(移动摇杆.onChange, OnMoveStackChanged);
            }
        }
        public void OnMoveStackReleased()
        {
            if (LocalPlayer.Inst.InState(ActorState.Ring)) //擂台模式按钮解锁
            {
                return;
            }

            if (LocalPlayer.Inst.InAutoFight)
            {
                return;
            }
            // StopMove also recentres the slider and clears the forced move value.
            StopMove();
        }

        public void OnMoveStackChanged()
        {
            if (LocalPlayer.Inst.InState(ActorState.Ring)) //擂台模式按钮解锁
            {
                return;
            }

            if (LocalPlayer.Inst.InAutoFight)
            {
                return;
            }
            // Movement itself is deferred to UpdateImpl through the flag below.
            AutoMoving = false;
            mMoveStackChanged = true;
        }

        /// <summary>
        /// Returns false when auto fighting, locked, a skill is already running (NowSkillID not -1)
        /// or falling with less than 1 unit left to the ground; otherwise true even if DoAttack
        /// fails.
        /// </summary>
        public bool OnAttackBtnPressing(int skillID, int skillLv)
        {
            if (LocalPlayer.Inst.InAutoFight)
            {
                return false;
            }
            if (IsLockedOperate || Actor.NowSkillID != -1)
            {
                return false;
            }
            if (ThisMovable.Droping && mDropToGroundDist < 1f)
            {
                return false;
            }

            // Horizontal speed is zeroed before a basic attack only when there is no animation
            // controller or the current animation is one of the two listed; otherwise it is kept.
            if (null == AnimController
                    || AnimController.NowAnimType == AnimType.待机1
                    || AnimController.NowAnimType == AnimType.跑1)
            {
                MovableController.MoveSpeed = 0f;
            }
            if (OperationsController.DoAttack(-1, skillLv))
            {
                // The attack is reported only when DoAttack succeeds.
                LocalPlayer.Inst.OnAttackOperate(!AutoMoving);
            }
            AutoMoving = false;
            return true;
        }

        /// <summary>
        /// Dispatches by slot; any slot not handled below returns false.
        /// </summary>
        public bool OnSkillActionBtnPress(技能槽位 s, int skillID, int skillLv)
        {
            if (LocalPlayer.Inst.InAutoFight)
            {
                AutoSingleT<IntroTextManager>.Inst.AddIntroTimer
                    (SharedShowStrings.请先取消托管状态 + "，" + SharedShowStrings.方可进行手动操作, 2);
                return false;
            }
            switch (s)
            {
                case 技能槽位.普攻:
                    // The basic-attack slot repeats the checks and steps of OnAttackBtnPressing.
                    if (IsLockedOperate || Actor.NowSkillID != -1)
                    {
                        return false;
                    }
                    if (ThisMovable.Droping && mDropToGroundDist < 1f)
                    {
                        return false;
                    }

                    if (null == AnimController
                        || AnimController.NowAnimType == AnimType.待机1
                        || AnimController.NowAnimType == AnimType.跑1)
                    {
                        MovableController.MoveSpeed = 0f;
                    }
                    if (OperationsController.DoAttack(-1, skillLv))
                    {
                        LocalPlayer.Inst.OnAttackOperate(!AutoMoving);
                    }
                    AutoMoving = false;
                    return true;
                case 技能槽位.跳:
                    // Jumping needs the same lock and running-skill checks but not the fall
                    // distance check.
                    if (IsLockedOperate || Actor.NowSkillID != -1)
                    {
                        return false;
                    }
                    OnJumping(true);

                    AutoMoving = false;
                    return true;
                case 技能槽位.技能1:
                case 技能槽位.技能2:
                case 技能槽位.技能3:
                    // A running skill always blocks, even when a lock could otherwise be broken.
                    if (Actor.NowSkillID != -1)
                    {
                        return false;
                    }
                    SkillLuaTable.ValDesc sbd = SkillLuaTable.Inst[skillID];
                    if (IsLockedOperate)
                    {
                        // A lock can be overridden only when the player is clobbered, the skill
                        // can break clobber, the clobber lock timer is at or below 0.001 and the
                        // player is airborne; any other case refuses.
                        if (null == sbd || !mBeAttackIsClobbered || !sbd.CanBreakClobber
                            || mBeClobberLockedTimer > .001f || Grounded)
                        {
                            return false;
                        }
                    }

                    bool bNoHP = LocalPlayer.Inst.BaseInfo.HP <= 0;
                    // With HP at or below zero a clobber-breaking skill is refused while
                    // clobbered.
                    if (mBeAttackIsClobbered && sbd.CanBreakClobber && bNoHP)
                    {
                        return false;
                    }

                    // The trans-to-point state blocks further skills but expires after 1 second of
                    // real time, measured with realtimeSinceStartup so time scaling does not
                    // affect it.
                    if (mInTransToPoint && Time.realtimeSinceStartup - mInTransToPointStartTime > 1f)
                    {
                        mInTransToPoint = false;
                    }
                    if (mInTransToPoint)
                    {
                        return false;
                    }

                    MovableController.MoveSpeed = 0f;
                    if (OperationsController.DoAttack(skillID, skillLv))
                    {
                        // Only this skill ID enters the trans-to-point state; TransToPointEnded
                        // clears it.
                        if (30062 == skillID)  //长按
                        {
                            mInTransToPoint = true;
                            mInTransToPointStartTime = Time.realtimeSinceStartup;
                        }
                        LocalPlayer.Inst.OnSkillOperate(skillID, skillLv, !AutoMoving);
                    }
                    // AutoMoving is cleared and true returned even when DoAttack fails.
                    AutoMoving = false;
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the same guards as the jump slot plus the ring-state and auto-fight checks.
        /// </summary>
        private void OnJumpButtonPressed()
        {
            if (LocalPlayer.Inst.InRingState) //擂台模式按钮解锁
            {
                return;
            }

            if (LocalPlayer.Inst.InAutoFight)
            {
                AutoSingleT<IntroTextManager>.Inst.AddIntroTimer
                    (SharedShowStrings.请先取消托管状态 + "，" + SharedShowStrings.方可进行手动操作, 2);
                return;
            }
            if (IsLockedOperate || Actor.NowSkillID != -1)
            {
                return;
            }

            OnJumping(true);

            AutoMoving = false;
        }

        /// <summary>
        /// Passes straight through to the base implementation.
        /// </summary>
        public override bool OnStartAttack(int skillID, int skillLv, ref float time, ref float smoothDelayTime,
            ref float smoothTime, ref bool isDropingMode)
        {
            bool bRes = base.OnStartAttack(skillID, skillLv, ref time, ref smoothDelayTime, ref smoothTime,
                ref isDropingMode);


            return bRes;
        }

        public override void DoBeClobberd(Vector3 pos, float hSpeed, float vSpeed, float freeTimer)
        {
            base.DoBeClobberd(pos, hSpeed, vSpeed, freeTimer);
        }

        public override void DoBeAttacked(Vector3 pos, float hSpeed, float vSpeed, float time,
            float freeTimer, float r, bool isDirect)
        {
            base.DoBeAttacked(pos, hSpeed, vSpeed, time, freeTimer, r, isDirect);
        }
        #endregion

        /// <summary>
        /// Same value as the explicit IH2DCCamera property, available without an interface cast.
        /// </summary>
        public float LockCameraTimer
        {
            get { return mLockCameraTimer; }
        }

        public bool FaceRight
        {
            // A zero x direction counts as facing left.
            get { return FaceDirection.x > 0; }
        }
        public float DropedWaitSkillTimer
        {
            set { mDropedWaitSkillTimer = value; }
            get { return mDropedWaitSkillTimer; }
        }

        protected override bool UpdateImpl()
        {
            // The flag survives while operation is locked, so a slider change made during a lock
            // is applied once it lifts.
            if (mMoveStackChanged && !IsLockedOperate)
            {
                if (null != 移动摇杆)
                {
                    float dist = 0f;
                    ActorMoveDir dir = ActorMoveDir.max;
                    bool brocast = false;
                    if (移动摇杆.value < 0.5f)
                    {
                        dist = -1f;
                        brocast = true;
                        dir = ActorMoveDir.left;
                    }
                    else if (移动摇杆.value > 0.5f)
                    {
                        dist = 1f;
                        brocast = true;
                        dir = ActorMoveDir.right;
                    }
                    // With the slider exactly at 0.5 no start is reported, the forced value
                    // becomes 0 and the direction is set to max.
                    StartMove(brocast, dist, dir);

                    mMoveStackChanged = false;
                }
            }

            if (mDropedWaitSkillTimer > 0f)
            {
                // When the countdown crosses zero the pending special skill continues first, then
                // the attack is ended.
                mDropedWaitSkillTimer -= Time.deltaTime;
                if (mDropedWaitSkillTimer <= 0f)
                {
                    if (IsNowSkill_PIG_1000KG)
                    {
                        ContinueSkill_PIG_1000KG();
                    }

                    OnAttackOvered(false, 0f);
                }
            }

            // The base update runs after the local input handling of this frame.
            return base.UpdateImpl();
        }

        private void StartMove(bool moved, float dist, ActorMoveDir dir)
        {
            if (LocalPlayer.Inst.InState(ActorState.Ring)) //擂台模式按钮解锁
            {
                return;
            }
            // A start is reported only for an actual move in a new direction; the forced value is
            // always written.
            if (moved && dir != mLastMoveDir)
            {
                LocalPlayer.Inst.OnStartMove(dist, this.CacheTrans.position, !AutoMoving);
            }

            // The setter writes the base forced value, which the ForceMoveValue getter picks up on
            // its next read.
            ForceMoveValue = dist;
            mLastMoveDir = dir;
        }
        public void StopMove()
        {
            // Reports the stop with the local position, clears the moving state and direction, and
            // recentres the slider so the getter's slider fallback yields 0.
            LocalPlayer.Inst.OnStopMove(this.CacheTrans.localPosition, !AutoMoving);
            mIsMoving = false;
            mLastMoveDir = ActorMoveDir.stop;
            if (null != 移动摇杆)
            {
                移动摇杆.value = 0.5f;
            }
            ForceMoveValue = 0f;
        }

        #region 角色的跳和下落控制
        protected override bool UpdateCanJump
        {
            // A Jump button press from Unity input also allows a jump; the setter writes the base
            // field directly.
            get { return Input.GetButtonDown("Jump") || base.UpdateCanJump; }
            set { mUpdateCanJump = value; }
        }

        protected override void OnJumpStarted()
        {
            base.OnJumpStarted();
            mInJumping = true;
            // Locks the height at which movement ends to the jump height until OnDropEnded unlocks
            // it.
            LockMoveEndedHeight(mJumpHeight);
            LocalPlayer.Inst.OnJumpOperate(this.CacheTrans.position, mComboWithJumpCount, !AutoMoving);
        }
        protected override void OnBeginDrop()
        {
            base.OnBeginDrop();
            // A fall that did not start with a jump counts as combo step 1.
            if (0 == mComboWithJumpCount)
            {
                mComboWithJumpCount = 1;
            }
        }

        protected override void OnDropEnded()
        {
            // Landing resets the jump combo, unlocks the height only if this was a jump, and
            // reports a stop when there is no horizontal movement.
            base.OnDropEnded();
            mComboWithJumpCount = 0;
            if (mInJumping)
            {
                UnLockMoveEndedHeight();
            }
            mInJumping = false;

            if (!ThisMovable.Moving)
            {
                LocalPlayer.Inst.OnStopMove(this.CacheTrans.localPosition, true);
            }
        }
        #endregion

        protected override bool UpdateMovementImpl(bool wasMoving)
        {
            // Grounded time feeds the camera timer; any change in moving state on the ground, or
            // being in a jump, restarts it from zero.
            if (ThisGrivaty.Grounded)
            {
                mLockCameraTimer += Time.deltaTime;
                if (ThisMovable.Moving != wasMoving)
                {
                    mLockCameraTimer = 0f;
                }
            }
            else if (ThisMovable.Jumping)
            {
                mLockCameraTimer = 0f;
            }

            // Always reports the movement update as handled.
            return true;
        }

        public void OnCameraShake(byte lv)
        {
            // The camera controller is looked up lazily; without one the shake is ignored.
            if (null == mCameraCtrl)
            {
                mCameraCtrl = this.GetComponent<H2DCameraController>();
            }
            if (null != mCameraCtrl)
            {
                mCameraCtrl.OnCameraShake(lv);
            }
        }


        /// <summary>
        /// 技能释放失败时结束长按技能的位移状态
        /// </summary>
        public void TransToPointEnded()
        {
            mInTransToPoint = false;
        }

        public void OnFindWay(SceneTransPoint tp)
        {
            // Uses chapter -1 and index 0 as the copy-scene selection.
            OnFindWay(tp, -1, 0);
        }
        public void OnFindWay(SceneTransPoint tp, int chapID, byte clipIndex)
        {
            if (LocalPlayer.Inst.InRingState) //擂台模式按钮解锁
            {
                return;
            }

            this.FindWayTransPoint = tp;
            mFindWayChapterID = chapID;
            mFindWayInstIndex = clipIndex;
            // The target is the transition point's local position; a pending find-way is cancelled
            // and restarted.
            mLastFindWayPos = this.FindWayTransPoint.transform.localPosition;
            StopCoroutine("DoFindWay");
            mInFindWay = false;
            StartCoroutine("DoFindWay");
        }
        public void OnFindWay(Vector3 posDst, int npcID, Npc功能类型 func, int taskID)
        {
            if (LocalPlayer.Inst.InRingState) //擂台模式按钮解锁
            {
                return;
            }

            // Clearing the transition point makes DoFindWay take the NPC or task branch on
            // arrival.
            this.FindWayTransPoint = null;
            mFindWayNpcID = npcID;
            mLastFindWayPos = posDst;
            mFindWayEndFunc = func;
            mFindWayEndTaskID = taskID;
            StopCoroutine("DoFindWay");
            mInFindWay = false;
            StartCoroutine("DoFindWay");
        }
        /// <summary>
        /// Three phases, each after a one-frame yield: choose the ground below the target, send it
        /// and wait until near, then run the arrival action; AutoMoving is cleared at the end.
        /// </summary>
        IEnumerator DoFindWay()
        {
            mInFindWay = true;
            Segment2D minPosYGroundDst = null;
            Vector3 posSrc = Vector3.zero;
            Vector3 dirDist = Vector3.zero;

            // The arrival tolerance is random between 0.5 and 2.5, but fixed at 0.5 when heading
            // to a transition point.
            float minDist = UnityEngine.Random.Range(0.5f, 2.5f);

            LocalPlayer lp = this.Actor as LocalPlayer;
            if (lp.InSceneState)
            {
                posSrc = this.CacheTrans.localPosition;
                posSrc.z = mLastFindWayPos.z = 0f;

                Segment2D[] gronds = H2DColliderController.StaticSegments;
                float minDistYDst = 9999f;  //目标点和穿点要可能近的地面
                float minDistYSrc = 9999f;  //寻路起始点和穿点不要离的太近,否则看着有点怪
                if (null != FindWayTransPoint)
                {
                    minDist = .5f; //更小才好，换了场景就会有问题
                }

                int i = 0;
                // Picks the ground segment whose centre lies strictly below the target and nearest
                // to it; with target y 5 and grounds at 1, 4 and 6, the one at 4 is chosen.
                while (i < gronds.Length)
                {
                    float groundY = gronds[i].Center.y;

                    if (groundY < mLastFindWayPos.y && mLastFindWayPos.y - groundY < minDistYDst)
                    {
                        minDistYDst = mLastFindWayPos.y - groundY;
                        minPosYGroundDst = gronds[i];
                    }
                    if (groundY <= posSrc.y && posSrc.y - groundY < minDistYSrc)
                    {
                        minDistYSrc = posSrc.y - groundY;
                    }
                    ++i;
                }
            }

            yield return 0;
            // Without a ground below the target no message is sent and there is no wait.
            if (lp.InSceneState && null != minPosYGroundDst)
            {
                // The target keeps its x but takes the ground segment's minimum y, so the point
                // sent lies on that ground.
                Vector3 pos = new Vector3(mLastFindWayPos.x, minPosYGroundDst.Min.y, 0f);
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_FindWayPoint>.Create(pos));

                posSrc = this.CacheTrans.localPosition;
                posSrc.z = 0f;
                dirDist = posSrc - pos;

                // Polls once per frame until within the tolerance or until the copy-scene view has
                // an instance.
                while (dirDist.magnitude > minDist
                    && null == UISingleViewFadePanel<SingledCopySceneView>.Inst)
                {
                    yield return 0;
                    posSrc = this.CacheTrans.localPosition;
                    posSrc.z = 0f;
                    dirDist = posSrc - pos;
                }
            }

            yield return 0;
            if (lp.InSceneState)
            {
                if (null == FindWayTransPoint)  //需要弹对话框
                {
                    // NPC function values from 0 up to, but not including, 任务对话 run that function;
                    // anything else shows the task's dialogs from the NPC found by ID.
                    if (mFindWayEndFunc >= 0 && mFindWayEndFunc < Npc功能类型.任务对话)
                    {
                        NpcFunctionDialog.OnExcuteNpcFunction(mFindWayEndFunc);
                    }
                    else
                    {
                        TaskLuaTable.ValDesc tvd = TaskLuaTable.Inst[mFindWayEndTaskID];

                        if (null != tvd)
                        {
                            Npc npc = AutoSingleT<NpcManager>.Inst.FindNpc(mFindWayNpcID);
                            if (null != npc)
                            {
                                PopupDialogView.Popup(弹框类型.NPC对话气泡, UISingleViewFadePanel<NoFightMainView>.Inst.gameObject, npc, tvd.Dialogs,
                                    NPC对话类型.任务);
                            }
                        }
                    }
                }
                else
                {
                    // Existing copy-scene UI and dialogs are closed first; the view is reopened
                    // only if the transition point's chapter entry has a copy scene, preselecting
                    // the stored chapter and index.
                    SingletonMBT<NGUI2DRootPanel>.Inst.CloseUI(界面类型.单人副本界面);
                    PopupDialogView.CloseDialogs();

                    if (SingledCopySceneView.HasCopyScene(FindWayTransPoint.章节入口ID))
                    {
                        SingledCopySceneView view = SharedUIViewData.LoadUIViewRes<SingledCopySceneView>(界面类型.单人副本界面);
                        view.章节入口ID = FindWayTransPoint.章节入口ID;
                        view.选中章节ID = mFindWayChapterID;
                        view.选中副本索引 = mFindWayInstIndex;
                    }
                }
            }

            // mInFindWay is still true here, so if AutoMoving was set the setter also runs
            // StopMove; the explicit notify still reaches LocalPlayer when AutoMoving was already
            // false.
            AutoMoving = false;
            lp.OnUpdateAutoMoving(false);
        }
    }
}
