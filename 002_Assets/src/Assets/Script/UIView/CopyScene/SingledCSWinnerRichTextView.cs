/*
 * Rich-text view that renders the custom SCS_GETED_ITEMS tag as a grid of item icons taken from
 * SharedCopyScenesAssetsInfo.Items, with other tags left to the base class. Icons are placed at
 * the current write position, scaled by CalcUnitSize, and moved to a new line when they do not
 * fit. Setting 重置 in Update triggers one reparse.
 */
using System;
using Assets.Script.Shared;
using Assets.Script.UIView.Control;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Popup;
using UnityEngine;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Tools;
using Assets.Script.UIHlp;

namespace Assets.Script.UIView.CopyScene
{
    public class SingledCSWinnerRichTextView : SimpleRichText
    {
        public ScrollViewport 滚动容器;
        public Boolean 重置;

        protected override System.Boolean OnHandleTagBegin(HtmlTagType tag, System.String value)
        {
            switch (tag)
            {
                case HtmlTagType.SCS_GETED_ITEMS: //单人副本得到物品
                    ItemBaseData[] items = AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.Items;
                    if (items != null)
                    {
                        for (int i = 0; i < items.Length; i++)
                        {
                            // Starts a new line before items 5, 10, and so on, so 12 items give
                            // rows of 5, 5 and 2, unless a width wrap adds a break earlier.
                            if (i != 0 && i % 5 == 0)
                            {
                                DoChangeLine();
                            }
                            DoAddItemIcon(items[i]);
                        }
                    }
                    return true;
                default:
                    break;
            }
            return base.OnHandleTagBegin(tag, value);
        }
        private void DoAddItemIcon(ItemBaseData itemData)
        {
            // Items without a table entry, or whose icon cannot be created, are skipped silently.
            var itemAtt = ItemLuaTable.Inst[itemData.id];
            if (itemAtt == null)
                return;
            var icon = SharedUIViewData.AddDynamicItemIcon(itemData, 底板.gameObject);
            if (null == icon)
                return;

            OnUnitAddBefore();
            float canUserdWidth = CalcNowLineCanUsedSpace();
            // Converts the write position, measured from the left edge, into coordinates centred
            // on the view. For example, with write x 0, view width 400 and icon width 80, x
            // becomes -160; y is lowered by half the icon height.
            Vector3 pos = new Vector3(mNowWritePos.x - (视图尺寸.x - icon.width) * 0.5f, mNowWritePos.y - icon.height * 0.5f);
            icon.滚动容器 = this.滚动容器;
            icon.SetData(Assets.Script.Shared.BagType.bag, itemData, pos, true);

            var fsize = CalcUnitSize(new Vector2((float)icon.width, (float)icon.height));
            // If the scaled icon is wider than the space left on this line, it is destroyed and
            // the item is retried on a fresh line.
            if (fsize.x > canUserdWidth)
            {
                NGUITools.Destroy(icon.gameObject);
                DoChangeLine();
                DoAddItemIcon(itemData);
                return;
            }
            icon.width = (int)fsize.x;
            icon.height = (int)fsize.y;

            OnUnitAdded(icon);

        }
        protected override void Update()
        {
            if (重置)
            {
                重置 = false;
                // One-shot: the inspector flag becomes a single reparse request and is cleared at
                // once.
                重新解析 = true;
            }
            base.Update();
        }
    }
}
