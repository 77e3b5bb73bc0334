/*
 * Renders a task's rich text by running an HTML-like template through the SimpleRichText base and
 * expanding task-specific tags into text and item icons. Update watches 任务ID. When it differs from
 * the last rendered ID, Update looks up live progress in SharedTaskInfo and static metadata in
 * TaskLuaTable. It then sets the template path in 地址, hides the previous icons and sets 重新解析 so
 * the base parses again. During that parse the base calls OnHandleTagBegin, which reads
 * mNowTaskData and mTaskMetaData, so both must be loaded by Update before any task tag is handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Script.Shared;
using UnityEngine;
using Assets.Script.UIView.Template;
using Assets.Script.Tools;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.UIView.Control;
using Assets.Script.Text;
using Assets.Script.UIView.Item;

namespace Assets.Script.UIView.Task
{
    public class TaskRichTextView : SimpleRichText
    {
        /// <summary>
        /// Both this and mLastTaskID start at -1, so nothing is loaded until a different ID is
        /// assigned.
        /// </summary>
        public int 任务ID = -1;
        public ScrollViewport 滚动;

        private Shared.TaskData mNowTaskData;
        private TaskLuaTable.ValDesc mTaskMetaData;
        /// <summary>
        /// Set only after both lookups succeed, so a missing task or missing metadata is retried on
        /// every Update.
        /// </summary>
        private int mLastTaskID = -1;
        /// <summary>
        /// Icons created for the current render; Update hides them and empties the list when the
        /// task changes.
        /// </summary>
        private List<IconViewItemBase> mItemIcons = new List<IconViewItemBase>();

        protected override bool OnHandleTagBegin(Tools.HtmlTagType tag, string value)
        {
            switch (tag)
            {
                case Tools.HtmlTagType.TASK_NAME:
                    {
                        this.OnCreateText(mTaskMetaData.Name);
                        return true;
                    }
                case Tools.HtmlTagType.TASK_DESC:
                    {
                        if (!string.IsNullOrEmpty(mTaskMetaData.Desc))
                        {
                            // The description can contain tags of its own, so it is parsed by a
                            // nested HtmlParse wired to this view's handlers; nested task tags and
                            // formatting then render inline at the current write position. The out
                            // tree node is not used.
                            HtmlParse htmlParse = new HtmlParse();
                            htmlParse.OnReadTagBegin += this.OnHandleTagBegin;
                            htmlParse.OnReadTagEnd += this.OnHandleTagEnd;
                            htmlParse.OnReadText += this.OnCreateText;
                            StrTreeNode id = null;
                            htmlParse.DoParseString(mTaskMetaData.Desc, out id);
                        }
                        return true;
                    }
                case Tools.HtmlTagType.TASK_COND:
                    {
                        // One line per condition, green when completed and red otherwise, with the
                        // "Times/MaxTimes" progress placed at x 360. The two tags are closed in
                        // reverse order of opening.
                        List<IEventParam> conds = mNowTaskData.Conditions;
                        for (int i = 0; i < conds.Count; i++)
                        {
                            string color = "00ff00";
                            if (!conds[i].Completed)
                                color = "ff0000";
                            base.OnHandleTagBegin(HtmlTagType.FONT_COLOR, color);
                            this.OnCreateText(conds[i].Text);
                            base.OnHandleTagBegin(HtmlTagType.TRANS_POS_X, "360");
                            this.OnCreateText(conds[i].Times.ToString() + "/" + conds[i].MaxTimes);
                            base.OnHandleTagEnd(HtmlTagType.TRANS_POS_X);
                            base.OnHandleTagEnd(HtmlTagType.FONT_COLOR);
                            this.DoChangeLine();
                        }
                        return true;
                    }
                case Tools.HtmlTagType.TASK_AWARD:
                    {
                        // With three or fewer awards each one gets its own line; with more, two
                        // share a line. For a count of 5 the breaks fall before i=2 and i=4,
                        // giving rows [0,1], [2,3], [4].
                        for (int i = 0, count = mTaskMetaData.AwardNums.Length; i < count; i++)
                        {
                            if (i != 0 && count <= 3)
                            {
                                DoChangeLine();
                            }
                            else if (i != 0 && i % 2 == 0)
                            {
                                DoChangeLine();
                            }
                            TwoData<string, int> ad = mTaskMetaData.AwardNums[i];
                            // The award name goes in a 72-wide cell and its amount in a 90-wide
                            // cell, so the columns line up from row to row.
                            base.OnHandleTagBegin(HtmlTagType.TRANS_SIZE_W, "72");
                            OnCreateText(ad.First);
                            base.OnHandleTagEnd(HtmlTagType.TRANS_SIZE_W);

                            base.OnHandleTagBegin(HtmlTagType.TRANS_SIZE_W, "90");
                            OnCreateText(ad.Second.ToString());
                            base.OnHandleTagEnd(HtmlTagType.TRANS_SIZE_W);
                        }
                        return true;
                    }
                case Tools.HtmlTagType.TASK_AWARDITEM:
                    {
                        // Item awards are chosen by the local player's job through the metadata
                        // indexer; a null result means there are none for that job, and no icons
                        // are added.
                        职业类型 t = (职业类型)Objects.Characters.LocalPlayer.Inst.Job;
                        TwoData<int, short>[] nAward = mTaskMetaData[t];
                        if (nAward == null)
                            return true;
                        for (int i = 0; i < mTaskMetaData[t].Length; i++)
                        {
                            // Four icons per row: the line breaks before i=4, 8 and so on.
                            if (i != 0 && i % 4 == 0)
                            {
                                DoChangeLine();
                            }
                            TwoData<int, short> ad = mTaskMetaData[t][i];
                            DoAddItemIcon(ad.First, ad.Second);
                        }
                        return true;
                    }
                default:
                    return base.OnHandleTagBegin(tag, value);
            }
        }

        /// <summary>
        /// Adds one item icon at the current write position. Item IDs missing from ItemLuaTable are
        /// skipped. If the icon's measured unit is wider than the space left on the line, the icon
        /// is destroyed, the line is broken and the call repeats on the new line. Otherwise the
        /// icon takes the unit size and is registered with the base layout.
        /// </summary>
        void DoAddItemIcon(int itemID, int count)
        {
            ItemLuaTable.ValDesc itemDesc = ItemLuaTable.Inst[itemID];
            if (null == itemDesc)
                return;
            IconViewStaticItem item = UIHlp.SharedUIViewData.AddStaticItemIcon(itemID, count, 底板.gameObject, null, true, 17);
            item.滚动容器 = 滚动;
            OnUnitAddBefore();

            float space = CalcNowLineCanUsedSpace();
            // The position is shifted left by half of the view width less the icon width, and down
            // by half the icon height, from mNowWritePos.
            Vector3 pos = new Vector3(mNowWritePos.x - (视图尺寸.x - item.width) * 0.5f, mNowWritePos.y - item.height * 0.5f);
            item.SetData(itemID, count, pos, true, false);
            Vector2 unitSize = CalcUnitSize(new Vector2(item.width, item.height));
            if (unitSize.x > space)
            {
                // The icon is destroyed rather than moved; the recursive call creates a fresh one
                // at the new line's write position.
                NGUITools.Destroy(item.gameObject);
                DoChangeLine();
                DoAddItemIcon(itemID, count);
                return;
            }
            item.width = (int)unitSize.x;
            item.height = (int)unitSize.y;
            OnUnitAdded(item);
            mItemIcons.Add(item);
        }

        protected override void Update()
        {
            // With an unchanged ID there is nothing to reload, so only the base update runs.
            if (mLastTaskID == 任务ID)
            {
                base.Update();
                return;
            }
            mNowTaskData = SharedTaskInfo.Inst[任务ID];
            if (mNowTaskData == null)
                return;
            mTaskMetaData = TaskLuaTable.Inst[mNowTaskData.taskID];
            if (mTaskMetaData == null)
                return;
            mLastTaskID = 任务ID;
            // Each of the listed task types maps to Template0.html. Any other type keeps whatever
            // 地址 already holds.
            if (mTaskMetaData.Type == 任务类型.主线任务 || mTaskMetaData.Type == 任务类型.支线任务 || mTaskMetaData.Type == 任务类型.挑战任务)
            {
                地址 = "Task/Template0.html";
            }
            else if (mTaskMetaData.Type == 任务类型.日常任务)
            {
                地址 = "Task/Template0.html";
            }
            else if (mTaskMetaData.Type == 任务类型.周常任务)
            {
                地址 = "Task/Template0.html";
            }
            for (int i = 0; i < mItemIcons.Count; i++)
            {
                // The old icons are made invisible through Alpha instead of being destroyed, and
                // the list is cleared so the new parse starts with no tracked icons.
                mItemIcons[i].Alpha = 0.0f;
            }
            mItemIcons.Clear();
            // This flag makes the base parse 地址 again, which calls back into OnHandleTagBegin with
            // the newly loaded data.
            重新解析 = true;
            base.Update();
        }
    }
}
