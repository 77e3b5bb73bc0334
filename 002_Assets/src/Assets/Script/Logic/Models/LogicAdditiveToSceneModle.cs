/*
 * Captures the current top logic and the scene page name at init. BackToScene passes that page
 * name to ChangeScene. When the fade-out ends, the captured logic is reactivated if there is one,
 * and this object is destroyed.
 */
using Assets.Script.Shared;
using UnityEngine;

namespace Assets.Script.Logic.Models
{
    public class LogicAdditiveToSceneModle<T> : LogicModelBase<T>
        where T : LogicModelBase<T>
    {
        private ILogicModel mInTopLogic = null;
        private string mScenePageName = string.Empty;

        public LogicAdditiveToSceneModle()
            : base()
        {

        }

        protected override bool InitImpl()
        {
            // Both values are read only once, in InitImpl, so changes made to SharedScenesInfo
            // after init are not seen here.
            mInTopLogic = SharedScenesInfo.CurrentTopLogic;
            mScenePageName = SharedScenesInfo.LoadScenePageName;

            return true;
        }

        public void BackToScene()
        {
            this.ChangeScene(mScenePageName);
        }

        protected override void OnFadeOuted()
        {
            if (null != mInTopLogic)
            {
                mInTopLogic.ActiveLogic();
            }
            DestroyObject(this.gameObject);
        }
    }
}
