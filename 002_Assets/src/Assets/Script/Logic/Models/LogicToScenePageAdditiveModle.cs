/*
 * Extends the base logic model so a scene page can be loaded additively on top of the current
 * scene, recording the calling logic and deactivating this one.
 */
using UnityEngine;

namespace Assets.Script.Logic.Models
{
    public class LogicToScenePageAdditiveModle<T> : LogicModelBase<T> where T : LogicModelBase<T>
    {
        bool mIsChangeToScenePage;
        public void ChangeToScenePage(ILogicModel saveModle, string name)
        {
            mIsChangeToScenePage = true;
            Shared.SharedScenesInfo.CurrentTopLogic = saveModle;
            Shared.SharedScenesInfo.LoadScenePageName = name;
            ChangeScene(name);
        }

        protected override void OnFadeOuted()
        {
            // A pending page switch loads additively once and deactivates this logic; otherwise
            // the base replaces the scene.
            if (mIsChangeToScenePage)
            {
                mIsChangeToScenePage = false;
                Application.LoadLevelAdditive(mLoadLevelName);
                DeActiveLogic();
                return;
            }

            base.OnFadeOuted();
        }
    }
}
