/*
 * Fills one result row's labels from boxed values whose order and meaning depend on the activity
 * mode.
 */
using UnityEngine;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Text;
using Assets.Script.Shared;

namespace Assets.Script.UIView.Activity
{
    public class ActivityCSResultItem : MonoBehaviour
    {
        #region inspector参数
        public UILabel 文本1;
        public UILabel 文本2;
        public UILabel 文本3;
        public UILabel 文本4;
        public UILabel 文本5;
        #endregion

        /// <summary>
        /// The casts unbox, so each value must be boxed as exactly the float, int or long written
        /// here, or an InvalidCastException is thrown. For 天降财神, a time of 125 seconds shows as 2,
        /// 分, 5, 秒. For 无尽挑战, 文本5 is left unchanged.
        /// </summary>
        public void SetParams(活动绑定功能类型 t, params object[] ps)
        {
            switch(t)
            {
                case 活动绑定功能类型.天降财神:
                    文本1.text = ps[0] as string;
                    float time = (float)ps[1];
                    文本2.text = string.Format("{0}{1}{2}{3}", Mathf.FloorToInt(time / 60.0f), SharedShowStrings.分, Mathf.FloorToInt(time % 60.0f), SharedShowStrings.秒);
                    文本3.text = ((int)ps[2]).ToString();
                    文本4.text = ((int)ps[3]).ToString();
                    文本5.text = ((int)ps[4]).ToString();
                    break;
                case 活动绑定功能类型.无尽挑战:
                    文本1.text = ps[0] as string;
                    文本2.text = ((long)ps[1]).ToString();
                    文本3.text = ((int)ps[2]).ToString();
                    文本4.text = ((int)ps[3]).ToString();
                    break;
            }
        }
    }
}
