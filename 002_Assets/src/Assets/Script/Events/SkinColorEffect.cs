/*
 * Tints the attached movable's model from white toward 改变颜色 over 过程时长 seconds, and on Break fades
 * from the last tint back to white. Start fills 模型材质 from the model's MeshRenderer and
 * SkinnedMeshRenderer children, subscribes to the controller's destroy event, and starts
 * DoChangeColor. The static 变色对象 dictionary maps each movable to the single effect currently
 * tinting it. A newer effect waits frame by frame until that entry is free, and only the owning
 * effect removes the entry when it finishes rolling back.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Assets.Script.Objects;
using Assets.Script.Objects.Movables;
using Assets.Script.Controllers;

namespace Assets.Script.Events
{
    /// <summary>
    /// 变色特效，对当前挂载对象的颜色进行变色，不可与其它挂载于同一个对象的类似的特效同时存在，会将先挂载的特效强制break
    /// </summary>
    public class SkinColorEffect : EffectEvent
    {
        /// <summary>
        /// 改变成的颜色
        /// </summary>
        public Color 改变颜色 = Color.white;
        /// <summary>
        /// 模型对象
        /// </summary>
        public List<Material> 模型材质 = new List<Material>();
        /// <summary>
        /// 变色过程时间
        /// </summary>
        public float 过程时长 = 1.0f;
        /// <summary>
        /// 记录为恢复颜色的临时变量
        /// </summary>
        private Color mLastColor = Color.white;

        /// <summary>
        /// 由SkinColorEffect挂载的MovableBase对象引用将不会再被释放，但能保证挂载的对象的引用不会被释放，造成内存泄露
        /// 所以，当挂载本脚本的对象被释放时，要将此对象同时释放
        /// </summary>
        public static Dictionary<MovableBase, SkinColorEffect> 变色对象 = new Dictionary<MovableBase, SkinColorEffect>();

        protected override void Start()
        {
            // Materials are collected only when none were assigned beforehand; a prefilled list
            // skips both the renderer scan and the destroy subscription.
            if (模型材质.Count <= 0)
            {
                if (null == 挂载对象 || null == 挂载对象.Controller)
                {
                    // Returning here also skips StartCoroutine below, so the effect never runs
                    // without a movable and controller.
                    return;
                }
                //组建模型材质列表
                ControllerBase cb = 挂载对象.Controller.GetComponent<ControllerBase>();
                if(null != cb && null != cb.模型对象)
                {
                    // Lets the controller's destruction trigger Break; Break removes this handler
                    // again.
                    cb.OnControllerDestroy += OnCtrlDestroy;
                    MeshRenderer[] mrs = cb.模型对象.GetComponentsInChildren<MeshRenderer>();
                    for (int i = 0; i < mrs.Length; i++)
                    {
                        for (int j = 0; j < mrs[i].materials.Length; j++)
                        {
                            // Materials without _Color are stored as null placeholders, so every
                            // later loop must skip null entries.
                            if (mrs[i].materials[j].HasProperty("_Color"))//判断是否是需要变色的材质
                            {
                                模型材质.Add(mrs[i].materials[j]);
                            }
                            else
                            {
                                模型材质.Add(null);
                            }
                        }
                    }
                    // Skinned renderers are scanned the same way, and their materials are appended
                    // after the mesh renderers' materials.
                    SkinnedMeshRenderer[] smrs = cb.模型对象.GetComponentsInChildren<SkinnedMeshRenderer>();
                    for (int i = 0; i < smrs.Length; i++)
                    {
                        for (int j = 0; j < smrs[i].materials.Length; j++)
                        {
                            if (smrs[i].materials[j].HasProperty("_Color"))//判断是否是需要变色的材质
                            {
                                模型材质.Add(smrs[i].materials[j]);
                            }
                            else
                            {
                                模型材质.Add(null);
                            }
                        }
                    }
                }
            }
            StartCoroutine(DoChangeColor());
        }

        /// <summary>
        /// 执行动画变色过程
        /// </summary>
        /// <returns></returns>
        private IEnumerator DoChangeColor()
        {
            // Waits while another effect owns this movable; Dictionary.Add below would throw on a
            // duplicate key, so the wait must come first.
            while (变色对象.ContainsKey(挂载对象))
            {
                yield return 0;
            }
            变色对象.Add(挂载对象, this);
            float timer = 0;
            while (timer < 过程时长)
            {
                if (null == 挂载对象 || null == 挂载对象.Controller)
                {                    
                    Break();
                }
                yield return 0;
                timer += Time.deltaTime;
                for (int i = 0; i < 模型材质.Count; i++)
                {
                    if(null == 模型材质[i])
                    {
                        continue;
                    }
                    // Example: with 过程时长 = 1 and timer = 0.5, the colour is halfway between white
                    // and 改变颜色; Color.Lerp clamps t, so an overshooting last frame still gives
                    // 改变颜色. mLastColor keeps the latest tint for DoRollBackColor.
                    mLastColor = Color.Lerp(Color.white, 改变颜色, timer / 过程时长);
                    模型材质[i].color = mLastColor;
                }
            }
            for (int i = 0; i < 模型材质.Count; i++)
            {
                if (null == 模型材质[i])
                {
                    continue;
                }
                // When 过程时长 is zero or negative the loop never runs and the colour is set straight
                // to 改变颜色 here.
                模型材质[i].color = 改变颜色;
            }
        }

        /// <summary>
        /// 停止此特效
        /// </summary>
        public override void Break()
        {
            // Mirrors the subscription made in Start.
            if(null != 挂载对象 && null != 挂载对象.Controller)
            {
                ControllerBase cb = 挂载对象.Controller.GetComponent<ControllerBase>();
                if(null != cb && null != cb.模型对象)
                {
                    cb.OnControllerDestroy -= OnCtrlDestroy;
                }
            }

            // Unity's overloaded == makes a destroyed component equal null, so no colour work is
            // done for a destroyed effect.
            if (null != this) // 物体尚未被销毁
            {
                // Coroutines cannot run on an inactive GameObject, so in that case colours are
                // reset to white at once instead of faded.
                if (gameObject.activeSelf)
                {
                    // Stops DoChangeColor, including one still waiting for the dictionary slot,
                    // before the fade-back starts.
                    StopAllCoroutines();
                    StartCoroutine(DoRollBackColor());//开启恢复颜色协程
                }
                else
                {
                    for (int i = 0; i < 模型材质.Count; i++)
                    {
                        if (null == 模型材质[i])
                        {
                            continue;
                        }
                        模型材质[i].color = Color.white;
                    }
                    // Removes the entry only if this effect owns it, so breaking an effect that
                    // was still waiting leaves the current owner's slot untouched.
                    if (变色对象.ContainsKey(挂载对象) && 变色对象[挂载对象] == this)
                    {
                        变色对象.Remove(挂载对象);
                    }
                    base.Break();
                }
            }
        }

        /// <summary>
        /// 恢复原始颜色
        /// </summary>
        /// <returns></returns>
        private IEnumerator DoRollBackColor()
        {
            float timer = 0;
            while (timer < 过程时长)
            {
                if (null == 挂载对象 || null == 挂载对象.Controller)
                {
                    base.Break();
                }
                yield return 0;
                timer += Time.deltaTime; ;
                for (int i = 0; i < 模型材质.Count; i++)
                {
                    if (null == 模型材质[i])
                    {
                        continue;
                    }
                    // Fades from mLastColor, so a break in the middle of the change starts from
                    // the partial tint and not from the full 改变颜色.
                    模型材质[i].color = Color.Lerp(mLastColor, Color.white, timer / 过程时长);
                }
            }
            for (int i = 0; i < 模型材质.Count; i++)
            {
                if (null == 模型材质[i])
                {
                    continue;
                }
                模型材质[i].color = Color.white;
            }
            // Same ownership check as in Break, made before handing off to base.Break.
            if (变色对象.ContainsKey(挂载对象) && 变色对象[挂载对象] == this)
            {
                变色对象.Remove(挂载对象);
            }
            base.Break();
        }

        /// <summary>
        /// Handler for the controller's destroy event, which routes into Break.
        /// </summary>
        private void OnCtrlDestroy(ControllerBase sender)
        {
            Break();
        }
    }
}
