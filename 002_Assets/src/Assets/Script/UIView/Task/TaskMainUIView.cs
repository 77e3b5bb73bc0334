/*
 * Builds the task panel and routes a task to wherever its next unfinished condition can be worked
 * on. OnRefushUI sorts the shared task list into five categories and picks one selected task. It
 * then builds one collapsible category row per non-empty category, with task items stacked inside
 * each row. A per-row coroutine waits for the row's toggle to start, then unfolds it and selects
 * the chosen item; UpdateAfter scrolls that item into view once the scale animations have counted
 * down. SharedTaskInfo.SelectTaskID and SharedTaskInfo.UnfoldedTaskTypes carry the selection and
 * fold state across refreshes and reopenings. The static helpers let other screens send the player
 * to a copy scene, an NPC or another panel for a task.
 */
#region
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Controllers;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Logic.Models;
using Assets.Script.Network;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Activity;
using Assets.Script.UIView.Chara;
using Assets.Script.UIView.Chat;
using Assets.Script.UIView.CopyScene;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.PVP;
using Assets.Script.UIView.Skill;
using Assets.Script.UIView.Society;
using UnityEngine;
#endregion

namespace Assets.Script.UIView.Task  
{
    /// <summary>
    /// Single-instance fading panel; other code reaches the open instance through Inst, which
    /// OnTaskTracker uses to decide between loading the panel and fading it in.
    /// </summary>
    public class TaskMainUIView : UISingleViewFadePanel<TaskMainUIView>
    {
        #region 组件
        /// <summary>
        /// Viewport around the category list; UpdateAfter scrolls it so the selected task item is
        /// visible.
        /// </summary>
        public ScrollViewport 滚动视图;
        public ScrollTable 列表;
        /// <summary>
        /// Hidden template cloned once per non-empty category by AddTaskTypeItem; InitView falls
        /// back to the first matching child when it is not assigned.
        /// </summary>
        public TaskTypeItemUIView 任务类型模板;
        /// <summary>
        /// Hidden template cloned once per task into a category row's item container.
        /// </summary>
        public TaskItemUIView 任务条目模板;
        public ScrollViewport 滚动_内容;
        /// <summary>
        /// Detail view for the selected task; OnSelectTask sets its task ID and OnGotoOrCompleate
        /// reads that ID back to decide what to do.
        /// </summary>
        public TaskRichTextView 任务内容;
        /// <summary>
        /// Shared action button; OnSelectTask shows either the go child or the complete child under
        /// it and sets whether it is clickable.
        /// </summary>
        public UIButton 按钮;
        public GameObject 前往按钮;
        public GameObject 完成按钮;
        /// <summary>
        /// Guide arrows shown by OnUpdateGuide and hidden again by DoWaitArrow after a delay.
        /// </summary>
        public UIWidget 前往按钮指引箭头;
        public UIWidget 完成按钮指引箭头;
        #endregion

        #region 生命周期相关
        /// <summary>
        /// Sets up the panel once: forces full alpha on any UIPanel found on the arrows and the two
        /// buttons, and fills in missing templates from children. It reports failure when the list,
        /// either template or the detail view is still missing. Only after these checks pass does
        /// it build the list.
        /// </summary>
        protected override bool InitView()
        {
            if (!base.InitView())
                return false;
            var panel = 前往按钮指引箭头.GetComponent<UIPanel>();
            if (null != panel)
                panel.alpha = 1.0f;
            panel = 完成按钮指引箭头.GetComponent<UIPanel>();
            if (null != panel)
                panel.alpha = 1.0f;

            panel = 前往按钮.GetComponent<UIPanel>();
            if (null != panel)
                panel.alpha = 1.0f;
            panel = 完成按钮.GetComponent<UIPanel>();
            if (null != panel)
                panel.alpha = 1.0f;

            if (null == 任务类型模板)
                任务类型模板 = GetComponentInChildren<TaskTypeItemUIView>();
            if (null == 任务条目模板)
                任务条目模板 = GetComponentInChildren<TaskItemUIView>();
            if (null == 任务内容)
                任务内容 = GetComponentInChildren<TaskRichTextView>();

            if (null == 列表 || null == 任务类型模板 || null == 任务条目模板 || null == 任务内容)
                return false;
            OnRefushUI();

            // Asks the root panel to close whatever UI is registered under the task-screen type
            // once the list has been built.
            NGUI2DRootPanel.Inst.CloseUI(界面类型.任务界面);
            return true;
        }

