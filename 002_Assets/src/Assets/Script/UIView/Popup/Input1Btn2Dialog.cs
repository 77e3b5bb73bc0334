/*
 * A popup with one text input. SetParam lets the base handle the leading string and string[]
 * parameters (title, content and button names). It then applies an optional input validation and
 * character limit, in that order, and keeps every remaining parameter. On confirm, the kept values
 * are returned with the input's text appended last.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Tools;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.UIHlp;
using Assets.Script.Shared;
using Assets.Script.Network.TcpIP;
using Assets.Script.Network.Messages;
using Assets.Script.Text;

namespace Assets.Script.UIView.Popup
{
    // 带有一个输入框的对话框
    public class Input1Btn2Dialog : PopupDialogView
    {
        public UIInput 输入框;

        /// <summary>
        /// Holds the caller's extra parameters, in order, so they can come back with the typed
        /// text.
        /// </summary>
        private List<object> mParams = new List<object>();

        protected override void SetParam(object[] ps)
        {
            if (null != ps && ps.Length > 0)
            {
                base.SetParam(ps);
                int index = 0;
                while (index < ps.Length && (ps[index] is string || ps[index] is string[]))  // 标题、内容和按钮名
                    ++index;
                // Example: ("title", "body", UIInput.Validation.Integer, 6, obj) skips to index 2,
                // sets integer validation and a limit of 6, then keeps obj.
                if (ps.Length >= index + 1)
                {
                    if (ps[index] is UIInput.Validation)
                        输入框.validation = (UIInput.Validation)ps[index++];
                    // The limit is taken only as a boxed int directly after the strings or the
                    // validation; any other value is kept as an extra parameter.
                    if (index < ps.Length && ps[index] is int)
                        输入框.characterLimit = (int)ps[index++];
                }
                
                for (int i = index; i < ps.Length; ++i)
                    mParams.Add(ps[i]);
            }
        }

        protected override object[] GetParams(弹框按钮 t)
        {
            if (t == 弹框按钮.确认)
            {
                // The typed text goes last, so the callback finds the caller's values at their
                // original positions and the input at the end.
                mParams.Add(输入框.value);
                return mParams.ToArray();
            }
            else
            {
                return base.GetParams(t);
            }
        }
    }
}
