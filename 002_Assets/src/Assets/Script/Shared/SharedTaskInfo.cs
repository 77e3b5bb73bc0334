/*
 * Keeps the local player's task list and turns server task updates into UI reactions. ReadTaskList
 * parses a task snapshot from a stream, diffs each condition's progress against the previous
 * snapshot, and returns the conditions whose counts changed. It also sorts conditions into three
 * per-scene lists used later for hit and knock-up prompts. Callers can pass the returned changes
 * to AddTaskCondsIntro for left-side intro text and to UpdateCompleteComps, which may pick a task
 * to select and open the task UI. Selection and unfolded task types are static, so they persist
 * across UI switches, while the task list itself lives on the singleton instance.
 */
using System.Collections.Generic;
using System.IO;
using Assets.Script.Logic.Models;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Objects.Characters;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Activity;
using Assets.Script.UIView.CopyScene;
using Assets.Script.UIView.Intro;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.PVP;
using Assets.Script.UIView.Task;
using UnityEngine;
using MapType = Assets.Script.LuaSupport.LuaDataTable.场景类型;

namespace Assets.Script.Shared
{
    /// <summary>
    /// Singleton holding the current task snapshot; mTaskList and mTaskDict are rebuilt together on
    /// every ReadTaskList call and must stay in step.
    /// </summary>
    public class SharedTaskInfo : AutoSingleT<SharedTaskInfo>
    {
        public static int LastTalkNpcTaskID = 0;