        /// <summary>
        /// Hides both arrows and cancels a pending hide first, so repeated calls never stack
        /// timers. Arrows return only when canGoto is true and either a daily, weekly or challenge
        /// guide step is running or the player is level 15 or lower. Example: a level 10 player
        /// outside those guide steps sees the arrows, and they disappear after 8 + LOADSCENE_TIME
        /// seconds. At level 20 outside those steps they stay hidden.
        /// </summary>
        public void OnUpdateGuide(bool canGoto)
        {
            // The string form is required because DoWaitArrow is started by name; StopCoroutine by
            // name only stops coroutines started that way.
            StopCoroutine("DoWaitArrow");
            前往按钮指引箭头.gameObject.SetActive(false);
            完成按钮指引箭头.gameObject.SetActive(false);
            if (canGoto)
            {
                var guideType = AutoSingleT<SharedGuideList>.Inst.ProcessType;
                var noWaitArrow =
                    guideType == GuideType.日常任务开启 || guideType == GuideType.周常任务开启 ||
                    guideType == GuideType.新获得挑战任务;
                if (null != 前往按钮指引箭头)
                {
                    if (noWaitArrow || LocalPlayer.Inst.Lvl <= 15)
                        前往按钮指引箭头.gameObject.SetActive(true);
                }
                if (null != 完成按钮指引箭头)
                {
                    if (noWaitArrow || LocalPlayer.Inst.Lvl <= 15)
                        完成按钮指引箭头.gameObject.SetActive(true);
                }
                // During the three guide steps the arrows stay until the next call; otherwise a
                // timed hide is scheduled.
                if (!noWaitArrow)
                    StartCoroutine("DoWaitArrow");
            }
        }

        /// <summary>
        /// Waits the fixed 8 seconds plus the scene-load time, then hides whichever arrows exist.
        /// </summary>
        private IEnumerator DoWaitArrow()
        {
            yield return new WaitForSeconds(8 + LogicModel.LOADSCENE_TIME);
            if (null != 前往按钮指引箭头)
                前往按钮指引箭头.gameObject.SetActive(false);
            if (null != 完成按钮指引箭头)
                完成按钮指引箭头.gameObject.SetActive(false);
        }
        #endregion

