/*
 * Fills the arena panel from the shared arena info and the local player's honour at init, and
 * refreshes both countdowns every frame through UpdateAfter. Sign-up, cancel and clear-cooldown
 * send lock-screen requests. The sign-up and cancel buttons swap visibility from the static
 * last-queued flag whenever UpdateArenaInfo runs.
 */
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using UnityEngine;

namespace Assets.Script.UIView.PVP
{
	/// <summary>
	/// 竞技场主界面: 开启状态, 荣誉, 倒计时与历史记录; 报名排队, 取消报名与清除报名冷却
	/// </summary>
	public class ArenaMainView : UISingleViewFadePanel<ArenaMainView>
	{
		public UILabel 荣誉值;
		public UILabel 开启状态;
		public UILabel 停留倒计时;
		public UILabel 准备倒计时;
		public UILabel 历史胜场;
		public UILabel 上次荣誉;
		public UILabel 擂主战斗力;
		public UILabel 清除冷却次数;
		public UILabel 我的排名;
		public UILabel 排行页数;
		public UIButton 报名按钮;
		public UIButton 取消报名按钮;
		public UIButton 清除冷却按钮;

		protected override bool InitView()
		{
			if (base.InitView() == false)
			{
				return false;
			}

			OnUpdateHonnerValue();
			OnUpdateOpened();
			UpdateArenaInfo();
			UpdateArenaRecordInfo();
			return true;
		}

		public void OnUpdateHonnerValue()
		{
			var player = LocalPlayer.Inst;
			// When the player or its consume info is missing, the honour label keeps its old text.
			if (player != null && player.ConsumeInfo != null)
			{
				荣誉值.text = player.ConsumeInfo.Honour.ToString();
			}
		}

		public void OnUpdateOpened()
		{
			开启状态.gameObject.SetActive(AutoSingleT<SharedArenaInfo>.Inst.Opened);
		}

		public void OnUpdateShopList()
		{
			OnUpdateHonnerValue();
		}

		public void UpdateArenaInfo()
		{
			清除冷却次数.text = AutoSingleT<SharedArenaInfo>.Inst.ClearCDTimes.ToString();
			// Exactly one of the two buttons is shown, chosen by the same flag.
			报名按钮.gameObject.SetActive(!SharedArenaInfo.LastSignedInQueue);
			取消报名按钮.gameObject.SetActive(SharedArenaInfo.LastSignedInQueue);
		}

		void OnSignup()
		{
			// The same message type carries both actions: true signs up here, and false cancels in
			// OnCancelSignup.
			AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_ArenaSignup>.Create(true));
		}

		void OnCancelSignup()
		{
			AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_ArenaSignup>.Create(false));
		}

		void OnClearCD()
		{
			AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_ClearArenaCD>.Create());
		}

		public void UpdateArenaTimer()
		{
			var info = AutoSingleT<SharedArenaInfo>.Inst;
			// Both values are rounded up, so 4.2 seconds shows 5.
			停留倒计时.text = Mathf.CeilToInt(info.StayTimer).ToString();
			准备倒计时.text = Mathf.CeilToInt(info.ReadyDelay).ToString();
		}

		public void UpdateArenaRecordInfo()
		{
			var info = AutoSingleT<SharedArenaInfo>.Inst;
			历史胜场.text = info.HistoryWinner.ToString();
			上次荣誉.text = info.LastHonour.ToString();
			擂主战斗力.text = info.WinnerCombat.ToString();
		}

		/// <summary>
		/// 荣誉排行的一页到达
		/// </summary>
		public void OnUpdateRankPage(排行榜分类 t, int myRank, int page, int maxPage)
		{
			// Pages from any other ranking are ignored.
			if (t != 排行榜分类.历史荣誉)
			{
				return;
			}
			我的排名.text = myRank.ToString();
			// Page 2 of 5 shows "2/5".
			排行页数.text = page + "/" + maxPage;
		}

		protected override void UpdateAfter()
		{
			UpdateArenaTimer();
		}
	}
}
