/*
 * Drives a creature through the MovableController base. UpdateBefore runs each frame: it counts
 * down the hit and clobber lock timers, moves a flying creature straight to its target and returns
 * false, steers toward a goto point by setting ForceMoveValue, and then copies ForceMoveValue into
 * MovableDir. DoBeAttacked and DoBeClobberd set the knockback speed, the lock timers and any
 * upward launch. The landing override clears the clobber state. DoLevelUp is a coroutine that
 * makes the level-up effect and its floating text one frame apart.
 */
using System.Collections;
using UnityEngine;
using Assets.Script.Controllers.Movables;
using Assets.Script.Events;
using Assets.Script.Objects.Characters;
using Assets.Script.Objects.Movables;

namespace Assets.Script.Controllers
{
    /// <summary>
    /// 生物控制器：由ForceMoveValue驱动左右移动，处理受击、击飞、飞行、寻路到点和升级表现
    /// </summary>
    public class H2DCharacterController : MovableController
    {
        /// <summary>
        /// 跑动速度
        /// </summary>
        public float 跑动速度 = 5.0f;
        /// <summary>
        /// 原始移动速度
        /// </summary>
        public float 原始移动速度 = 5.0f;
        /// <summary>
        /// 跳跃高度
        /// </summary>
        public float 跳跃高度 = 2.0f;

        /// <summary>
        /// Movement direction: 1 right, -1 left, 0 stop. Copied into MovableDir every non-flying
        /// frame.
        /// </summary>
        protected float mForceMoveValue;
        protected bool mInBeClobberPause;
        /// <summary>
        /// Signed horizontal knockback speed, exposed as BeClobberHSpeed. It lasts until the hit
        /// lock runs out for a normal hit, or until landing for a clobber.
        /// </summary>
        protected float mBeClobberHSpeed;
        protected float mBeAttackLockedTimer;
        protected float mBeClobberLockedTimer;
        /// <summary>
        /// Set by DoBeClobberd and cleared on landing. It keeps the knockback speed past the hit
        /// timer and is reported as IsCanBreakClobberedSatae.
        /// </summary>
        protected bool mBeAttackIsClobbered;
        private bool mFlying;
        /// <summary>
        /// World target that flying moves toward until DoStopFlying.
        /// </summary>
        private Vector3 mFlyingDst;
        private bool mInGotoPoint;
        /// <summary>
        /// Only x is used; the creature walks there on the ground.
        /// </summary>
        private Vector3 mGotoPoint;

        /// <summary>
        /// 控制的角色
        /// </summary>
        public IActor Actor
        {
            get { return mSceneObject as IActor; }
            set { mSceneObject = value; }
        }

        /// <summary>
        /// 移动控制器
        /// </summary>
        public H2DMovableController MovableController
        {
            get { return mMovableController; }
        }

        public override bool InGrounded
        {
            get { return Grounded; }
        }

        public override float SpeedScaleX
        {
            get { return 跑动速度; }
            set { 跑动速度 = value; }
        }

        /// <summary>
        /// 强制移动方向 1 右 -1 左 0 停止
        /// </summary>
        public virtual float ForceMoveValue
        {
            get { return mForceMoveValue; }
            set { mForceMoveValue = value; }
        }

        /// <summary>
        /// 当前操作方向
        /// </summary>
        public virtual float NowOperationDir
        {
            get { return mForceMoveValue; }
        }

        /// <summary>
        /// 受击或击飞中，不能操作
        /// </summary>
        public virtual bool IsLockedOperate
        {
            // Either timer above zero blocks operation; subclasses add their own locks.
            get { return mBeAttackLockedTimer > 0f || mBeClobberLockedTimer > 0f; }
        }

        public override bool InBeClobberPause
        {
            get { return mInBeClobberPause; }
            set { mInBeClobberPause = value; }
        }

        public override float BeClobberHSpeed
        {
            get { return mBeClobberHSpeed; }
        }

        public override bool IsCanBreakClobberedSatae
        {
            get { return mBeAttackIsClobbered; }
        }

