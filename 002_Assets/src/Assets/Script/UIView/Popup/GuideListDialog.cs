/*
 * Lists guides from SharedGuideList and closes itself when one is chosen. SetParam records the
 * open dialog in the static Inst and fills 列表 with each guide that has a GuideLuaTable entry.
 * OnItemOpt binds each row's GuideItemView and subscribes to its OnToGuide event, which closes the
 * dialog. OnClose then sets Inst back to null.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Tools;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Item;
using Assets.Script.Shared;
using Assets.Script.Objects.Characters;
using Assets.Script.Text;
using Assets.Script.Network.TcpIP;
using Assets.Script.Network.Messages;
using Scrolling;
using Assets.Script.UIView.Society;

namespace Assets.Script.UIView.Popup
{
    // 引导列表对话框
    public class GuideListDialog : PopupDialogView
    {
        /// <summary>
        /// Refers to the open dialog from SetParam until OnClose, and is null otherwise.
        /// </summary>
        public static GuideListDialog Inst = null;

        public ScrollTableView 列表;

        protected override void SetParam(params object[] ps)
        {
            Inst = this;
            列表.OnItemOpt += OnItemOpt;

            List<GuideType> gl = AutoSingleT<SharedGuideList>.Inst.GuideList;
            int ct = gl.Count;
            GuideLuaTable tb = GuideLuaTable.Inst;
            for (int i = 0; i < ct; ++i)
            {
                GuideLuaTable.ValDesc gt = tb[gl[i]];
                // Guides with no table entry are skipped, so the table can have fewer rows than
                // the guide list.
                if (null == gt)
                    continue;
                列表.AddItem(gl[i], gt);
            }
        }

        private void OnItemOpt(int index, TableItemOpt opt, GameObject item, params object[] ps)
        {
            switch (opt)
            {
                case TableItemOpt.add:
                case TableItemOpt.insert:
                    // The GuideType arrives boxed as an int, so it is unboxed to int before the
                    // enum cast.
                    GuideType gt = (GuideType)(int)ps[0];
                    GuideLuaTable.ValDesc gd = ps[1] as GuideLuaTable.ValDesc;
                    // Every row prefab must carry a GuideItemView, because its result is used
                    // without a null check.
                    GuideItemView gv = item.GetComponent<GuideItemView>();
                    gv.SetData(gt, gd);
                    gv.OnToGuide += OnToGuide;
                    break;
            }
        }

        private void OnToGuide()
        {
            OnClose();
        }

        public override void OnClose()
        {
            base.OnClose();
            // Cleared after base.OnClose so that Inst does not keep pointing at a closed dialog.
            Inst = null;
        }
    }
}
