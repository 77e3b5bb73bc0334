/*
 * 提示信息模板(UI模板类型.提示信息模板)的根: 各区域的提示面板挂在它下面; 左侧锚点把左侧提示区挂靠到主界面给的控件上.
 */
using UnityEngine;

namespace Assets.Script.UIView.Intro
{
    public class IntroRootTemplate : MonoBehaviour
    {
        /// <summary>
        /// Nothing here sets its target; this class only holds the reference.
        /// </summary>
        public UIAnchor 左侧锚点;
    }
}
