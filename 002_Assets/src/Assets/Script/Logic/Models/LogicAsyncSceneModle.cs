/*
 * Loads a scene in the background with activation held back, then activates it either at once or
 * after the fade-out ends. StartImpl starts the load when a scene name is set. The coroutine waits
 * until loading is done, then sets the fade-out flag or activates the scene. OnFadeOuted activates
 * the scene through ToNextScene.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Script.Logic.Models
{
    /// <summary>
    /// 异步跳转场景
    /// 所有扩展场景要先添加到build设置里
    /// </summary>
    public class LogicAsyncSceneModle<T> : LogicModelBase<T>
        where T : LogicModelBase<T>
    {
        public string 异步加载场景 = string.Empty;

        public LogicAsyncSceneModle()
            : base()
        {

        }

        protected override void StartImpl()
        {
            if (null != 异步加载场景 && 异步加载场景.Length > 0)
            {
                ChangeScene(异步加载场景);
            }

            mLeaveScene = true;
        }

        protected override void OnFadeOuted()
        {
            ToNextScene();
        }

        void ToNextScene()
        {
            // With no async operation pending, the scene is loaded synchronously by name instead.
            if (null == mSceneAsuncOpt)
            {
                Application.LoadLevel(异步加载场景);
            }
            else
            {
                mSceneAsuncOpt.allowSceneActivation = true;
            }
        }

        protected void ChangeToNextScene()
        {
            // Returns while a started load is still running, so activation never happens before
            // loading is done.
            if ((null != mSceneAsuncOpt) && !mSceneAsuncOpt.isDone && (mSceneAsuncOpt.progress < 0.9f))
            {
                return;
            }

            if (场景淡出)
            {
                mBeginFadeOutMask = true;
            }
            else
            {
                ToNextScene();
            }
        }

        protected override void ChangeScene(string level, bool force = false)
        {
            // Stops any earlier load coroutine so only one coroutine waits on mSceneAsuncOpt.
            StopAllCoroutines();
            if (force)
            {
                base.ChangeScene(level);
 
                return;
            }

            mSceneAsuncOpt = Application.LoadLevelAsync(level);
            mSceneAsuncOpt.allowSceneActivation = false;

            StartCoroutine(AsyncLoadLevel(level));
        }

        IEnumerator AsyncLoadLevel(string level)
        {
            // While activation is off, Unity keeps progress at 0.9 and isDone false, so reaching
            // 0.9 means loading has finished.
            while (!mSceneAsuncOpt.isDone && (mSceneAsuncOpt.progress < 0.9f))
            {
                yield return null;
            }

            Debug.Log("Loading " + level + " complete");

            if ( 场景淡出 )
            {
                mBeginFadeOutMask = true;
            }
            else
            {
                ToNextScene();
            }

            yield return mSceneAsuncOpt;
        }
    }
}