        protected override bool UpdateBefore()
        {
            if (null == mSceneObject)     // 只为载入模型的控制器（预览）不控制场景对象
                return false;
            float dt = Time.deltaTime;
            if (mBeAttackLockedTimer > 0f)
            {
                mBeAttackLockedTimer -= dt;
                // A normal hit stops sliding when its timer runs out. A clobbered creature keeps
                // sliding until OnDropEnded zeroes the speed on landing.
                if (mBeAttackLockedTimer <= 0f && !mBeAttackIsClobbered)
                {
                    mBeClobberHSpeed = 0f;
                }
            }
            if (mBeClobberLockedTimer > 0f)
            {
                mBeClobberLockedTimer -= dt;
            }

            if (mFlying)
            {
                Vector3 pos = CacheTrans.position;
                Vector3 dir = mFlyingDst - pos;
                // Speed 5 at dt 0.02 gives a step of 0.1. Snapping to the target when it is within
                // one step avoids overshooting.
                float step = 跑动速度 * dt;
                CacheTrans.position = dir.magnitude <= step ? mFlyingDst : pos + dir.normalized * step;
                // Facing flips only when the target is on the other side by more than 0.001 in x.
                if (Mathf.Abs(dir.x) > 0.001f && dir.x * FaceDirection.x < 0f)
                {
                    FaceDirection = -FaceDirection;
                }
                // Flying skips the MovableDir update below.
                return false;
            }

            if (mInGotoPoint)
            {
                float dx = mGotoPoint.x - CacheTrans.position.x;
                // It arrives once the gap is within one frame's run distance, then stops;
                // otherwise it moves at full input toward the point.
                if (Mathf.Abs(dx) <= 跑动速度 * dt)
                {
                    mInGotoPoint = false;
                    ForceMoveValue = 0f;
                }
                else
                {
                    ForceMoveValue = dx > 0f ? 1f : -1f;
                }
            }

            MovableDir = ForceMoveValue;
            return true;
        }

        /// <summary>
        /// 受到普通攻击：在time内被推开，vSpeed大于0时被挑起
        /// </summary>
        public virtual void DoBeAttacked(Vector3 pos, float hSpeed, float vSpeed, float time,
            float freeTimer, float r, bool isDirect)
        {
            // Operation stays locked for the longer of the push time and freeTimer.
            mBeAttackLockedTimer = Mathf.Max(time, freeTimer);
            mBeClobberHSpeed = hSpeed;
            // Only a vertical speed above 0.001 lifts the creature off the ground.
            if (vSpeed > 0.001f)
            {
                Grounded = false;
                VerticalSpeed = vSpeed;
            }
        }

        /// <summary>
        /// 受到击飞攻击：飞起直到落地，freeTimer内不能操作
        /// </summary>
        public virtual void DoBeClobberd(Vector3 pos, float hSpeed, float vSpeed, float freeTimer)
        {
            mBeAttackIsClobbered = true;
            mBeClobberHSpeed = hSpeed;
            mBeClobberLockedTimer = freeTimer;
            Grounded = false;
            VerticalSpeed = vSpeed;
            if (null != mAnimController)
            {
                ChangeAnim(AnimType.被击2, true);
            }
        }

        protected override void OnDropEnded()
        {
            // Base landing handling runs before the clobber state is cleared.
            base.OnDropEnded();
            if (mBeAttackIsClobbered)
            {
                mBeAttackIsClobbered = false;
                mInBeClobberPause = false;
                mBeClobberHSpeed = 0f;
                if (null != mAnimController)
                {
                    ChangeAnim(AnimType.待机1, true);
                }
            }
        }

        /// <summary>
        /// 飞行移动到目标点
        /// </summary>
        public void DoFlyingMoveTo(Vector3 dstPos)
        {
            mFlying = true;
            mFlyingDst = dstPos;
        }

        /// <summary>
        /// 停止飞行，重新受重力下落
        /// </summary>
        public void DoStopFlying()
        {
            mFlying = false;
            Grounded = false;
            ColliderController.ResetTest(CacheTrans.position);
        }

        /// <summary>
        /// 走到某个点
        /// </summary>
        public void OnGotoPoint(Vector3 pos)
        {
            mGotoPoint = pos;
            mInGotoPoint = true;
        }

        /// <summary>
        /// 升级表现
        /// </summary>
        public IEnumerator DoLevelUp(int oldLv, int newLv)
        {
            // No effect plays unless the level rises.
            if (newLv <= oldLv)
            {
                yield break;
            }
            MovableBase chara = Actor as MovableBase;
            EffectEventFactory.Create(事件特效类型.升级特效, chara, null, null);
            // Yielding 0 waits one frame, so the text appears a frame after the effect.
            yield return 0;
            EffectEventFactory.Create(事件特效类型.升级冒字, chara, null, null);
        }
    }
}