        /// <summary>
        /// Scans every entry, so a task ID present twice in a snapshot is checked once per copy; an
        /// empty list yields false.
        /// </summary>
        public bool HasCanRewardTask
        {
            get
            {
                for (int i = 0; i < mTaskList.Count; i++)
                {
                    if (mTaskList[i].Compleate)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Takes the change list produced by ReadTaskList and decides whether to refresh or open
        /// the task UI, setting SelectTaskID on the way.
        /// </summary>
        public static void UpdateCompleteComps(List<TwoData<int, List<IEventParam>>> changs)
        {
            // When the task view is already open, only its contents are refreshed and no task is
            // selected, even if the player is not in the main city.
            if (null != UISingleViewFadePanel<TaskMainUIView>.Inst) //如果已经打开界面
            {
                UISingleViewFadePanel<TaskMainUIView>.Inst.OnRefushUI();
                return;
            }

            #region 判断此时不需要任务相应检查
            // True when there is no scene model, the scene is not 主城, a copy-scene room or
            // multi-activity view is open, or the arena view is open while the player is signed
            // into the queue.
            bool notInSelfScene = InSceneLogicModel.Inst == null || InSceneLogicModel.Inst.SceneType != MapType.主城 || UISingleViewFadePanel<CopySceneRoomView>.Inst != null || UISingleViewFadePanel<MultiActivityCopySceneView>.Inst != null || (UISingleViewFadePanel<ArenaMainView>.Inst != null && SharedArenaInfo.LastSignedInQueue); //不在本人场景中
            if (notInSelfScene) //如果不在本人场景中，就不想做任务完成显示任务界面的操作了，否则玩家到新地点老是被弹出任务界面
            {
                return;
            }
            else
            {
                // Despite its name, this flag becomes true when any changed condition is completed
                // and its type is neither 无 nor 交付道具; the break leaves only the inner loop, which
                // is enough because the flag is never reset.
                bool isSubmitItemCond = false;
                for (int i = 0; i < changs.Count; i++)
                {
                    for (int j = 0; j < changs[i].Second.Count; j++)
                    {
                        // Only completed conditions count here, so progress that has not reached
                        // its target never opens the task UI.
                        if (changs[i].Second[j].Completed && changs[i].Second[j].Type != 事件类型.无 && changs[i].Second[j].Type != 事件类型.交付道具)
                        {
                            isSubmitItemCond = true;
                            break;
                        }
                    }
                }

                // With an empty change list the flag stays false, so the method returns here
                // before the count check below.
                if (!isSubmitItemCond)
                {
                    return;
                }
            }
            #endregion

            if (changs.Count > 0)
            {
                #region 自动打开切换到指定的选择任务
                // Picks the first changed task by type priority: 主线任务, then 支线任务, 日常任务, 周常任务 and
                // 挑战任务. If no task matches, SelectTaskID keeps its previous value. Example:
                // changes for a 日常任务 and a 支线任务 select the 支线任务 even when the 日常任务 comes first.
                bool selTaskIDed = false;
                for (int i = 0; i < changs.Count; i++)
                {
                    var taskValDesc = TaskLuaTable.Inst[changs[i].First];
                    if (taskValDesc != null && taskValDesc.Type == 任务类型.主线任务)
                    {
                        selTaskIDed = true;
                        SelectTaskID = changs[i].First;
                        break;
                    }
                }
                if (!selTaskIDed)
                {
                    for (int i = 0; i < changs.Count; i++)
                    {
                        var taskValDesc = TaskLuaTable.Inst[changs[i].First];
                        if (taskValDesc != null && taskValDesc.Type == 任务类型.支线任务)
                        {
                            selTaskIDed = true;
                            SelectTaskID = changs[i].First;
                            break;
                        }
                    }
                }
                if (!selTaskIDed)
                {
                    for (int i = 0; i < changs.Count; i++)
                    {
                        var taskValDesc = TaskLuaTable.Inst[changs[i].First];
                        if (taskValDesc != null && taskValDesc.Type == 任务类型.日常任务)
                        {
                            selTaskIDed = true;
                            SelectTaskID = changs[i].First;
                            break;
                        }
                    }
                }
                if (!selTaskIDed)
                {
                    for (int i = 0; i < changs.Count; i++)
                    {
                        var taskValDesc = TaskLuaTable.Inst[changs[i].First];
                        if (taskValDesc != null && taskValDesc.Type == 任务类型.周常任务)
                        {
                            selTaskIDed = true;
                            SelectTaskID = changs[i].First;
                            break;
                        }
                    }
                }
                if (!selTaskIDed)
                {
                    for (int i = 0; i < changs.Count; i++)
                    {
                        var taskValDesc = TaskLuaTable.Inst[changs[i].First];
                        if (taskValDesc != null && taskValDesc.Type == 任务类型.挑战任务)
                        {
                            selTaskIDed = true;
                            SelectTaskID = changs[i].First;
                            break;
                        }
                    }
                }
                #endregion

                //关闭所有弹出窗口
                SingletonMBT<NGUI2DRootPanel>.Inst.CloseUI(new[] { 界面类型.任务界面 });
                // An empty type array is passed to CloseDialogs, alongside the CloseUI call above
                // that names 任务界面.
                PopupDialogView.CloseDialogs(new 弹框类型[0]);
                // Loads the task view resource after the other views are closed; the view then
                // reads SelectTaskID to show the chosen task.
                SharedUIViewData.LoadUIViewRes<TaskMainUIView>(界面类型.任务界面);
            }
        }

        /// <summary>
        /// Rebuilds the task list from the stream and returns, per task ID, the conditions whose
        /// current count differs from the previous snapshot. Tasks that are new in this snapshot
        /// never appear in the result.
        /// </summary>
        public List<TwoData<int, List<IEventParam>>> ReadTaskList(Stream buffer)
        {
            // Snapshot of the old conditions by task ID, taken before the lists are cleared, since
            // the clear below discards them.
            Dictionary<int, List<IEventParam>> oldTaskConds = new Dictionary<int, List<IEventParam>>();
            for (int j = 0; j < mTaskList.Count; j++)
            {
                var oldtask = mTaskList[j];
                for (int k = 0; k < oldtask.Conditions.Count; k++)
                {
                    var oldcond = oldtask.Conditions[k];
                    if (!oldTaskConds.ContainsKey(oldtask.taskID))
                    {
                        oldTaskConds.Add(oldtask.taskID, new List<IEventParam>() { oldcond });
                    }
                    else
                    {
                        oldTaskConds[oldtask.taskID].Add(oldcond);
                    }
                }
            }
            List<TwoData<int, List<IEventParam>>> taskCondsChange = new List<TwoData<int, List<IEventParam>>>();
            // All five collections are cleared together so the indexer and the per-scene prompt
            // lists never refer to tasks from the old snapshot.
            mTaskList.Clear();
            mTaskDict.Clear();
            mLastBeAttackFailedCondList.Clear();
            mLastBeClobberFailedCondList.Clear();
            mLastTotalClobberCondList.Clear();
            // Counts are single bytes, so a snapshot holds at most 255 tasks and each task at most
            // 255 conditions.
            byte taskcount = 0;
            buffer.Read(out taskcount);
            if (taskcount > 0)
            {
                for (int i = 0; i < taskcount; i++)
                {
                    TaskData data = new TaskData();
                    buffer.Read(out data.taskID);
                    buffer.Read(out data.status);
                    byte condcount = 0;
                    buffer.Read(out condcount);
                    if (condcount > 0)
                    {
                        for (int j = 0; j < condcount; j++)
                        {
                            // Each condition is read as three ints in the order type, times,
                            // param; changing this order breaks the stream layout.
                            var aType = -1;
                            var aTimes = default(int);
                            var aParam = default(int);
                            buffer.Read(out aType);
                            buffer.Read(out aTimes);
                            buffer.Read(out aParam);
                            // AddCondition may return null, in which case the condition is neither
                            // diffed nor placed in a prompt list.
                            var currentCond = data.AddCondition(aType, aTimes, aParam);
                            if (currentCond != null)
                            {
                                if (oldTaskConds.ContainsKey(data.taskID))
                                {
                                    for (int k = 0; k < oldTaskConds[data.taskID].Count; k++)
                                    {
                                        var oldCond = oldTaskConds[data.taskID][k];
                                        // Old and new conditions are matched purely by position:
                                        // the k loop only acts when k equals the new index j, then
                                        // stops.
                                        if (k == j) //第一步判断索引件
                                        {
                                            // If the type or the target (MaxTimes) at the same
                                            // position differs, the entry is reported as an error
                                            // instead of a change. Example: old [kill, 10] against
                                            // new [kill, 12] raises the error popup.
                                            if (currentCond.Type == oldCond.Type && currentCond.MaxTimes == oldCond.MaxTimes) //第二步判断类型和目标值
                                            {
                                                // Only a changed current count produces a change
                                                // entry. Example: old Times 3 and new Times 5 add
                                                // the new condition, whose Times is 5, under its
                                                // task ID.
                                                if (currentCond.Times != oldCond.Times) //第三部，数值已经改变
                                                {
                                                    List<IEventParam> newTwoDatas = null;
                                                    // Finds or creates the single change entry for this
                                                    // task, so several changed conditions of one task
                                                    // share one list.
                                                    for (int m = 0; m < taskCondsChange.Count; m++)
                                                    {
                                                        if (taskCondsChange[m].First == data.taskID)
                                                        {
                                                            newTwoDatas = taskCondsChange[m].Second;
                                                            break;
                                                        }
                                                    }
                                                    if (newTwoDatas == null)
                                                    {
                                                        newTwoDatas = new List<IEventParam>();
                                                        taskCondsChange.Add(new TwoData<int, List<IEventParam>>(data.taskID, newTwoDatas));
                                                    }
                                                    newTwoDatas.Add(currentCond);
                                                }
                                            }
                                            else //任务完成条件类型变化
                                            {
                                                // The error shows the task ID, the condition index,
                                                // and both type and target pairs, both in a popup
                                                // and in the Unity log.
                                                var errString = string.Format("任务[{0}]中第[{1}]号完成条件[{2},{3}]与更新之前的完成条件[{4},{5}]不匹配！", data.taskID, k, currentCond.Type, currentCond.MaxTimes, oldCond.Type, oldCond.MaxTimes);
                                                PopupDialogView.Popup(弹框类型.错误提示, errString);
                                                Debug.LogError(errString);
                                            }
                                            break;
                                        }
                                    }
                                }

                                // Conditions of these three types are also collected with their
                                // task ID, so in-scene hit and knock-up counts can later be
                                // matched to them without walking every task.
                                switch (currentCond.Type)
                                {
                                    case 事件类型.指定副本内受伤小于:
                                        {
                                            mLastBeAttackFailedCondList.Add(new TwoData<int, IEventParam>(data.taskID, currentCond));
                                            break;
                                        }
                                    case 事件类型.指定副本内被击飞小于:
                                        {
                                            mLastBeClobberFailedCondList.Add(new TwoData<int, IEventParam>(data.taskID, currentCond));
                                            break;
                                        }
                                    case 事件类型.指定副本内累计击飞:
                                        {
                                            mLastTotalClobberCondList.Add(new TwoData<int, IEventParam>(data.taskID, currentCond));
                                            break;
                                        }
                                }
                            }
                        }
                    }

                    // Added after all its conditions are read, so the dictionary index points at a
                    // complete entry.
                    AddTaskData(data);
                }
            }

            return taskCondsChange;
        }

        /// <summary>
        /// 选中任务ID或配置表ID
        /// </summary>
        private static int mSelectTaskID = 0;
        /// <summary>
        /// 打开过的任务类型，在切换UI时有用
        /// </summary>
        private static List<任务类型> mUnfoldedTaskTypes = new List<任务类型>();

        /// <summary>
        /// Selected task ID shared across UI instances; zero means none.
        /// </summary>
        public static int SelectTaskID
        {
            get
            {
                return mSelectTaskID;
            }
            set
            {
                // On a real change to a positive ID found in TaskLuaTable, the task's type is
                // recorded as unfolded. An unknown ID is still stored, and setting zero leaves the
                // unfolded list untouched.
                if (mSelectTaskID != value)
                {
                    if (value > 0)
                    {
                        var valdesc = TaskLuaTable.Inst[value];
                        if (valdesc != null && !mUnfoldedTaskTypes.Contains(valdesc.Type))
                        {
                            mUnfoldedTaskTypes.Add(valdesc.Type);
                        }
                    }

                    mSelectTaskID = value;
                }
            }
        }

        /// <summary>
        /// The setter replaces the list object, and later selections add to that new list.
        /// </summary>
        public static List<任务类型> UnfoldedTaskTypes
        {
            get { return mUnfoldedTaskTypes; }
            set { mUnfoldedTaskTypes = value; }
        }

        /// <summary>
        /// 任务列表
        /// </summary>
        List<TaskData> mTaskList = new List<TaskData>();
        /// <summary>
        /// Exposes the live list, not a copy, so callers that change it also affect the indexer's
        /// index mapping.
        /// </summary>
        public List<TaskData> TaskList { get { return mTaskList; } }
        /// <summary>
        /// 任务的字典
        /// </summary>
        Dictionary<int, int> mTaskDict = new Dictionary<int, int>();

        /// <summary>
        /// 根据taskid获取一个任务的进度情况
        /// </summary>
        /// <param name="taskID"></param>
        /// <returns></returns>
        public TaskData this[int taskID]
        {
            // Looks up the list index through mTaskDict and checks it is in range, returning null
            // for unknown IDs instead of throwing.
            get
            {
                if (mTaskDict == null || mTaskList == null || !mTaskDict.ContainsKey(taskID))
                {
                    return null;
                }
                var index = mTaskDict[taskID];
                if (index < 0 || index >= mTaskList.Count)
                {
                    return null;
                }
                return mTaskList[index];
            }
        }

        /// <summary>
        /// 完成的任务列表
        /// </summary>
        public List<int> CompleteTaskID
        {
            // Builds a new list on each access, in list order, of every task whose Compleate flag
            // is set.
            get
            {
                List<int> list = new List<int>();
                for (int i = 0; i < mTaskList.Count; i++)
                {
                    if (mTaskList[i].Compleate)
                    {
                        list.Add(mTaskList[i].taskID);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Per-scene condition lists, filled in ReadTaskList, one each for hits taken, times
        /// knocked up, and total knock-ups dealt; each entry pairs a task ID with its condition.
        /// </summary>
        List<TwoData<int, IEventParam>> mLastBeAttackFailedCondList = new List<TwoData<int, IEventParam>>();
        List<TwoData<int, IEventParam>> mLastBeClobberFailedCondList = new List<TwoData<int, IEventParam>>();
        List<TwoData<int, IEventParam>> mLastTotalClobberCondList = new List<TwoData<int, IEventParam>>();

        /// <summary>
        /// 绑定一个任务
        /// </summary>
        /// <param name="task"></param>
        void AddTaskData(TaskData task)
        {
            // Appends, then maps the ID to the new last index. For a duplicate ID the dictionary
            // points at the newer entry, while the older one stays in the list.
            mTaskList.Add(task);
            if (mTaskDict.ContainsKey(task.taskID))
            {
                mTaskDict.Remove(task.taskID);
            }
            mTaskDict.Add(task.taskID, mTaskList.Count - 1);
        }

        /// <summary>
        /// 添加任务条件变化的UI提示
        /// </summary>
        /// <param name="changs"></param>
        public static void AddTaskCondsIntro(List<TwoData<int, List<IEventParam>>> changs)
        {
            // Writes one left-side intro line per changed condition whose event entry has short
            // text. Tasks or events missing from their tables are skipped.
            var introMgr = AutoSingleT<IntroTextManager>.Inst;
            for (int i = 0; i < changs.Count; i++)
            {
                var valdesc = TaskLuaTable.Inst[changs[i].First];
                if (valdesc == null)
                {
                    continue;
                }
                for (int j = 0; j < changs[i].Second.Count; j++)
                {
                    var cond = changs[i].Second[j];
                    var condesc = EventLuaTable.Inst[cond.Type];
                    if (condesc == null || string.IsNullOrEmpty(condesc.ShortText))
                    {
                        continue;
                    }
                    var intro = string.Empty;

                    // Only 指定副本内杀指定怪次数 produces text; every other type continues to the next
                    // condition. The short text is filled with the enemy name, current count and
                    // target.
                    switch (cond.Type)
                    {
                        case 事件类型.指定副本内杀指定怪次数:
                            {
                                var enemydesc = EnemyLuaTable.Inst[cond.Param];
                                if (enemydesc != null)
                                {
                                    intro = string.Format(condesc.ShortText, enemydesc.Name, cond.Times, cond.MaxTimes);
                                }
                                break;
                            }
                        // Skipping here also skips the intro step below for this condition.
                        default:
                            continue;
                    }

                    // An enemy missing from EnemyLuaTable leaves the intro empty, so nothing is
                    // shown.
                    if (!string.IsNullOrEmpty(intro))
                    {
                        // Completed conditions get the colour prefix before the task name; the
                        // rest show the plain task name over the progress line.
                        if (cond.Completed)
                        {
                            intro = "[00ff00]" + valdesc.Name + "\n" + intro;
                        }
                        else
                        {
                            intro = valdesc.Name + "\n" + intro;
                        }
                        introMgr.AddLeftIntro(intro);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the prompt list for the attack kind and passes a copy, so a ReadTaskList call
        /// during the loop cannot alter the iteration. Any other kind leaves the array null, and
        /// nothing is shown.
        /// </summary>
        public static void AddTaskSkillAttackIntro(SkillAttackType t, int count)
        {
            TwoData<int, IEventParam>[] epList = null;
            switch (t)
            {
                case SkillAttackType.beAttack:
                    {
                        epList = AutoSingleT<SharedTaskInfo>.Inst.mLastBeAttackFailedCondList.ToArray();
                        break;
                    }
                case SkillAttackType.beClobber:
                    {
                        epList = AutoSingleT<SharedTaskInfo>.Inst.mLastBeClobberFailedCondList.ToArray();
                        break;
                    }
                case SkillAttackType.totalClobber:
                    {
                        epList = AutoSingleT<SharedTaskInfo>.Inst.mLastTotalClobberCondList.ToArray();
                        break;
                    }
            }
            AddTaskSkillAttackIntro(epList, count);
        }

        /// <summary>
        /// Reports how a running count compares with each matching condition's limit in the current
        /// copy scene.
        /// </summary>
        static void AddTaskSkillAttackIntro(TwoData<int, IEventParam>[] epList, int count)
        {
            // Read before the empty check, so LocalPlayer.Inst is accessed even when there is
            // nothing to show.
            var inSceneID = LocalPlayer.Inst.InCopySceneID;

            if (epList == null || epList.Length <= 0)
            {
                return;
            }
            for (int i = 0; i < epList.Length; i++)
            {
                var valdesc = TaskLuaTable.Inst[epList[i].First];
                if (valdesc == null || epList[i].Second == null)
                {
                    continue;
                }
                var condesc = EventLuaTable.Inst[epList[i].Second.Type];
                if (condesc == null)
                {
                    continue;
                }
                // Only conditions whose ID equals the current copy scene ID are shown, so
                // conditions for other scenes stay silent.
                if (epList[i].Second.ID != inSceneID)
                {
                    continue;
                }

                var intro = string.Empty;

                switch (epList[i].Second.Type)
                {
                    case 事件类型.指定副本内受伤小于: //受伤
                    case 事件类型.指定副本内被击飞小于: //击飞
                        {
                            // For the hit and knock-up limits, reaching Param exactly shows
                            // failure, and below it the short text gets the remaining count.
                            // Example: Param 3, count 1 shows 2 left; count 3 shows failure; count
                            // 4 shows nothing, so failure appears once.
                            if (count == epList[i].Second.Param)
                            {
                                intro = string.Format("[ff0000]{0}\n{1}", valdesc.Name, SharedShowStrings.任务条件失败);
                            }
                            else if (count < epList[i].Second.Param)
                            {
                                // The task name and newline are joined into the format string
                                // itself, and the only argument is the remaining count.
                                intro = string.Format(valdesc.Name + "\n" + condesc.ShortText, epList[i].Second.Param - count);
                            }
                            break;
                        }
                    case 事件类型.指定副本内累计击飞: //极限击飞
                        {
                            // For accumulated knock-ups, reaching Param exactly shows completion,
                            // and below it the short text gets count and Param. Example: Param 5,
                            // count 2 fills in 2 and 5; counts above 5 show nothing.
                            if (count == epList[i].Second.Param)
                            {
                                intro = string.Format("[00ff00]{0}\n{1}", valdesc.Name, SharedShowStrings.任务条件完成);
                            }
                            else if (count < epList[i].Second.Param)
                            {
                                intro = string.Format(valdesc.Name + "\n" + condesc.ShortText, count, epList[i].Second.Param);
                            }
                            break;
                        }
                }

                // Cases that set no text, including counts above the limit, add no intro line.
                if (!string.IsNullOrEmpty(intro))
                {
                    AutoSingleT<IntroTextManager>.Inst.AddLeftIntro(intro);
                }
            }
        }
    }
}
