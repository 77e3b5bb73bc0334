/*
 * Drives a Color from mFromColor to mToColor with the progress that ValueTweener advances, and
 * exposes the result as ColorVal. Begin reuses the component on the GameObject, or adds one, and
 * restarts from the color it currently holds, so a new call carries on from where the last one
 * left off.
 */
using UnityEngine;

namespace Assets.Script.Effect
{
    /// <summary>
    /// 颜色数值动画
    /// </summary>
    public class ColorValueTween : ValueTweener
    {
        public Color mFromColor = Color.white;
        public Color mToColor = Color.white;
        private Color mColor;

        /// <summary>
        /// 当前颜色
        /// </summary>
        public Color ColorVal
        {
            get { return mColor; }
        }

        protected override void OnUpdate(float factor)
        {
            mColor = Color.Lerp(mFromColor, mToColor, factor);
        }

        /// <summary>
        /// 在go上从当前颜色开始过渡到color
        /// </summary>
        public static ColorValueTween Begin(GameObject go, float duration, Color color)
        {
            ColorValueTween tw = Begin<ColorValueTween>(go);
            // On a newly added component mColor is still default (0,0,0,0), so the first tween
            // starts from transparent black, not white.
            tw.mFromColor = tw.mColor;
            tw.mToColor = color;
            tw.Play(duration);
            return tw;
        }
    }
}
