/*
 * Turns a quest or event type and its boxed parameters into a jump toward the place where that
 * goal can be met. EventParamBehaviour.Excute switches on the type. Some cases resolve an ID
 * through InSceneLogicModel or the Lua tables and then make the local player path-find to a portal
 * or an NPC. Other cases load a UI view through SharedUIViewData and set fields on the instance it
 * returns. OnGotoCopyScene and OnGoToAnySingledCopyScene are static, so they can run without a
 * component. GotoStrengthenView reads the component from a clicked object, runs it, and closes
 * itself only when Excute reports success.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.Logic.Models;
using static Assets.Script.Controllers.H2DLocalPlayerController;
using Assets.Script.Objects.Characters;
using Assets.Script.LuaSupport;
using LuaDataTable = Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Controllers;
using Assets.Script.Shared;
using Assets.Script.UIHlp;
using Assets.Script.UIView.CopyScene;
using Assets.Script.UIView.Activity;
using Assets.Script.UIView.Chat;
using Assets.Script.UIView.Task;
using Assets.Script.UIView.Chara;
using Assets.Script.UIView.Skill;
using Assets.Script.UIView.PVP;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Society;

namespace Assets.Script.UIView
{
    [ExecuteInEditMode]
    [AddComponentMenu("UIView/EventParamBehaviour")]
    public class EventParamBehaviour : MonoBehaviour
    {
        #region 属性
        [HideInInspector]
        [SerializeField]
        private bool mIsTask;

        /// <summary>
        /// These are positional arguments whose meaning depends on Type. Cases that read them need
        /// boxed int values, so a boxed long or short fails the is int test and makes Excute return
        /// false.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private object[] mParams;

        /// <summary>
        /// Defaults to max, which no case in Excute handles, so a component whose type was never
        /// set does nothing and still returns true.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private global::Assets.Script.LuaSupport.LuaDataTable.事件类型 mType = global::Assets.Script.LuaSupport.LuaDataTable.事件类型.max;

        public global::Assets.Script.LuaSupport.LuaDataTable.事件类型 Type
        {
            get { return mType; }
            set { mType = value; }
        }

        public bool IsTask
        {
            get { return mIsTask; }
            set { mIsTask = value; }
        }

        public object[] Params
        {
            get { return mParams; }
            set { mParams = value; }
        }
        #endregion

        #region 模拟前往
        /// <summary>
        /// Returns false only when a case that reads Params finds too few or non-int values, or
        /// when the first two groups cannot map an ID to a chapter. Every other path returns true,
        /// so the caller treats it as handled; that includes types with no case and lookups that
        /// find nothing. Params must not be null for any case that reads its Length.
        /// </summary>
        public bool Excute()
        {
            switch (Type)
            {
                // 副本相关
                case global::Assets.Script.LuaSupport.LuaDataTable.事件类型.通关副本:
                case global::Assets.Script.LuaSupport.LuaDataTable.事件类型.参与指定副本:
                case global::Assets.Script.LuaSupport.LuaDataTable.事件类型.指定副本内连续击飞:
                case global::Assets.Script.LuaSupport.LuaDataTable.事件类型.指定副本内受伤小于:
                case global::Assets.Script.LuaSupport.LuaDataTable.事件类型.指定时间内副本胜利:
                case global::Assets.Script.LuaSupport.LuaDataTable.事件类型.指定副本内连击次数:
                case global::Assets.Script.LuaSupport.LuaDataTable.事件类型.指定副本内被击飞小于:
                case global::Assets.Script.LuaSupport.LuaDataTable.事件类型.指定副本内杀死狂暴BOSS:
                case global::Assets.Script.LuaSupport.LuaDataTable.事件类型.指定副本内累计击飞:
                case global::Assets.Script.LuaSupport.LuaDataTable.事件类型.指定副本内杀指定怪次数:
                    // Params[0] is the instance ID. An optional Params[1] must also be an int and
                    // is used only in the error message; items past the second are allowed but not
                    // checked.
                    if (this.Params.Length < 1 || !(this.Params[0] is int)) return false;
                    if (this.Params.Length > 1 && !(this.Params[1] is int)) return false;
                    // The mapping gives the chapter ID in First and the index of the instance
                    // inside that chapter's ClipList in Second.
                    TwoData<int, byte> cpID = InSceneLogicModel.Inst.GetInst2ChapMapper((int)this.Params[0]);
                    if (cpID != null)
                    {
                        OnGotoCopyScene(cpID);
                    }
                    else
                    {
                        // Exactly two params picks the message that names the task from Params[1].
                        // One param, or three or more, gives the shorter message.
                        if (this.Params.Length == 2)
                        {
                            Debug.LogError("无法找到完成任务[" + this.Params[1].ToString() + "]所需前往的副本:" + this.Params[0].ToString());
                        }
                        else
                        {
                            Debug.LogError("无法找到所要前往的副本:" + this.Params[0].ToString());
                        }
                        return false;
                    }
                    break;
                // 怪物相关
                case global::Assets.Script.LuaSupport.LuaDataTable.事件类型.击杀怪物:
                    if (this.Params.Length < 1 || !(this.Params[0] is int)) return false;
                    if (this.Params.Length > 1 && !(this.Params[1] is int)) return false;
                    // Resolved like the instance group but keyed by monster ID, so the player is
                    // sent to a chapter that holds that monster; the chapter is then handled by
                    // OnGotoCopyScene.
                    TwoData<int, byte> mstID = InSceneLogicModel.Inst.GetMonsterMapper((int)this.Params[0]);
                    if (mstID != null)
                    {
                        OnGotoCopyScene(mstID);
                    }
                    else
                    {
                        if (this.Params.Length == 2)
                        {
                            Debug.LogError("无法找到完成任务[" + this.Params[1].ToString() + "]所需杀怪[" + this.Params[0].ToString() + "]的副本！");
                        }
                        else
                        {
                            Debug.LogError("无法找所要杀的怪物:" + this.Params[0].ToString());
                        }
                        return false;
                    }
                    break;
                //NPC 相关
                case global::Assets.Script.LuaSupport.LuaDataTable.事件类型.强化装备:
                case global::Assets.Script.LuaSupport.LuaDataTable.事件类型.洗练:
                    OnGoToNpcFunction(Npc功能类型.装备加工);
                    break;
                case global::Assets.Script.LuaSupport.LuaDataTable.事件类型.对话NPC:
                    // Params[0] is the NPC ID and Params[1], when given, is the task ID; a missing
                    // task ID is passed on as 0.
                    if (this.Params.Length < 1 || !(this.Params[0] is int)) return false;
                    if (this.Params.Length > 1 && !(this.Params[1] is int)) return false;
                    if (this.Params.Length == 2)
                    {
                        OnTalkToNpc((int)this.Params[0], (int)this.Params[1]);
                    }
                    else
                    {
                        OnTalkToNpc((int)this.Params[0], 0);
                    }
                    break;
                case global::Assets.Script.LuaSupport.LuaDataTable.事件类型.穿戴任意装备:
                    // The bag page and the guide refresh are applied to the instance that
                    // LoadUIViewRes returns.
                    CharacterAttributeView chara = global::Assets.Script.UIHlp.SharedUIViewData.LoadUIViewRes<CharacterAttributeView>(界面类型.人物属性界面);
                    chara.ChangeToBagPage();
                    chara.OnUpdateGuide(true);
                    break;
                case global::Assets.Script.LuaSupport.LuaDataTable.事件类型.升级被动技能:
                case global::Assets.Script.LuaSupport.LuaDataTable.事件类型.升级主动技能:
                    // Both skill cases open the same view. Only 升级被动技能 switches it to the passive
                    // page; 升级主动技能 keeps whatever page the view opens on.
                    SkillUIView skill = global::Assets.Script.UIHlp.SharedUIViewData.LoadUIViewRes<SkillUIView>(界面类型.技能界面);
                    if (this.Type == LuaDataTable.事件类型.升级被动技能)
                    {
                        skill.ChangeToPassivePage();
                    }
                    break;
                // 镶嵌相关
                case LuaDataTable.事件类型.镶嵌宝石:
                case LuaDataTable.事件类型.装备打孔:
                case LuaDataTable.事件类型.获得一个咒语:
                    // All three goals share the inlay view and read no params.
                    SharedUIViewData.LoadUIViewRes<EquipInlayView>(界面类型.装备镶嵌界面);
                    break;
                // 技能进阶相关
                case LuaDataTable.事件类型.技能进阶:
                    SharedUIViewData.LoadUIViewRes<SkillUIView>(界面类型.技能界面);
                    break;
                // 宝石系统
                case LuaDataTable.事件类型.合成宝石:
                    OnGoToNpcFunction(Npc功能类型.镶嵌工匠);
                    break;
                // 好友系统
                case LuaDataTable.事件类型.添加好友:
                    // The 淡入后自动弹邀请框 flag is set on the loaded instance after the load call
                    // returns.
                    FriendView fView = global::Assets.Script.UIHlp.SharedUIViewData.LoadUIViewRes<FriendView>(界面类型.好友界面);
                    fView.淡入后自动弹邀请框 = true;
                    break;
                // 赌博 (天命商店)
                case LuaDataTable.事件类型.赌博:
                    OnGoToNpcFunction(Npc功能类型.天命商店);
                    break;
                // 组队战斗
                case LuaDataTable.事件类型.组队战斗:
                    SharedUIViewData.LoadUIViewRes<MultiCopySceneView>(界面类型.多人副本界面);
                    break;
                // 击杀任意怪物
                case LuaDataTable.事件类型.击杀任意怪物:
                    OnGoToAnySingledCopyScene();
                    break;
                // 参与竞技场
                case LuaDataTable.事件类型.参与竞技场:
                    SharedUIViewData.LoadUIViewRes<ArenaMainView>(界面类型.竞技场界面);
                    break;
                // 挑战指定系列的副本  (好友门派副本)
                case LuaDataTable.事件类型.挑战指定系列的副本:
                    // This case needs exactly one param, the series ID. The ID is narrowed to a
                    // byte in an unchecked cast, so a value of 300 would be looked up as 44.
                    if (this.Params.Length != 1 || !(this.Params[0] is int)) return false;
                    List<int> instIDs = InstanceLuaTable.Inst.GetSeriesInInsts((byte)(int)this.Params[0]);
                    if (instIDs != null && instIDs.Count > 0)
                    {
                        // Only the first instance of the series decides the kind. The multi-copy
                        // view opens only for a 精英副本 or 试炼副本 series that has a chapter mapping;
                        // otherwise nothing opens and Excute still returns true.
                        InstanceLuaTable.ValDesc instVD = InstanceLuaTable.Inst[instIDs[0]];
                        if (instVD != null)
                        {
                            if (instVD.InsType == Text.副本类型.精英副本 || instVD.InsType == Text.副本类型.试炼副本)
                            {
                                TwoData<int, byte> seriesChapID = InSceneLogicModel.Inst.GetInst2ChapMapper(instIDs[0]);
                                if (seriesChapID != null)
                                {
                                    MultiCopySceneView mp = SharedUIViewData.LoadUIViewRes<MultiCopySceneView>(界面类型.多人副本界面);
                                    mp.自动选中章节 = seriesChapID.First;
                                    if (instVD.InsType == 副本类型.试炼副本)
                                    {
                                        mp.跳到试炼 = true;
                                    }
                                }
                            }
                        }
                    }
                    break;
                // 装备强化
                case LuaDataTable.事件类型.装备强化到指定等级:
                    OnGoToNpcFunction(Npc功能类型.装备加工);
                    break;
                case LuaDataTable.事件类型.挑战指定类型的副本:
                    if (this.Params.Length != 1 || !(this.Params[0] is int)) return false;
                    // The int is cast straight to 副本类型. A value that matches none of the five
                    // cases below does nothing and still returns true.
                    副本类型 instType = (副本类型)(int)this.Params[0];
                    switch(instType)
                    {
                        case 副本类型.普通副本:
                            OnGoToAnySingledCopyScene();
                            break;
                        case 副本类型.精英副本:
                            SharedUIViewData.LoadUIViewRes<MultiCopySceneView>(界面类型.多人副本界面);
                            break;
                        case 副本类型.试炼副本:
                            MultiCopySceneView multi = SharedUIViewData.LoadUIViewRes<MultiCopySceneView>(界面类型.多人副本界面);
                            multi.跳到试炼 = true;
                            break;
                        case 副本类型.无尽挑战:
                            // The 无尽挑战 and 天降财神 branches load the same view. They differ only in
                            // the instance ID read from ConstLuaTable and the 活动绑定功能类型 they bind.
                            MultiActivityCopySceneView act = SharedUIViewData.LoadUIViewRes<MultiActivityCopySceneView>(界面类型.多人活动界面);
                            act.副本ID = ConstLuaTable.Inst.IntValue(ConstName.FOREVER_FIGHT_INSTANCE_ID);
                            act.类型 = 活动绑定功能类型.无尽挑战;
                            break;
                        case 副本类型.天降财神:
                            MultiActivityCopySceneView actgh = SharedUIViewData.LoadUIViewRes<MultiActivityCopySceneView>(界面类型.多人活动界面);
                            actgh.副本ID = ConstLuaTable.Inst.IntValue(ConstName.GOLD_GOD_INSTANCE_ID);
                            actgh.类型 = 活动绑定功能类型.天降财神;
                            break;
                    }
                    break;
                case LuaDataTable.事件类型.世界频道喊话:
                    SharedUIViewData.LoadUIViewRes<ChatMainView>(界面类型.聊天界面);
                    break;
                case LuaDataTable.事件类型.完成主线任务:
                    // The Contains check keeps UnfoldedTaskTypes free of duplicates when the same
                    // goal is clicked again. The list is updated before the task view is loaded.
                    if (!SharedTaskInfo.UnfoldedTaskTypes.Contains(global::Assets.Script.Text.任务类型.主线任务))
                    {
                        SharedTaskInfo.UnfoldedTaskTypes.Add(global::Assets.Script.Text.任务类型.主线任务);
                    }
                    SharedUIViewData.LoadUIViewRes<TaskMainUIView>(界面类型.任务界面);
                    break;
                case LuaDataTable.事件类型.完成支线任务:
                    if (!SharedTaskInfo.UnfoldedTaskTypes.Contains(global::Assets.Script.Text.任务类型.支线任务))
                    {
                        SharedTaskInfo.UnfoldedTaskTypes.Add(global::Assets.Script.Text.任务类型.支线任务);
                    }
                    SharedUIViewData.LoadUIViewRes<TaskMainUIView>(界面类型.任务界面);
                    break;
                case LuaDataTable.事件类型.完成日常任务:
                    // A 日常任务 goal also unfolds the 周常任务 group before the task view opens.
                    if (!SharedTaskInfo.UnfoldedTaskTypes.Contains(global::Assets.Script.Text.任务类型.日常任务))
                    {
                        SharedTaskInfo.UnfoldedTaskTypes.Add(global::Assets.Script.Text.任务类型.日常任务);
                    }
                    if (!SharedTaskInfo.UnfoldedTaskTypes.Contains(global::Assets.Script.Text.任务类型.周常任务))
                    {
                        SharedTaskInfo.UnfoldedTaskTypes.Add(global::Assets.Script.Text.任务类型.周常任务);
                    }
                    SharedUIViewData.LoadUIViewRes<TaskMainUIView>(界面类型.任务界面);
                    break;
                case LuaDataTable.事件类型.购买商城道具:
                    SharedUIViewData.LoadUIViewRes<ItemMallView>(界面类型.商城界面);
                    break;
                case LuaDataTable.事件类型.前往无尽挑战:
                    // Uses the same setup as the 无尽挑战 branch of the type switch above, with the
                    // instance ID taken from FOREVER_FIGHT_INSTANCE_ID.
                    MultiActivityCopySceneView act1 = SharedUIViewData.LoadUIViewRes<MultiActivityCopySceneView>(界面类型.多人活动界面);
                    act1.副本ID = ConstLuaTable.Inst.IntValue(ConstName.FOREVER_FIGHT_INSTANCE_ID);
                    act1.类型 = 活动绑定功能类型.无尽挑战;
                    break;
                case LuaDataTable.事件类型.前往天降财神:
                    MultiActivityCopySceneView act2 = SharedUIViewData.LoadUIViewRes<MultiActivityCopySceneView>(界面类型.多人活动界面);
                    act2.副本ID = ConstLuaTable.Inst.IntValue(ConstName.GOLD_GOD_INSTANCE_ID);
                    act2.类型 = 活动绑定功能类型.天降财神;
                    break;
                case LuaDataTable.事件类型.分解指定品质装备:
                    SharedUIViewData.LoadUIViewRes<CharacterBagView>(界面类型.人物背包界面);
                    break;
            }
            return true;
        }
        public void OnTalkToNpc(int taskNpcID, int taskID)
        {
            // Walks to the NPC's local position with Npc功能类型.任务对话 and the task ID. If the NPC is
            // not found, nothing happens and LastTalkNpcTaskID keeps its old value, because it is
            // written only after OnFindWay has been called.
            Npc taskNpc = NpcManager.Inst.FindNpc(taskNpcID);
            if (taskNpc != null)
            {
                // 地图上查找
                Vector3 endPoint = taskNpc.CtrlTrans.localPosition;
                LocalPlayerController.OnFindWay(endPoint, taskNpcID, Text.Npc功能类型.任务对话, taskID);
                SharedTaskInfo.LastTalkNpcTaskID = taskID;
            }
        }
        public void OnGoToNpcFunction(Npc功能类型 t)
        {
            // Candidates come from NpcLuaTable in table order. The first one that is present in
            // NpcManager and has a table row is chosen, and the loop stops there. A null list, or
            // no present candidate, leaves the player where they are.
            List<int> npcMappers = NpcLuaTable.Inst[t];
            if (npcMappers != null)
            {
                for (int i = 0; i < npcMappers.Count; ++i)
                {
                    Npc partyNpc = NpcManager.Inst.FindNpc(npcMappers[i]);
                    if (partyNpc != null)
                    {
                        NpcLuaTable.ValDesc vd = NpcLuaTable.Inst[npcMappers[i]];
                        if (vd != null)
                        {
                            Vector3 endPoint = partyNpc.CtrlTrans.localPosition;
                            LocalPlayerController.OnFindWay(endPoint, npcMappers[i], t, 0);
                            break;
                        }
                    }
                }
            }
        }
        public static void OnGoToAnySingledCopyScene()
        {
            // Scans the normal chapters and keeps only those that list at least one instance in
            // ClipList. For a matching portal it calls OnFindWay with instance index 0, the first
            // entry of the chapter.
            int[] chapIDs = SharedCopyScenesInfo.Inst.SceneChaps.NormalChapIDs;
            for (int i = 0; i < chapIDs.Length; ++i)
            {
                ChapterLuaTable.ValDesc vd = ChapterLuaTable.Inst[chapIDs[i]];
                if (vd != null && vd.ClipList != null && vd.ClipList.Length > 0)
                {
                    InSceneLogicModel mapper = InSceneLogicModel.Inst;
                    for (int j = 0; j < mapper.场景传送阵.Count; ++j)
                    {
                        // A portal qualifies only when its 章节入口ID equals the chapter's EnterID and
                        // the chapter's NeedJob equals the player's Job. A chapter meant for
                        // another job is passed over.
                        if (mapper.场景传送阵[j].章节入口ID == vd.EnterID &&
                            (int)vd.NeedJob == LocalPlayer.Inst.Job)
                        {
                            LocalPlayerController.OnFindWay(mapper.场景传送阵[j], chapIDs[i], (byte)0);
                            return;
                        }
                    }
                }
            }
        }
        public static void OnGotoCopyScene(TwoData<int, byte> mapper)
        {
            #region 判断章节 进入副本
            // Checks three things in order, logging and returning at the first failure: the
            // chapter row exists, Second indexes into its ClipList, and the instance row exists.
            // After that it tries the normal, elite and training chapter lists in turn and acts on
            // the first that contains the chapter; a chapter in none of them does nothing.
            ChapterLuaTable.ValDesc cpVd = ChapterLuaTable.Inst[mapper.First];
            if (cpVd == null)
            {
                Debug.LogError("找不到章节数据，ID:" + mapper.First.ToString());
                return;
            }
            // For example, a ClipList of three entries accepts Second values 0 to 2, and a Second
            // of 3 logs the error and stops here.
            if (cpVd.ClipList == null || mapper.Second < 0 || mapper.Second >= cpVd.ClipList.Length)
            {
                Debug.LogError("找不到章节" + mapper.First.ToString() + "中对应的副本索引:" + mapper.Second.ToString());
                return;
            }
            InstanceLuaTable.ValDesc instVd = InstanceLuaTable.Inst[cpVd.ClipList[mapper.Second]];
            if (instVd == null)
            {
                Debug.LogError("找不到副本数据，ID:" + cpVd.ClipList[mapper.Second].ToString());
                return;
            }
            // A normal chapter is reached on foot through its portal. If the chapter is listed but
            // no portal matches the entry ID and job, the search falls through to the elite and
            // training lists.
            int[] chapIDs = SharedCopyScenesInfo.Inst.SceneChaps.NormalChapIDs;
            for (int i = 0; i < chapIDs.Length; ++i)
            {
                if (mapper.First == chapIDs[i])
                {
                    // 判断是否有对应职业的传送阵
                    InSceneLogicModel mapperModel = InSceneLogicModel.Inst;
                    for (int j = 0; j < mapperModel.场景传送阵.Count; ++j)
                    {
                        if (mapperModel.场景传送阵[j].章节入口ID == cpVd.EnterID && 
                            (int)cpVd.NeedJob == LocalPlayer.Inst.Job)
                        {
                            LocalPlayerController.OnFindWay(mapperModel.场景传送阵[j], mapper.First, mapper.Second);
                            return;
                        }
                    }
                }
            }
            // Elite chapters are not walked to. The multi-copy view opens with the chapter
            // preselected through 自动选中章节.
            chapIDs = SharedCopyScenesInfo.Inst.SceneChaps.EliteChapIDs;
            for (int i = 0; i < chapIDs.Length; ++i)
            {
                if (mapper.First == chapIDs[i])
                {
                    MultiCopySceneView mp = SharedUIViewData.LoadUIViewRes<MultiCopySceneView>(界面类型.多人副本界面);
                    mp.自动选中章节 = mapper.First;
                    return;
                }
            }
            chapIDs = SharedCopyScenesInfo.Inst.SceneChaps.TrainChapIDs;
            for (int i = 0; i < chapIDs.Length; ++i)
            {
                if (mapper.First == chapIDs[i])
                {
                    // Training chapters open the same view, and 跳到试炼 is set as well.
                    MultiCopySceneView mp = SharedUIViewData.LoadUIViewRes<MultiCopySceneView>(界面类型.多人副本界面);
                    mp.自动选中章节 = mapper.First;
                    mp.跳到试炼 = true;
                    return;
                }
            }
            #endregion
        }
        #endregion

    }

    /// <summary>
    /// A fade panel whose click handler forwards to the EventParamBehaviour on the clicked object.
    /// </summary>
    class GotoStrengthenView : UISingleViewFadePanel<GotoStrengthenView>
    {
        void OnGoto(GameObject go)
        {
            // The panel closes only when the clicked object carries an EventParamBehaviour and
            // Excute returns true. A missing component or a failed parameter check leaves the
            // panel open.
            EventParamBehaviour evb = go.GetComponent<EventParamBehaviour>();
            if (null != evb && evb.Excute())
            {
                this.OnClose();
            }
        }
    }
}
