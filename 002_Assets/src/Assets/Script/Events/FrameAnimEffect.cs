/*
 * Runs a base effect driven by UIFrameSprite frame animations instead of an Animation. The longest
 * of them decides whether the effect counts as playing or over. Start collects the sprites from
 * children when none are assigned, records each sprite's Transform and local position, and picks
 * the longest. The follow loop mirrors the whole effect and flips each sprite's local z when the
 * owner faces the other way. Break puts the sprites back at their recorded positions before the
 * base teardown runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.Events
{
    /// <summary>
    /// 序列帧动画特效
    /// </summary>
    public class FrameAnimEffect : EffectEvent
    {
        /// <summary>
        /// 序列帧动画
        /// </summary>
        public List<UIFrameSprite> 序列帧动画 = new List<UIFrameSprite>();

        /// <summary>
        /// Unity对象
        /// </summary>
        UISprite mSprite;

        /// <summary>
        /// 最长的序列帧动画
        /// </summary>
        byte mMaxLengthIndex;

        /// <summary>
        /// Parallel to 序列帧动画, and filled only in Start: each sprite's Transform, and in
        /// mOriSAPosList its local position at that time.
        /// </summary>
        Transform[] mCacheTransList;

        Vector3[] mOriSAPosList;

        /// <summary>
        /// 获取播放时长
        /// </summary>
        public float Length
        {
            get
            {
                // Gives the duration of the longest animation, or 0 when the list is empty.
                if (mMaxLengthIndex >= 0 && mMaxLengthIndex < 序列帧动画.Count)
                {
                    return 序列帧动画[mMaxLengthIndex].Length;
                }
                return 0;
            }
        }

        /// <summary>
        /// 是否正在播放
        /// </summary>
        public override bool Playing
        {
            get
            {
                // Only the longest animation is tested. Shorter ones may stop earlier without
                // changing the result.
                if (mMaxLengthIndex >= 0 && mMaxLengthIndex < 序列帧动画.Count && null != 序列帧动画[mMaxLengthIndex] && 序列帧动画[mMaxLengthIndex].isPlaying)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 是否已经结束
        /// </summary>
        public override bool Overed
        {
            get
            {
                // An empty list or a null entry at the stored index counts as finished.
                if (mMaxLengthIndex >= 0 && mMaxLengthIndex < 序列帧动画.Count && null != 序列帧动画[mMaxLengthIndex] && 序列帧动画[mMaxLengthIndex].isPlaying)
                {
                    return false;
                }
                return true;
            }
        }

        protected override void Start()
        {
            if (null == mSprite)
            {
                mSprite = GetComponentInChildren<UISprite>();
            }
            // Needs a UISprite on this object or a child, because MakePixelPerfect is called on it
            // without a check.
            mSprite.MakePixelPerfect();

            // An assigned list takes precedence. Otherwise every UIFrameSprite beneath this object
            // is collected.
            if (序列帧动画.Count <= 0)
            {
                UIFrameSprite[] tSpriteList = GetComponentsInChildren<UIFrameSprite>();
                序列帧动画.AddRange(tSpriteList);
            }

            if (序列帧动画.Count > 0)
            {
                mCacheTransList = new Transform[序列帧动画.Count];
                mOriSAPosList = new Vector3[序列帧动画.Count];
                for (int i = 0; i < 序列帧动画.Count; i++)
                {
                    mCacheTransList[i] = 序列帧动画[i].transform;
                    mOriSAPosList[i] = mCacheTransList[i].localPosition;
                }
            }

            // The strict comparison keeps the first of equally long animations. For example,
            // lengths 1.2, 2.0 and 2.0 pick index 1. If every length is 0, the index stays 0.
            float tMaxLength = 0;
            for (int i=0;i<序列帧动画.Count;i++)
            {
                if (序列帧动画[i].Length>tMaxLength)
                {
                    tMaxLength = 序列帧动画[i].Length;
                    mMaxLengthIndex = (byte)i;
                }
            }

            if (播放次数>1)
            {
                StartCoroutine(DoCheckTimesOvered());
            }
            else if (播放时长 > 0.033f)
            {
                StartCoroutine(DoCheckTimeouted(false));
            }
            else if (序列帧动画.Count > 0)
            {
                // Watches the sprites without starting them here.
                StartCoroutine(DoCheckAnimOvered(false));
            }
            else
            {
                Break();
            }
        }

        /// <summary>
        /// Every sprite is reset before a watcher is chosen. The cached transforms and the longest
        /// index from Start are reused, not rebuilt, so the sprite list has to stay as it was at
        /// Start.
        /// </summary>
        public override void ReStart()
        {
            if (null == mSprite)
            {
                mSprite = GetComponentInChildren<UISprite>();
            }
            mSprite.MakePixelPerfect();

            for (int i = 0; i < 序列帧动画.Count; i++)
            {
                序列帧动画[i].Reset();
            }

            if (播放次数 > 1)
            {
                StartCoroutine(DoCheckTimesOvered());
            }
            else if (播放时长 > 0.033f)
            {
                StartCoroutine(DoCheckTimeouted(false));
            }
            else if (序列帧动画.Count > 0)
            {
                StartCoroutine(DoCheckAnimOvered(false));
            }
            else
            {
                Break();
            }
        }

        /// <summary>
        /// Works like the base loop, except that only x of the offset is negated. Each frame it
        /// also reapplies every sprite's recorded local position, negating z while the owner's z
        /// scale is negative. For example, (0,0,0.2) becomes (0,0,-0.2).
        /// </summary>
        protected override IEnumerator DoCheckFollowDir(GameObject ownerObj, float offsetX, bool follow, params object[] ps)
        {
            if (follow)
            {
                Transform ownerTrans = ownerObj.transform;
                Vector3 oriPos = CachedTrans.localPosition;
                Vector3 pos = oriPos;
                Vector3 oriScale = CachedTrans.localScale;
                while (null != ownerTrans)
                {
                    Vector3 ownerPos = ownerTrans.position;
                    Quaternion roat = CachedTrans.localRotation;
                    Vector3 scale = oriScale;
                    if (ownerTrans.localScale.z >= 0f)
                    {
                        pos = oriPos;
                        roat = SharedGlobalParams.IdentityQuat;
                    }
                    else
                    {
                        pos.x = -oriPos.x;
                        roat = SharedGlobalParams.QuayRoatY180;
                        scale.x = -oriScale.x;
                    }
                    CachedTrans.position = ownerPos + pos;
                    CachedTrans.localRotation = roat;
                    CachedTrans.localScale = scale;
                    if (mCacheTransList != null && mOriSAPosList != null)
                    {
                        for (int i = 0; i < mCacheTransList.Length; i++)
                        {
                            Vector3 oriSAPos = mOriSAPosList[i];
                            if (ownerTrans.localScale.z < 0f)
                            {
                                oriSAPos.z = -oriSAPos.z;
                            }
                            mCacheTransList[i].localPosition = oriSAPos;
                        }
                    }

                    yield return 0;
                }
            }
        }

        protected override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Restores the recorded sprite positions, undoing any z flip from the follow loop, before
        /// the base notifies and destroys.
        /// </summary>
        public override void Break()
        {
            if (mCacheTransList != null && mOriSAPosList != null)
            {
                for (int i = 0; i < mCacheTransList.Length; i++)
                {
                    mCacheTransList[i].localPosition = mOriSAPosList[i];
                }
            }
            base.Break();
        }
    }
}
