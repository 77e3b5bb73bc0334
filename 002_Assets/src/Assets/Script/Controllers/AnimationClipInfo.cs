/*
 * Builds per-model animation clip data for one animation type from a configuration table entry
 * keyed by type and animation group. When the entry has segments, it resolves one clip per segment
 * by name from the model's Animation component, copies speed, fade and wrap mode into parallel
 * arrays, applies them to the animation states, and attaches animation events to certain segments.
 * Without segments, only the jump type is built, by reusing the first run clip for all four jump
 * slots. Any clip that cannot be resolved makes the whole build return null.
 */
using System;

using Assets.Script.Effect;

using UnityEngine;

using Object = UnityEngine.Object;

namespace Assets.Script.Controllers
{
    /// <summary>
    /// 动画片段信息
    /// </summary>
    public class AnimationClipInfo
    {
        /// <summary>
        /// Parallel arrays indexed by segment, each as long as the segment count, or four on the
        /// borrowed jump path.
        /// </summary>
        public String[] names;
        public AnimationClip[] clip;
        /// <summary>
        /// metaSpeed and aSpeed are both filled from the configured speed, so they hold equal
        /// values right after building.
        /// </summary>
        public Single[] metaSpeed;
        public Single[] aSpeed;
        public Single[] cFade;
        /// <summary>
        /// Copied from the table only on the segmented path; the borrowed jump keeps zero.
        /// </summary>
        public Single dorpedLimit=0;
        public Single[] length;
        public WrapMode[] wMode;
        public Int32[] soundIDs;
        public AnimType type = AnimType.max;
        /// <summary>
        /// 构建动画片段信息
        /// </summary>
        /// <param name="t">动画类型</param>
        /// <param name="ctrl">控制器</param>
        /// <param name="modelID">模型ID</param>
        /// <param name="animGroupID">动画组ID</param>
        /// <param name="modelName">模型名</param>
        /// <param name="animInst">模型中的Animation组件</param>
        /// <returns>动画片段信息对象</returns>
        public static AnimationClipInfo Builder(AnimType t, GameObject ctrl, Int32 modelID, Int32 animGroupID, string modelName, Animation animInst)
        {
            if (null == animInst)
            {
                return null;
            }

            // The lookup may yield null or an entry with zero segments; both fall through to the
            // jump-only branch below.
            var animationInfo = Assets.Script.LuaSupport.LuaDataTable.AnimationLuaTable.Inst[t, animGroupID];

            #region 创建有过场动画的动画片段信息
            if (null != animationInfo && animationInfo.SegmentCount > 0)
            {
                var suffix = string.Empty;
                // Clip names follow model@entry_index with a one-based index: model M, entry name
                // A and three segments give M@A_1, M@A_2 and M@A_3.
                var groupName = modelName + "@" + animationInfo.name;

                var returnValue = new AnimationClipInfo
                {
                    type = t,
                    soundIDs = animationInfo.Sounds,
                    names = new string[animationInfo.SegmentCount],
                    clip = new AnimationClip[animationInfo.SegmentCount],
                    metaSpeed = new Single[animationInfo.SegmentCount],
                    aSpeed = new Single[animationInfo.SegmentCount],
                    cFade = new Single[animationInfo.SegmentCount],
                    wMode = new WrapMode[animationInfo.SegmentCount],
                    length = new Single[animationInfo.SegmentCount],
                    dorpedLimit=animationInfo.DorpedLimit
                };

                for (var i = 0; i < animationInfo.SegmentCount; ++i)
                {
                    suffix = "_" + (i + 1);
                    var clipName = groupName + suffix;
                    returnValue.names[i] = clipName;
                    returnValue.clip[i] =  animInst.GetClip(clipName);
                    
                    // One missing segment discards the whole result rather than returning a
                    // partial set.
                    if (null == returnValue.clip[i])
                    {
                        return null;
                    }

                    returnValue.metaSpeed[i] = animationInfo.speed[i];
                    returnValue.aSpeed[i] = animationInfo.speed[i];
                    returnValue.cFade[i] = animationInfo.fade[i];
                    returnValue.wMode[i] = (WrapMode)animationInfo.mode[i];

                    // Speed and wrap mode are pushed onto the animation state when the component
                    // has one for this name, so playback uses the table values.
                    var animState = animInst[clipName];

                    if (animState)
                    {
                        animState.speed = returnValue.aSpeed[i];
                        animState.wrapMode = returnValue.wMode[i];
                    }
                }
     
                
                #region 特殊处理
                // Events are added to the clip asset itself, placed at a segment's end (its
                // length) or start (zero), and call the named method on the animated object.
                if (t == AnimType.被击2)
                {
                    var animEvent = new AnimationEvent();
                    animEvent.functionName = "暂停被击飞动画";
                    animEvent.time = returnValue.clip[0].length;
                    returnValue.clip[0].AddEvent(animEvent);
                }
                else if (animationInfo.SegmentCount == 4)
                {
                    var animEvent = new AnimationEvent();
                    animEvent.functionName = "暂停动画直到落地";
                    animEvent.time = returnValue.clip[2].length;
                    returnValue.clip[2].AddEvent(animEvent);

                    animEvent = new AnimationEvent();
                    animEvent.functionName = "落地动画开始";
                    animEvent.time = 0;
                    if (t != AnimType.跳1)
                    {
                        returnValue.clip[3].AddEvent(animEvent);

                        animEvent = new AnimationEvent();
                        animEvent.functionName = "落地动画结束";
                        animEvent.time = returnValue.clip[3].length;
                        returnValue.clip[3].AddEvent(animEvent);
                    }
                }
                #endregion

                return returnValue;
            }
            #endregion
            #region 创建无过场动画的动画片段信息
            else
            {
                // Only the jump type has a fallback; every other type without segments yields
                // null.
                if (t == AnimType.跳1)
                {
                    var animInfo = Assets.Script.LuaSupport.LuaDataTable.AnimationLuaTable.Inst[AnimType.跑1, animGroupID];

                    if (animInfo == null)
                    {
                        return null;
                    }

                    // Takes the first run clip: model M with run entry name R gives M@R_1.
                    var groupName = modelName + "@" + animInfo.name + "_1";

                    var animClip = animInst.GetClip(groupName);

                    if (null == animClip)
                    {
                        return null;
                    }


                    var returnValue = new AnimationClipInfo
                    {
                        type = t,
                        names = new String[4],
                        clip = new AnimationClip[4],
                        metaSpeed = new Single[4],
                        aSpeed = new Single[4],
                        cFade = new Single[4],
                        wMode = new WrapMode[4],
                        length = new Single[4]
                    };
                    
                    for (var i = 0; i < 4; ++i)
                    {
                        // Slot names come from replacing the substring 跑1_1 with the jump index,
                        // so M@跑1_1 becomes M@跳1_3 for the third slot; if the run name lacks that
                        // substring, all four names equal the run clip name, and every slot shares
                        // the same clip object.
                        var clipName = groupName.Replace("跑1_1", "跳1_" + (i + 1));
                        returnValue.names[i] = clipName;
                        returnValue.clip[i] = animClip;

                        if (null == returnValue.clip[i])
                        {
                            UnityEngine.Debug.LogError(string.Format("复制动画片段信息时找不到名为{0}的动画片段！", clipName));
                            return null;
                        }

                        // Every slot takes the run entry's first speed, fade and wrap mode.
                        returnValue.metaSpeed[i] = animInfo.speed[0];
                        returnValue.aSpeed[i] = animInfo.speed[0];
                        returnValue.cFade[i] = animInfo.fade[0];
                        returnValue.wMode[i] = (WrapMode)animInfo.mode[0];

                        // The state looked up is the run clip's own, so the run animation's
                        // playback speed and wrap mode are set to these values on every pass.
                        var animState = animInst[groupName];

                        if (animState)
                        {
                            animState.speed = returnValue.aSpeed[0];
                            animState.wrapMode = returnValue.wMode[0];
                        }
                    }
                    return returnValue;
                }
                else
                {
                    return null;
                }
            }
            #endregion
        }
    }
}