        #region override
        /// <summary>
        /// Rebuilds the whole list from SharedTaskInfo. It hides the detail view and button until a
        /// task is selected again. A selection is chosen in this order: the kept selection, the
        /// first completed task in list order, a guide override, then the lowest-ID main task, and
        /// finally the first side, daily, weekly or challenge task. Rows are then added in the
        /// fixed order main, side, daily, weekly, challenge, and empty categories get no row.
        /// </summary>
        public override bool OnRefushUI(params object[] ps)
        {
            任务内容.Clear();
            任务内容.gameObject.SetActive(false);
            按钮.gameObject.SetActive(false);
            列表.Clear();
            // Drops a selection whose task is no longer in the shared list, so the default rules
            // below can pick a new one.
            if (SharedTaskInfo.Inst[SharedTaskInfo.SelectTaskID] == null)
                SharedTaskInfo.SelectTaskID = 0;
            // Recomputed here and again in AddTaskTypeItem; while one of these three guide steps
            // runs, the guide decides the selection and the fold state.
            var guideType = AutoSingleT<SharedGuideList>.Inst.ProcessType;
            var noSelectTask =
                guideType == GuideType.日常任务开启 ||
                guideType == GuideType.周常任务开启 ||
                guideType == GuideType.新获得挑战任务;

            var mainTaskDatas = new List<TaskData>();
            var extredTaskDatas = new List<TaskData>();
            var dailyTaskDatas = new List<TaskData>();
            var weekTaskDatas = new List<TaskData>();
            var challengeTaskDatas = new List<TaskData>();
            var taskDatas = SharedTaskInfo.Inst.TaskList;
            for (var i = 0; i < taskDatas.Count; i++)
            {
                var data = taskDatas[i];
                if (data == null)
                    continue;
                // Tasks without a table row are skipped entirely; a type outside the five cases
                // falls through the switch without being listed but still reaches the completed
                // check below.
                var csv = TaskLuaTable.Inst[data.taskID];
                if (csv == null)
                    continue;
                switch (csv.Type)
                {
                    case 任务类型.主线任务:
                        mainTaskDatas.Add(data);
                        break;
                    case 任务类型.支线任务:
                        extredTaskDatas.Add(data);
                        break;
                    case 任务类型.日常任务:
                        dailyTaskDatas.Add(data);
                        break;
                    case 任务类型.周常任务:
                        weekTaskDatas.Add(data);
                        break;
                    case 任务类型.挑战任务:
                        challengeTaskDatas.Add(data);
                        break;
                }
                
                //默认选第一个可进行的
                if (data.Compleate)
                {
                    // The first completed task in TaskList order becomes the default selection.
                    // Example: [A incomplete, B completed, C completed] selects B. A kept
                    // selection that is completed also forces its category open.
                    if (SharedTaskInfo.SelectTaskID == 0)
                        SharedTaskInfo.SelectTaskID = data.taskID;
                    else if (SharedTaskInfo.SelectTaskID == data.taskID && !SharedTaskInfo.UnfoldedTaskTypes.Contains(csv.Type))
                        SharedTaskInfo.UnfoldedTaskTypes.Add(csv.Type);
                }
            }
            // Guide override: only the guided category stays unfolded, and the last task of that
            // category is selected.
            if (noSelectTask)
            {
                var types = new List<任务类型>();
                if (guideType == GuideType.新获得挑战任务)
                    types.Add(任务类型.挑战任务);
                else if (guideType == GuideType.日常任务开启)
                    types.Add(任务类型.日常任务);
                else if (guideType == GuideType.周常任务开启)
                    types.Add(任务类型.周常任务);
                // Replaces the list rather than adding to it, so every other category is folded
                // during the guide step.
                SharedTaskInfo.UnfoldedTaskTypes = types;
                if (dailyTaskDatas.Count > 0 && guideType == GuideType.日常任务开启)
                    SharedTaskInfo.SelectTaskID = dailyTaskDatas[dailyTaskDatas.Count - 1].taskID;
                else if (weekTaskDatas.Count > 0 && guideType == GuideType.周常任务开启)
                    SharedTaskInfo.SelectTaskID = weekTaskDatas[weekTaskDatas.Count - 1].taskID;
                // This check is separate from the daily/weekly chain, but the three guide types
                // are exclusive, so at most one of the three branches assigns.
                if (challengeTaskDatas.Count > 0 && guideType == GuideType.新获得挑战任务)
                    SharedTaskInfo.SelectTaskID = challengeTaskDatas[challengeTaskDatas.Count - 1].taskID;
            }

            // Main tasks are shown in ascending ID order. When nothing is selected yet, the lowest
            // ID becomes the selection. Example: IDs 105, 101, 110 sort to 101, 105, 110 and
            // select 101.
            if (mainTaskDatas.Count > 0)
            {
                mainTaskDatas.Sort((TaskData t1, TaskData t2) =>
                                       {
                                           if (t1.taskID < t2.taskID)
                                               return -1;
                                           if (t1.taskID > t2.taskID)
                                               return 1;
                                           return 0;
                                       });
                if (SharedTaskInfo.SelectTaskID == 0)
                {
                    var csv = TaskLuaTable.Inst[mainTaskDatas[0].taskID];
                    if (csv != null)
                        SharedTaskInfo.SelectTaskID = mainTaskDatas[0].taskID;
                }
            }

            // Fallbacks in category order; each applies only while the selection is still 0, so
            // the first non-empty category wins.
            if (SharedTaskInfo.SelectTaskID == 0 && extredTaskDatas.Count > 0)
            {
                var csv = TaskLuaTable.Inst[extredTaskDatas[0].taskID];
                if (csv != null)
                    SharedTaskInfo.SelectTaskID = extredTaskDatas[0].taskID;
            }
            if (SharedTaskInfo.SelectTaskID == 0 && dailyTaskDatas.Count > 0)
            {
                var csv = TaskLuaTable.Inst[dailyTaskDatas[0].taskID];
                if (csv != null)
                    SharedTaskInfo.SelectTaskID = dailyTaskDatas[0].taskID;
            }
            if (SharedTaskInfo.SelectTaskID == 0 && weekTaskDatas.Count > 0)
            {
                var csv = TaskLuaTable.Inst[weekTaskDatas[0].taskID];
                if (csv != null)
                    SharedTaskInfo.SelectTaskID = weekTaskDatas[0].taskID;
            }
            if (SharedTaskInfo.SelectTaskID == 0 && challengeTaskDatas.Count > 0)
            {
                var csv = TaskLuaTable.Inst[challengeTaskDatas[0].taskID];
                if (csv != null)
                    SharedTaskInfo.SelectTaskID = challengeTaskDatas[0].taskID;
            }

            if (mainTaskDatas.Count > 0)
                AddTaskTypeItem(任务类型.主线任务, mainTaskDatas);
            if (extredTaskDatas.Count > 0)
                AddTaskTypeItem(任务类型.支线任务, extredTaskDatas);
            if (dailyTaskDatas.Count > 0)
                AddTaskTypeItem(任务类型.日常任务, dailyTaskDatas);
            if (weekTaskDatas.Count > 0)
                AddTaskTypeItem(任务类型.周常任务, weekTaskDatas);
            if (challengeTaskDatas.Count > 0)
                AddTaskTypeItem(任务类型.挑战任务, challengeTaskDatas);

            return true;
        }

