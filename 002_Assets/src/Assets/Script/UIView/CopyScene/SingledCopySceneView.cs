/*
 * Builds the chapter and stage lists for one dungeon entry. OnEnterFadeIn calls OnRefushUI, which
 * adds one item for each chapter whose EnterID matches 章节入口ID and whose NeedJob matches the
 * player's job (or is 所有). The scroll table calls OnChapterItemOpt for each added item, which binds it and
 * chooses the selection. Turning a chapter toggle on runs OnChapterSelected, which fills the stage
 * list, and OnCSItemOpt binds each stage card. 选中章节ID and 选中副本索引 preselect an item once and are
 * reset to -1 after their list next changes.
 */
namespace Assets.Script.UIView.CopyScene
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using Assets.Script.LuaSupport.LuaDataTable;
    using Assets.Script.Objects.Characters;
    using Assets.Script.Shared;
    using Assets.Script.Tools;
    using Scrolling;
    using UnityEngine;

    internal class SingledCopySceneView : UISingleViewFadePanel<SingledCopySceneView>
    {
        public ScrollTableView 章节列表;
        public ScrollTableView 副本列表;
        public UIButton 章节右;
        public UIButton 章节左;
        /// <summary>
        /// Set before the view shows. 章节入口ID filters the chapters, and the other two choose which
        /// chapter and stage start selected and scrolled into view, with -1 meaning none.
        /// </summary>
        public int 章节入口ID = -1;
        public int 选中章节ID = -1;
        public int 选中副本索引 = -1;

        /// <summary>
        /// Map a list index to its bound item. Each map is cleared together with its list because
        /// Dictionary.Add throws on a duplicate index.
        /// </summary>
        private Dictionary<int, SingledChapterItem> mChapterIndexList = new Dictionary<int, SingledChapterItem>();
        private Dictionary<int, SingledChapterClipItem> mChapterClipIndexList = new Dictionary<int, SingledChapterClipItem>();

        /// <summary>
        /// Uses the same entry and job filter as OnRefushUI, so it tells callers whether opening
        /// the view for entryID would list any chapter.
        /// </summary>
        public static bool HasCopyScene(int entryID)
        {
            int[] chapIDs = AutoSingleT<SharedCopyScenesInfo>.Inst.SceneChaps.NormalChapIDs;
            for (int i = 0; i < chapIDs.Length; ++i)
            {
                ChapterLuaTable.ValDesc desc = ChapterLuaTable.Inst[chapIDs[i]];
                if (desc != null)
                {
                    if (desc.EnterID == entryID
                        && (desc.NeedJob == 职业类型.所有 || (int)desc.NeedJob == LocalPlayer.Inst.Job))
                    {
                        // 有该入口的可用章节
                        return true;
                    }
                }
            }
            return false;
        }

        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }
            this.章节列表.OnItemOpt += new ScrollTableView.ItemOptEvent(this.OnChapterItemOpt);
            this.章节列表.OnItemOvered += new ScrollTableView.OveredEvent(this.OnChapterListOvered);
            this.副本列表.OnItemOpt += new ScrollTableView.ItemOptEvent(this.OnCSItemOpt);
            this.副本列表.OnItemOvered += new ScrollTableView.OveredEvent(this.OnSCListOvered);

            return true;
        }

        protected override void OnEnterFadeIn()
        {
            base.OnEnterFadeIn();

            this.OnRefushUI(new object[0]);
        }

        public override bool OnRefushUI(params object[] ps)
        {
            if (!mReadyShowing)
            {
                return true;
            }

            this.章节列表.ClearItem();
            this.章节列表.ScrollFront(false);

            this.mChapterIndexList.Clear();

            int[] chapIDs = AutoSingleT<SharedCopyScenesInfo>.Inst.SceneChaps.NormalChapIDs;
            for (int i = 0; i < chapIDs.Length; ++i)
            {
                ChapterLuaTable.ValDesc desc = ChapterLuaTable.Inst[chapIDs[i]];
                if (desc != null)
                {
                    if (desc.EnterID == this.章节入口ID
                        && (desc.NeedJob == 职业类型.所有 || (int)desc.NeedJob == LocalPlayer.Inst.Job))
                    {
                        // 有该入口的可用章节
                        this.章节列表.AddItem(new object[] { chapIDs[i] });
                    }
                }
            }

            return true;
        }

        #region 章节列表
        private void OnChapterItemOpt(int index, TableItemOpt opt, GameObject item, params object[] ps)
        {
            switch (opt)
            {
                case TableItemOpt.add:
                case TableItemOpt.insert:
                    {
                        if (null == ps || 1 != ps.Length)
                        {
                            return;
                        }
                        int id = (int)ps[0];

                        SingledChapterItem schap = item.GetComponent<SingledChapterItem>();
                        if (null != schap)
                        {
                            // 选中
                            bool select = (0 == index);
                            // With no preselection (选中章节ID of 0 or below) the item at index 0 is
                            // selected. Otherwise only the matching ID is selected, so 选中章节ID 7
                            // selects chapter 7 at whatever index it lands.
                            if (this.选中章节ID > 0)
                            {
                                select = (this.选中章节ID == id);
                            }
                            schap.SetData(id, index, select);

                            this.mChapterIndexList.Add(index, schap);
                        }
                    }
                    break;
            }
        }

        private void OnChapterListOvered(bool changed, ref bool resetScrollPos)
        {
            if (changed)
            {
                // After the list changes, scrolls to the preselected chapter, then clears 选中章节ID
                // so later refreshes default to the first chapter.
                foreach (int cindex in this.mChapterIndexList.Keys)
                {
                    if (this.选中章节ID == this.mChapterIndexList[cindex].章节ID)
                    {
                        this.章节列表.ScrollToIndex(cindex, false);
                        break;
                    }
                }
                this.选中章节ID = -1;
            }
        }

        /// <summary>
        /// Moves the scroll position by one item. UpdateAfter disables each button when the list
        /// cannot scroll that way.
        /// </summary>
        private void OnChapScrollLeft()
        {
            this.章节列表.ScrollToIndex(this.章节列表.ScrollOnIndex - 1, true);
        }

        private void OnChapScrollRight()
        {
            this.章节列表.ScrollToIndex(this.章节列表.ScrollOnIndex + 1, true);
        }

        protected override void UpdateAfter()
        {
            base.UpdateAfter();

            this.章节左.isEnabled = this.章节列表.CanScrollFront;
            this.章节右.isEnabled = this.章节列表.CanScrollBack;
        }

        /// <summary>
        /// Runs with UIToggle.current set to the chapter toggle that changed. Turning one off only
        /// hides its 选中状态, and turning one on rebuilds the stage list.
        /// </summary>
        public void OnChapterSelected()
        {
            SingledChapterItem item = UIToggle.current.GetComponent<SingledChapterItem>();
            item.选中状态.SetActive(UIToggle.current.value);

            if (!UIToggle.current.value)
            {
                return;
            }

            ChapterLuaTable.ValDesc desc = ChapterLuaTable.Inst[item.章节ID];
            if (desc != null)
            {
                // 显示副本
                this.mChapterClipIndexList.Clear();

                this.副本列表.ClearItem();
                this.副本列表.ScrollFront(false);
                for (int i = 0; i < desc.ClipList.Length; ++i)
                {
                    // Each stage item gets the chapter ID, its position i in ClipList and the
                    // instance ID, which are the three values OnCSItemOpt expects.
                    this.副本列表.AddItem(new object[] { item.章节ID, i, desc.ClipList[i] });
                }
            }

        }
        #endregion

        #region 副本列表
        private void OnCSItemOpt(int index, TableItemOpt opt, GameObject item, params object[] ps)
        {
            switch (opt)
            {
                case TableItemOpt.add:
                case TableItemOpt.insert:
                    {
                        if (null == ps || 3 != ps.Length)
                        {
                            return;
                        }
                        int chapID = (int)ps[0];
                        int i = (int)ps[1];
                        int id = (int)ps[2];

                        SingledChapterClipItem sclip = item.GetComponent<SingledChapterClipItem>();
                        // Marks the card selected when its position i in the chapter equals
                        // 选中副本索引. The result of SetData is not checked, and the card is recorded
                        // either way.
                        sclip.SetData(chapID, id, i, i == this.选中副本索引);

                        this.mChapterClipIndexList.Add(index, sclip);
                    }
                    break;
            }
        }

        private void OnSCListOvered(bool changed, ref bool resetScrollPos)
        {
            if (changed)
            {
                foreach (int sindex in this.mChapterClipIndexList.Keys)
                {
                    // Matches the list index against 选中副本索引, then clears the preselection so it
                    // applies only once.
                    if (sindex == this.选中副本索引)
                    {
                        this.副本列表.ScrollToIndex(sindex, false);
                        break;
                    }
                }
                this.选中副本索引 = -1;
            }
        }
        #endregion
    }
}
