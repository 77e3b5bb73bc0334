/*
 * Places function buttons around an NPC's head and follows it every frame. A click goes to a task
 * dialogue, a task list or a function screen. Button slot 0 is reserved for tasks and shows only
 * when the NPC has an unfinished task. The other slots take the NPC's function list in order. With
 * no task and no functions, a nearby player gets a random-line bubble instead, and this dialog
 * destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.Template;
using UnityEngine;

namespace Assets.Script.UIView.Popup
{
	/* NPC功能框 */
	public class NpcFunctionDialog : CheckDistAndTouchDialog
	{
		public UILabel[] 功能名;

		private Objects.Characters.Npc mNpcInst;
		/// <summary>
		/// Maps each shown button's parent object to its function code; OnFunction looks up clicks
		/// here.
		/// </summary>
		private Dictionary<GameObject, byte> mFunctions = new Dictionary<GameObject, byte>();

// public 函数 ——————————————————————————————————————————————————
		protected override void SetParam(params object[] ps)
		{
			StopAllCoroutines();
			// Only a single NPC argument is accepted; otherwise nothing is set up.
			if (ps.Length == 1)
			{
				mNpcInst = ps[0] as Objects.Characters.Npc;
				mNpcInst.IsBusy = true;
				Vector3 opos = mNpcInst.CtrlTrans.position; // 物体坐标
				opos.y += mNpcInst.HeadHeight;
				Vector3 npos = NGUIUtil.U3DWorldPos2NGUIWorldPos(opos); // NPC头上
				transform.position = npos;
				源对象 = LocalPlayer.Inst.Controller; // 踩上去消失
				目标对象 = mNpcInst.Controller;
				StartCoroutine(DoFollowPos(mNpcInst.Controller, mNpcInst.HeadHeight));
				int count = 0; // 总共有几个功能可以点击
				NpcLuaTable.ValDesc dat = NpcLuaTable.Inst[mNpcInst.NpcID];
				bool hasTask = false;
				if (dat.TaskData.Count > 0)
				{
					SharedTaskInfo staskinfo = AutoSingleT<SharedTaskInfo>.Inst;
					// hasTask turns true at the first task whose info exists and is not complete.
					// Tasks with no info are skipped.
					foreach (int taskid in dat.TaskData.Keys)
					{
						TaskData taskData = staskinfo[taskid];
						if (taskData != null)
						{
							if (taskData.Compleate)
							{
								continue;
							}
							else
							{
								hasTask = true;
								break;
							}
						}
					}
				}
				if (hasTask)
				{
					++count;
				}
				if (dat.Functions != null)
				{
					count += dat.Functions.Length;
				}
				if (count > 0)
				{
					int index = 0;
					for (int i = 0; i < 功能名.Length; ++i)
					{
						// With no task, slot 0 is hidden and index stays 0, so slot 1 takes
						// Functions[0].
						if (i == 0 && !hasTask)
						{
							功能名[i].transform.parent.gameObject.SetActive(false);
							continue;
						}
						if (index >= count) // 超过最大功能框数量
						{
							功能名[i].transform.parent.gameObject.SetActive(false);
							continue;
						}
						Vector3 msize = mNpcInst.MoveBoxSize;
						// The horizontal offset is the NPC's box width in pixels, which puts side
						// buttons left or right of the model.
						Vector2 dpos = new Vector2(SharedGlobalParams.U3DUnit2Pixel(msize.x), SharedGlobalParams.U3DUnit2Pixel(mNpcInst.HeadHeight)); // 按钮和模型之间的距离
						Vector3 fpos = Vector3.zero;
						// Even counts fill rows of left and right pairs 70 pixels apart. Count 4
						// gives left and right, then left and right at -70. Count here is at least
						// 2, so index 0 always goes left.
						if (0 == count % 2) // 偶数
						{
							switch (index)
							{
								case 0:
									if (count > 1)
									{
										fpos.x = -dpos.x;
									}
									break;
								case 1:
									fpos.x = dpos.x;  
									break;
								case 2:
									fpos.x = -dpos.x;
									fpos.y = -70;
									break;
								case 3:
									fpos.x = dpos.x;
									fpos.y = -70;
									break;
								case 4:
									fpos.x = -dpos.x;
									fpos.y = -140;
									break;
								case 5:
									fpos.x = dpos.x;
									fpos.y = -140;
									break;
								case 6:
									fpos.x = -dpos.x;
									fpos.y = -210;
									break;
								case 7:
									fpos.x = dpos.x;
									fpos.y = -210;
									break;
							}
						}
						else // 奇数
						{
							// Odd counts put index 0 left, 1 above at y 70 and 2 right, then pairs
							// step down. Count 3 gives left, top, right, and count 1 sits centred
							// at zero. Indexes past 7 have no case and stay at zero.
							switch (index)
							{
								case 0:
									if (count > 1)
									{
										fpos.x = -dpos.x;
									}
									break;
								case 1:
									fpos.y = 70;
									break;
								case 2:
									fpos.x = dpos.x;
									break;
								case 3:
									fpos.x = -dpos.x;
									fpos.y = -70;
									break;
								case 4:
									fpos.x = dpos.x;
									fpos.y = -70;
									break;
								case 5:
									fpos.x = -dpos.x;
									fpos.y = -140;
									break;
								case 6:
									fpos.x = dpos.x;
									fpos.y = -140;
									break;
								case 7:
									fpos.x = -dpos.x;
									fpos.y = -210;
									break;
							}
						}
						功能名[i].transform.parent.gameObject.SetActive(true);
						功能名[i].transform.parent.localPosition = fpos;
						if (i > 0) // 第0个为任务
						{
							byte tp = 0;
							if (hasTask)
							{
								// When the task slot takes index 0, slot i maps to Functions[i -
								// 1].
								tp = dat.Functions[index - 1];
							}
							else
							{
								tp = dat.Functions[index];
							}
							功能名[i].text = ((Text.Npc功能类型)tp).ToString();
							mFunctions.Add(功能名[i].transform.parent.gameObject, tp);
						}
						else
						{
							// The task slot is stored with code 20, which OnFunction reads back
							// through the same cast.
							mFunctions.Add(功能名[i].transform.parent.gameObject, 20); // 任务类型
						}
						++index;
					}
				}
				else
				{
					if (dat.Dialogs != null && dat.Dialogs.Length > 0)
					{
						Vector3 lppos = LocalPlayer.Inst.CtrlTrans.position;
						Vector3 npcpos = mNpcInst.CtrlTrans.position;
						// Distance is measured in the x-y plane only; z is zeroed on both
						// positions.
						lppos.z = npcpos.z = 0f;
						float dist = (lppos - npcpos).magnitude;
						if (dist < 5f)
						{
							PopupDialogView.Popup(弹框类型.NPC对话气泡, NoFightMainView.Inst.gameObject, new object[]{mNpcInst, dat.Dialogs, NPC对话类型.NPC主动});
						}
					}
					// Unity defers Destroy to the end of the frame, so base.SetParam below still
					// runs.
					Destroy(gameObject);
				}
				base.SetParam(ps);
			}
		}

		// 更新UI位置，因为我们不知道NGUI更新和U3D更新谁先谁后，而且我们一般需要根据物体A来设置物体B位置，
		// 所以这里我们用协程来做，确保每帧要物体A的更新比物体B的更新先进行。
		private IEnumerator DoFollowPos(GameObject npcObj, float height)
		{
			while (true)
			{
				yield return 0;
				Vector3 wpos = npcObj.transform.position; // 获取NPC坐标
				wpos.y += height;
				Vector3 npos = NGUIUtil.U3DWorldPos2NGUIWorldPos(wpos);
				transform.position = npos; // 其NGUI物品坐标自动更新
			}
		}

		private void OnFunction(GameObject go) // go为点击的开关控件
		{
			// Clicks on objects not registered in SetParam are ignored and leave the dialog open.
			if (mFunctions.ContainsKey(go))
			{
				Text.Npc功能类型 ftype = (Text.Npc功能类型)mFunctions[go];
				if (ftype == Text.Npc功能类型.任务对话)
				{
					List<int> tmplist = new List<int>();
					NpcLuaTable.ValDesc dat = NpcLuaTable.Inst[mNpcInst.NpcID];
					SharedTaskInfo stinfo = AutoSingleT<SharedTaskInfo>.Inst;
					// Unlike hasTask in SetParam, completed tasks count here as long as their info
					// exists.
					foreach (int taskid in dat.TaskData.Keys)
					{
						if (stinfo[taskid] != null)
						{
							tmplist.Add(taskid);
						}
					}
					// Any count other than one, including zero, opens the task list instead.
					if (tmplist.Count == 1) // 任务只有一个，直接开始就行
					{
						Vector3 lppos = LocalPlayer.Inst.CtrlTrans.position;
						Vector3 npcpos = mNpcInst.CtrlTrans.position;
						lppos.z = npcpos.z = 0f;
						float dist = (lppos - npcpos).magnitude;
						// Same 5-unit x-y distance rule as in SetParam. Farther away nothing
						// opens, but the dialog still closes below.
						if (dist < 5f)
						{
							TaskLuaTable.ValDesc tbldat = TaskLuaTable.Inst[tmplist[0]];
							PopupDialogView.Popup(弹框类型.NPC对话气泡, NoFightMainView.Inst.gameObject, new object[]{mNpcInst, tbldat.Dialogs, NPC对话类型.任务});
							SharedTaskInfo.LastTalkNpcTaskID = tmplist[0];
						}
					}
					else // 弹出任务列表选择框
					{
						PopupDialogView.Popup(弹框类型.更多任务列表, NoFightMainView.Inst.gameObject, new object[]{mNpcInst});
					}
				}
				else
				{
					OnExcuteNpcFunction(ftype);
				}
				// Every registered click closes this dialog, whichever branch ran.
				OnClose();
			}
		}

		// 执行对应的NPC功能
		public static void OnExcuteNpcFunction(Text.Npc功能类型 t)
		{
			// Static, so it runs without a dialog instance. 杂货铺, 黑市, 寄卖, 结婚 and any unlisted type
			// do nothing.
			switch (t)
			{
				case Text.Npc功能类型.天命商店:	// 赌博商店
					int open_level = ConstLuaTable.Inst.IntValue(ConstName.GAMBLE_OPEN_LEVEL);
					// The gamble shop opens only at or above the GAMBLE_OPEN_LEVEL constant, and
					// the bag screen is loaded first.
					if (LocalPlayer.Inst.Lvl >= open_level)
					{
						SharedUIViewData.LoadUIViewRes<CharacterBagView>(UIHlp.界面类型.人物背包界面);	// 点击天命商店出现身边的物品界面
						SharedUIViewData.LoadUIViewRes<GambleShopView>(UIHlp.界面类型.赌博商店界面);
					}
					else
					{
						PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.你的等级不够+ "，" 
												+ SharedShowStrings.需要达到 + open_level.ToString()
												+ SharedShowStrings.级后才能参与天命商店 +"。");
					}
					break;
				case Text.Npc功能类型.镶嵌工匠:	// 宝石合成 RuleOfFunction/77_宝石-C.xls
					SharedUIViewData.LoadUIViewRes<GemComposeView>(UIHlp.界面类型.宝石合成界面);
					break;
				case Text.Npc功能类型.装备加工:	// 装备强化 RuleOfFunction/75_道具强化-C.xls
					SharedUIViewData.LoadUIViewRes<EquipIntensifyView>(UIHlp.界面类型.装备强化界面);
					break;
				case Text.Npc功能类型.杂货铺:
				case Text.Npc功能类型.黑市:
				case Text.Npc功能类型.寄卖:
				case Text.Npc功能类型.结婚:
					break;
			}
		}

		protected override void UpdateBefore()
		{
			if (mNpcInst != null)
			{
				mNpcInst.IsBusy = true; // 保持忙碌
			}
		}

		/// <summary>
		/// Releases the busy flag that SetParam and UpdateBefore kept set.
		/// </summary>
		protected override void DestroyImpl()
		{
			if (mNpcInst != null)
			{
				mNpcInst.IsBusy = false; // 恢复移动
			}
			base.DestroyImpl();
		}
	}
} // end of namespace Assets.Script.UIView.Popup
