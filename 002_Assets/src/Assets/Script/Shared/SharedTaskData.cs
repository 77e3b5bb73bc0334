/*
 * Holds a task's id, its status byte and its completion conditions, building each condition from
 * the task and event Lua tables as the server reports it. A comparer orders conditions by their
 * Type, ignoring case. Problems found while adding a condition are reported by queueing a debug
 * prompt on the received-message queue rather than by throwing.
 */
using System;
using System.Collections.Generic;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Tools;

namespace Assets.Script.Shared
{
    class TaskConditionComparer : IComparer<IEventParam>
    {
        public TaskConditionComparer()
        {
            ObjectCompare = new System.Collections.CaseInsensitiveComparer();
        }

        private System.Collections.CaseInsensitiveComparer ObjectCompare;

        public int Compare(IEventParam x, IEventParam y)
        {
            if (x != null && y != null)
            {
                return ObjectCompare.Compare(x.Type, y.Type);
            }
            // When either side is null, the pair is treated as equal.
            return 0;
        }
    }

	public class TaskData
	{
        public int taskID;
        public byte status;

        List<IEventParam> mConditions = new List<IEventParam>();

        /// <summary>
        /// 当前任务是否已经完成
        /// </summary>
        public bool Compleate
        {
            // True only when the raw status byte equals the value of the completed state.
            get { return status == (byte)Text.任务状态.已完成; }
        }

        /// <summary>
        /// 增加任务条件
        /// </summary>
        /// <param name="eventID"></param>
        /// <param name="overedNum"></param>
        /// <param name="neededNum"></param>
        /// <returns></returns>
        public IEventParam AddCondition(int eventID, int overedNum, int neededNum)
        {
            // The condition's table slot is the number of conditions already added, so calls must
            // come in the server's condition order. Example: when the table lists two conditions,
            // a third call has idx 2 and is rejected.
            int idx = mConditions.Count;
            IEventParam param = null;
            TaskLuaTable.ValDesc val = TaskLuaTable.Inst[taskID];
            if (val == null)
            {
                Network.TcpIP.TcpIPMessageQueue.EnqueueRecv(Network.Messages.S2C_Prompt.Builder(Network.Messages.S2CPromptMode.调试信息, string.Format("未知的任务[{0}]", taskID)));
                return null;
            }

            if (idx >= val.Conditions.Count)
            {
                Network.TcpIP.TcpIPMessageQueue.EnqueueRecv(Network.Messages.S2C_Prompt.Builder(Network.Messages.S2CPromptMode.调试信息, string.Format("任务[{0}]条件的数量[{1}]大于表中的完成条件数量[{2}]，多出的条件将被忽略！", taskID, idx, val.Conditions.Count)));
                return null;
            }

            TwoData<事件类型, object[]> cond = val[(byte)idx];
            if (cond != null)
            {
                param = EventLuaTable.CreateEventInst((事件类型)eventID, cond, overedNum, neededNum);
                if (param != null)
                {
                    // A failed creation leaves the count unchanged, so the next call is matched to
                    // the same table slot.
                    mConditions.Add(param);
                }
                else
                {
                    Network.TcpIP.TcpIPMessageQueue.EnqueueRecv(Network.Messages.S2C_Prompt.Builder(Network.Messages.S2CPromptMode.调试信息, string.Format("未知的任务[{0}]完成条件[{1}({2}):{3}/{4}]", taskID, eventID, cond.Second, overedNum, neededNum)));
                }
            }
            else
            {
                Network.TcpIP.TcpIPMessageQueue.EnqueueRecv(Network.Messages.S2C_Prompt.Builder(Network.Messages.S2CPromptMode.调试信息, string.Format("任务[{0}]的完成条件数量，客户端为[{1}]个，服务器大于客户端的数量！", taskID, val.Conditions.Count)));
            }

            // Null is returned in every rejected case, so callers must check it.
            return param;
        }

        /// <summary>
        /// 任务条件
        /// </summary>
        public List<IEventParam> Conditions
        {
            get { return mConditions;  }
        }
    }
}
