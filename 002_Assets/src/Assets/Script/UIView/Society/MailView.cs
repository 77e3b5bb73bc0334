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
	/// 邮件界面: 收件箱(邮件列表, 选中一封即显示其内容并报阅读)与写邮件(收件人, 标题, 内容)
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
		public Scrolling.ScrollTableView 邮件列表;
		public UILabel 邮件内容;

		// 收件人的角色ID
		private string mTargetID = string.Empty;
		private bool mUpdatePrices = true;
		// 正在阅读的邮件ID
		private int mReadingID = -1;

		protected override bool InitView()
		{
			if (base.InitView() == false)
			{
				return false;
			}

			EventDelegate.Add(发送按钮.onClick, OnSendMail);
			邮件列表.OnItemOpt += OnMailItemOpt;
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
			邮件列表.ClearItem();
			for (邮件分类 t = 邮件分类.系统; t < 邮件分类.max; ++t)
			{
				foreach (var mail in AutoSingleT<SharedMailInfo>.Inst[t])
				{
					邮件列表.AddItem(t, mail.Key, mail.Value);
				}
			}
			if (id == mReadingID && null != mi)
			{
				邮件内容.text = mi.Message;
			}
		}

		void OnMailItemOpt(int index, Scrolling.TableItemOpt opt, GameObject item, params object[] ps)
		{
			if (opt == Scrolling.TableItemOpt.add || opt == Scrolling.TableItemOpt.insert)
			{
				item.GetComponent<MailItemTemplate>().SetParams(index, (邮件分类)ps[0], (int)ps[1], ps[2] as MailInfo);
			}
		}

		/// <summary>
		/// 选中一封邮件: 显示其内容, 未读的向服务器报阅读
		/// </summary>
		public void OnSelectMail()
		{
			if (!UIToggle.current.value)
			{
				return;
			}
			var tpl = UIToggle.current.GetComponent<MailItemTemplate>();
			MailInfo mi = AutoSingleT<SharedMailInfo>.Inst[tpl.MailID];
			mReadingID = tpl.MailID;
			邮件内容.text = mi.Message;
			if (!mi.Readed)
			{
				AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_ReadMail>.Create(tpl.MailID, (int)邮操作类型.阅读));
			}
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
