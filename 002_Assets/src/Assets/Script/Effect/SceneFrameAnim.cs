/*
 * Wraps a sprite animation and a frame-sprite animation, each taken from the inspector or, if
 * unset, found on this object or its children. It reports whether either is playing and whether a
 * non-looping one is still running. When the auto-destroy flag is set, Start launches a per-frame
 * coroutine that waits for playback to stop or finish, then destroys the parent object if there is
 * one, otherwise this object.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Script.Effect
{
    public class SceneFrameAnim : MonoBehaviour
    {
        public UISpriteAnimation 动画对象;
        public UIFrameSprite 扩展动画对象;
        public bool 结束后自动销毁;

        private Transform mCacheTrans;
        public Transform CacheTrans
        {
            get
            {
                if (null == mCacheTrans)
                    mCacheTrans = transform;
                return mCacheTrans;
            }
        }

        private void Start()
        {
            if (null == 动画对象)
                动画对象 = GetComponentInChildren<UISpriteAnimation>();
            if (null == 扩展动画对象)
                扩展动画对象 = GetComponentInChildren<UIFrameSprite>();

            if (结束后自动销毁)
                StartCoroutine(DoCheckDestroy());
        }

        public bool Playing
        {
            get
            {
                if (null != 动画对象 && 动画对象.isPlaying)
                    return true;
                if (null != 扩展动画对象 && 扩展动画对象.isPlaying)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// False only while a non-looping animation is still playing; a looping animation never
        /// keeps it false.
        /// </summary>
        public bool Overed
        {
            get
            {
                if (null != 动画对象 && !动画对象.loop && 动画对象.isPlaying)
                    return false;
                if (null != 扩展动画对象 && !扩展动画对象.loop && 扩展动画对象.isPlaying)
                    return false;

                return true;
            }
        }

        private IEnumerator DoCheckDestroy()
        {
            // Because Overed ignores looping animations, an effect whose animations all loop exits
            // this loop on its first pass and is destroyed right after Start.
            while (Playing && !Overed)
            {
                yield return 0;
            }

            if (null != CacheTrans.parent)
                Destroy(CacheTrans.parent.gameObject);
            else
                Destroy(gameObject);
        }
    }
}
