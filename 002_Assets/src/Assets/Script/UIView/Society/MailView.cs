/*
 * Drives a mail panel with an inbox and a compose form, both fed from shared mail, friend and bag
 * data, and sends read and write mail messages to the server. Selecting a row records mReadingID
 * and shows that mail. OnUpdateMail rebuilds the whole list on every change and then refreshes or
 * clears the reading pane. Attachments are collected as bag slot and count pairs through the item
 * dialog's close event, and marked on bag icons with an added edge sprite. The currency labels
 * refresh in UpdateAfter only after OnUpdatePrices raises a flag.
 */
using System.Collections.Generic;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.Template;
using UnityEngine;

namespace Assets.Script.UIView.Society
{
	/// <summary>
	/// 邮件界面: 收件箱(邮件列表, 选中一封即显示其内容与附件并报阅读, 提取附件, 删除)与写邮件(好友中选收件人, 标题, 内容, 附带元宝铜钱, 背包中选附件)
	/// </summary>
	public class MailView : UISingleViewFadePanel<MailView>
	{
		public SendMailPlayerItemList 收件人;
		public Scrolling.ScrollTableView 好友列表;
		public UIInput 附带元宝;
		public UIInput 附带铜钱;
		public GameObject 背包面板;
		public UILabel 附件;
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
		/// <summary>
		/// Starts true so that the first UpdateAfter fills the currency labels.
		/// </summary>
		private bool mUpdatePrices = true;
		// 正在阅读的邮件ID
		private int mReadingID = -1;
		// 选中的附件: 背包格子, 数量
		private readonly List<TwoData<short, byte>> mAttachs = new List<TwoData<short, byte>>();
		private ItemGridsViewPanel mItemBag;

		protected override bool InitView()
		{
			if (base.InitView() == false)
			{
				return false;
			}

			EventDelegate.Add(发送按钮.onClick, OnSendMail);
			邮件列表.OnItemOpt += OnMailItemOpt;
			// Builds the list once at init; id 0 does not match the initial mReadingID of -1, so
			// the mail pane is not filled here.
			OnUpdateMail(邮件更新模式.全部更新, 0, null);

			好友列表.OnItemOpt += OnFriendItemOpt;
			// Friends are listed once at init; ID and info arrive as ps[0] and ps[1] in
			// OnFriendItemOpt.
			foreach (FriendInfo info in AutoSingleT<SharedFriendInfo>.Inst[好友类型.好友])
			{
				好友列表.AddItem(info.ID, info);
			}

			// When no bag panel is created, attachments cannot be chosen and
			// OnUpdateSelectItemEdge does nothing.
			mItemBag = SharedUIViewData.AddItemGridPanel(背包面板);
			if (null != mItemBag)
			{
				mItemBag.OnItemGridSelected += OnItemSelected;
				mItemBag.UpdateBag(背包显示场合.发送邮件界面);
			}
			return true;
		}

		/// <summary>
		/// 转到写邮件, 收件人为指定玩家
		/// </summary>
		public void OnChangeToSendMail(string id, string name)
		{
			// The ID is set even when the player is not a friend; the recipient row then shows
			// only the name.
			mTargetID = id;
			FriendInfo info = AutoSingleT<SharedFriendInfo>.Inst[好友类型.好友, id];
			if (null != info)
			{
				收件人.SetParam(0, id, info);
			}
			else
			{
				收件人.SetParam(0, name);
			}
		}

		void OnFriendItemOpt(int index, Scrolling.TableItemOpt opt, GameObject item, params object[] ps)
		{
			if (opt == Scrolling.TableItemOpt.add || opt == Scrolling.TableItemOpt.insert)
			{
				// A row starts ticked when its friend is the current recipient.
				item.GetComponent<SendMailFriendItemList>().SetParam(index, ps[0] as string, ps[1] as FriendInfo, mTargetID == ps[0] as string);
			}
		}

		/// <summary>
		/// 好友列表中选中一位好友为收件人 (行的选中按钮)
		/// </summary>
		public void OnSelectFriend()
		{
			var row = UIToggle.current.GetComponentInParent<SendMailFriendItemList>();
			// Unticking only updates the row; the recipient stays as it was.
			row.OnSelect(UIToggle.current.value);
			if (UIToggle.current.value)
			{
				OnChangeToSendMail(row.玩家ID, row.玩家名.text);
			}
		}

