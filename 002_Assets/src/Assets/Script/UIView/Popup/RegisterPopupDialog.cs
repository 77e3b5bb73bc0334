/*
 * Registration dialog that checks both password fields match before passing the account and
 * password to LoginLogicModel. It also exposes the open instance through the static Inst.
 */
using Assets.Script.Logic.Models;
using Assets.Script.Text;
using Assets.Script.Tools;
using UnityEngine;

namespace Assets.Script.UIView.Popup
{
    /// <summary>
    /// 注册账号框
    /// </summary>
    public class RegisterPopupDialog : PopupDialogView
    {
        public UIInput 账号输入框;
        public UIInput 密码输入框;
        public UIInput 重复密码输入框;

        /// <summary>
        /// Set in InitView only after base.InitView succeeds, and cleared in OnClose.
        /// </summary>
        public static RegisterPopupDialog Inst = null;
        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }
            Inst = this;
            return true;
        }

        protected override void OnConfirm()
        {
            // If the passwords differ, an error popup is shown, nothing is sent and the dialog
            // stays open.
            if (密码输入框.value != 重复密码输入框.value)
            {
                PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.两次输入的密码不同.ToString());
                return;
            }
            // Registration is requested before base.OnConfirm runs.
            LoginLogicModel.Inst.OnRegister(账号输入框.value, 密码输入框.value);
            base.OnConfirm();
        }

        public override void OnClose()
        {
            Inst = null;
            base.OnClose();
        }
    }
}