        /// <summary>
        /// Clones one category row under the list and fills it with one item per task. The
        /// completed count shown on the row is 0 during the three guide steps. It stops early,
        /// without the scroll setup or the start coroutine, when the row or any item rejects its
        /// data.
        /// </summary>
        private void AddTaskTypeItem(任务类型 taskType, List<TaskData> taskList)
        {
            var guideType = AutoSingleT<SharedGuideList>.Inst.ProcessType;
            var noSelectTask =
                guideType == GuideType.日常任务开启 ||
                guideType == GuideType.周常任务开启 ||
                guideType == GuideType.新获得挑战任务;
            var compeleted = 0;
            if (!noSelectTask)
            {
                for (var i = 0; i < taskList.Count; i++)
                {
                    if(taskList[i].Compleate)
                        compeleted++;
                }
            }

            // NGUITools.AddChild parents the clone under the list, and the clone is activated
            // because the template is kept hidden.
            GameObject go = NGUITools.AddChild(列表.gameObject, 任务类型模板.gameObject);
            go.SetActive(true);
            var view = go.GetComponent<TaskTypeItemUIView>();
            if (!view.SetData(taskType, compeleted, taskList.Count))
            {
                Debug.LogError("任务类型设置错误:" + taskType);
                return;
            }
            // Each row's scale animation counts down _mTaskTypeCount when it finishes; UpdateAfter
            // waits for that count before scrolling.
            EventDelegate.Add(view.缩放动画.onFinished, OnTaskTypeScaled);

            TaskItemUIView selectedItem = null;
            Vector3 pos = Vector3.zero;
            for (var i = 0; i < taskList.Count; i++)
            {
                var data = taskList[i];
                go = NGUITools.AddChild(view.任务容器, 任务条目模板.gameObject);
                var t = go.transform;
                // Items are stacked downward by the height of each item's box collider. Example:
                // three items 40 high sit at y 0, -40 and -80, leaving pos.y at -120.
                t.localPosition = pos;

                go.SetActive(true);
                var itemView = go.GetComponent<TaskItemUIView>();
                if (!itemView.SetData(data))
                    return;
                //选择
                if (SharedTaskInfo.SelectTaskID == data.taskID)
                {
                    selectedItem = itemView;
                    if (!SharedTaskInfo.UnfoldedTaskTypes.Contains(taskType))
                        SharedTaskInfo.UnfoldedTaskTypes.Add(taskType);
                }
                
                var col = itemView.collider as BoxCollider;
                if (null != col)
                    pos.y -= col.size.y;
            }
            // Every call resets the counter to the number of unfolded categories and re-arms the
            // scroll in UpdateAfter.
            _mTaskTypeCount = SharedTaskInfo.UnfoldedTaskTypes.Count;
            _mStartBuildTaskType = true;
            // Background height is the stacked height plus a 20 margin. Example: pos.y -120 gives
            // CeilToInt(140) = 140.
            view.展开背景.height = Mathf.CeilToInt(-pos.y + 20);

            // The unfold and select step must wait until the row's toggle has started, so it runs
            // in a coroutine.
            StartCoroutine(DoWaitTypeStart(view, selectedItem, taskType));
        }

        /// <summary>
        /// Count of scale animations still expected before scrolling; OnTaskTypeScaled decrements
        /// it and it can go below zero.
        /// </summary>
        private int _mTaskTypeCount;
        private void OnTaskTypeScaled()
        {
            _mTaskTypeCount--;
        }

        private bool _mStartBuildTaskType;
        private TaskItemUIView _mSelected;
        /// <summary>
        /// Runs the one-shot scroll once a build is pending, the animation count has reached zero
        /// and an item is selected; clearing the flag keeps later frames from scrolling again.
        /// </summary>
        protected override void UpdateAfter()
        {
            base.UpdateAfter();
            if (_mStartBuildTaskType && _mTaskTypeCount <= 0 && null != _mSelected)
            {
                //position to the (0,0,0)-based postion of the scrollview
                Vector3 pos = _mSelected.transform.parent.parent.localPosition +
                              _mSelected.transform.parent.localPosition + _mSelected.transform.localPosition;
                // Sums the local positions of the item, its container and its category row to get
                // the item's offset inside the list, then centers it by removing half the clip
                // height. Example: y -300 with a clip height of 400 gives 300 - 200 = 100.
                float offs = -pos.y - 滚动视图.panel.baseClipRegion.w*0.5f;

                var bounds = NGUIMath.CalculateRelativeWidgetBounds(列表.transform);
                滚动视图.Scroll_TaskList(bounds.size, offs);
                滚动视图.UpdateScrollbars(true);
                _mStartBuildTaskType = false;
            }
        }

        /// <summary>
        /// Yields one frame at a time until the row has a started UIToggle. It then unfolds or
        /// folds the row according to the shared unfold list and selects the chosen item. The row
        /// is marked started at the end, so OnTaskTypeToggled ignores the toggle changes made
        /// during this setup.
        /// </summary>
        private IEnumerator DoWaitTypeStart(TaskTypeItemUIView view, TaskItemUIView item, 任务类型 t)
        {
            var toggle = view.GetComponent<UIToggle>();
            while (null == toggle || !toggle.Started)
            {
                yield return 0;
            }
            if (SharedTaskInfo.UnfoldedTaskTypes.Contains(t))
            {
                OnUnfoldTaskType(view, true);
                if (null != item)
                {
                    var itemToggle = item.GetComponent<UIToggle>();
                    // Assigning true to a toggle that is already on changes nothing, so the
                    // selection is applied directly in that case.
                    if (itemToggle.value)
                        OnSelectTask(item);
                    else
                        itemToggle.value = true;
                }
            }
            else
            {
                OnUnfoldTaskType(view, false);
            }
            view.Started = true;
        }

        /// <summary>
        /// Keeps the shared unfold list and the row's toggle in step; a null row is ignored.
        /// </summary>
        private void OnUnfoldTaskType(TaskTypeItemUIView typeView, bool unfold)
        {
            if (null == typeView)
                return;
            var toggle = typeView.GetComponent<UIToggle>();
            if (unfold)
            {
                if (!SharedTaskInfo.UnfoldedTaskTypes.Contains(typeView.任务类型))
                    SharedTaskInfo.UnfoldedTaskTypes.Add(typeView.任务类型);
                toggle.value = true;
            }
            else
            {
                if (SharedTaskInfo.UnfoldedTaskTypes.Contains(typeView.任务类型))
                    SharedTaskInfo.UnfoldedTaskTypes.Remove(typeView.任务类型);
                toggle.value = false;
            }
        }