		/// <summary>
		/// 背包中选中的物品: 已是附件的取消, 否则弹出其详情, 按发送加为附件(整组)
		/// </summary>
		bool OnItemSelected(BagType bag, ItemBaseData item)
		{
			IconViewDynamicItem icon = bag == BagType.bag ? mItemBag[item.index] : null;
			// Items outside the bag, and slots that are already attached, end here: the slot is
			// dropped from the attachments and false is returned.
			if (null == icon || mAttachs.RemoveAll(a => a.First == item.index) > 0)
			{
				OnUpdateSelectItemEdge();
				return false;
			}
			icon.操作类型 = 物品操作类型.发送;
			// Removing before adding leaves exactly one OnAttachItem handler on the icon, however
			// often the item is selected.
			icon.OnDialogClose -= OnAttachItem;
			icon.OnDialogClose += OnAttachItem;
			return true;
		}

		bool OnAttachItem(弹框按钮 t, params object[] ps)
		{
			// The item is found by type among the dialog's parameters, wherever it sits.
			ItemBaseData item = System.Array.Find(ps, p => p is ItemBaseData) as ItemBaseData;
			if (t == 弹框按钮.确认 && null != item)
			{
				// The whole stack is attached, with its count capped at 255 to fit a byte, so a
				// stack of 300 is sent as 255.
				mAttachs.Add(new TwoData<short, byte>(item.index, (byte)Mathf.Min(item.count, byte.MaxValue)));
				OnUpdateSelectItemEdge();
			}
			// Returns true so that the detail dialog closes after either button.
			return true;
		}

		void OnSendMail()
		{
			if (string.IsNullOrEmpty(mTargetID))
			{
				PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.选择收件人后才能发送邮件.ToString());
				return;
			}

