/*
 * Shows offline cultivation time and the experience it earns, plus a paid VIP bonus whose cost and
 * experience refresh every second. SetParam subscribes OnUpdateInfo to the shared time change
 * event, and DestroyImpl unsubscribes it. Each refresh fills the base part once and restarts the
 * VIP coroutine. Claims go to the server with argument 0 for base experience and 1 for the VIP
 * bonus.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Template;
using UnityEngine;

namespace Assets.Script.UIView.Popup
{
	/* 离线修炼经验界面 */
	public class OfflineExpView : PopupDialogView
	{
		public UILabel 修炼时间;
		public UILabel 获得经验;
		public UILabel VIP修炼时间;
		public UILabel VIP获得经验;
		public UIButton VIP领取按钮;
		public UILabel VIP消耗元宝;
		public UILabel VIP提示;
		public UILabel 不可领取提示;

		private int mNeedGold = 0;
		private int mVIPGetExp = 0;
		
// public 函数 ——————————————————————————————————————————————————
		// 领取离线经验 => 可获得的经验大于0时才发送请求
		public static void GetOfflineExp()
		{
			SharedOfflineExpInfo oeinfo = AutoSingleT<SharedOfflineExpInfo>.Inst;
			// Whole minutes only. This check uses the raw time, without the hour cap that DoTimer1
			// applies.
			int m = oeinfo.Time / 60;
			LocalPlayer lp = LocalPlayer.Inst;
			RoleLuaTable.ValDesc dat = RoleLuaTable.Inst[lp.Job, lp.Lvl];
			if (dat != null)
			{
				int exp = dat.OfflineExp * m; // 经验
				if (exp > 0)
				{
					AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_GetOfflineExp>.Create(0));
					AutoSingleT<SharedGuideList>.Inst.ProcessType = GuideType.max;
				}
			}
		}

		protected override void SetParam(params object[] ps)
		{
			SharedOfflineExpInfo oeinfo = AutoSingleT<SharedOfflineExpInfo>.Inst;
			oeinfo.OnTimeChanged += OnUpdateInfo;
			OnUpdateInfo(oeinfo.Time, oeinfo.VIPTime);
		}

		// 刷新离线修炼信息
		public void OnUpdateInfo(int t, int vt)
		{
			// Unity's overloaded equality makes a destroyed view compare equal to null, so an
			// event fired after destruction stops here.
			if (null == this)
			{
				return;
			}
			VIP修炼时间.text = string.Empty;
			VIP获得经验.text = string.Empty;
			VIP消耗元宝.text = string.Empty;
			VIP提示.text = string.Empty;
			VIP领取按钮.isEnabled = false;
			// Stopping first keeps a single DoTimer2 loop running. The t and vt arguments are
			// unused; the shared info is read instead.
			StopAllCoroutines();
			DoTimer1();
			StartCoroutine(DoTimer2());
		}

		// 刷新离线修炼信息1
		private void DoTimer1()
		{
			int oneHour = 3600;
			SharedOfflineExpInfo oeinfo = AutoSingleT<SharedOfflineExpInfo>.Inst;
			int timer = oeinfo.Time;
			int maxTime = ConstLuaTable.Inst.IntValue(ConstName.OEXP_MAX_HOUR);
			maxTime *= oneHour;
			if (timer > maxTime) // 最大离线修为时间
			{
				timer = maxTime;
			}
			// Example: 9000 seconds gives 150 total minutes, 2 hours and 30 minutes, shown with
			// minutes padded to two digits.
			int totalMin = timer / 60;
			int hour = timer / oneHour; // 多少小时
			int tmpSec = timer % oneHour; // 扣除小时
			int min = tmpSec / 60; // 多少分
			修炼时间.text = 
				string.Format("{0}{1}{2:D2}{3}", hour, SharedShowStrings.小时, min, SharedShowStrings.分);
			LocalPlayer lp = LocalPlayer.Inst;
			RoleLuaTable.ValDesc dat = RoleLuaTable.Inst[lp.Job, lp.Lvl];
			if (null == dat)
			{
				获得经验.text = "---";
			}
			else
			{
				int exp = dat.OfflineExp * totalMin; // 经验
				获得经验.text = exp.ToString();
			}
		}
		
		// 刷新离线修炼信息2
		private IEnumerator DoTimer2()
		{
			int oneHour = 3600;
			LocalPlayer lp = LocalPlayer.Inst;
			VIPLuaTable vipTbl = VIPLuaTable.Inst;
			RoleLuaTable roleTbl = RoleLuaTable.Inst;
			SharedOfflineExpInfo oeinfo = AutoSingleT<SharedOfflineExpInfo>.Inst;
			int timer = oeinfo.VIPTime;
			int maxTime = ConstLuaTable.Inst.IntValue(ConstName.OEXP_MAX_HOUR);
			maxTime *= oneHour;
			if (timer > maxTime) // 最大离线修为时间
			{
				timer = maxTime;
			}
			// The first pass always runs because timer was capped. Later passes re-read the
			// uncapped VIPTime, so the loop ends once it exceeds the cap.
			while (timer <= maxTime)
			{
				yield return 0;
				int totalMin = timer / 60;
				int hour = timer / oneHour; // 多少小时
				int tmpSec = timer % oneHour; // 扣除小时
				int min = tmpSec / 60; // 多少分
				VIP修炼时间.text = 
					string.Format("{0}{1}{2:D2}{3}", hour, SharedShowStrings.小时, min, SharedShowStrings.分);
				int vipLv = AutoSingleT<SharedVipInfo>.Inst.VipLv;
				int firstHasValViplv = vipLv;
				float expRate = 0f;
				int goldNeed = 0;
				VIPLuaTable.ValDesc vipData = vipTbl[(byte)vipLv];
				// If the current VIP level gives no bonus, the button is disabled and the first
				// higher level with a positive rate supplies the shown rate and cost. If there is
				// none, the rate stays 0.
				if (vipData == null || vipData.OfflineExpRate <= 0f)
				{
					VIP领取按钮.isEnabled = false;
					for (byte i = (byte)(vipLv + 1); i < vipTbl.Count; ++i)
					{
						vipData = vipTbl[i];
						if (vipData == null || vipData.OfflineExpRate <= 0f)
						{
							continue;
						}
						firstHasValViplv = i;
						expRate = vipData.OfflineExpRate;
						goldNeed = vipData.OfflineExpNeedGold;
						break;
					}
				}
				else // vipData.OfflineExpRate > 0
				{
					// Claiming needs at least one minute of VIP time.
					if (timer >= 60)
					{
						VIP领取按钮.isEnabled = true;
					}
					expRate = vipData.OfflineExpRate;
					goldNeed = vipData.OfflineExpNeedGold;
				}
				if (expRate <= 0f)
				{
					VIP获得经验.text = "---";
					VIP消耗元宝.text = "0";
				}
				else
				{
					RoleLuaTable.ValDesc roleData = roleTbl[lp.Job, lp.Lvl];
					int exp = roleData.OfflineExp * totalMin; // 经验
					// The bonus is the base offline experience times the rate, truncated to int.
					float dexp = exp * expRate;
					mVIPGetExp = (int)dexp;
					// Cost is one gold unit per started hour, but a remainder counts only above 60
					// seconds. 7300 seconds (2 h 100 s) costs 3 units, 7230 seconds costs 2, and
					// under an hour costs 1.
					if (mVIPGetExp <= 0)
					{
						mNeedGold = 0;
					}
					else if (hour <= 0)
					{
						mNeedGold = goldNeed;
					}
					else if ((timer % oneHour) > 60)
					{
						mNeedGold = goldNeed * (hour + 1);
					}
					else
					{
						mNeedGold = goldNeed * hour;
					}
					VIP获得经验.text = mVIPGetExp.ToString();
					VIP消耗元宝.text = mNeedGold.ToString();
				}
				// An enabled button shows the current-level hint; a disabled one shows which VIP
				// level unlocks the bonus.
				if (VIP领取按钮.isEnabled)
				{
					不可领取提示.gameObject.SetActive(false);
					VIP提示.gameObject.SetActive(true);
					VIP提示.text = 
						string.Format("VIP{0}{1}：", vipLv, SharedShowStrings.可额外领取以下经验);
				}
				else
				{
					VIP提示.gameObject.SetActive(false);
					不可领取提示.gameObject.SetActive(true);
					不可领取提示.text = 
						string.Format("{0}VIP{1}{2}：", SharedShowStrings.成为, firstHasValViplv, SharedShowStrings.可额外领取以下经验);
				}
				yield return new WaitForSeconds(1f); // 1秒更新一次
				timer = oeinfo.VIPTime;
			}
		}
		
		// 点击领取VIP额外经验按钮
		private void OnVIPGetExp()
		{
			string content = SharedShowStrings.确定花费.ToString() + mNeedGold
							+ SharedShowStrings.元宝领取 + mVIPGetExp
							+ SharedShowStrings.经验吗 +"？";
			PopupDialogView.Popup(弹框类型.确认提示, 
				(弹框按钮 bt, object[] ps)=>
				{
					if (bt == 弹框按钮.确认)
					{
						AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_GetOfflineExp>.Create(1));
					}
					return true;
				}, content);
			// The guide process is reset as soon as the confirmation opens, whatever the choice.
			AutoSingleT<SharedGuideList>.Inst.ProcessType = GuideType.max;
		}

		protected override void DestroyImpl()
		{
			AutoSingleT<SharedOfflineExpInfo>.Inst.OnTimeChanged -= OnUpdateInfo;
			base.DestroyImpl();
		}
	}
} // end of namespace Assets.Script.UIView.Popup
