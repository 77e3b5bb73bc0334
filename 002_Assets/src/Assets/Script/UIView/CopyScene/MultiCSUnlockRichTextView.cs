/*
 * Extends SimpleRichText with custom tags that render the unlock requirements of one chapter,
 * looked up by 章节ID: a level, a completed instance and a completed task. Each requirement has a
 * title tag and a value tag. The title tag only suppresses the following text when the requirement
 * is absent. The value tag writes the requirement's number or name, wrapped in red ff0000 font
 * color when the local player has not met it. Chapter data is cached on first use and dropped when
 * 更新属性 is set. Other tags, or any tag when the chapter is not found, go to the base handler.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.UIView.Control;
using System.Collections.Generic;
namespace Assets.Script.UIView.CopyScene
{
    public class MultiCSUnlockRichTextView : SimpleRichText
    {
        public bool 更新属性;
        public int 章节ID;
        /// <summary>
        /// Lazily filled cache; null means the next tag fetches the chapter again from
        /// ChapterLuaTable.
        /// </summary>
        private ChapterLuaTable.ValDesc mChapData;

        protected override bool OnHandleTagBegin(HtmlTagType tag, string value)
        {
            // Fetched here rather than once at startup, so a reset from Update or a 章节ID assigned
            // later is picked up on the next parse.
            if (mChapData == null)
                mChapData = ChapterLuaTable.Inst[章节ID];
            if (mChapData == null)
                return base.OnHandleTagBegin(tag, value);

            switch (tag)
            {
                case HtmlTagType.MCS_UNLOCK_LV_TITLE:
                    if (mChapData.UnlockLv <= 0)
                    {
                        // An UnlockLv of 0 or less means there is no level requirement, so the
                        // text after this tag is suppressed.
                        NextTextIsNotShow = true;
                    }
                    return true;
                case HtmlTagType.MCS_UNLOCK_LV:
                    if (mChapData.UnlockLv <= 0)
                    {
                        NextTextIsNotShow = true;
                    }
                    else
                    {
                        // With UnlockLv 30, a player at level 35 gets "30" written plainly, while
                        // a player at level 20 gets it inside a red FONT_COLOR span.
                        if (LocalPlayer.Inst.Lvl >= mChapData.UnlockLv)
                        {
                            OnCreateText(mChapData.UnlockLv.ToString());
                        }
                        else
                        {
                            // These nested FONT_COLOR calls match no custom case and fall through
                            // to the base handler, so SimpleRichText handles the color span
                            // itself.
                            OnHandleTagBegin(HtmlTagType.FONT_COLOR, "ff0000");
                            OnCreateText(mChapData.UnlockLv.ToString());
                            OnHandleTagEnd(HtmlTagType.FONT_COLOR);
                        }
                    }
                    return true;
                case HtmlTagType.MCS_UNLOCK_CS_TITLE:
                    if (mChapData.NeedInsIDs == null || mChapData.NeedInsIDs.Length <= 0)
                    {
                        NextTextIsNotShow = true;
                    }
                    else if (mChapData.NeedInsIDs.Length != 1 && mChapData.NeedInsIDs.Length != 3)
                    {
                        NextTextIsNotShow = true;
                    }
                    return true;
                case HtmlTagType.MCS_UNLOCK_CS:
                    if (mChapData.NeedInsIDs == null || mChapData.NeedInsIDs.Length <= 0)
                    {
                        NextTextIsNotShow = true;
                    }
                    else if (mChapData.NeedInsIDs.Length != 1 && mChapData.NeedInsIDs.Length != 3)
                    {
                        NextTextIsNotShow = true;
                    }
                    else
                    {
                        List<int> OpenInsIDs = AutoSingleT<SharedCopyScenesInfo>.Inst.CompleteCopySceneID;
                        int insID = 0;
                        if (mChapData.NeedInsIDs.Length == 1)
                        {
                            insID = mChapData.NeedInsIDs[0];
                        }
                        else
                        {
                            // With three entries the player's Job picks one: NeedInsIDs {101, 102,
                            // 103} with Job 1 gives 102. A Job outside 0 to 2 would throw here.
                            insID = mChapData.NeedInsIDs[LocalPlayer.Inst.Job];
                        }
                        InstanceLuaTable.ValDesc insData = InstanceLuaTable.Inst[insID];
                        // An unknown instance ID writes nothing, but the tag is still reported as
                        // handled.
                        if (insData != null)
                        {
                            string insName = insData.HorName;//根据职业获得 副本章节名称
                            // The name turns red when the ID is absent from
                            // SharedCopyScenesInfo.CompleteCopySceneID.
                            if (true == OpenInsIDs.Contains(insID))
                            {
                                OnCreateText(insName);
                            }
                            else
                            {
                                OnHandleTagBegin(HtmlTagType.FONT_COLOR, "ff0000");
                                OnCreateText(insName);
                                OnHandleTagEnd(HtmlTagType.FONT_COLOR);
                            }
                        }
                    }
                    return true;
                case HtmlTagType.MCS_UNLOCK_TASK_TITLE:
                    if (mChapData.NeedTaskIDs == null || mChapData.NeedTaskIDs.Length <= 0)
                    {
                        NextTextIsNotShow = true;
                    }
                    else if (mChapData.NeedTaskIDs.Length != 1 && mChapData.NeedTaskIDs.Length != 3)
                    {
                        NextTextIsNotShow = true;
                    }
                    return true;
                case HtmlTagType.MCS_UNLOCK_TASK:
                    if (mChapData.NeedTaskIDs == null || mChapData.NeedTaskIDs.Length <= 0)
                    {
                        NextTextIsNotShow = true;
                    }
                    else if (mChapData.NeedTaskIDs.Length != 1 && mChapData.NeedTaskIDs.Length != 3)
                    {
                        NextTextIsNotShow = true;
                    }
                    else
                    {
                        // Uses the same length check, job selection and red coloring as the
                        // instance case, but checks SharedTaskInfo.CompleteTaskID and writes the
                        // task's Name.
                        List<int> OpenTaskIDs = AutoSingleT<SharedTaskInfo>.Inst.CompleteTaskID;
                        int taskID = 0;
                        if (mChapData.NeedTaskIDs.Length == 1)
                        {
                            taskID = mChapData.NeedTaskIDs[0];
                        }
                        else
                        {
                            taskID = mChapData.NeedTaskIDs[LocalPlayer.Inst.Job];
                        }
                        TaskLuaTable.ValDesc taskData = TaskLuaTable.Inst[taskID];
                        if (taskData != null)
                        {
                            string taskName = taskData.Name;
                            if (true == OpenTaskIDs.Contains(taskID))
                            {
                                OnCreateText(taskName);
                            }
                            else
                            {
                                OnHandleTagBegin(HtmlTagType.FONT_COLOR, "ff0000");
                                OnCreateText(taskName);
                                OnHandleTagEnd(HtmlTagType.FONT_COLOR);
                            }
                        }
                    }
                    return true;
            }

            return base.OnHandleTagBegin(tag, value);
        }

        protected override void Update()
        {
            if (更新属性)
            {
                // Sets the base class's 重新解析 flag before base.Update runs, and clearing mChapData
                // makes the next OnHandleTagBegin fetch the chapter afresh. 更新属性 is reset so this
                // happens once per request.
                重新解析 = true;
                mChapData = null;
                更新属性 = false;
            }
            base.Update();
        }
    }
}
