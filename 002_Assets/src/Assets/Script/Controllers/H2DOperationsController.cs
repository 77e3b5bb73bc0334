/*
 * Keeps attack state for one H2DPlayerController. DoAttack ends any running attack through the
 * controller, asks OnStartAttack for timings and records the skill, drop mode and smoothing only
 * when that succeeds. The player's update calls Update each frame, and OnAttackOvered calls Overed
 * when the attack ends. SmoothSpeed gives the skill's smoothing speed only inside the smoothing
 * window. NextNormalAttack cycles the three normal attacks while they follow closely.
 */
using UnityEngine;

namespace Assets.Script.Controllers
{
    /// <summary>
    /// 攻击操作：发起普通攻击和技能，记录普通攻击连击段和技能的平滑位移
    /// </summary>
    public class H2DOperationsController
    {
        /// <summary>
        /// 两次普通攻击之间不超过该时间时算连击
        /// </summary>
        private const float ComboTime = 0.5f;
        private static readonly AnimType[] NormalAttacks = { AnimType.攻击1, AnimType.攻击2, AnimType.攻击3 };

        private H2DPlayerController mController;
        private bool mInAttack;
        /// <summary>
        /// -1 means a normal attack, or none while not attacking.
        /// </summary>
        private int mNowSkillID = -1;
        private bool mDropingMode;
        private float mSmoothDelayTime;
        private float mSmoothTime;
        private float mSmoothSpeed;
        private int mNormalCombo = -1;
        /// <summary>
        /// Starts far in the past, so the first normal attack never counts as a combo.
        /// </summary>
        private float mLastNormalOveredTime = -100f;

        public H2DOperationsController(H2DPlayerController ctrl)
        {
            mController = ctrl;
        }

        public bool InAttack { get { return mInAttack; } }
        public int NowSkillID { get { return mNowSkillID; } }
        public bool DropingMode { get { return mDropingMode; } }

        /// <summary>
        /// 技能平滑位移的水平速度
        /// </summary>
        public float SmoothSpeed
        {
            // Delay 0.2 with time 0.3 applies the speed from 0.2 s to 0.5 s after the start,
            // counted in Update calls.
            get { return mInAttack && mSmoothDelayTime <= 0f && mSmoothTime > 0f ? mSmoothSpeed : 0f; }
        }

        /// <summary>
        /// 发起攻击，skillID为-1时为普通攻击
        /// </summary>
        public bool DoAttack(int skillID, int skillLv)
        {
            if (mInAttack)
            {
                // The running attack ends first, and its end callbacks fire before the new attack
                // starts.
                mController.OnAttackOvered(false, 0f);
            }
            float time = 0f, smoothDelayTime = 0f, smoothTime = 0f;
            bool dropingMode = false;
            if (!mController.OnStartAttack(skillID, skillLv, ref time, ref smoothDelayTime, ref smoothTime, ref dropingMode))
            {
                // If the start fails after an earlier attack was ended, no attack is left running.
                return false;
            }
            mInAttack = true;
            mNowSkillID = skillID;
            mDropingMode = dropingMode;
            mSmoothDelayTime = smoothDelayTime;
            mSmoothTime = smoothTime;
            mSmoothSpeed = 0f;
            if (skillID >= 0)
            {
                var sd = Assets.Script.LuaSupport.LuaDataTable.SkillLuaTable.Inst[skillID];
                // A skill missing from the table gives no smoothing speed.
                mSmoothSpeed = null != sd ? sd.SmoothSpeed : 0f;
            }
            return true;
        }

        /// <summary>
        /// 下一段普通攻击动作
        /// </summary>
        public AnimType NextNormalAttack()
        {
            // A gap of more than 0.5 s since the last normal attack ended restarts the cycle at
            // 攻击1. Otherwise it goes 攻击1, 攻击2, 攻击3 and back to 攻击1.
            if (Time.time - mLastNormalOveredTime > ComboTime)
            {
                mNormalCombo = -1;
            }
            mNormalCombo = (mNormalCombo + 1) % NormalAttacks.Length;
            return NormalAttacks[mNormalCombo];
        }

        public void Update()
        {
            // The delay counts down first, and the smoothing time runs only after it.
            if (mSmoothDelayTime > 0f)
            {
                mSmoothDelayTime -= Time.deltaTime;
            }
            else if (mSmoothTime > 0f)
            {
                mSmoothTime -= Time.deltaTime;
            }
        }

        public void Overed()
        {
            // Only normal attacks stamp the combo clock, so ending a skill does not refresh the
            // combo.
            if (mNowSkillID < 0)
            {
                mLastNormalOveredTime = Time.time;
            }
            mInAttack = false;
            mNowSkillID = -1;
            mDropingMode = false;
            mSmoothTime = 0f;
        }
    }
}
