/*
 * Keeps a ground shadow under a creature. Each frame it sits at local z 1 or -1 by the sign of the
 * parent's z scale, and it mirrors the frame-sequence shadow to face the same way. The sprite
 * shadow is shown only while the creature is grounded. The renderer is written only when the
 * grounded state changes, plus once on the first pass that reaches that check. Start must run
 * first because it caches the transforms Update uses.
 */
using Assets.Script.Controllers;
using Assets.Script.Shared;
using Assets.Script.U3DGUI;
using UnityEngine;

namespace Assets.Script.Effects
{
    public class CharacterGroundShadow : MonoBehaviour
    {
        public ControllerBase 所属生物;
        public U3DSprite 图片;
        public GameObject 序列帧;
        private Transform mCacheTrans;
        /// <summary>
        /// The creature's transform. Its z-scale sign is read as the facing.
        /// </summary>
        private Transform mCacheParent;

        private bool mLastGroundedState = false;
        /// <summary>
        /// False until the first sync, so the renderer state is written once even if the grounded
        /// state has not changed.
        /// </summary>
        private bool mGroundedStateSynced = false;
        private Transform mShadowTrans;

        public Transform CacheTrans
        {
            get { return mCacheTrans; }
            set { mCacheTrans = value; }
        }

        void Start()
        {
            mCacheTrans = transform;
            // 所属生物 must be assigned before Start, since it is read here without a check.
            mCacheParent = 所属生物.transform;
            if (null != 图片)
            {
                // When both are set, 图片 takes priority for mShadowTrans.
                mShadowTrans = 图片.transform;
            }
            else if (null != 序列帧)
            {
                mShadowTrans = 序列帧.transform;
            }
        }

        void Update()
        {
            // 转身跟随
            if (null != mCacheParent && mCacheTrans)
            {
                Vector3 localPos = mCacheTrans.localPosition;
                // A parent z scale of -1 puts the shadow at local z -1, and any non-negative scale
                // puts it at 1.
                if (mCacheParent.localScale.z < 0f)
                {
                    localPos.z = -1f;
                }
                else
                {
                    localPos.z = 1f;
                }

                mCacheTrans.localPosition = localPos;
            }

            if ((null == 图片 &&
                null == 序列帧) ||
                null == 所属生物)
            {
                return;
            }

            if (null != 序列帧)
            {
                // Flipping rotates 180 degrees around y and forces the x scale negative. Using Abs
                // keeps repeated frames from toggling the sign.
                Vector3 ls = mShadowTrans.localScale;
                if (mCacheParent.localScale.z >= 0f)
                {
                    mShadowTrans.localRotation = SharedGlobalParams.IdentityQuat;
                    ls.x = Mathf.Abs(ls.x);
                }
                else
                {
                    mShadowTrans.localRotation = SharedGlobalParams.QuayRoatY180;
                    ls.x = -Mathf.Abs(ls.x);
                }
                mShadowTrans.localScale = ls;
            }

            // Returns while nothing has changed since the last sync, so the renderer is not
            // rewritten every frame.
            if (mGroundedStateSynced && mLastGroundedState == 所属生物.InGrounded)
            {
                return;
            }

            if (null != 图片 && null != 图片.Renderer)
            {
                if (所属生物.InGrounded)
                {
                    图片.Renderer.enabled = true;
                }
                else
                {
                    图片.Renderer.enabled = false;
                }
            }

            mLastGroundedState = 所属生物.InGrounded;
            mGroundedStateSynced = true;
        }
    }
}
