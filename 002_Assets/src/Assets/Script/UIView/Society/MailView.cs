using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIView.Popup;
using UnityEngine;

namespace Assets.Script.UIView.Society
{
	/// <summary>
	/// 邮件界面: 收件箱数目与写邮件(收件人, 标题, 内容)
	/// </summary>
	public class MailView : UISingleViewFadePanel<MailView>
	{
		public UILabel 收件人;
		public UIInput 标题;
		public UIInput 内容;
		public UIButton 发送按钮;
		public UILabel 未读数量;
		public UILabel 元宝数量;
		public UILabel 铜钱数量;

		// 收件人的角色ID
		private string mTargetID = string.Empty;
		private bool mUpdatePrices = true;

		protected override bool InitView()
		{
			if (base.InitView() == false)
			{
				return false;
			}

			EventDelegate.Add(发送按钮.onClick, OnSendMail);
			OnUpdateMail(邮件更新模式.全部更新, 0, null);
			return true;
		}

		/// <summary>
		/// 转到写邮件, 收件人为指定玩家
		/// </summary>
		public void OnChangeToSendMail(string id, string name)
		{
			mTargetID = id;
			收件人.text = name;
		}

		void OnSendMail()
		{
			if (string.IsNullOrEmpty(mTargetID))
			{
				PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.选择收件人后才能发送邮件.ToString());
				return;
			}

			AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_WriteMail.Create(mTargetID, 标题.value, 内容.value, 0, 0L, 0, 0L));
		}

		public void OnSendResult(bool sucessed)
		{
			if (sucessed)
			{
				标题.value = string.Empty;
				内容.value = string.Empty;
				PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.邮件已成功发送.ToString());
			}
		}

		public void OnUpdateMail(邮件更新模式 mode, int id, MailInfo mi)
		{
			未读数量.text = AutoSingleT<SharedMailInfo>.Inst.NoReadableCount.ToString();
		}

		public void OnUpdatePrices()
		{
			mUpdatePrices = true;
		}

		public void OnUpdateSelectItemEdge()
		{
		}

		protected override void UpdateAfter()
		{
			var player = LocalPlayer.Inst;
			if (mUpdatePrices && player != null && player.ConsumeInfo != null)
			{
				元宝数量.text = player.ConsumeInfo.Gold.ToString();
				铜钱数量.text = player.ConsumeInfo.Money.ToString();
				mUpdatePrices = false;
			}
		}
	}
}
