/*
 * Lists an NPC's tasks that the player's task state knows about and starts the chosen task's
 * dialogue. SetParam takes the NPC, marks it busy and adds one row per known task. OnItemOpt
 * labels each row and maps it to its task ID. OnSelected opens the NPC dialogue bubble if the
 * player is close enough. The NPC stays marked busy every frame until DestroyImpl releases it.
 */
using System;
using Assets.Script;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.UIView;
using Assets.Script.UIView.Main;
using Scrolling;
using UnityEngine;
using Assets.Script.Objects.Characters;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Text;

namespace Assets.Script.UIView.Popup
{
    /// <summary>
    /// 显示npc任务列表的对话框
    /// </summary>
    public class MoreTaskListDialog : TouchWaitTouchedDialog
    {

        /// <summary>
        /// 任务列表
        /// </summary>
        public ScrollTableView 列表;
        /// <summary>
        /// npc实例
        /// </summary>
        private Npc mNpcInst;

        /// <summary>
        /// 任务列表，key存储该项，value为任务id
        /// </summary>
        private System.Collections.Generic.Dictionary<GameObject, int> mTaskList = new System.Collections.Generic.Dictionary<GameObject, int>();

		/// <summary>
		/// 设置参数
		/// </summary>
		/// <param name="ps">参数1：npc对象</param>
		protected override void SetParam(params object[] ps)
		{
			if (ps.Length == 1)
			{
				mNpcInst = ps[0] as Npc;
                // Marks the NPC busy as soon as the dialog opens; the flag is cleared only in
                // DestroyImpl.
                mNpcInst.IsBusy = true;
				var list = NpcLuaTable.Inst[mNpcInst.NpcID];
				mTaskList.Clear();
				列表.OnItemOpt += OnItemOpt;
				var taskList = list.TaskData;
				foreach (var taskID in taskList.Keys)
				{
					SharedTaskInfo taskState = AutoSingleT<SharedTaskInfo>.Inst;
					// Skips task IDs that the shared task state has no entry for.
					if(taskState[taskID] != null)
						列表.AddItem(new object[] { taskID, taskList[taskID] });
				}
			}
		}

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
					if (ps.Length == 2)
					{
						int taskID = (int) ps[0];
						var label1 = item.transform.Find("Label1");
						var label2 = item.transform.Find("Label2");
						UILabel l1 = label1.GetComponent<UILabel>();
						UILabel l2 = label2.GetComponent<UILabel>();
                        var task = TaskLuaTable.Inst[taskID];
						l1.text = task.Type.ToString();
						l2.text = task.Name;
						// Only two-value rows, the task ID and its data, are registered for
						// selection.
						mTaskList.Add(item, taskID);
					}
					break;
			}
		}

		/// <summary>
		/// 选择项
		/// </summary>
		/// <param name="go"></param>
		private void OnSelected(GameObject go)
		{
            if (null != UISingleViewFadePanel<NoFightMainView>.Inst && mTaskList.ContainsKey(go))
            {
                var curPos = LocalPlayer.Inst.CtrlTrans.position;
                var npcPos = mNpcInst.CtrlTrans.position;
                // Compares positions in the XY plane only. With the player at (3,4) and the NPC at
                // (0,0), the distance is 5.0, which is not below 5, so no dialogue opens.
                curPos.z = npcPos.z = 0;
                float distance = (curPos - npcPos).magnitude;
                if (distance < 5.0f)
                {
                    int taskID = mTaskList[go];
                    var task = TaskLuaTable.Inst[taskID];
                    PopupDialogView.Popup(弹框类型.NPC对话气泡, UISingleViewFadePanel<NoFightMainView>.Inst.gameObject, mNpcInst, task.Dialogs, NPC对话类型.任务);
                    // Records which task this NPC talk belongs to.
                    SharedTaskInfo.LastTalkNpcTaskID = taskID;
                }
            }
            // Closes even when the main view is missing, the row is unknown or the player is too
            // far away.
            OnClose();
		}

		protected override void UpdateBefore()
		{
            if (null != mNpcInst)
            {
                // Reasserts the busy flag each frame while the dialog exists.
                mNpcInst.IsBusy = true;
            }
		}

        protected override void DestroyImpl()
        {
            // Releases the NPC before the base teardown.
            if (null != mNpcInst)
            {
                mNpcInst.IsBusy = false;
            }
            base.DestroyImpl();
        }

		#endregion
	}
}
