/*
 * Decodes the vitality value, per-task progress and rewarded IDs from a stream. VitalityInfo.Read
 * looks up each task ID in VitalityLuaTable and lets VitalityTask.Read decode that task's status
 * and event records. Each event is built through EventLuaTable.CreateEventInst from the table's
 * condition. Task records with no table row are still consumed, so the stream stays aligned for
 * the entries after them.
 */
using System.Collections.Generic;
using System.IO;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Tools;
using Assets.Script.UIView.Popup;
using UnityEngine;

namespace Assets.Script.Shared
{
    public class VitalityTask
    {
        private byte status;
        private IEventParam[] events;

        public VitalityTask()
        {
        }

        /// <summary>
        /// Builds a task from table data alone with a single event; when maxTimes is true the third
        /// argument passed is CondMaxTimes, otherwise 0.
        /// </summary>
        public VitalityTask(VitalityLuaTable.ValDesc data, bool maxTimes)
        {
            this.status = 0;
            事件类型 eType = data.Condition.First;
            int timesParam = 0;
            if (maxTimes)
                timesParam = data.CondMaxTimes;
            IEventParam evn = EventLuaTable.CreateEventInst(eType, data.Condition, timesParam, data.CondMaxTimes);
            this.events = new IEventParam[] { evn };
        }

        public bool Compleated { get { return this.status == 1; } }
        public IEventParam Condition { get { if (this.events == null || this.events.Length <= 0) return null; return this.events[0]; } }

        /// <summary>
        /// Layout is a status byte, a byte event count, then three ints per event: type, success
        /// value and failed value. Events that CreateEventInst returns as null are dropped, and
        /// with a count of 0 the existing events array is left unchanged.
        /// </summary>
        public void Read(VitalityLuaTable.ValDesc data, Stream s)
        {
            StreamUtils.Read(s, out this.status);
            byte count = 0;
            StreamUtils.Read(s, out count);
            if (count > 0)
            {
                List<IEventParam> events = new List<IEventParam>();
                for (int i = 0; i < count; ++i)
                {
                    int evnType = 0;
                    int evnSuccess = 0;
                    int evnFaild = 0;
                    StreamUtils.Read(s, out evnType);
                    StreamUtils.Read(s, out evnSuccess);
                    StreamUtils.Read(s, out evnFaild);
                    IEventParam evn = EventLuaTable.CreateEventInst((事件类型)evnType, data.Condition, evnSuccess, evnFaild);
                    if (evn != null)
                        events.Add(evn);
                }
                this.events = events.ToArray();
            }
        }
    }

    public class VitalityInfo
    {
        private int vit = 0;
        private Dictionary<int, VitalityTask> taskList = new Dictionary<int, VitalityTask>();
        private int[] rewardeds = null;

        public int Value { get { return this.vit; } }
        public Dictionary<int, VitalityTask> TaskList { get { return this.taskList; } }
        public int[] Rewardeds { get { return this.rewardeds; } }

        /// <summary>
        /// Stream layout is an int vitality value, a byte task count, each task as an int ID plus
        /// its VitalityTask record, then a byte count of rewarded IDs stored as ints. Rewardeds
        /// stays null rather than empty when that count is 0.
        /// </summary>
        public void Read(Stream s)
        {
            this.taskList.Clear();
            this.rewardeds = null;
            StreamUtils.Read(s, out this.vit);
            byte count = 0;
            StreamUtils.Read(s, out count);
            if (count > 0)
            {
                for (int i = 0; i < count; ++i)
                {
                    int taskID = 0;
                    StreamUtils.Read(s, out taskID);
                    VitalityLuaTable.ValDesc desc = VitalityLuaTable.Inst[taskID];
                    if (desc != null)
                    {
                        VitalityTask task = new VitalityTask();
                        task.Read(desc, s);
                        // A repeated task ID keeps the first entry and only logs an error; its
                        // record has already been read, so the stream stays aligned.
                        if (!this.taskList.ContainsKey(taskID))
                            this.taskList.Add(taskID, task);
                        else
                            Debug.LogError("重复的活跃度任务ID:" + taskID);
                    }
                    else
                    {
                        // Skips a record that has no table row, using the same layout as
                        // VitalityTask.Read: the status byte, the event count byte, then three
                        // ints per event. For a count of 2 that is 6 ints.
                        byte skip = 0;
                        StreamUtils.Read(s, out skip);
                        StreamUtils.Read(s, out skip);
                        int skipVal = 0;
                        for (int j = 0; j < skip * 3; ++j)
                            StreamUtils.Read(s, out skipVal);
                    }
                }
            }
            count = 0;
            StreamUtils.Read(s, out count);
            if (count > 0)
            {
                List<int> recs = new List<int>();
                for (int i=0; i<count; ++i)
                {
                    int recID = 0;
                    StreamUtils.Read(s, out recID);
                    recs.Add(recID);
                }
                this.rewardeds = recs.ToArray();
            }
        }
    }
}
