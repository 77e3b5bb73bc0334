/*
 * Shows a dropdown of navigation targets next to the button that opened it. In pathfinding mode
 * the targets are NPC functions and portals in the scene, and in tracking mode they are the
 * player's tasks. SetParam positions the popup from its anchor widget and fills the list. The
 * table reports each created row back through OnItemOpt, which configures the row and maps its
 * toggle. OnSelect then looks the toggle up to run the chosen row and closes the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using Scrolling;
using Assets.Script.Tools;
using Assets.Script.Logic.Models;
using Assets.Script.Objects.Characters;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Text;
using Assets.Script.Network.TcpIP;
using Assets.Script.Network.Messages;
using Assets.Script.Objects;
using Assets.Script.Shared;
using Assets.Script.UIView.Main;
using Assets.Script.UIHlp;

namespace Assets.Script.UIView.Popup
{
	public class FindWayTrackerDialog : PopupDialogView
	{
	    public static FindWayTrackerDialog Inst = null;
		public ScrollTableView 列表;
		public UIWidget 底板;

        寻路追踪类型 mType = 寻路追踪类型.max;
		/// <summary>
		/// Maps each row's toggle to its row component so OnSelect can find the row from
		/// UIToggle.current. It is cleared together with the table.
		/// </summary>
		Dictionary<UIToggle, FindWayTrackerItem> mItemList = new Dictionary<UIToggle, FindWayTrackerItem>();
		
		#region 接口
		protected override void SetParam(params object[] ps)
		{
			// Other argument counts skip positioning and filling but still register Inst.
			if(ps.Length == 2)
			{
			    mType = (寻路追踪类型)(int)ps[0];
				Transform tf = base.transform.parent;
				UIWidget btn = ps[1] as UIWidget;
				
				// Parents the popup under the button to set a local offset, then restores the old
				// parent. A Unity parent change keeps world position by default, so the offset
				// survives. For a 200×300 底板 and a 40-high button, the offset is (-100, -175).
				base.transform.parent = btn.transform;
                base.transform.localPosition = new Vector3(-(float)底板.width * 0.5f, -(float)(底板.height + btn.height + 10) * 0.5f);

				base.transform.parent = tf;
				
				OnUpdateList();
			}
			
			Inst = this;
		}

        protected override bool InitView()
        {
            if (false == base.InitView()) { return false; }
			
            // Rows are configured only through this callback, so it must be subscribed before
            // OnUpdateList adds items.
            列表.OnItemOpt += OnItemOpt;

            return true;
        }

        public void OnUpdateList()
        {
			mItemList.Clear();
			列表.ClearItem();

			switch (mType)
			{
				case 寻路追踪类型.寻路:
					{
						Npc[] list = AutoSingleT<NpcManager>.Inst.AllObjs;
						for (int i = 0; i < list.Length; ++i )
						{
							NpcLuaTable.ValDesc data = NpcLuaTable.Inst[list[i].NpcID];
							if (data == null) { continue; }
							if (data.Functions == null) { continue; }
							for (int j = 0; j < data.Functions.Length; ++j)
							{
								Npc功能类型 functionType = (Npc功能类型)data.Functions[j];
								// Task dialog functions are left out in pathfinding mode and
								// belong to tracking mode instead.
								if (functionType == Npc功能类型.任务对话) { continue; }
								列表.AddItem( list[i].NpcID, functionType, 0 );
							}
						}

						List<SceneTransPoint> tmpList = InSceneLogicModel.Inst.关卡传送阵;
						for (int i = 0; i < tmpList.Count; ++i)
						{
							// Level portals are listed only while active, but scene portals are
							// always listed.
							if (tmpList[i].gameObject.activeSelf)
							{
								列表.AddItem( tmpList[i] );
							}
						}
						tmpList = InSceneLogicModel.Inst.场景传送阵;
						for (int i = 0; i < tmpList.Count; ++i)
						{
							列表.AddItem( tmpList[i] );
						}
					}
					break;
				case 寻路追踪类型.追踪:
					{
						List<TaskData> list = AutoSingleT<SharedTaskInfo>.Inst.TaskList;
						for (int i = 0; i < list.Count; ++i)
						{
							列表.AddItem( Npc功能类型.任务对话, list[i] );
						}
					}
					break;
			}
		}

		void OnItemOpt(int index, TableItemOpt opt, GameObject item, params object[] ps)
		{
			switch (opt)
			{
				case TableItemOpt.add:
				case TableItemOpt.insert:
					{
						FindWayTrackerItem fwti = item.GetComponent<FindWayTrackerItem>();
						// The argument count sent with AddItem tells the row kind apart: three for
						// an NPC function, one for a portal, and two for a task, whose data is in
						// ps[1].
						if (ps.Length == 3)
						{
							int npcID = (int)ps[0];
							Npc功能类型 functionType = (Npc功能类型)((int)ps[1]);
							int typeParam = (int)ps[2];
							fwti.SetParams(npcID, functionType, typeParam);
						}
						else if (ps.Length == 1)
						{
							SceneTransPoint sceneTrans = ps[0] as SceneTransPoint;
							fwti.SetParams(sceneTrans);
						}
						else if (ps.Length == 2)
						{
							TaskData taskData = ps[1] as TaskData;
							fwti.SetParams(taskData);
						}
						
						UIToggle toggle = fwti.GetComponent<UIToggle>();
						mItemList.Add(toggle, fwti);
					}
					break;
			}
		}
		
		public void OnSelect()
		{
			// Toggle callbacks also fire when a toggle turns off, and those calls are ignored.
			if ( !UIToggle.current.value ) { return; }
			if (mItemList.ContainsKey(UIToggle.current))
			{
				mItemList[UIToggle.current].OnSelectItem();
			}
			
			OnClose();
		}

        public override void OnClose()
        {
            Inst = null;
            base.OnClose();
        }
		#endregion
	}
}
