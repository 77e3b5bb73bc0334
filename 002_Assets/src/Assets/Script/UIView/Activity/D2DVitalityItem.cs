/*
 * Configures and drives one row of a vitality task list. SetParams looks up the row's config entry
 * by ID, fills the labels and picks whether the 前往按钮 button or the 已完成 marker is shown. It also
 * stores the ID and task, and OnGoTo reads them later. OnGoTo branches on the task condition's
 * 事件类型 to open the matching UI view or NPC function, sometimes setting flags on that view first.
 * It then closes the Day2DayView fade panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIView.CopyScene;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.PVP;
using Assets.Script.UIView.Skill;
using Assets.Script.UIView.Society;
using Assets.Script.UIView.Task;
using UnityEngine;
using Assets.Script.UIView.Chara;
using Assets.Script.UIView.Chat;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.UIHlp;
using Assets.Script.Logic.Models;

namespace Assets.Script.UIView.Activity
{
    public class D2DVitalityItem:MonoBehaviour
    {
        public UILabel 内容;
        public UILabel 等级;
        public UILabel 进度;
        public UILabel 活跃度;
        public UIButton 前往按钮;
        public GameObject 已完成;

        /// <summary>
        /// Stored by SetParams and read by OnGoTo, so SetParams must run before the button can be
        /// used.
        /// </summary>
        private int mVitalityID;
        private VitalityTask mVitTask;

        /// <summary>
        /// Both fields are assigned before the config lookup, so a missing config entry still
        /// leaves OnGoTo usable but leaves the labels and button states unchanged.
        /// </summary>
        public void SetParams(int id,VitalityTask task)
        {
            mVitalityID = id;
            mVitTask = task;
            VitalityLuaTable.ValDesc val = VitalityLuaTable.Inst[mVitalityID];
            if (val == null)
                return;
            // The button is shown only when the task is not flagged Compleated, has a Condition
            // and its config entry allows CanGoto; otherwise only one of the two objects is
            // active.
            if (task.Compleated)
            {
                前往按钮.gameObject.SetActive(false);
                已完成.SetActive(true);
            }
            else 
            {
                已完成.SetActive(false);
                if (task.Condition==null||!val.CanGoto)
                {
                    前往按钮.gameObject.SetActive(false);
                }
                else 
                {
                    前往按钮.gameObject.SetActive(true);
                }
            }
            内容.text = val.Name;
            等级.text = val.Lv.ToString();
            // Progress reads Times over MaxTimes, for example Times 3 and MaxTimes 5 give "3/5"; a
            // task without a Condition shows "0/0".
            if (task.Condition!=null)
                进度.text = task.Condition.Times.ToString()+"/"+task.Condition.MaxTimes.ToString();
            else
                进度.text = "0/0"; 
            活跃度.text = "+ "+val.VitValue.ToString();
        }

        /// <summary>
        /// Returns early without closing the panel when the condition is already Completed. For
        /// every other case, including event types with no matching branch, the Day2DayView panel
        /// is closed after the switch.
        /// </summary>
        public void OnGoTo()
        {
            if (mVitTask.Condition.Completed)
                return;
            switch (mVitTask.Condition.Type)
            {
                case 事件类型.击杀怪物:
                    // Maps the condition's monster ID to a TwoData pair that OnGotoCopyScene uses
                    // to navigate; a null result means no copy scene was found, so only an error
                    // is logged.
                    TwoData<int, byte> mapper2 = InSceneLogicModel.Inst.GetMonsterMapper(mVitTask.Condition.ID);
                    if (mapper2 != null)
                        TaskMainUIView.OnGotoCopyScene(mapper2);
                    else
                        Debug.LogError("无法找到完成活跃度任务[" + mVitalityID + "]所需杀怪[" + mVitTask.Condition.ID + "]的副本！");
                    break;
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
                    // For all of these instance-based events the condition ID is an instance ID,
                    // and it is resolved to a chapter mapping the same way as the monster case.
                    TwoData<int, byte> mapper1 = InSceneLogicModel.Inst.GetInst2ChapMapper(mVitTask.Condition.ID);
                    if (mapper1 != null)
                        TaskMainUIView.OnGotoCopyScene(mapper1);
                    else
                        Debug.LogError("无法找到完成活跃度任务[" + mVitalityID + "]所需前往的副本:" + mVitTask.Condition.ID);
                    break;
                case 事件类型.强化装备:
                case 事件类型.洗练:
                    TaskMainUIView.OnGoToNpcFunction(Npc功能类型.装备加工);
                    break;
                case 事件类型.对话NPC:
                    TaskMainUIView.OnGoToNpcFunction(Npc功能类型.任务对话, mVitTask.Condition.ID, mVitalityID);
                   break;
                case 事件类型.穿戴任意装备:
                   // After the attribute view loads, it is switched straight to its bag page.
                   CharacterAttributeView view1=SharedUIViewData.LoadUIViewRes<CharacterAttributeView>(界面类型.人物属性界面);
                   view1.ChangeToBagPage();
                   break;
                case 事件类型.升级被动技能:
                case 事件类型.升级主动技能:
                   SkillUIView view = SharedUIViewData.LoadUIViewRes<SkillUIView>(界面类型.技能界面);
                   // Both skill events open the same view; only the passive event switches it to
                   // the passive page, and the active event keeps the view's default page.
                   if (mVitTask.Condition.Type == 事件类型.升级被动技能)
                       view.ChangeToPassivePage();
                   break;
                case 事件类型.镶嵌宝石:
                case 事件类型.装备打孔:
                case 事件类型.获得一个咒语:
                   SharedUIViewData.LoadUIViewRes<EquipInlayView>(界面类型.装备镶嵌界面);
                   break;
                case 事件类型.合成宝石:
                   TaskMainUIView.OnGoToNpcFunction(Npc功能类型.镶嵌工匠);
                   break;
                case 事件类型.添加好友:
                   FriendView view2 = SharedUIViewData.LoadUIViewRes<FriendView>(界面类型.好友界面);
                   // The flag is set on the view after LoadUIViewRes returns.
                   view2.淡入后自动弹邀请框 = true;
                   break;
                case 事件类型.技能进阶:
                   SharedUIViewData.LoadUIViewRes<SkillUIView>(界面类型.技能界面);
                   break;
                case 事件类型.赌博:
                   TaskMainUIView.OnGoToNpcFunction(Npc功能类型.天命商店);
                   break;
                case 事件类型.组队战斗:
                   SharedUIViewData.LoadUIViewRes<MultiCopySceneView>(界面类型.多人副本界面);
                   break;
                case 事件类型.参与竞技场:
                   SharedUIViewData.LoadUIViewRes<ArenaMainView>(界面类型.竞技场界面);
                    break;
                case 事件类型.挑战指定系列的副本:
                   // The condition ID is narrowed to a byte series number. Only the first instance
                   // ID in the series is examined, and only elite or trial types lead anywhere. A
                   // null mapper means that instance is not yet open, so nothing is loaded but the
                   // panel still closes.
                   List<int> ids= InstanceLuaTable.Inst.GetSeriesInInsts((byte)mVitTask.Condition.ID);
                   if (ids != null && ids.Count>0)
                   {
                       InstanceLuaTable.ValDesc ins = InstanceLuaTable.Inst[ids[0]];
                       if (ins != null)
                       {
                           if (ins.InsType == 副本类型.精英副本 || ins.InsType == 副本类型.试炼副本)//多人副本
                           {
                               TwoData<int, byte> mapper = InSceneLogicModel.Inst.GetInst2ChapMapper(ids[0]);//检测是否已经开启
                               if (mapper != null)
                               {
                                   MultiCopySceneView v = SharedUIViewData.LoadUIViewRes<MultiCopySceneView>(界面类型.多人副本界面);
                                   // mapper.First selects the chapter to auto-focus; trial
                                   // instances additionally set 跳到试炼.
                                   v.自动选中章节 = mapper.First;
                                   if (ins.InsType == 副本类型.试炼副本)
                                   {
                                       v.跳到试炼 = true;
                                   }
                               }
                           }
                       }
                   }
                   break;
                case 事件类型.装备强化到指定等级:
                   TaskMainUIView.OnGoToNpcFunction(Npc功能类型.装备加工);
                   break;
                case 事件类型.挑战指定类型的副本:
                   // Here the condition ID holds a 副本类型 value rather than an instance ID; values
                   // not listed below open nothing.
                   副本类型 sceneType = (副本类型)mVitTask.Condition.ID;
                   switch (sceneType)
                   { 
                       case 副本类型.普通副本:
                           TaskMainUIView.OnGoToAnySingledCopyScene();
                           break;
                       case 副本类型.精英副本:
                           SharedUIViewData.LoadUIViewRes<MultiCopySceneView>(界面类型.多人副本界面);
                           break;
                       case 副本类型.试炼副本:
                           MultiCopySceneView v = SharedUIViewData.LoadUIViewRes<MultiCopySceneView>(界面类型.多人副本界面);
                           v.跳到试炼 = true;
                           break;
                       case 副本类型.无尽挑战:
                           MultiActivityCopySceneView vv = SharedUIViewData.LoadUIViewRes<MultiActivityCopySceneView>(界面类型.多人活动界面);
                           // The instance ID comes from the const table, the same lookup as the
                           // 前往无尽挑战 case.
                           vv.副本ID = ConstLuaTable.Inst.IntValue(ConstName.FOREVER_FIGHT_INSTANCE_ID);
                           vv.类型 = 活动绑定功能类型.无尽挑战;
                           break;
                       case 副本类型.天降财神:
                           MultiActivityCopySceneView vvv = SharedUIViewData.LoadUIViewRes<MultiActivityCopySceneView>(界面类型.多人活动界面);
                           vvv.副本ID = ConstLuaTable.Inst.IntValue(ConstName.GOLD_GOD_INSTANCE_ID);
                           vvv.类型 = 活动绑定功能类型.天降财神;
                           break;
                   }
                    break;
                case 事件类型.世界频道喊话:
                   SharedUIViewData.LoadUIViewRes<ChatMainView>(界面类型.聊天界面);
                   break;
                case 事件类型.完成主线任务:
                case 事件类型.完成支线任务:
                case 事件类型.完成日常任务:
                   // A task ID of 0 stands for "none found" in both counters.
                   int unComplVitTask = 0;
                   int complVitTask = 0;
                   TaskLuaTable table = TaskLuaTable.Inst;
                   List<TaskData> tasks=SharedTaskInfo.Inst.TaskList;
                   任务类型 taskType = 任务类型.max;
                   switch (mVitTask.Condition.Type)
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
                   // Scans the player's tasks in list order, skipping those whose config type
                   // differs. unComplVitTask takes the first matching task's ID, and the loop
                   // stops at the first matching task flagged Compleate. For example, with main
                   // tasks A (incomplete) then C (complete), unComplVitTask is A, complVitTask is
                   // C and C gets selected.
                   for (int iTask = 0; iTask < tasks.Count; iTask++) 
                   {
                       TaskLuaTable.ValDesc task = TaskLuaTable.Inst[tasks[iTask].taskID];
                       if (task.Type != taskType)
                           continue;
                        if (unComplVitTask == 0)
                            unComplVitTask = tasks[iTask].taskID;
                        if (tasks[iTask].Compleate)
                        {
                            complVitTask = tasks[iTask].taskID;
                            break;
                        }
                   }
                   if (unComplVitTask != 0 || complVitTask != 0)
                   {
                       // Adds the type to the unfolded list only if absent, so repeated clicks do
                       // not add duplicates; the completed task is preferred as the selection.
                       List<任务类型> unfoldeds = SharedTaskInfo.UnfoldedTaskTypes;
                       if (!unfoldeds.Contains(taskType))
                       {
                           unfoldeds.Add(taskType);
                       }
                       SharedTaskInfo.SelectTaskID= complVitTask != 0?complVitTask:unComplVitTask;
                   }
                   // The task view loads even when no matching task was found, in which case no
                   // selection or unfolding is set.
                   SharedUIViewData.LoadUIViewRes<TaskMainUIView>(界面类型.任务界面);
                  break;
                case 事件类型.购买商城道具:
                   SharedUIViewData.LoadUIViewRes<ItemMallView>(界面类型.商城界面);
                   break;
                case 事件类型.前往无尽挑战:
                   MultiActivityCopySceneView vvvv = SharedUIViewData.LoadUIViewRes<MultiActivityCopySceneView>(界面类型.多人活动界面);
                   vvvv.副本ID = ConstLuaTable.Inst.IntValue(ConstName.FOREVER_FIGHT_INSTANCE_ID);
                   vvvv.类型 = 活动绑定功能类型.无尽挑战;
                  break;
                case 事件类型.前往天降财神:
                   MultiActivityCopySceneView vvvvv = SharedUIViewData.LoadUIViewRes<MultiActivityCopySceneView>(界面类型.多人活动界面);
                   vvvvv.副本ID = ConstLuaTable.Inst.IntValue(ConstName.GOLD_GOD_INSTANCE_ID);
                   vvvvv.类型 = 活动绑定功能类型.天降财神;
                    break;
                case 事件类型.分解指定品质装备:
                    SharedUIViewData.LoadUIViewRes<CharacterBagView>(界面类型.人物背包界面);
                    break;
            }
            // Closes the vitality panel so the view or NPC function just opened is not hidden
            // behind it.
            UISingleViewFadePanel<Day2DayView>.Inst.OnClose();
        }
    }
}
