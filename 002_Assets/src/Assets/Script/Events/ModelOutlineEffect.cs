/*
 * Gives a character model a pulsing outline. An extra material is inserted first in the materials
 * of every mesh and skinned mesh renderer under the mount's controller model. Its colour and width
 * are driven by ping-pong tweens. The first material is removed again when the effect is disabled,
 * is destroyed, or its controller is destroyed. Start only creates the material and sets 重置参数. The
 * next Update builds the tweens and attaches the material, and later frames copy the tween values
 * into it. mMaterialAdded makes insertion and removal alternate.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Shared;
using Assets.Script.Effect;
using Assets.Script.Controllers;

namespace Assets.Script.Events
{
    /// <summary>
    /// 角色发光特效
    /// </summary>
    public class ModelOutlineEffect : EffectEvent
    {
        /// <summary>
        /// 描边Shader
        /// </summary>
        public static Shader 描边Shader = null;

        /// <summary>
        /// 描边颜色组1
        /// </summary>
        public Color 描边颜色1 = Color.red;

        /// <summary>
        /// 描边颜色组2
        /// </summary>
        public Color 描边颜色2 = Color.green;

        /// <summary>
        /// 描边宽度
        /// </summary>
        public float 描边宽度1;

        /// <summary>
        /// 描边宽度
        /// </summary>
        public float 描边宽度2 = 0.1f;

        /// <summary>
        /// 颜色过渡时长
        /// </summary>
        public float 颜色过渡时长 = 1f;

        /// <summary>
        /// 宽度过渡时长
        /// </summary>
        public float 宽度过渡时长 = 1f;

        /// <summary>
        /// 材质
        /// </summary>
        public Material 描边材质;

        /// <summary>
        /// 颜色动画
        /// </summary>
        public ColorValueTween 颜色动画;

        /// <summary>
        /// 宽度动画
        /// </summary>
        public FloatValueTween 宽度动画;

        /// <summary>
        /// 重置参数
        /// </summary>
        public bool 重置参数;

        /// <summary>
        /// 材质加入标记
        /// </summary>
        bool mMaterialAdded = false;

        /// <summary>
        /// The shader is looked up once and kept in a static field for all instances, while each
        /// instance gets its own Material. base.Start is not called, so no end-condition watcher
        /// runs. The effect ends through Break, controller destruction or the base Update check.
        /// </summary>
        protected override void Start()
        {
            if (null == 描边Shader)
            {
                描边Shader = Shader.Find("Custom/Model/Plane2DXYModelOutline");
            }
            描边材质 = new Material(描边Shader);
            重置参数 = true;
        }

        /// <summary>
        /// Does nothing until a mount with a controller and a model object exists. It is called
        /// only while 重置参数 is set, so a retry needs that flag again, for example from OnEnable.
        /// Renderers with no materials are skipped.
        /// </summary>
        void OnAddMaterial()
        {
            if (!mMaterialAdded)
            {
                if (null == 挂载对象 || null == 挂载对象.Controller)
                {
                    return;
                }

                ControllerBase ctrl = 挂载对象.Controller.GetComponent<ControllerBase>();
                if (null != ctrl && null != ctrl.模型对象)
                {
                    // Subscribing here lets the outline be stripped and the effect ended when the
                    // controller is destroyed first.
                    ctrl.OnControllerDestroy += OnCtrlDestroy;
                    MeshRenderer[] mrs = ctrl.模型对象.GetComponentsInChildren<MeshRenderer>();
                    for (int i = 0; i < mrs.Length; i++)
                    {
                        if (mrs[i].materials.Length <= 0)
                        {
                            continue;
                        }

                        List<Material> mats = new List<Material>();
                        mats.Add(描边材质);
                        mats.AddRange(mrs[i].materials);
                        mrs[i].materials = mats.ToArray();
                    }

                    SkinnedMeshRenderer[] sr = ctrl.模型对象.GetComponentsInChildren<SkinnedMeshRenderer>();
                    for (int i = 0; i < sr.Length; i++)
                    {
                        if (sr[i].materials.Length <= 0)
                        {
                            continue;
                        }

                        List<Material> mats = new List<Material>();
                        mats.Add(描边材质);
                        mats.AddRange(sr[i].materials);
                        sr[i].materials = mats.ToArray();
                    }

                    mMaterialAdded = true;
                }
            }
        }

        void OnRemoveMaterial()
        {
            if (mMaterialAdded)
            {
                if (null == 挂载对象 || null == 挂载对象.Controller)
                {
                    return;
                }

                ControllerBase ctrl = 挂载对象.Controller.GetComponent<ControllerBase>();
                if (null != ctrl && null != ctrl.模型对象)
                {
                    ctrl.OnControllerDestroy -= OnCtrlDestroy;
                    bool isActive = ctrl.模型对象.activeSelf;
                    // The model is activated for the scan because GetComponentsInChildren skips
                    // inactive objects by default. Its previous active state is restored
                    // afterwards.
                    ctrl.模型对象.SetActive(true);
                    MeshRenderer[] mrs = ctrl.模型对象.GetComponentsInChildren<MeshRenderer>();
                    for (int i = 0; i < mrs.Length; i++)
                    {
                        if (mrs[i].materials.Length <= 0)
                        {
                            continue;
                        }

                        List<Material> mats = new List<Material>();
                        mats.AddRange(mrs[i].materials);
                        // Removes whatever is first, relying on OnAddMaterial having put the
                        // outline material there.
                        mats.RemoveAt(0);
                        mrs[i].materials = mats.ToArray();
                    }

                    SkinnedMeshRenderer[] sr = ctrl.模型对象.GetComponentsInChildren<SkinnedMeshRenderer>();
                    for (int i = 0; i < sr.Length; i++)
                    {
                        if (sr[i].materials.Length <= 0)
                        {
                            continue;
                        }

                        List<Material> mats = new List<Material>();
                        mats.AddRange(sr[i].materials);
                        mats.RemoveAt(0);
                        sr[i].materials = mats.ToArray();
                    }

                    ctrl.模型对象.SetActive(isActive);
                    mMaterialAdded = false;
                }
            }
        }

        protected override void Update()
        {
            // The tweens are created once with Begin, then reconfigured on every reset to
            // ping-pong from colour 1 to colour 2 and from width 1 to width 2 over their
            // durations. The material starts at colour 1 and width 1 before it is attached.
            if (重置参数)
            {
                if (null == 颜色动画)
                {
                    颜色动画 = ColorValueTween.Begin(gameObject, 颜色过渡时长, 描边颜色2);
                }
                颜色动画.时长 = 颜色过渡时长;
                颜色动画.mFromColor = 描边颜色1;
                颜色动画.mToColor = 描边颜色2;
                颜色动画.播放模式 = ValueTweener.Style.PingPong;

                if (null == 宽度动画)
                {
                    宽度动画 = FloatValueTween.Begin(gameObject, 宽度过渡时长, 描边宽度2);
                }
                宽度动画.时长 = 宽度过渡时长;
                宽度动画.mFromVal = 描边宽度1;
                宽度动画.mToVal = 描边宽度2;
                宽度动画.播放模式 = ValueTweener.Style.PingPong;

                if (null == 描边材质)
                {
                    描边材质 = new Material(描边Shader);
                }
                描边材质.SetColor("_OutlineColor", 描边颜色1);
                描边材质.SetFloat("_Outline", 描边宽度1);

                OnAddMaterial();
                重置参数 = false;
            }

            // Each frame the current tween values are copied into the material, which drives the
            // pulse.
            if (null != 描边材质)
            {
                if (null != 颜色动画)
                {
                    描边材质.SetColor("_OutlineColor", 颜色动画.ColorVal);
                }
                if (null != 宽度动画)
                {
                    描边材质.SetFloat("_Outline", 宽度动画.Value);
                }
            }

            // The base check ends the effect when the mount or its controller is lost.
            base.Update();
        }

        void OnEnable()
        {
            // Setting the flag makes the next Update re-attach the outline that OnDisable removed.
            重置参数 = true;
        }

        void OnDestroy()
        {
            // The removal is guarded by mMaterialAdded, so it is a no-op if OnDisable already
            // removed the outline.
            OnRemoveMaterial();
            if (null != 描边材质)
            {
                Destroy(描边材质);
            }
        }

        void OnDisable()
        {
            OnRemoveMaterial();
        }

        public override void Break()
        {
            // The material is destroyed before the base notifies listeners and destroys the
            // GameObject.
            Destroy(描边材质);
            base.Break();
        }

        /// <summary>
        /// 控制器销毁做对应的处理
        /// </summary>
        /// <param name="sender"></param>
        void OnCtrlDestroy(ControllerBase sender)
        {
            // Strips the outline while the controller still exists, then ends the effect.
            OnRemoveMaterial();
            Break();
        }
    }
}
