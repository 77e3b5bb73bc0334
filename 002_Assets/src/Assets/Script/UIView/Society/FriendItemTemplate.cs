/*
 * Fills one row of the friends list from the values handed to SetParams, and turns the row's
 * buttons into friend requests. SetParams must run first, because it stores the page type, player
 * ID and name that the action handlers later check or send. Blacklisting and deleting ask for
 * confirmation through PopupDialogView and send C2S_MoveFriend from the popup callback. Unblocking
 * and adding send at once, and viewing opens the player function popup.
 */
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
	public class FriendItemTemplate : MonoBehaviour
	{
		public UISprite 在线标志;
		
		public UISprite VIP等级图标;
		
		// 头像
		public UISprite 玩家头像;
		
		// 玩家名称
		public UILabel 玩家名;

		// 玩家等级
		public UILabel 等级;

		// 拉入黑名单按钮
		public GameObject 拉入黑名单按钮;

		// 从好友删除按钮
		public GameObject 从好友删除按钮;

		// 移出黑名单按钮
		public GameObject 移出黑名单按钮;

		// 加为好友按钮
		public GameObject 加为好友按钮;

		// 选中
		public UIToggle 选中按钮;
		
		// 被选中时显示的标志
		public GameObject 选中标志;

		// 进行类型
		private 好友类型 mFriendPage = 好友类型.max;

		// 玩家ID
		private string mPlayerID = string.Empty;

		// 玩家名字
		private string mPlayerName = string.Empty;

		// 玩家ID
		public string PlayerID { get { return mPlayerID; } }

		public string PlayerName { get { return mPlayerName; } }

		// 设置数据
		public void SetParams(好友类型 t, bool online, byte vipLv, string id, string name, int lv, int fv, 职业类型 job)
		{
			// The page type stored here gates the blacklist, delete, unblock and add handlers;
			// while it still holds its initial value max, none of them act.
			mFriendPage = t;
			mPlayerID = id;
			mPlayerName = name;
			if (online)
			{
				在线标志.spriteName = "点";
			}
			else
			{
				在线标志.spriteName = "灰点";
			}
			if (vipLv <= 0)
			{
				VIP等级图标.gameObject.SetActive(false);
			}
			else
			{
				// VIP levels above the table maximum are clamped, so vipLv 20 with MaxLv 15 shows
				// the level-15 image; level 0 hides the icon instead.
				byte tmpMaxLv = VIPLuaTable.MaxLv;
				if (vipLv > tmpMaxLv)
				{
					vipLv = tmpMaxLv;
				}
				VIP等级图标.spriteName = SharedVipInfo.GetVipImageName(vipLv);
				VIP等级图标.MakePixelPerfect();
			}
			玩家头像.spriteName = RoleLuaTable.GetJobImage(job);
			玩家名.text = name;
			等级.text = lv.ToString();
			// Only these four page types set the buttons; any other value leaves them as they
			// were.
			switch (t)
			{
				case 好友类型.好友:
					拉入黑名单按钮.SetActive(true);
					从好友删除按钮.SetActive(true);
					移出黑名单按钮.SetActive(false);
					加为好友按钮.SetActive(false);
					break;
				case 好友类型.最近联系:
				case 好友类型.附近:
					拉入黑名单按钮.SetActive(false);
					从好友删除按钮.SetActive(false);
					移出黑名单按钮.SetActive(false);
					加为好友按钮.SetActive(true);
					break;
				case 好友类型.黑名单:
					拉入黑名单按钮.SetActive(false);
					从好友删除按钮.SetActive(false);
					移出黑名单按钮.SetActive(true);
					加为好友按钮.SetActive(false);
					break;
			}
		}

		// 将好友拉入黑名单
		private void OnMoveToBlack()
		{
			if (mFriendPage == 好友类型.好友)
			{
				PopupDialogView.Popup(
					弹框类型.确认提示,
					OnMoveToBlackResult,
					SharedShowStrings.拉黑好友.ToString(),
					SharedShowStrings.确定将.ToString() + SharedShowStrings.好友.ToString() + mPlayerName +
					SharedShowStrings.加入黑名单吗.ToString() + "?",
					mPlayerID,
					mPlayerName);
			}
		}

		private bool OnMoveToBlackResult(弹框按钮 t, params object[] ps)
		{
			if (t == 弹框按钮.确认)
			{
				// ps[0] is read as the player ID, the first of the extra values mPlayerID and
				// mPlayerName handed to Popup; the move request carries true here.
				TcpIPNetwork.Inst.SendMessage(C2S_MoveFriend.Create(new object[]{ true, ps[0] }));
			}
			return true;
		}

		// 将好友从好友名单上删除
		private void OnRemoveFriend()
		{
			if (mFriendPage == 好友类型.好友)
			{
				PopupDialogView.Popup(
					弹框类型.确认提示,
					OnRemoveFriendResult,
					SharedShowStrings.删除好友.ToString(),
					SharedShowStrings.确定要和.ToString() + mPlayerName + SharedShowStrings.解除好友关系吗.ToString() + "?",
					mPlayerID,
					mPlayerName);
			}
		}

		private bool OnRemoveFriendResult(弹框按钮 t, params object[] ps)
		{
			if (t == 弹框按钮.确认)
			{
				// This is the same move message as blacklisting, but it carries false.
				TcpIPNetwork.Inst.SendMessage(C2S_MoveFriend.Create(new object[] { false, ps[0] }));
			}
			return true;
		}

		// 将好友从黑名单上移回去
		private void OnMoveToFriend()
		{
			if (mFriendPage == 好友类型.黑名单)
			{
				// Unblocking skips the confirmation popup and sends the move request with true and
				// the stored ID directly.
				TcpIPNetwork.Inst.SendMessage(C2S_MoveFriend.Create(new object[] { true, mPlayerID }));
			}
		}

		// 将玩家加为好友
		private void OnAddFriend()
		{
			// Adding acts only on the recent and nearby pages, which are the pages where SetParams
			// shows the add button.
			if (mFriendPage == 好友类型.最近联系 ||
			    mFriendPage == 好友类型.附近)
			{
				TcpIPNetwork.Inst.SendMessage(C2S_InviteFriend.Create(new object[] { mPlayerID, mPlayerName }));
			}
		}

		// 查看玩家
		private void OnView()
		{
			PopupDialogView.Popup(弹框类型.玩家功能列表, PlayerID, PlayerName);
		}
	}
}
