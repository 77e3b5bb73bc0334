/*
 * Shows an icon for an equipment part (装备物品类型) rather than for a concrete item. The SetData
 * overloads end in the four-argument one, which records the part, operation type and click flag,
 * stacks child depths above the parent widget, places the icon and registers it with
 * NGUI2DRootPanel. OnViewItem opens the 未知装备详情 popup for the stored part and then tells
 * OnItemGridClick subscribers which part was viewed.
 */
using UnityEngine;
using Assets.Script.LuaSupport;
using Assets.Script.Tools;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Text;

namespace Assets.Script.UIView.Item
{
    public class IconViewGambleEquip : IconViewItemBase
    {
        public delegate void GridEventHandler(装备物品类型 part);

        public event GridEventHandler OnItemGridClick;
        public event Popup.PopupDialogView.ButtonEventHandler OnDialogClose;

        /// <summary>
        /// Stays 装备物品类型.max until SetData assigns a part; OnViewItem passes it to the popup and the
        /// handlers.
        /// </summary>
        public 装备物品类型 装备部位 = 装备物品类型.max;
        public bool SetData(装备物品类型 part, bool canTigger)
        {
            return SetData(part, this.transform.localPosition, canTigger);
        }
        public bool SetData(装备物品类型 part, Vector3 pos, bool canTigger)
        {
            return SetData(part, 物品操作类型.max, pos, canTigger);
        }

        public bool SetData(装备物品类型 part, 物品操作类型 t, Vector3 pos, bool canTigger)
        {
            this.装备部位 = part;
            this.操作类型 = t;
            this.mCanClick = canTigger;

            // Uses smaller offsets than the dynamic icon because it has no 强化 sprites, but 物品名
            // stays at +11. A parent depth of 10 gives this widget 11, 边框 15 and 物品名 22.
            UIWidget parentWidget = this.transform.parent.GetComponent<UIWidget>();
            if (null != parentWidget)
            {
                this.depth = parentWidget.depth + 1;
            }
            if (null != this.底板)
            {
                this.底板.depth = this.depth + 1;
            }
            if (null != this.图标)
            {
                this.图标.depth = this.depth + 2;
            }
            if (null != this.蒙版)
            {
                this.蒙版.depth = this.depth + 3;
            }
            if (null != this.边框)
            {
                this.边框.depth = this.depth + 4;
            }
            if (null != this.等级不足)
            {
                this.等级不足.depth = this.depth + 5;
            }
            if (null != this.左上角标)
            {
                this.左上角标.depth = this.depth + 5;
            }
            if (数值 != null && 数值.Length > 0)
            {
                for (int i = 0; i < 数值.Length; i++)
                {
                    数值[i].depth = this.depth + 5;
                }
            }
            if (null != this.物品名)
            {
                this.物品名.depth = this.depth + 11;
            }

            this.transform.localPosition = pos;

            SingletonMBT<NGUI2DRootPanel>.Inst.AddItemIcon(this);
            return true;
        }
        /// <summary>
        /// The popup opens before subscribers are told, and the handlers return nothing, so they
        /// cannot cancel it.
        /// </summary>
        void OnViewItem()
        {
            Popup.PopupDialogView.Popup(Popup.弹框类型.未知装备详情, this.OnDialogClose, new object[]{装备部位});
            if (OnItemGridClick != null)
            {
                OnItemGridClick(装备部位);
            }
        }
    }
}
