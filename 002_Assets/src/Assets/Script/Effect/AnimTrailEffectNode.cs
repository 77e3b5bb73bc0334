/*
 * Drives a trail tied to one clip of an Animation. Each frame it forces the clip to play clamped.
 * Once the clip's scaled time reaches the start time, it spawns a trail prefab under this object.
 * When the end time passes or the clip stops, it hands the trail to a fade-out list. Fading trails
 * are ticked and counted down from 拖尾时间, then cleared and destroyed, and the live trail is ticked
 * last.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Effect
{
    public class AnimTrailEffectNode : MonoBehaviour
    {
        public Animation 生物动作实例;
        public string 监听动作名 = string.Empty;
        public float 条带开始时间 = 0f;
        public float 条带结束时间 = 0f;
        public float 拖尾时间 = 0f;
        public float 拖尾高度 = 0f;

        private WeaponTrail mTrail;
        /// <summary>
        /// Empty means no live trail. It holds the clip name while mTrail exists.
        /// </summary>
        private string mLastTrailAnimName = string.Empty;

        /// <summary>
        /// Parallel to mFadeOutTimers: index i there is the seconds left for trail i, so both lists
        /// are added to and removed from together.
        /// </summary>
        private List<WeaponTrail> mFadeOutingTrails = new List<WeaponTrail>();
        private List<float> mFadeOutTimers = new List<float>();

        void Update()
        {
            if (null == 生物动作实例)
            {
                return;
            }

            AnimationState state = 生物动作实例[监听动作名];
            if (state)
            {
                // Set to ClampForever and cross-faded with no fade time on every frame, so the
                // clip holds its last frame instead of ending.
                state.wrapMode = WrapMode.ClampForever;
                生物动作实例.CrossFade(监听动作名, 0f);
            }

            if (null != state && 生物动作实例.IsPlaying(监听动作名))
            {
                if (mLastTrailAnimName == string.Empty)
                {
                    // 判断开始条带时间是否达到
                    if (条带开始时间 <= 0f ||
                        state.time * state.speed >= 条带开始时间)
                    {

                        // Reached when 条带开始时间 is 0 or less, or when time times speed reaches it,
                        // e.g. time 0.4 at speed 1.5 gives 0.6, which passes 0.5. Recording the
                        // name first blocks a second spawn on later frames.
                        mLastTrailAnimName = 监听动作名;
                        GameObject trailSrc = Resources.LoadAssetAtPath("Assets/Editor/PrefabObject/Effect/通用条带对象.prefab", typeof(GameObject)) as GameObject;
                        GameObject go = Instantiate(trailSrc) as GameObject;
                        go.SetActive(true);
                        go.name = trailSrc.name;
                        go.transform.parent = transform;

                        mTrail = go.GetComponent<WeaponTrail>();
                        mTrail.height = 拖尾高度;

                        // 设置条带的行为
                        mTrail.SetTime(拖尾时间, 0f, 1f);
                        mTrail.StartTrail(拖尾时间, 0.5f);
                        // Returning here skips ticking the new trail and the fade list for this
                        // frame.
                        return;
                    }
                }
                else
                {
                    // 检查是否已经超过条带结束时间
                    if (条带结束时间 > 0f &&
                        state.time * state.speed >= 条带结束时间)
                    {
                        // With 条带结束时间 at 0 or less this branch never fires, and the trail lasts
                        // until the clip stops playing or is missing.
                        mTrail.FadeOut(拖尾时间);
                        mFadeOutingTrails.Add(mTrail);
                        mFadeOutTimers.Add(拖尾时间);
                        mTrail = null;
                        mLastTrailAnimName = string.Empty;
                    }
                }
            }
            else if (null != mTrail)
            {
                // The clip stopped or is missing while a trail is still live, so it fades out the
                // same way.
                mTrail.FadeOut(拖尾时间);
                mFadeOutingTrails.Add(mTrail);
                mFadeOutTimers.Add(拖尾时间);
                mTrail = null;
                mLastTrailAnimName = string.Empty;
            }

            // 检查消失中的拖尾
            if (mFadeOutingTrails.Count > 0)
            {
                int no = 0;
                while (no < mFadeOutingTrails.Count)
                {
                    // With 拖尾时间 0.5 at 60 fps this takes about 30 frames. After RemoveAt the index
                    // is not advanced, because the next trail has shifted into it.
                    if (mFadeOutTimers[no] <= 0f)
                    {
                        // 消失时间已过，可以删除
                        mFadeOutingTrails[no].ClearTrail();
                        GameObject.DestroyObject(mFadeOutingTrails[no].gameObject);
                        mFadeOutingTrails.RemoveAt(no);
                        mFadeOutTimers.RemoveAt(no);
                    }
                    else
                    {
                        mFadeOutingTrails[no].Itterate(Time.time);
                        mFadeOutingTrails[no].UpdateTrail(Time.time, Time.deltaTime);

                        mFadeOutTimers[no] -= Time.deltaTime;
                        ++no;
                    }
                }
            }

            // The live trail is ticked after the fade list, using the same time values.
            if (null != mTrail)
            {
                mTrail.Itterate(Time.time);
                mTrail.UpdateTrail(Time.time, Time.deltaTime);
            }
        }
    }
}