        /// <summary>
        /// Toggle change handler for category rows: mirrors the toggle state into the shared unfold
        /// list, ignoring rows whose setup coroutine has not finished.
        /// </summary>
        public void OnTaskTypeToggled()
        {
            var toggle = UIToggle.current;
            var view = toggle.GetComponent<TaskTypeItemUIView>();
            if (!view.Started)
                return;
            if (toggle.value)
            {
                if (!SharedTaskInfo.UnfoldedTaskTypes.Contains(view.任务类型))
                    SharedTaskInfo.UnfoldedTaskTypes.Add(view.任务类型);
            }
            else
            {
                if (SharedTaskInfo.UnfoldedTaskTypes.Contains(view.任务类型))
                    SharedTaskInfo.UnfoldedTaskTypes.Remove(view.任务类型);
            }
        }

        /// <summary>
        /// Toggle change handler for task items; the item being switched off is ignored, so only
        /// the newly selected item drives OnSelectTask.
        /// </summary>
        public void OnTaskToggled()
        {
            if (!UIToggle.current.value)
                return;

            var View = UIToggle.current.GetComponent<TaskItemUIView>();
            OnSelectTask(View);
        }

        /// <summary>
        /// Stores the item for the scroll in UpdateAfter (a null item clears it and returns),
        /// points the detail view at its task, and sets up the action button. The flag passed to
        /// OnUpdateGuide is true for completed tasks and for tasks whose table row allows going
        /// there; it stays false when the task or its row is missing.
        /// </summary>
        private void OnSelectTask(TaskItemUIView itemView)
        {
            _mSelected = itemView;
            if (null == itemView)
                return;

            if (null != 任务内容)
            {
                任务内容.任务ID = itemView.任务ID;
                if (!任务内容.gameObject.activeSelf)
                    任务内容.gameObject.SetActive(true);
                // Scrolls the detail text back to the top for each new selection.
                滚动_内容.ResetPosition();
            }
            bool noArrow = false;
            var data = SharedTaskInfo.Inst[itemView.任务ID];
            if (data != null)
            {
                按钮.gameObject.SetActive(true);
                // Completed tasks show the enabled complete child; other tasks show the go child,
                // enabled only when the table row says CanGoto.
                if (data.Compleate)
                {
                    按钮.isEnabled = true;
                    前往按钮.SetActive(false);
                    完成按钮.SetActive(true);
                    noArrow = true;
                }
                else
                {
                    完成按钮.SetActive(false);
                    前往按钮.SetActive(true);
                    var csv = TaskLuaTable.Inst[data.taskID];
                    if (csv != null)
                    {
                        noArrow = csv.CanGoto;
                        // With no table row, the button keeps whatever enabled state it had
                        // before.
                        按钮.isEnabled = csv.CanGoto;
                    }
                }
                // Refreshes the item's own display from the latest shared data.
                itemView.SetData(data);
            }
            // Recorded so that a later refresh reopens with this task selected.
            SharedTaskInfo.SelectTaskID = itemView.任务ID;
            OnUpdateGuide(noArrow);
        }

        /// <summary>
        /// Acts on the task shown in the detail view: a completed task sends the completion request
        /// to the server, and any other task goes to the tracker with this panel, so the panel
        /// closes after routing.
        /// </summary>
        private void OnGotoOrCompleate()
        {
            var data = SharedTaskInfo.Inst[任务内容.任务ID];
            if (data == null)
                return;
            if (data.Compleate)
            {
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_CompleateTask>.Create(data.taskID));
            }
            else
            {
                OnTaskTracker(data, this);
            }
        }

