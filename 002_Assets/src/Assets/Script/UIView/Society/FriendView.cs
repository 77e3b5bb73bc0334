/*
 * Drives the society panel: tab toggles pick the page type, OnRefushUI rebuilds the scrolling list
 * from SharedFriendInfo, and the list calls back into OnItemOpt to bind each created row to a
 * FriendItemTemplate. The page type chosen in OnChangePage decides what OnRefushUI lists and is
 * also passed to each row in SetParams, so rows must be built after it is set. Invite and
 * add-to-blacklist requests go through input popups whose callbacks send messages over
 * TcpIPNetwork. A flag set before opening makes the invite popup appear once the fade-in ends.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIView.Popup;
using UnityEngine;

namespace Assets.Script.UIView.Society
{
	public class FriendView : UISingleViewFadePanel<FriendView>
	{
		public bool 淡入后自动弹邀请框;

		public Scrolling.ScrollTableView 列表; //滚动列表
		// 我的好友界面
		public UIToggle 我的好友页签;

		// 最近联系界面
		public UIToggle 最近联系页签;

		// 附近联系人界面
		public UIToggle 附近页签;

		// 黑名单界面
		public UIToggle 黑名单页签;

		// 好友数量
		public UILabel 好友数量;

		// 最近联系人数量
		public UILabel 最近联系人;

		// 附近联系人数量
		public UILabel 附近联系人;

		// 黑名单数量
		public UILabel 黑名单数量;

		// 联系人数量
		public UILabel 联系人数量;

		// 所有没有复用的好友项列表
		private readonly Dictionary<string, FriendItemTemplate> mFriendList = new Dictionary<string, FriendItemTemplate>();

		// 当前界面类型
		private 好友类型 mNowPageType = 好友类型.max;

		protected override bool InitView()
		{
			if (base.InitView() == false)
			{
				return false;
			}

			// The list's item callback is hooked once here; OnItemOpt is what turns each AddItem
			// call into a filled row.
			列表.OnItemOpt += OnItemOpt;
			return true;
		}

		protected override bool CheckCanFadeIn()
		{
			if (base.CheckCanFadeIn())
			{
				// The flag is cleared right after the coroutine starts, so the invite popup
				// appears once per request and not on every later fade-in.
				if (淡入后自动弹邀请框)
				{
					StartCoroutine(DoWaitInviteFriend());
					淡入后自动弹邀请框 = false;
				}
				return true;
			}
			return false;
		}

		IEnumerator DoWaitInviteFriend()
		{
			// Polls each frame until mFadeIn turns false, so the popup opens only after the
			// fade-in completes.
			while (mFadeIn)
			{
				yield return 0;
			}
			OnInviteFriend();
		}

		// 选择不同页签
		public void OnChangePage()
		{
			// Toggles also fire for the one being switched off; returning on false keeps the list
			// from being rebuilt twice per tab change.
			if (UIToggle.current.value == false)
			{
				return;
			}
			// For the friend and blacklist pages the count label's parent object is shown or
			// hidden, while the recent and nearby pages toggle the label itself.
			if (UIToggle.current == 我的好友页签) // 好友
			{
				最近联系人.gameObject.SetActive(false);
				附近联系人.gameObject.SetActive(false);
				黑名单数量.transform.parent.gameObject.SetActive(false);

				好友数量.transform.parent.gameObject.SetActive(true);
				mNowPageType = 好友类型.好友;
			}
			else if (UIToggle.current == 最近联系页签) // 最近联系人
			{
				好友数量.transform.parent.gameObject.SetActive(false);
				黑名单数量.transform.parent.gameObject.SetActive(false);
				附近联系人.gameObject.SetActive(false);

				最近联系人.gameObject.SetActive(true);
				mNowPageType = 好友类型.最近联系;
			}
			else if (UIToggle.current == 附近页签) // 附近联系人
			{
				好友数量.transform.parent.gameObject.SetActive(false);
				黑名单数量.transform.parent.gameObject.SetActive(false);
				最近联系人.gameObject.SetActive(false);

				附近联系人.gameObject.SetActive(true);
				mNowPageType = 好友类型.附近;
			}
			else if (UIToggle.current == 黑名单页签) // 黑名单
			{
				最近联系人.gameObject.SetActive(false);
				附近联系人.gameObject.SetActive(false);
				好友数量.transform.parent.gameObject.SetActive(false);

				黑名单数量.transform.parent.gameObject.SetActive(true);
				mNowPageType = 好友类型.黑名单;
			}
			OnRefushUI();
		}

		// 数据层刷新整个界面
		public override bool OnRefushUI(params object[] ps)
		{
			// Both the row map and the list are emptied first, so mFriendList never keeps rows
			// from the previous page and the Add in OnItemOpt does not meet an old key.
			mFriendList.Clear();
			列表.ClearItem();

			List<FriendInfo> idList = SharedFriendInfo.Inst[好友类型.好友];
			List<FriendInfo> blackIdList = SharedFriendInfo.Inst[好友类型.黑名单];
			// Only the friend and blacklist pages put rows in the list; the recent and nearby
			// pages leave it empty here.
			switch (mNowPageType)
			{
				case 好友类型.好友: // 好友界面
					好友数量.text = idList.Count.ToString();
					for (int i = 0; i < idList.Count; i++)
					{
						列表.AddItem(idList[i].ID, idList[i]);
					}
					break;
				case 好友类型.黑名单: // 黑名单界面
					黑名单数量.text = blackIdList.Count.ToString();
					for (int i = 0; i < blackIdList.Count; i++)
					{
						列表.AddItem(blackIdList[i].ID, blackIdList[i]);
					}
					break;
			}
			// The total counts friends plus blacklist against one limit, whichever page is open:
			// 12 friends, 3 blacklisted and a limit of 50 give (15/50).
			int maxNum = ConstLuaTable.Inst.IntValue(ConstName.MAX_FRIEND_NUM);
			联系人数量.text = "(" + (idList.Count + blackIdList.Count).ToString() + "/" +
			                  maxNum.ToString() + ")";
			return true;
		}

		// 游戏逻辑层更新某项的请求
		public void OnUpdateFriend(好友类型 t, string id)
		{
			// Ignores which entry changed and rebuilds the whole current page.
			OnRefushUI();
		}

		// 具体 增删改 列表项
		private void OnItemOpt(int index, Scrolling.TableItemOpt opt, GameObject item, params object[] ps)
		{
			switch (opt)
			{
				case Scrolling.TableItemOpt.add:
				case Scrolling.TableItemOpt.insert:
					// ps must hold the ID and the FriendInfo given to 列表.AddItem; otherwise the
					// created row is destroyed and not recorded.
					if (ps.Length != 2)
					{
						Destroy(item);
						return;
					}
					string id = ps[0] as string;
					FriendInfo info = ps[1] as FriendInfo;
					FriendItemTemplate tmpTemplate = item.GetComponent<FriendItemTemplate>();
					tmpTemplate.SetParams(mNowPageType, info.Online, info.VipLv, id, info.Name, info.Lv, info.FightVal, info.Job);
					// Dictionary.Add throws on a repeated key, so each player ID may appear only
					// once per rebuild.
					mFriendList.Add(id, tmpTemplate);
					break;
			}
		}

		// 当子项被选中的时候
		public void OnSelected()
		{
			// The toggle is looked up on the row's own GameObject; a toggle without a
			// FriendItemTemplate is ignored.
			FriendItemTemplate tmpTemplate = UIToggle.current.GetComponent<FriendItemTemplate>();
			if (null != tmpTemplate)
			{
				tmpTemplate.选中标志.SetActive(UIToggle.current.value);
			}
		}

		// 点击邀请好友
		private void OnInviteFriend()
		{
			PopupDialogView.Popup(
				弹框类型.输入弹框,
				OnInvited,
				SharedShowStrings.添加好友.ToString(),
				SharedShowStrings.输入玩家名称.ToString(),
				new[] { SharedShowStrings.确.ToString() + " " + SharedShowStrings.定.ToString() },
				UIInput.Validation.None,0);
		}

		private bool OnInvited(弹框按钮 t, params object[] ps)
		{
			if (t == 弹框按钮.确认)
			{
				// The typed text arrives as ps[0] and is sent as the name with an empty ID, so the
				// request identifies the player by name only.
				TcpIPNetwork.Inst.SendMessage(C2S_InviteFriend.Create(new object[] { string.Empty, ps[0] as string}));
			}
			return true;
		}

		private void OnAddToBlack()
		{
			PopupDialogView.Popup(
				弹框类型.输入弹框,
				OnAddedToBlack,
				SharedShowStrings.拉黑好友.ToString(),
				SharedShowStrings.输入玩家名称.ToString(),
				new[] { SharedShowStrings.确.ToString() + " " + SharedShowStrings.定.ToString() }
				);
		}

		private bool OnAddedToBlack(弹框按钮 t, params object[] ps)
		{
			if (t == 弹框按钮.确认)
			{
				// The typed name is turned into an ID through SharedFriendInfo.FindFriendID before
				// the blacklist request is built.
				TcpIPNetwork.Inst.SendMessage(C2S_DragToBlack.Create(SharedFriendInfo.Inst.FindFriendID(ps[0] as string)));
			}
			return true;
		}
	}
}
