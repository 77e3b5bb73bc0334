/*
 * Base behaviour for non-character movable objects: it owns gravity, movement, animation and
 * collider helper controllers and implements their interfaces for them. Start initialises the
 * helpers in a fixed order and then calls StartImpl. Each Update calls UpdateBefore as a gate,
 * then the movement step, which also runs the gravity step and the ground test, then the animation
 * step and UpdateImpl. Subclasses supply speeds through the public fields and react through the
 * virtual hooks.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Logic.Models;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Objects;
using Assets.Script.Objects.Movables;
using Assets.Script.Shared;
using Assets.Script.Tools;

namespace Assets.Script.Controllers.Movables
{
    public abstract class MovableController : ControllerBase,
        IH2DCGravity<H2DGravityController>,
        IH2DCMovable<H2DMovableController>,
        IH2DCAnimation<H2DAnimController>,
        IH2DCCollider<H2DColliderController>
    {
        protected ISceneObject mSceneObject;
        public override ISceneObject SceneObject
        {
            get { return mSceneObject; }
            set { mSceneObject = value; }
        }

        /// <summary>
        /// The character-type flags are constant false for every movable.
        /// </summary>
        public bool IsLocalPlayer { get { return false; } }
        public bool IsMonster { get { return false; } }
        public bool IsPlayer { get { return false; } }
        /// <summary>
        /// The same object as SceneObject, viewed as MovableBase; the cast gives null for other
        /// types.
        /// </summary>
        public MovableBase Movable
        {
            get { return mSceneObject as MovableBase; }
            set { mSceneObject = value; }
        }

        /// <summary>
        /// Copied into Gravity by the gravity Init; 水平速度 is also exposed as SpeedScaleX.
        /// </summary>
        public float 重力 = 3.0f;
        public float 水平速度 = 5.0f;

        protected H2DCharacterModelAnimation mModelController;
        /// <summary>
        /// Passed by reference to GroundMoveTest every movement frame.
        /// </summary>
        protected float mDropToGroundDist;

        #region 场景碰撞层，阻挡层，探测层
        public virtual Rect InSceneRect
        {
            get { return new Rect(); }
        }
        /// <summary>
        /// Uses InSceneLogicModel's ground layer when it exists and the other scene module's layer
        /// otherwise. It returns null when neither exists.
        /// </summary>
        public virtual Rect[] GroundList
        {
            get
            {
                InSceneLogicModel ins = InSceneLogicModel.Inst;
                if (null == ins)
                {
                    if (null == 场景10_模块_场景内通用.Inst)
                        return null;
                    return 场景10_模块_场景内通用.Inst.地面阻挡层;
                }

                return ins.地面阻挡层;
            }
        }
        #endregion

        #region 重力控制
        protected H2DGravityController mGravityController;
        protected float mNowGravity = 0f;
        /// <summary>
        /// This is the gravity actually used by the movement step and JumpHeight; 重力 reaches it
        /// only through the gravity Init or an explicit assignment.
        /// </summary>
        public float Gravity
        {
            get { return mNowGravity; }
            set
            {
                if (0 < value)
                    mNowGravity = 0f;
                mNowGravity = value;
            }
        }
        /// <summary>
        /// The setter creates the gravity controller on demand, so the speed can be assigned before
        /// Start.
        /// </summary>
        public float VerticalSpeed
        {
            get { return mGravityController.VerticalSpeed; }
            set
            {
                if (null == mGravityController)
                    mGravityController = new H2DGravityController(ThisGrivaty);
                mGravityController.VerticalSpeed = value;
            }
        }
        /// <summary>
        /// 垂直速度 is added on top of the gravity speed every movement frame.
        /// </summary>
        public float 垂直速度 = 0f;
        public float 垂直初速度 = 0f;
        protected bool mInGrounded = false;
        public bool Grounded
        {
            get { return mInGrounded; }
            set { mInGrounded = value; }
        }
        protected IH2DCGravity<H2DGravityController> ThisGrivaty { get { return this; } }

        /// <summary>
        /// Creates the gravity controller if the VerticalSpeed setter has not already done so.
        /// </summary>
        bool IH2DCGravity<H2DGravityController>.Init()
        {
            Gravity = 重力;
            if (null == mGravityController)
                mGravityController = new H2DGravityController(ThisGrivaty);
            return mGravityController.Init();
        }

        bool IH2DCGravity<H2DGravityController>.Update()
        {
            return mGravityController.Update();
        }
        #endregion

        #region 附加状态处理
        /// <summary>
        /// 一般物理控制器是不参与如挂起等一类行为的处理的
        /// </summary>
        public virtual bool InBeClobberPause { get { return false; } set { } }
        /// <summary>
        /// 一般物理控制器是不参与如挂起等一类行为的处理的
        /// </summary>
        public virtual float BeClobberHSpeed { get { return 0f; } }
        /// <summary>
        /// 一般物理控制器是不参与如挂起等一类行为的处理的
        /// </summary>
        public virtual float AttackHSmooth { get { return 0f; } }
        #endregion

        #region 所有跳动物 处理垂直移动相关的逻辑
        // ******************** 跳跃 *********************** //
        /// <summary>
        /// 跳跃时的垂直初速度
        /// </summary>
        protected float mVerticalStartSpeed = 0f;
        /// <summary>
        /// 跳跃时的垂直初速度
        /// </summary>
        public float VerticalStartSpeed
        {
            get { return mVerticalStartSpeed; }
            set { mVerticalStartSpeed = value; }
        }
        /// <summary>
        /// 跳起中，即Y速度正值
        /// </summary>
        public bool Jumping { get { return 0 < mGravityController.VerticalSpeed; } }
        /// <summary>
        /// 下坠中，即Y速度负值并且不在地面上
        /// </summary>
        public bool Droping { get { return !ThisMovable.Jumping && 0 > mGravityController.VerticalSpeed && !ThisGrivaty.Grounded; } }
        #endregion

        #region 所有移动物 处理水平移动相关的逻辑
        protected H2DMovableController mMovableController;
        /// <summary>
        /// 移动中
        /// </summary>
        public bool Moving { get { return mMovableController.IsMoving; } }
        /// <summary>
        /// 可变移动速
        /// </summary>
        public virtual float SpeedScaleX
        {
            get { return 水平速度; }
            set { 水平速度 = value; }
        }
        protected float mMovableDir;
        /// <summary>
        /// 移动方向 1 右 -1 左
        /// </summary>
        public float MovableDir
        {
            get { return mMovableDir; }
            set { mMovableDir = value; }
        }

        /// <summary>
        /// 外部输入方向
        /// </summary>
        public float InputSpeedX
        {
            get { return MovableDir; }
        }
        /// <summary>
        /// 取跳跃高度
        /// </summary>
        public virtual float JumpHeight
        {
            // VerticalStartSpeed is cleared after launch, so this gives the planned height only
            // before the launch frame.
            get { return H2DMovableController.CalculateJumpHeight(VerticalStartSpeed, Gravity); }
        }
        /// <summary>
        /// 起跳速度
        /// </summary>
        public float JumpStartSpeed
        {
            get { return VerticalStartSpeed; }
        }
        /// <summary>
        /// 需要矫正模型朝向
        /// </summary>
        public bool UsedModelFlipX
        {
            get { return true; }
        }
        #endregion

        protected CharacterController mController;
        /// <summary>
        /// Fetched lazily and cached.
        /// </summary>
        public CharacterController Controller
        {
            get
            {
                if (null == mController)
                    mController = GetComponent<CharacterController>();
                return mController;
            }
        }

        #region 基于面向的处理
        /// <summary>
        /// 当前生物面向的向量(基于任意轴向平面)
        /// </summary>
        public Vector3 FaceDirection
        {
            get
            {
                return mMovableController.FaceDirection;
            }
            // The setter creates the movement controller on demand, as VerticalSpeed does for
            // gravity.
            set
            {
                if (null == mMovableController)
                    mMovableController = new H2DMovableController(ThisMovable);
                mMovableController.FaceDirection = value;
            }
        }
        public void FixableModelDir()
        {
        }
        #endregion

        #region 追加移动限制条件 执行移动锁
        /// <summary>
        /// 条件：X轴锁定终点（瞬移类型的受击运动使用）
        /// </summary>
        public virtual bool InMoveLockEndedPosX { get { return false; } }
        /// <summary>
        /// 条件：Y轴正向锁定终点（跳跃到结束位置瞬间停止）
        /// </summary>
        public virtual bool InMoveLockEndedHeight { get { return false; } }
        /// <summary>
        /// 条件：Y轴反向锁定终点（跳跃到结束位置时执行移动直到触地）
        /// </summary>
        public virtual bool InMoveLockEndedHeightDown { get { return false; } }
        /// <summary>
        /// X轴锁定终点
        /// </summary>
        public virtual float MoveLockEndedPosX { get { return 0f; } }
        /// <summary>
        /// Y轴正向锁定终点
        /// </summary>
        public virtual float MoveLockEndedHeight { get { return 0f; } }
        /// <summary>
        /// Y轴反向锁定终点
        /// </summary>
        public virtual float MoveLockEndedHeightDown { get { return 0f; } }
        /// <summary>
        /// 最后一帧剩余的时间，用于高速移动时保证达到结束点
        /// </summary>
        public virtual float LastFrameOverplusTime
        {
            get { return 0f; }
            set { }
        }
        #endregion

        #region 跳跃处理
        protected virtual void OnJumpStarted()
        { }
        protected virtual void OnBeginDrop()
        { }
        public virtual void OnJumpToTopper() { }
        protected virtual void OnDropEnded()
        { }

        #endregion

        /// <summary>
        /// Hook run last in a completed movement frame; it receives whether the object was moving
        /// before that frame.
        /// </summary>
        protected virtual bool UpdateMovementImpl(bool wasMoving)
        {
            return true;
        }

        bool IH2DCMovable<H2DMovableController>.Init()
        {
            if (null == mMovableController)
                mMovableController = new H2DMovableController(ThisMovable);
            // Facing starts as the main camera's world-space right vector, so this needs
            // Camera.main to exist at Start.
            mMovableController.FaceDirection = Camera.main.transform.TransformDirection(Vector3.right);
            FixableModelDir();
            return mMovableController.Init();
        }

        bool IH2DCMovable<H2DMovableController>.Update()
        {
            // A pending launch speed becomes the gravity speed, fires OnJumpStarted once and is
            // then cleared.
            if (Mathf.Abs(VerticalStartSpeed) > 0.001f)
            {
                mGravityController.VerticalSpeed = JumpStartSpeed;
                OnJumpStarted();
                VerticalStartSpeed = 0f;
            }

            Vector3 targetPos = CacheTrans.position;
            bool wasMoving = Moving;
            // Any helper returning false ends the frame before MovementAfter, so the transform is
            // not updated that frame.
            if (!mMovableController.UpdateSmoothedMovementDirection(CacheTrans))
                return false;
            if (!mGravityController.Update())
                return false;

            bool collided = false;
            Vector3 moveOffset = Vector3.zero;
            // For example, a gravity speed of -2 with 垂直速度 3 passes 1 to Movement.
            float verticalSpeed = mGravityController.VerticalSpeed + 垂直速度;
            if (!mMovableController.Movement(ref verticalSpeed, ref targetPos, ref collided, ref moveOffset))
                return false;

            // The adjusted speed is written back only when Gravity is at least 0.001 and MovbType
            // is 0. Otherwise the gravity controller keeps its own value.
            if (Gravity >= 0.001f && Movable.MovbType == 0)
                mGravityController.VerticalSpeed = verticalSpeed;

            // The collider controller exists only after the collider Init has run.
            if (null != mColliderController)
            {
                bool wasGrounded = Grounded;
                Rect sceneRect = ThisMovable.InSceneRect;
                // The scene rect is narrowed by one collider diameter. With radius 0.5, x -100000
                // becomes -99999 and width 100000 becomes 99999.
                sceneRect.x += Controller.radius * 2f;
                sceneRect.width -= Controller.radius * 2f;
                Grounded = mColliderController.GroundMoveTest(ThisMovable.Droping, Grounded,
                    mMovableController.RealMovedDir, sceneRect, ref targetPos, ref mDropToGroundDist);
                // Each change of grounded state fires exactly one of the two hooks.
                if (wasGrounded && !Grounded)
                    OnBeginDrop();
                if (!wasGrounded && Grounded)
                    OnDropEnded();
            }

            // MovementAfter receives the ground-corrected targetPos and the grounded state.
            if (!mMovableController.MovementAfter(ThisGrivaty.Grounded, targetPos, CacheTrans))
                return false;

            UpdateMovementImpl(wasMoving);
            return true;
        }

        public IH2DCMovable<H2DMovableController> ThisMovable { get { return this; } }

        #region 动作管理器
        public Animation AnimationInst
        {
            get
            {
                if (null == mAnimations)
                    mAnimations = GetComponentInChildren<Animation>();
                return mAnimations;
            }
        }
        /// <summary>
        /// Clip info is cached per AnimType as it is first requested.
        /// </summary>
        private List<AnimationClipInfo> mAnimClipInfos = new List<AnimationClipInfo>();
        public AnimType NowAnimType
        { get { return mAnimController.NowAnimType; } }
        public int AnimSegment
        { get { return mAnimController.Segment; } }
        private Animation mAnimations;
        public H2DAnimController mAnimController;
        /// <summary>
        /// Searches the cache first and otherwise builds and caches the clip info. A null result is
        /// not cached, so it is rebuilt on the next request. It returns null while SceneObject is
        /// unset.
        /// </summary>
        AnimationClipInfo IH2DCAnimation<H2DAnimController>.this[AnimType t]
        {
            get
            {
                if (null == SceneObject)
                    return null;

                for (int iClip = 0; iClip < mAnimClipInfos.Count; iClip++)
                    if (mAnimClipInfos[iClip].type == t)
                        return mAnimClipInfos[iClip];

                AnimationClipInfo ret = AnimationClipInfo.Builder(t, gameObject,
                    SceneObject.ModelID, SceneObject.AnimGroupID, SceneObject.ModelName, AnimationInst);
                if (null != ret)
                    mAnimClipInfos.Add(ret);
                return ret;
            }
        }
        public bool ChangeAnim(AnimType animType, bool stop)
        {
            AnimationClipInfo clipInfo = ThisAnim[animType];

            if (null == clipInfo || null == clipInfo.clip)
                return false;

            // With stop set, the current animation is force-stopped before switching.
            if (stop)
                mAnimController.FocusStopNowAnim();
            mAnimController.NowAnimType = animType;
            return true;
        }

        public bool ChangeAnim(AnimType animType, int segNum)
        {
            AnimationClipInfo clipInfo = ThisAnim[animType];

            if (null == clipInfo || null == clipInfo.clip)
                return false;

            mAnimController.NowAnimType = animType;
            // segNum is 1-based; for example, 2 is stored as segment 1.
            mAnimController.Segment = segNum - 1;
            return true;
        }
        /// <summary>
        /// The animation controller is created only when a child Animation exists. The animation
        /// Update skips the step when it is missing.
        /// </summary>
        bool IH2DCAnimation<H2DAnimController>.Init()
        {
            if (null != AnimationInst)
            {
                mAnimController = new H2DAnimController(ThisAnim);
            }
            return true;
        }
        bool IH2DCAnimation<H2DAnimController>.Update()
        {
            if (null != mAnimController)
                mAnimController.Update();
            return true;
        }

        public IH2DCAnimation<H2DAnimController> ThisAnim { get { return this; } }
        public override H2DAnimController AnimController { get { return mAnimController; } }
        #endregion

        #region 碰撞管理器
        public float 生物移动碰撞宽度 = 1;
        public float GroundColliderWidth { get { return 生物移动碰撞宽度; } }
        protected H2DColliderController mColliderController;
        public H2DColliderController ColliderController { get { return mColliderController; } }
        /// <summary>
        /// Every call builds a new collider controller at the current local position, replacing the
        /// previous one.
        /// </summary>
        bool IH2DCCollider<H2DColliderController>.Init()
        {
            mColliderController = new H2DColliderController(ThisCollider);
            mColliderController.Init(CacheTrans.localPosition);
            return true;
        }

        bool IH2DCCollider<H2DColliderController>.Update()
        {
            return true;
        }
        public IH2DCCollider<H2DColliderController> ThisCollider { get { return this; } }

        /// <summary>
        /// 当前技能为野猪王
        /// </summary>
        public virtual bool IsNowSkill_PIG_1000KG { get { return false; } }
        public virtual bool Is_PIG_1000KG_DropInGround { get { return false; } }
        #endregion

        /// <summary>
        /// 是否能响应破招
        /// </summary>
        public virtual bool IsCanBreakClobberedSatae { get { return false; } }

        /// <summary>
        /// Gravity is initialised first because the movement step reads mGravityController.
        /// StartImpl runs after all four helpers exist.
        /// </summary>
        public void Start()
        {
            ThisGrivaty.Init();
            ThisCollider.Init();
            ThisMovable.Init();
            ThisAnim.Init();
            StartImpl();
        }
        protected virtual bool StartImpl() { return true; }
        protected virtual bool UpdateBefore() { return true; }
        protected virtual bool UpdateImpl() { return true; }
        /// <summary>
        /// When UpdateBefore returns false, movement, animation and UpdateImpl are all skipped for
        /// that frame.
        /// </summary>
        private void Update()
        {
            if (UpdateBefore())
            {
                ThisMovable.Update();
                ThisAnim.Update();
                UpdateImpl();
            }
        }
    }
}
