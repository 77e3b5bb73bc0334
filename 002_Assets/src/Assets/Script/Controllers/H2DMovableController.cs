/*
 * Turns the IH2DCMovable owner's input into facing and per-frame motion.
 * UpdateSmoothedMovementDirection must run before Movement, because Movement uses the facing and
 * move speed it sets. Movement then combines speed, attack smoothing, knockback and vertical speed
 * into this frame's offset. It clamps the offset at the owner's lock end x and lock height, and
 * calls OnJumpToTopper when vertical speed stops being positive. MovementAfter writes the final
 * position. The static helpers convert between jump height and launch speed under gravity.
 */
using UnityEngine;

namespace Assets.Script.Controllers
{
    /// <summary>
    /// 2D移动控制器：按输入方向和速度计算每帧的水平、垂直位移，并维护面向
    /// </summary>
    public class H2DMovableController
    {
        private IH2DCMovable<H2DMovableController> mH2DCMovable = null;
        private Vector3 mFaceDirection = Vector3.right;
        private Vector3 mRealMovedDir = Vector3.zero;
        private float mMoveSpeed;
        /// <summary>
        /// Vertical speed from the previous Movement call, used to detect the top of a jump.
        /// </summary>
        private float mLastVerticalSpeed;

        public H2DMovableController(IH2DCMovable<H2DMovableController> instance)
        {
            this.mH2DCMovable = instance;
        }

        /// <summary>
        /// 面向的向量
        /// </summary>
        public Vector3 FaceDirection
        {
            get { return mFaceDirection; }
            set { mFaceDirection = value; }
        }

        /// <summary>
        /// 当前水平移动速度
        /// </summary>
        public float MoveSpeed
        {
            get { return mMoveSpeed; }
            set { mMoveSpeed = value; }
        }

        public bool IsMoving
        {
            get { return mMoveSpeed > 0.001f; }
        }

        /// <summary>
        /// 本帧实际移动的方向
        /// </summary>
        public Vector3 RealMovedDir
        {
            get { return mRealMovedDir; }
        }

        public bool Init()
        {
            return true;
        }

        /// <summary>
        /// 以初速度startSpeed起跳能达到的高度
        /// </summary>
        public static float CalculateJumpHeight(float startSpeed, float gravity)
        {
            if (Mathf.Abs(gravity) < 0.001f)
            {
                return 0f;
            }
            // h = v²/(2|g|): v 10 with gravity -20 gives 100/40 = 2.5. Near-zero gravity returns
            // 0.
            return startSpeed * startSpeed / (2f * Mathf.Abs(gravity));
        }

        /// <summary>
        /// 跳到height高度需要的垂直初速度
        /// </summary>
        public static float CalculateJumpVerticalSpeed(float height, float gravity)
        {
            // The inverse of the formula above: height 2 with gravity -20 gives √80 ≈ 8.94, which
            // reaches 2 again.
            return Mathf.Sqrt(2f * height * Mathf.Abs(gravity));
        }

        /// <summary>
        /// 由输入方向更新面向和水平速度，面向左时模型的z缩放为负
        /// </summary>
        public bool UpdateSmoothedMovementDirection(Transform trans)
        {
            float input = mH2DCMovable.InputSpeedX;
            // Zero input keeps the current facing; only input against the facing flips it.
            if (Mathf.Abs(input) > 0.001f && input * mFaceDirection.x < 0f)
            {
                mFaceDirection = -mFaceDirection;
            }
            // Input -0.5 with scale 5 gives speed 2.5. The sign is dropped because direction comes
            // from facing.
            mMoveSpeed = Mathf.Abs(input) * mH2DCMovable.SpeedScaleX;

            if (mH2DCMovable.UsedModelFlipX)
            {
                Vector3 scale = trans.localScale;
                // Facing is shown by the sign of z scale, and the transform is written only when
                // that sign changes.
                float z = mFaceDirection.x < 0f ? -Mathf.Abs(scale.z) : Mathf.Abs(scale.z);
                if (z != scale.z)
                {
                    scale.z = z;
                    trans.localScale = scale;
                }
            }
            return true;
        }

        /// <summary>
        /// 计算本帧位移，到达锁定终点时停在终点，到达最高点时通知跳到最高点
        /// </summary>
        public bool Movement(ref float verticalSpeed, ref Vector3 targetPos, ref bool collided, ref Vector3 moveOffset)
        {
            // Time the owner carried over from the last frame is added to this frame's time.
            float dt = Time.deltaTime + mH2DCMovable.LastFrameOverplusTime;
            float dirX = mFaceDirection.x < 0f ? -1f : 1f;
            // Attack smoothing follows facing, but knockback keeps its own sign. Facing left,
            // speed 5, knockback 2, dt 0.02 gives (-5 + 2) × 0.02 = -0.06.
            moveOffset.x = (dirX * (mMoveSpeed + mH2DCMovable.AttackHSmooth) + mH2DCMovable.BeClobberHSpeed) * dt;
            moveOffset.y = verticalSpeed * dt;

            if (mH2DCMovable.InMoveLockEndedPosX)
            {
                float endX = mH2DCMovable.MoveLockEndedPosX;
                float x = targetPos.x + moveOffset.x;
                // x 9.9 with offset 0.2 and end 10 gives offset 0.1. It stops exactly at the end
                // and reports a collision.
                if ((moveOffset.x > 0f && x > endX) || (moveOffset.x < 0f && x < endX))
                {
                    moveOffset.x = endX - targetPos.x;
                    collided = true;
                }
            }
            // Only a rising move is capped. Zeroing the speed makes the check below report the top
            // of the jump.
            if (mH2DCMovable.InMoveLockEndedHeight && verticalSpeed > 0f
                && targetPos.y + moveOffset.y >= mH2DCMovable.MoveLockEndedHeight)
            {
                moveOffset.y = Mathf.Max(0f, mH2DCMovable.MoveLockEndedHeight - targetPos.y);
                verticalSpeed = 0f;
            }
            // Fires once, on the frame vertical speed goes from positive to zero or below.
            if (mLastVerticalSpeed > 0f && verticalSpeed <= 0f)
            {
                mH2DCMovable.OnJumpToTopper();
            }
            mLastVerticalSpeed = verticalSpeed;

            targetPos += moveOffset;
            // A zero offset gives a zero direction.
            mRealMovedDir = moveOffset.normalized;
            return true;
        }

        /// <summary>
        /// 把计算后的位置交给变换
        /// </summary>
        public bool MovementAfter(bool grounded, Vector3 targetPos, Transform trans)
        {
            trans.position = targetPos;
            return true;
        }
    }
}
