/*
 * Shows a scrolling table of item icons built from a parameter array. SetParam attaches OnItemOpt
 * to 列表 and then adds one row for each TwoData pair. OnItemOpt fills each added or inserted row
 * with a static item icon made from that pair. Only a two-element parameter array is handled, and
 * the pairs are read from its second element.
 */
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
    // 得到物品的对话框
    public class GottaItemDialog : PopupDialogView
    {
        public ScrollTableView 列表;

        protected override void SetParam(params object[] ps)
        {
            if (ps.Length == 2)
            {
                // The handler is attached before the rows below are added, so their add
                // notifications reach OnItemOpt.
                列表.OnItemOpt += OnItemOpt;
                TwoData<int, int>[] datas = ps[1] as TwoData<int, int>[];
                for (int i = 0; i < datas.Length; ++i)
                {
                    列表.AddItem(datas[i].First, datas[i].Second);
                }
            }
        }

        private void OnItemOpt(int index, TableItemOpt opt, GameObject item, params object[] ps)
        {
            switch (opt)
            {
                case TableItemOpt.add:
                case TableItemOpt.insert:
                    // ps carries the First and Second values given to AddItem, used here as type
                    // and then id.
                    if (ps.Length == 2)
                    {
                        int type = (int)ps[0];
                        int id = (int)ps[1];
                        // Any IconViewStaticItem already under the row is destroyed first, so the
                        // row ends up with only the new icon.
                        IconViewStaticItem stc = item.GetComponentInChildren<IconViewStaticItem>();
                        if (null != stc)
                            GameObject.Destroy(stc.gameObject);
                        stc = SharedUIViewData.AddStaticItemIcon((int)type, (int)id, item, null, true, 17);
                        stc.SetData(type, id, false); 
                    }
                    break;
            }
        }
    }
}
