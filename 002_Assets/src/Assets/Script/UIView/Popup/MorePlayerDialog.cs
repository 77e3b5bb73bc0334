/*
 * Lists players for the user to pick one, either from a message stack or from a list of player
 * objects. SetParam fills the scroll table, and OnItemOpt labels each new row and records its key
 * and name against the row object. A selection stores the row and confirms. GetParams then returns
 * that row's key and name, prefixed by the message type when one was given.
 */
using Assets.Script;
using Assets.Script.Tools;
using Assets.Script.UIView;
using Assets.Script.UIView.Main;
using Scrolling;
using UnityEngine;
using Assets.Script.Objects.Characters;
using Assets.Script.Text;
using System.Collections.Generic;

namespace Assets.Script.UIView.Popup
{
	/// <summary>
	/// 显示多个玩家或消息撤回的玩家列表
	/// </summary>
	public class MorePlayerDialog : TouchWaitTouchedDialog
	{
		#region 界面变量 变量

		/// <summary>
		/// 列表
		/// </summary>
		public ScrollTableView 列表;

		#endregion

		#region 数据变量

		/// <summary>
		/// 当前点击的对象
		/// </summary>
		private GameObject mLaseSelectObj;

		/// <summary>
		/// 点击模板对象，存储该item数据，第一个是CacheID，第二个是ActorName
		/// </summary>
		private Dictionary<GameObject, TwoData<string, string>> mPlayerList =
				new Dictionary<GameObject, TwoData<string, string>>();

		/// <summary>
		/// 选中某玩家后的消息类型
		/// </summary>
		private 消息栈类型 mMessageType = 消息栈类型.max;

		#endregion

		#region 加载方法

		/// <summary>
		/// 设置参数
		/// </summary>
		/// <param name="ps">第一个为消息类型,第二个是key集合,第三个为名字集合，第四个为等级集合</param>
		protected override void SetParam(params object[] ps)
		{
			if(ps.Length>0)
			{
				// Clears the row map so that rows from an earlier fill can't be looked up again.
				mPlayerList.Clear();
				列表.OnItemOpt += OnItemOpt;
				if (ps[0] is 消息栈类型)
				{
					mMessageType = (消息栈类型) ps[0];
					List<string> keyList = ps[1] as List<string>;
					List<string> nameList = ps[2] as List<string>;
					// The key, name and level lists are read in parallel by index, so the name and
					// level lists must be at least as long as the key list.
					List<int> lvlList = ps[3] as List<int>;
					for (int i = 0; i < keyList.Count; i++)
					{
						列表.AddItem(new object[] { keyList[i], nameList[i], lvlList[i] });
					}
				}
				else
				{
					// Without a message type, the first argument must be a list of players; the
					// type stays at max, and GetParams omits it.
					List<Player> playerList = ps[0] as List<Player>;
					for (int i = 0; i < playerList.Count; i++)
					{
						列表.AddItem(new object[] { playerList[i].ActorID, playerList[i].ActorName, playerList[i].Lvl });
					}
				}

			}
		}

		#endregion

		#region slot

		/// <summary>
		/// 列表操作回调
		/// </summary>
		/// <param name="index">操作的项索引</param>
		/// <param name="opt">操作类型</param>
		/// <param name="item">操作的项游戏对象</param>
		/// <param name="ps">附加参数(可选)</param>
		private void OnItemOpt(int index, TableItemOpt opt, GameObject item, params object[] ps)
		{
			switch (opt)
            {
                case TableItemOpt.add:
                case TableItemOpt.insert:
                    var label = item.transform.Find("Label1");
					var label2 = item.transform.Find("Label2");
					var label3 = item.transform.Find("Label3");
					var label4 = item.transform.Find("Label4");
					label.gameObject.SetActive(true);
					label2.gameObject.SetActive(true);
					UILabel l1 = label.GetComponent<UILabel>();
					UILabel l2 = label2.GetComponent<UILabel>();
					// Rows carry the key, name and level added in SetParam; only a three-value row
					// fills the name and level labels and is registered for selection.
					string cacheID = ps[0] as string;
					if (ps.Length == 3)
					{
						string name = ps[1] as string;
						int lvl = (int) ps[2];
						l1.text = name;
						l2.text = lvl + SharedShowStrings.级.ToString();
						// Dictionary.Add throws if the same row object is reported twice without
						// the map being cleared.
						mPlayerList.Add(item, new TwoData<string, string>(cacheID, name));
					}

					// The ring and offline-works markers appear only for a player the manager can
					// find by this key; unknown keys hide both.
					Player playerInst = AutoSingleT<PlayerManager>.Inst.FindPlayer(cacheID);
					if (playerInst != null)
					{
						label3.gameObject.SetActive(playerInst.InState(ActorState.Ring));
						label4.gameObject.SetActive(playerInst.InState(ActorState.OfflineWorks));
					}
					else
					{
						label3.gameObject.SetActive(false);
						label4.gameObject.SetActive(false);
					}
					break;
            }
		}

		/// <summary>
		/// 按钮确定回调
		/// </summary>
		/// <returns></returns>
		protected override object[] GetParams(弹框按钮 t)
		{
			// Without a registered selected row, the base parameters are returned instead.
			if (null != mLaseSelectObj && mPlayerList.ContainsKey(mLaseSelectObj))
			{
				TwoData<string, string> td = mPlayerList[mLaseSelectObj];
				if (mMessageType != 消息栈类型.max)
				{
					return new object[] {mMessageType, td.First, td.Second};
				}
				return new object[] {td.First, td.Second};
			}
			return base.GetParams(t);
		}

		/// <summary>
		/// 选择项
		/// </summary>
		/// <param name="go"></param>
		private void OnSelected(GameObject go)
		{
			// Stores the row before confirming so GetParams can read it during the confirm.
			mLaseSelectObj = go;
			OnConfirm();
		}

		#endregion
	}
}