        /// <summary>
        /// Sends the player toward a task's first unfinished condition. When called without a
        /// panel, a task that is completed or cannot be gone to instead opens the task panel with
        /// that task selected and its category unfolded. It loads the panel if no instance exists,
        /// or fades the existing one in. When the task has no table row, it falls through to
        /// condition routing.
        /// </summary>
        public static void OnTaskTracker(TaskData data, TaskMainUIView ui)
        {
            if(null == ui)
            {
                var csv = TaskLuaTable.Inst[data.taskID];
                if (csv != null)
                {
                    if (data.Compleate || !csv.CanGoto)
                    {
                        if (!SharedTaskInfo.UnfoldedTaskTypes.Contains(csv.Type))
                            SharedTaskInfo.UnfoldedTaskTypes.Add(csv.Type);
                        SharedTaskInfo.SelectTaskID = data.taskID;

                        ui = Inst;
                        if(null == ui)
                            SharedUIViewData.LoadUIViewRes<TaskMainUIView>(界面类型.任务界面);
                        else
                            ui.FadeIn();
                        return;
                    }
                }
            }

            // Only the first unfinished condition is handled: the break after the switch ends the
            // loop. When every condition is already complete, nothing happens.
            for (int i = 0; i < data.Conditions.Count; ++i)
            {
                if(data.Conditions[i].Completed)
                    continue;
                switch (data.Conditions[i].Type)
                {
                    case 事件类型.通关副本:
                    case 事件类型.参与指定副本:
                    case 事件类型.指定副本内连续击飞:
                    case 事件类型.指定副本内受伤小于:
                    case 事件类型.指定时间内副本胜利:
                    case 事件类型.指定副本内连击次数:
                    case 事件类型.指定副本内被击飞小于:
                    case 事件类型.指定副本内杀死狂暴BOSS:
                    case 事件类型.指定副本内累计击飞:
                    case 事件类型.指定副本内杀指定怪次数:
                        // Maps the condition's instance ID to a chapter ID and an index into that
                        // chapter's instance list.
                        var mapper = InSceneLogicModel.Inst.GetInst2ChapMapper(data.Conditions[i].ID);
                        if (null != mapper)
                            OnGotoCopyScene(mapper);
                        else
                            Debug.LogError("无法找到完成任务[" + data.taskID + "]所需前往的副本:" + data.Conditions[i].ID);
                        break;
                    case 事件类型.击杀怪物:
                        // For kill conditions the mapper is looked up from the monster ID instead
                        // of an instance ID.
                        var mapper2 = InSceneLogicModel.Inst.GetMonsterMapper(data.Conditions[i].ID);
                        if (null != mapper2)
                            OnGotoCopyScene(mapper2);
                        else
                            Debug.LogError("无法找到完成任务[" + data.taskID + "]所需杀怪[" + data.Conditions[i].ID + "]的副本！");
                        break;
                    case 事件类型.强化装备:
                    case 事件类型.洗练:
                        OnGoToNpcFunction(Npc功能类型.装备加工);
                        break;
                    case 事件类型.对话NPC:
                        // Dialogue conditions carry the NPC ID, and the task ID is passed along
                        // with it.
                        OnGoToNpcFunction(Npc功能类型.任务对话, data.Conditions[i].ID, data.taskID);
                        break;
                    case 事件类型.穿戴任意装备:
                        var atrView = SharedUIViewData.LoadUIViewRes<CharacterAttributeView>(界面类型.人物属性界面);
                        atrView.ChangeToBagPage();
                        atrView.OnUpdateGuide(true);
                        break;
                    case 事件类型.升级被动技能:
                    case 事件类型.升级主动技能:
                        var skillView = SharedUIViewData.LoadUIViewRes<SkillUIView>(界面类型.技能界面);
                        if (data.Conditions[i].Type == 事件类型.升级被动技能)
                            skillView.ChangeToPassivePage();
                        break;
                    case 事件类型.镶嵌宝石:
                    case 事件类型.装备打孔:
                    case 事件类型.获得一个咒语:
                        SharedUIViewData.LoadUIViewRes<EquipInlayView>(界面类型.装备镶嵌界面);
                        break;
                    case 事件类型.合成宝石:
                        OnGoToNpcFunction(Npc功能类型.镶嵌工匠);
                        break;
                    case 事件类型.添加好友:
                        var friendView = SharedUIViewData.LoadUIViewRes<FriendView>(界面类型.好友界面);
                        friendView.淡入后自动弹邀请框 = true;
                        break;
                    case 事件类型.技能进阶:
                        SharedUIViewData.LoadUIViewRes<SkillUIView>(界面类型.技能界面);
                        break;
                    case 事件类型.赌博:
                        OnGoToNpcFunction(Npc功能类型.天命商店);
                        break;
                    case 事件类型.组队战斗:
                        SharedUIViewData.LoadUIViewRes<MultiCopySceneView>(界面类型.多人副本界面);
                        break;
                    case 事件类型.击杀任意怪物:
                        OnGoToAnySingledCopyScene();
                        break;
                    case 事件类型.参与竞技场:
                        SharedUIViewData.LoadUIViewRes<ArenaMainView>(界面类型.竞技场界面);
                        break;
                    case 事件类型.挑战指定系列的副本:
                        // The condition ID is cast to byte to look up a series. Only the series'
                        // first instance is used, and only elite or trial instances open the
                        // multi-player view with its chapter preselected.
                        var instList = InstanceLuaTable.Inst.GetSeriesInInsts((byte)data.Conditions[i].ID);
                        if (null != instList && instList.Count > 0)
                        {
                            var csvInst = InstanceLuaTable.Inst[instList[0]];
                            if (csvInst != null && (csvInst.InsType == 副本类型.精英副本 || csvInst.InsType == 副本类型.试炼副本))
                            {
                                var mapper3 = InSceneLogicModel.Inst.GetInst2ChapMapper(instList[0]);
                                if (null != mapper3)
                                {
                                    var multiView = SharedUIViewData.LoadUIViewRes<MultiCopySceneView>(界面类型.多人副本界面);
                                    multiView.自动选中章节 = mapper3.First;
                                    if(csvInst.InsType == 副本类型.试炼副本)
                                        multiView.跳到试炼 = true;
                                }
                            }
                        }
                        break;
                    case 事件类型.装备强化到指定等级:
                        OnGoToNpcFunction(Npc功能类型.装备加工);
                        break;
                    case 事件类型.挑战指定类型的副本:
                        // Here the condition ID is read as a copy-scene type; types outside these
                        // five cases do nothing.
                        var type = (副本类型) data.Conditions[i].ID;
                        switch (type)
                        {
                            case 副本类型.普通副本:
                                OnGoToAnySingledCopyScene();
                                break;
                            case 副本类型.精英副本:
                                SharedUIViewData.LoadUIViewRes<MultiCopySceneView>(界面类型.多人副本界面);
                                break;
                            case 副本类型.试炼副本:
                                var multiView = SharedUIViewData.LoadUIViewRes<MultiCopySceneView>(界面类型.多人副本界面);
                                multiView.跳到试炼 = true;
                                break;
                            case 副本类型.无尽挑战:
                                var foreverView =
                                    SharedUIViewData.LoadUIViewRes<MultiActivityCopySceneView>(界面类型.多人活动界面);
                                foreverView.副本ID = ConstLuaTable.Inst.IntValue(ConstName.FOREVER_FIGHT_INSTANCE_ID);
                                foreverView.类型 = 活动绑定功能类型.无尽挑战;
                                break;
                            case 副本类型.天降财神:
                                var goldGodView =
                                    SharedUIViewData.LoadUIViewRes<MultiActivityCopySceneView>(界面类型.多人活动界面);
                                goldGodView.副本ID = ConstLuaTable.Inst.IntValue(ConstName.GOLD_GOD_INSTANCE_ID);
                                goldGodView.类型 = 活动绑定功能类型.天降财神;
                                break;
                        }
                        break;
                    case 事件类型.世界频道喊话:
                        SharedUIViewData.LoadUIViewRes<ChatMainView>(界面类型.聊天界面);
                        break;
                    case 事件类型.完成主线任务:
                    case 事件类型.完成支线任务:
                    // Opens the task panel on the category named by the condition. It selects the
                    // first completed task of that category in list order, or else the first task
                    // of that category. Example: [D1 incomplete, D2 completed] selects D2. When
                    // the category has no task, the selection and fold state are left as they
                    // were.
                    case 事件类型.完成日常任务:
                        //转去主界面时，优先选中可完成的任务，其次选择可进行的任务，都没有时保持顶端
                        var firstTaskID = 0;
                        var firstCompleatedID = 0;
                        var csvTask = TaskLuaTable.Inst;
                        var tasks = SharedTaskInfo.Inst.TaskList;
                        var taskType = 任务类型.max;
                        switch (data.Conditions[i].Type)
                        {
                            case 事件类型.完成主线任务:
                                taskType = 任务类型.主线任务;
                                break;
                            case 事件类型.完成支线任务:
                                taskType = 任务类型.支线任务;
                                break;
                            case 事件类型.完成日常任务:
                                taskType = 任务类型.日常任务;
                                break;
                        }
                        for (int j = 0; j < tasks.Count; j++)
                        {
                            var csv = TaskLuaTable.Inst[tasks[j].taskID];
                            if (csv.Type != taskType)
                                continue;
                            if (firstTaskID == 0)
                                firstTaskID = tasks[j].taskID;
                            if (tasks[j].Compleate)
                            {
                                firstCompleatedID = tasks[j].taskID;
                                break;
                            }
                        }

                        if (firstTaskID != 0 || firstCompleatedID != 0)
                        {
                            var unfoldeds = SharedTaskInfo.UnfoldedTaskTypes;
                            if (!unfoldeds.Contains(taskType))
                                unfoldeds.Add(taskType);
                            SharedTaskInfo.SelectTaskID = firstCompleatedID != 0 ? firstCompleatedID : firstTaskID;
                        }
                        // The panel's refresh picks up the selection and unfolded category set
                        // just above.
                        SharedUIViewData.LoadUIViewRes<TaskMainUIView>(界面类型.任务界面);
                        break;
                    case 事件类型.购买商城道具:
                        SharedUIViewData.LoadUIViewRes<ItemMallView>(界面类型.商城界面);
                        break;
                    case 事件类型.前往无尽挑战:
                        var foreverView2 =
                            SharedUIViewData.LoadUIViewRes<MultiActivityCopySceneView>(界面类型.多人活动界面);
                        foreverView2.副本ID = ConstLuaTable.Inst.IntValue(ConstName.FOREVER_FIGHT_INSTANCE_ID);
                        foreverView2.类型 = 活动绑定功能类型.无尽挑战;
                        break;
                    case 事件类型.前往天降财神:
                        var goldGodView2 =
                                                                        SharedUIViewData.LoadUIViewRes<MultiActivityCopySceneView>(界面类型.多人活动界面);
                        goldGodView2.副本ID = ConstLuaTable.Inst.IntValue(ConstName.GOLD_GOD_INSTANCE_ID);
                        goldGodView2.类型 = 活动绑定功能类型.天降财神;
                        break;
                    case 事件类型.分解指定品质装备:
                        SharedUIViewData.LoadUIViewRes<CharacterBagView>(界面类型.人物背包界面);
                        break;

                }
                // A panel that routed the player away closes itself after any handled condition.
                if (null != ui)
                    ui.OnClose();
                break;
            }
        }

