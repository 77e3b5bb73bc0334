/*
 * Lets a team leader give one item to a team member. SetParam shows up to as many members as there
 * are name labels, each with a share of total damage. OnSelect1–3 send the leader's choice for the
 * first, second or third member, together with the item's bag index, then close the popup. The
 * selection handlers assume SetParam has filled the player array.
 */
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Main;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.LuaSupport.LuaDataTable;
using System;
using System.Collections.Generic;

namespace Assets.Script.UIView.Popup
{
	/// <summary>
	/// 队长分配弹框方法
	/// </summary>
	public class LeaderAssignDialog : PopupDialogView
	{
		#region 界面变量 变量

		public UILabel[] 玩家名;

		public UILabel[] 伤害输出;

		#endregion

		#region 数据变量

		/// <summary>
		/// 玩家组
		/// </summary>
		private AssignPlayer[] mPlayers;

		/// <summary>
		/// 物品背包索引
		/// </summary>
		private short mItemIndex = -1;

		#endregion

		#region 加载方法

		/// <summary>
		/// 设置弹框参数.必须在调用InitView方法之前调用
		/// </summary>
		/// <param name="ps">[物品背包索引, 玩家组, 总伤害]</param>
		protected override void SetParam(params object[] ps)
		{
			// Expects exactly [bag index as a boxed short, player array, total damage]; any other
			// shape leaves the dialog unfilled. The third value is not read, because the total is
			// recomputed from the players.
			if (null != ps && ps.Length == 3)
			{
				mItemIndex = (short) ps[0];
				mPlayers = ps[1] as AssignPlayer[];
				long totalDamage = 0;
				List<AssignPlayerDamage> players = new List<AssignPlayerDamage>();
				for (int i = 0; i < mPlayers.Length; i++)
				{
					// Each player must be an AssignPlayerDamage for its damage to be read.
					AssignPlayerDamage data = mPlayers[i] as AssignPlayerDamage;
					totalDamage += data.Damage;
					players.Add(data);
				}
				// Each row shows its truncated percentage and the last row shows the remainder, so
				// the figures add to 100. For damages 1, 1, 1: 33%, 33%, then 100−66 = 34%.
				int damageCount = 100;
				for (int i = 0; i < 玩家名.Length; ++i)
				{
					if (i >= players.Count)
					{
						玩家名[i].transform.parent.gameObject.SetActive(false);
					}
					else
					{
						玩家名[i].transform.parent.gameObject.SetActive(true);
						玩家名[i].text = players[i].Name;
						// With zero total damage, each player gets an equal share: three players
						// give 33%, 33%, 34%.
						float damage = totalDamage > 0
							? (float) ((double) players[i].Damage / totalDamage)
							: (float) (1.0 / players.Count);
						int percent = (int) (damage*100);
						if (i == players.Count - 1)
						{
							伤害输出[i].text = damageCount.ToString("D2") + "%";
						}
						else
						{
							伤害输出[i].text = percent.ToString("D2") + "%";
						}
						damageCount -= percent;
					}
				}
			}
		}

		/// <summary>
		/// Does nothing when the first slot has no player, so an empty row never sends a message.
		/// </summary>
		private void OnSelect1()
		{
			if (mPlayers.Length > 0)
			{
				AutoSingleT<TcpIPNetwork>.Inst.SendMessage(
						C2S_Msg_NoLock<C2S_LeaderAssigned>.Create(
								mItemIndex, 
								mPlayers[0].ActorID));
				OnClose();
			}
		}

		private void OnSelect2()
		{
			if (mPlayers.Length > 1)
			{
				AutoSingleT<TcpIPNetwork>.Inst.SendMessage(
						C2S_Msg_NoLock<C2S_LeaderAssigned>.Create(
								mItemIndex, 
								mPlayers[1].ActorID));
				OnClose();
			}
		}

		private void OnSelect3()
		{
			if (mPlayers.Length > 2)
			{
				AutoSingleT<TcpIPNetwork>.Inst.SendMessage(
						C2S_Msg_NoLock<C2S_LeaderAssigned>.Create(
								mItemIndex, 
								mPlayers[2].ActorID));
				OnClose();
			}
		}

		#endregion
	}
}
