/*
 * Drives a float from mFromVal to mToVal with the progress that ValueTweener advances, and exposes
 * it as Value. Begin reuses the component on the GameObject, or adds one, and restarts from the
 * value it currently holds, so a new call carries on from the last one.
 */
using UnityEngine;

namespace Assets.Script.Effect
{
    /// <summary>
    /// 浮点数值动画
    /// </summary>
    public class FloatValueTween : ValueTweener
    {
        public float mFromVal;
        public float mToVal;
        private float mValue;

        /// <summary>
        /// 当前数值
        /// </summary>
        public float Value
        {
            get { return mValue; }
        }

        protected override void OnUpdate(float factor)
        {
            mValue = Mathf.Lerp(mFromVal, mToVal, factor);
        }

        /// <summary>
        /// 在go上从当前数值开始过渡到val
        /// </summary>
        public static FloatValueTween Begin(GameObject go, float duration, float val)
        {
            FloatValueTween tw = Begin<FloatValueTween>(go);
            // A newly added component holds 0, so its first tween starts from 0.
            tw.mFromVal = tw.mValue;
            tw.mToVal = val;
            tw.Play(duration);
            return tw;
        }
    }
}
