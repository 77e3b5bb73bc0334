/*
 * Fade panel that publishes its most recently enabled instance through the static Inst and clears
 * it when DestroyImpl runs.
 */
using Assets.Script.Tools;
using UnityEngine;

namespace Assets.Script.UIView
{
    public class UISingleViewFadePanel<T> : UIViewFadePanel where T : UIBaseView
    {
        #region properties

        /// <summary>
        /// The static field exists once per closed type T, so each derived view keeps its own slot;
        /// if this object is not a T, the cast stores null.
        /// </summary>
        private static T mInstance;
        public static T Inst { get { return mInstance; } }

        #endregion

        #region methods

        public void DestoryT()
        {
            Destroy(gameObject);
        }

        protected virtual void OnEnable()
        {
            mInstance = this as T;
        }

        override protected void DestroyImpl()
        {
            mInstance = null;
        }

        #endregion
    }
}