        /// <summary>
        /// Walks the normal chapters in order, skipping chapters without instances. It path-finds
        /// to the first scene teleport whose chapter entry matches a chapter whose required job is
        /// the player's job, targeting instance index 0. When nothing matches, it does nothing.
        /// </summary>
        public static void OnGoToAnySingledCopyScene()
        {
            var chaps = SharedCopyScenesInfo.Inst.SceneChaps;
            var normalChapIDs = chaps.NormalChapIDs;
            for (int i = 0; i < normalChapIDs.Length; i++)
            {
                var csvChap = ChapterLuaTable.Inst[normalChapIDs[i]];
                if (null == csvChap || null == csvChap.ClipList || csvChap.ClipList.Length <= 0)
                    continue;

                var m = InSceneLogicModel.Inst;
                for(int j = 0; j < m.场景传送阵.Count; j++)
                {
                    if (m.场景传送阵[j].章节入口ID == csvChap.EnterID && (int)csvChap.NeedJob == LocalPlayer.Inst.Job)
                    {
                        H2DLocalPlayerController.LocalPlayerController.OnFindWay(m.场景传送阵[j], normalChapIDs[i], 0);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Validates the chapter, the instance index and the instance row, logging and returning on
        /// any gap. When the chapter is a normal chapter with a matching teleport for the player's
        /// job, it path-finds there. Otherwise it opens the multi-player view with the chapter
        /// preselected, switching to trials for trial chapters.
        /// </summary>
        public static void OnGotoCopyScene(TwoData<int, byte> mapper)
        {
            var csvChap = ChapterLuaTable.Inst[mapper.First];
            if (csvChap == null)
            {
                Debug.LogError("找不到章节数据，ID:"+mapper.First);
                return;
            }
            if (null == csvChap.ClipList || mapper.Second < 0 || mapper.Second >= csvChap.ClipList.Length)
            {
                Debug.LogError("找不到章节" + mapper.First + "中对应的副本索引:"+ mapper.Second);
                return;
            }
            var csvInst = InstanceLuaTable.Inst[csvChap.ClipList[mapper.Second]];
            if(csvInst==null)
            {
                Debug.LogError("找不到副本数据，ID:" + csvChap.ClipList[mapper.Second]);
                return;
            }

            var chaps = SharedCopyScenesInfo.Inst.SceneChaps;
            var normalChapIDs = chaps.NormalChapIDs;
            for (int i = 0; i < normalChapIDs.Length; i++)
            {
                if (mapper.First == normalChapIDs[i])
                {
                    var m = InSceneLogicModel.Inst;
                    for (int j = 0; j < m.场景传送阵.Count; j++)
                    {
                        if (m.场景传送阵[j].章节入口ID == csvChap.EnterID && (int)csvChap.NeedJob == LocalPlayer.Inst.Job)
                        {
                            H2DLocalPlayerController.LocalPlayerController.OnFindWay(m.场景传送阵[j], mapper.First, mapper.Second);
                            return;
                        }
                    }
                }
            }
            // Linear scan of the chapter table keys; it stops at the first key whose ID matches
            // and has a row.
            foreach (var key in ChapterLuaTable.Inst.Datas.Keys)
            {
                if (mapper.First == key.ID)
                {
                    var csv = ChapterLuaTable.Inst[key.ID];
                    if (null == csv)
                        continue;
                    var multiView = SharedUIViewData.LoadUIViewRes<MultiCopySceneView>(界面类型.多人副本界面);
                    multiView.自动选中章节 = mapper.First;
                    if (csv.InsType == 副本类型.试炼副本)
                        multiView.跳到试炼 = true;
                    break;
                }
            }


        }

        /// <summary>
        /// Overload for non-dialogue functions; -1 fills the NPC and task IDs, which only the
        /// dialogue branch reads.
        /// </summary>
        public static void OnGoToNpcFunction(Npc功能类型 t)
        {
            OnGoToNpcFunction(t, -1, -1);
        }

        /// <summary>
        /// Dialogue goes to the given NPC and records the task as the last one talked about;
        /// nothing happens when that NPC is not in the scene. Any other function type looks up the
        /// NPCs listed for it and path-finds to the first one that is both present in the scene and
        /// has a table row.
        /// </summary>
        public static void OnGoToNpcFunction(Npc功能类型 t, int taskNpcID, int taskID)
        {
            if (t == Npc功能类型.任务对话)
            {
                var npc = NpcManager.Inst.FindNpc(taskNpcID);
                if (npc != null)
                {
                    var pos = npc.CtrlTrans.localPosition;
                    H2DLocalPlayerController.LocalPlayerController.OnFindWay(pos, taskNpcID, Npc功能类型.任务对话, taskID);
                    SharedTaskInfo.LastTalkNpcTaskID = taskID;
                }
            }
            else
            {
                var list = NpcLuaTable.Inst[t];
                if (null != list)
                {
                    for (int i = 0; i < list.Count; ++i)
                    {
                        var npc = NpcManager.Inst.FindNpc(list[i]);
                        if (npc != null)
                        {
                            var csv = NpcLuaTable.Inst[list[i]];
                            if (null != csv)
                            {
                                var pos = npc.CtrlTrans.localPosition;
                                H2DLocalPlayerController.LocalPlayerController.OnFindWay(pos, list[i], t, 0);
                                break;
                            }
                        }
                    }
                }
            }
        }
        #endregion


    }
}