			int gold;
			long money;
			// TryParse leaves 0 for empty or unreadable text, so blank fields attach no currency.
			int.TryParse(附带元宝.value, out gold);
			long.TryParse(附带铜钱.value, out money);
			// A copy of the attachment list is passed, so later changes to mAttachs cannot reach
			// it.
			AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_WriteMail.Create(mTargetID, 标题.value, 内容.value, gold, money, 0, 0L, new List<TwoData<short, byte>>(mAttachs)));
		}

		public void OnSendResult(bool sucessed)
		{
			// On failure the form is kept as it is for another try.
			if (sucessed)
			{
				标题.value = string.Empty;
				内容.value = string.Empty;
				附带元宝.value = string.Empty;
				附带铜钱.value = string.Empty;
				mAttachs.Clear();
				OnUpdateSelectItemEdge();
				PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.邮件已成功发送.ToString());
			}
		}

		public void OnUpdateMail(邮件更新模式 mode, int id, MailInfo mi)
		{
			未读数量.text = AutoSingleT<SharedMailInfo>.Inst.NoReadableCount.ToString();
			邮件列表.ClearItem();
			// Categories are added in enum order from 系统 up to max, so the list is grouped by
			// category.
			for (邮件分类 t = 邮件分类.系统; t < 邮件分类.max; ++t)
			{
				foreach (var mail in AutoSingleT<SharedMailInfo>.Inst[t])
				{
					邮件列表.AddItem(t, mail.Key, mail.Value);
				}
			}
			// The pane is redrawn only for an update that carries the mail being read. If that
			// mail no longer exists, the pane is emptied and the selection reset.
			if (id == mReadingID && null != mi)
			{
				ShowMail(mi);
			}
			else if (null == AutoSingleT<SharedMailInfo>.Inst[mReadingID])
			{
				mReadingID = -1;
				邮件内容.text = string.Empty;
				附件.text = string.Empty;
			}
		}

		/// <summary>
		/// 显示邮件的内容与附件: 元宝, 铜钱, 物品名x数量
		/// </summary>
		void ShowMail(MailInfo mi)
		{
			邮件内容.text = mi.Message;
			string attach = string.Empty;
			// Gold 50, no copper and one stack of 3 gives the gold label followed by 50, then the
			// item name followed by x3.
			if (mi.Gold > 0) attach += SharedShowStrings.元宝.ToString() + mi.Gold + " ";
			if (mi.Money > 0) attach += SharedShowStrings.铜钱.ToString() + mi.Money + " ";
			for (int i = 0; i < mi.ItemCount; ++i)
			{
				attach += ItemLuaTable.Inst[mi[i].id].Name + "x" + mi[i].count + " ";
			}
			// Trim removes the trailing space that each part leaves behind.
			附件.text = attach.Trim();
		}

		/// <summary>
		/// 提取正在阅读的邮件的附件
		/// </summary>
		public void OnTakeAttach()
		{
			MailInfo mi = AutoSingleT<SharedMailInfo>.Inst[mReadingID];
			// Nothing is sent when the mail being read is not found or has no attachment.
			if (null != mi && mi.HasAttach)
			{
				AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_ReadMail>.Create(mReadingID, (int)邮操作类型.提取附件));
			}
		}

		/// <summary>
		/// 删除正在阅读的邮件
		/// </summary>
		public void OnDeleteMail()
		{
			if (null != AutoSingleT<SharedMailInfo>.Inst[mReadingID])
			{
				AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_ReadMail>.Create(mReadingID, (int)邮操作类型.删除));
			}
		}

		void OnMailItemOpt(int index, Scrolling.TableItemOpt opt, GameObject item, params object[] ps)
		{
			if (opt == Scrolling.TableItemOpt.add || opt == Scrolling.TableItemOpt.insert)
			{
				item.GetComponent<MailItemTemplate>().SetParams(index, (邮件分类)ps[0], (int)ps[1], ps[2] as MailInfo);
				// 行会复用: 选中的只是正在阅读的那封, 否则点另一封时它的勾(上一封留下的)会被点掉
				item.GetComponent<UIToggle>().value = mReadingID == (int)ps[1];
			}
		}

		/// <summary>
		/// 选中一封邮件: 显示其内容, 未读的向服务器报阅读
		/// </summary>
		public void OnSelectMail()
		{
			// Only the tick event is handled; an untick leaves the pane as it is.
			if (!UIToggle.current.value)
			{
				return;
			}
			var tpl = UIToggle.current.GetComponent<MailItemTemplate>();
			MailInfo mi = AutoSingleT<SharedMailInfo>.Inst[tpl.MailID];
			mReadingID = tpl.MailID;
			ShowMail(mi);
			// Mail already read is only shown, and no message is sent.
			if (!mi.Readed)
			{
				AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_ReadMail>.Create(tpl.MailID, (int)邮操作类型.阅读));
			}
		}

		public void OnUpdatePrices()
		{
			mUpdatePrices = true;
		}

		/// <summary>
		/// 背包格子重建后标出选中的附件
		/// </summary>
		public void OnUpdateSelectItemEdge()
		{
			if (null == mItemBag)
			{
				return;
			}
			foreach (KeyValuePair<short, IconViewItemBase> icon in mItemBag.BagItemIcons)
			{
				// The marker child is named MailEdge. It is added only when missing and destroyed
				// when the slot is deselected, so repeated calls never stack sprites.
				Transform edge = icon.Value.transform.Find("MailEdge");
				bool selected = mAttachs.Exists(a => a.First == icon.Key);
				if (selected && null == edge)
				{
					UISprite sp = SharedUIViewData.AddUISprite(icon.Value.gameObject, UI图包类型.D_jiugongge, "白色选中", null, UIBasicSprite.Type.Sliced, 94, 94);
					sp.name = "MailEdge";
				}
				else if (!selected && null != edge)
				{
					Destroy(edge.gameObject);
				}
			}
		}

		protected override void UpdateAfter()
		{
			var player = LocalPlayer.Inst;
			// Runs once per raised flag. If player data is missing, the flag stays up and the
			// update is tried again next frame.
			if (mUpdatePrices && player != null && player.ConsumeInfo != null)
			{
				元宝数量.text = player.ConsumeInfo.Gold.ToString();
				铜钱数量.text = player.ConsumeInfo.Money.ToString();
				mUpdatePrices = false;
			}
		}
	}
}
