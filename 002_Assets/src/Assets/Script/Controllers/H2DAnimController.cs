/*
 * Plays the current action's clip segments through the Animation that the IH2DCAnimation owner
 * supplies, one segment after another. Setting NowAnimType or Segment only marks a change, and the
 * next Update plays that segment and reports its name through OnAnimChangeed. Update must run
 * every frame: it switches grounded idle and running by the owner's Moving flag, advances a
 * speed-scaled timer, moves to the next segment when one ends, and returns to 跑1 or 待机1 after the
 * last segment. A four-segment 跳1 holds before its landing segment 3 until the owner is grounded
 * and not dropping.
 */
using UnityEngine;

namespace Assets.Script.Controllers
{
    /// <summary>
    /// 动画控制器：按AnimType和分段播放动画片段，分段播完后接下一段，动作播完后回到待机或跑动；
    /// 跳跃动作落地时接落地段。动作改变时通知控制器的OnAnimChangeed
    /// </summary>
    public class H2DAnimController
    {
        private IH2DCAnimation<H2DAnimController> mH2DCAnimation = null;
        private AnimType mNowAnimType = AnimType.待机1;
        private int mSegment = 0;
        /// <summary>
        /// Starts true, so the first Update with a valid clip plays the starting segment of 待机1.
        /// </summary>
        private bool mChanged = true;
        /// <summary>
        /// Seconds of the current segment played so far, scaled by the segment's aSpeed; Play
        /// resets it.
        /// </summary>
        private float mPlayTimer = 0f;

        public H2DAnimController(IH2DCAnimation<H2DAnimController> instance)
        {
            this.mH2DCAnimation = instance;
        }

        /// <summary>
        /// 当前动作，设置后从第一段开始播放
        /// </summary>
        public AnimType NowAnimType
        {
            get { return mNowAnimType; }
            set
            {
                mNowAnimType = value;
                // Assigning the same type again still restarts it from segment 0.
                mSegment = 0;
                mChanged = true;
            }
        }

        /// <summary>
        /// 当前动作的分段
        /// </summary>
        public int Segment
        {
            get { return mSegment; }
            set
            {
                // Negative segments become 0; Update clamps indexes past the last clip.
                mSegment = value < 0 ? 0 : value;
                mChanged = true;
            }
        }

        /// <summary>
        /// 强制停止当前动画，下一帧重新播放
        /// </summary>
        public void FocusStopNowAnim()
        {
            Animation anim = mH2DCAnimation.AnimationInst;
            if (null != anim)
            {
                anim.Stop();
            }
            // The stopped segment is replayed by Play on the next Update.
            mChanged = true;
        }

        public bool Update()
        {
            Animation anim = mH2DCAnimation.AnimationInst;
            if (null == anim)
            {
                return false;
            }

            // Only idle and running switch on their own; every other action runs until its
            // segments finish.
            bool locomotion = mNowAnimType == AnimType.待机1 || mNowAnimType == AnimType.跑1;
            if (locomotion && mH2DCAnimation.Grounded)
            {
                AnimType t = mH2DCAnimation.Moving ? AnimType.跑1 : AnimType.待机1;
                // Switches only if the owner has clip info for the target type.
                if (t != mNowAnimType && null != mH2DCAnimation[t])
                {
                    NowAnimType = t;
                }
            }

            AnimationClipInfo info = mH2DCAnimation[mNowAnimType];
            if (null == info || null == info.clip || 0 == info.clip.Length)
            {
                return false;
            }
            // For example, Segment 4 on a four-clip action becomes 3, the last valid index.
            if (mSegment >= info.clip.Length)
            {
                mSegment = info.clip.Length - 1;
            }

            // 跳跃落地：接落地段
            if (mNowAnimType == AnimType.跳1 && info.clip.Length == 4 && mSegment < 3 && !mChanged
                && mH2DCAnimation.Grounded && !mH2DCAnimation.Droping)
            {
                Segment = 3;
            }

            // A changed segment starts here, and timing begins on the next frame from zero.
            if (mChanged)
            {
                Play(anim, info);
                return true;
            }

            // With aSpeed 2, a clip of 1 second ends after 0.5 seconds. The aSpeed, wMode, names
            // and cFade arrays must be at least as long as clip.
            mPlayTimer += Time.deltaTime * info.aSpeed[mSegment];
            // Looping, ping-pong and clamp-forever segments, and null clips, never end by time;
            // only a new type or segment ends them.
            if (info.wMode[mSegment] == WrapMode.Loop || info.wMode[mSegment] == WrapMode.PingPong
                || info.wMode[mSegment] == WrapMode.ClampForever || null == info.clip[mSegment]
                || mPlayTimer < info.clip[mSegment].length)
            {
                return true;
            }

            // 当前分段播完
            if (mSegment + 1 < info.clip.Length)
            {
                // An airborne jump holds before landing segment 3, and the landing check above
                // moves to it once grounded.
                if (mNowAnimType == AnimType.跳1 && mSegment + 1 == 3 && !mH2DCAnimation.Grounded)
                {
                    return true;
                }
                Segment = mSegment + 1;
            }
            else
            {
                NowAnimType = mH2DCAnimation.Moving ? AnimType.跑1 : AnimType.待机1;
            }
            return true;
        }

        private void Play(Animation anim, AnimationClipInfo info)
        {
            // mChanged is cleared first, so the segment is not started again on the next frame.
            mChanged = false;
            mPlayTimer = 0f;
            string name = info.names[mSegment];
            // A fade longer than 0.001 s blends into the segment over that many seconds; otherwise
            // all clips stop and the segment plays with no blend.
            if (info.cFade[mSegment] > 0.001f)
            {
                anim.CrossFade(name, info.cFade[mSegment]);
            }
            else
            {
                anim.Stop();
                anim.Play(name);
            }
            mH2DCAnimation.OnAnimChangeed(name);
        }
    }
}
