/*
 * Base for value tweens: Play resets progress to 0, enables the component and pushes the start
 * value at once. Each Unity Update then moves mFactor by deltaTime/时长 in direction mDir and passes
 * it to the subclass's OnUpdate. At an end, Once holds 1 and disables itself, Loop keeps the
 * fraction, and PingPong clamps and turns around. Begin<T> keeps at most one tween of each type
 * per GameObject by reusing an existing component.
 */
using UnityEngine;

namespace Assets.Script.Effect
{
    /// <summary>
    /// 数值动画基类：在时长内把进度从0推进到1，按播放模式结束、循环或往返
    /// </summary>
    public abstract class ValueTweener : MonoBehaviour
    {
        public enum Style
        {
            Once,
            Loop,
            PingPong,
        }

        /// <summary>
        /// 过渡时长
        /// </summary>
        public float 时长 = 1f;
        /// <summary>
        /// 播放模式
        /// </summary>
        public Style 播放模式 = Style.Once;

        private float mFactor;
        private float mDir = 1f;

        /// <summary>
        /// 当前进度 0-1
        /// </summary>
        public float Factor
        {
            get { return mFactor; }
        }

        protected static T Begin<T>(GameObject go) where T : ValueTweener
        {
            T tw = go.GetComponent<T>();
            return null != tw ? tw : go.AddComponent<T>();
        }

        protected void Play(float duration)
        {
            时长 = duration;
            mFactor = 0f;
            mDir = 1f;
            enabled = true;
            OnUpdate(0f);
        }

        void Update()
        {
            // With 时长 0.5 and a 0.1 s frame the step is 0.2. A 时长 of 0 or less takes a whole step
            // at once, so Once finishes on the first frame.
            mFactor += (时长 > 0f ? Time.deltaTime / 时长 : 1f) * mDir;
            if (mFactor >= 1f || mFactor <= 0f)
            {
                switch (播放模式)
                {
                    case Style.Once:
                        mFactor = 1f;
                        enabled = false;
                        break;
                    case Style.Loop:
                        mFactor -= Mathf.Floor(mFactor);
                        break;
                    case Style.PingPong:
                        mFactor = Mathf.Clamp01(mFactor);
                        mDir = -mDir;
                        break;
                }
            }
            OnUpdate(mFactor);
        }

        protected abstract void OnUpdate(float factor);
    }
}
