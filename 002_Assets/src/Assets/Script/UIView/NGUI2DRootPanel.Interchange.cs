/*
 * 切磋请求: 有人发起切磋时准备弹出是否同意的提示(场景载入时等着), 答复发给服务器.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIView.Popup;

namespace Assets.Script.UIView
{
    public partial class NGUI2DRootPanel
    {
        /// <summary>
        /// The prompt goes through ReadyLastUI, so it appears now, or once the scene loading view
        /// has closed.
        /// </summary>
        public void ReadyInterchange(string sender, 职业类型 job, int lv, int fv)
        {
            ReadyLastUI(() => PopupDialogView.Popup(弹框类型.确认提示, OnInterchangeResult, SharedShowStrings.申请切磋.ToString(),
                sender + SharedShowStrings.对你发起切磋请求.ToString() + "," + SharedShowStrings.是否同意.ToString() + "?"));
        }

        /// <summary>
        /// Every button other than confirm, cancel included, sends a refusal.
        /// </summary>
        private bool OnInterchangeResult(弹框按钮 t, params object[] ps)
        {
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_InterchangeResult.Create(t == 弹框按钮.确认));
            // Returning true lets the dialog close after the answer is sent.
            return true;
        }
    }
}
