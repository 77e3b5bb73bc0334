/*
 * Base for tutorial hint panels. On Start it points any UIAnchor at the root UI camera, makes its
 * UIPanel fully opaque and registers itself with IntroTextManager under 区域. OnDestroy clears that
 * slot.
 */
namespace Assets.Script.UIView.Intro
{
    using System.Runtime.CompilerServices;
    using Assets.Script;
    using Assets.Script.Tools;
    using UnityEngine;

    public class IntroBasePanel : MonoBehaviour
    {
        public Transform 底板;

        public IntroPanelArea 区域 = IntroPanelArea.max;

        protected virtual void Start()
        {
            UIAnchor anchor = base.GetComponent<UIAnchor>();
            if (null != anchor)
            {
                anchor.uiCamera = SingletonMBT<NGUI2DRootPanel>.Inst.mUICamera;
            }

            UIPanel panel = base.GetComponent<UIPanel>();
            if (null != panel)
            {
                panel.alpha = 1f;
            }

            AutoSingleT<IntroTextManager>.Inst[this.区域] = this;
        }

        private void OnDestroy()
        {
            AutoSingleT<IntroTextManager>.Inst[this.区域] = null;
        }

        /// <summary>
        /// Does nothing here; derived panels can override it to take their parameters.
        /// </summary>
        public virtual void SetParams(params object[] ps)
        {
        }
    }
}
