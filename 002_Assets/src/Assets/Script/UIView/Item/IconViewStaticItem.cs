/*
 * Displays an item known only by its table id and a count, with no bag record behind it. The
 * SetData overloads end in the five-argument one, which stores the id and count, stacks child
 * depths above the parent widget, places the icon and registers it with NGUI2DRootPanel. OnClick
 * lets OnItemGridClick subscribers cancel; otherwise the ItemLuaTable entry's item type picks a
 * detail popup, which gets the id and count in place of an item record.
 */
using UnityEngine;
using Assets.Script.LuaSupport;
using Assets.Script.Tools;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Text;
using Assets.Script.Shared;
using Assets.Script.UIView.Popup;

namespace Assets.Script.UIView.Item
{
    public class IconViewStaticItem : IconViewItemBase
    {
        /// <summary>
        /// Returning false stops OnClick before the popup; with several subscribers only the last
        /// return value counts.
        /// </summary>
        public delegate bool GridEventHandler(IconViewItemBase icon, int id, int count);

        public event GridEventHandler OnItemGridClick;
        /// <summary>
        /// Declared as a plain field, not an event, so callers can assign or replace it directly;
        /// OnClick hands it to the popup as its callback.
        /// </summary>
        public PopupDialogView.ButtonEventHandler OnDialogClose;

        public UISprite 特殊效果;

        private int mItemID;
        /// <summary>
        /// Stored as a byte by SetData, so a count of 256 becomes 0 and 300 becomes 44.
        /// </summary>
        private byte mItemCount;

        /// <summary>
        /// Adds 特殊效果 to the base fade so the effect fades along with the icon.
        /// </summary>
        public override float Alpha
        {
            set
            {
                base.Alpha = value;
                if (null != 特殊效果)
                {
                    特殊效果.alpha = value;
                }
            }
        }
        public bool SetData(int id, int count, bool canTigger)
        {
            return this.SetData(id, count, this.transform.localPosition, canTigger, false);
        }

        public bool SetData(int id, int count, int showIndex, bool canTigger)
        {
            // The index is narrowed to short to fit mShowIndex.
            this.mShowIndex = (short)showIndex;
            return this.SetData(id, count, this.transform.localPosition, canTigger, false);
        }
        public bool SetData(int id, int count, bool canTigger, bool unknowAttr)
        {
            return this.SetData(id, count, this.transform.localPosition, canTigger, unknowAttr);
        }
        /// <summary>
        /// Runs the handlers first. An entry that is missing from ItemLuaTable opens nothing. The
        /// count goes to the popups widened back to int.
        /// </summary>
        public void OnClick()
        {
            bool isContinue = true;
            if (this.OnItemGridClick != null)
            {
                isContinue = this.OnItemGridClick(this, this.mItemID, this.mItemCount);
            }
            if (!isContinue)
            {
                return;
            }
            ItemLuaTable.ValDesc metaData = ItemLuaTable.Inst[this.mItemID];
            if (null != metaData)
            {
                switch (metaData.ItemType)
                {
                    case 物品类型.装备:
                        // BagType.max goes into the bag position because a static icon has no bag.
                        PopupDialogView.Popup(弹框类型.装备物品详情, this.OnDialogClose, new object[] { 操作类型, BagType.max, this.mItemID, (int)this.mItemCount, false });
                        break;
                    case 物品类型.咒文:
                    case 物品类型.宝石:
                        PopupDialogView.Popup(弹框类型.镶嵌物品详情, this.OnDialogClose, new object[] { 操作类型, this.mItemID, (int)this.mItemCount });
                        break;
                    case 物品类型.礼包:
                        PopupDialogView.Popup(弹框类型.礼包物品详情, this.OnDialogClose, new object[] { 操作类型, this.mItemID, (int)this.mItemCount });
                        break;
                    default:
                        PopupDialogView.Popup(弹框类型.物品详情, this.OnDialogClose, new object[] { 操作类型, this.mItemID, (int)this.mItemCount });
                        break;
                }
            }
        }
        /// <summary>
        /// Final overload the others reach. Depth offsets: 特殊效果 at +6 and 物品名 at +11, so a parent
        /// depth of 0 gives this widget 1, 底板 2, 特殊效果 7 and 物品名 12.
        /// </summary>
        public bool SetData(int id, int count, Vector3 pos, bool canTigger, bool unknowAttr)
        {
            this.mItemID = id;
            this.mItemCount = (byte)count;
            this.mCanClick = canTigger;

            Transform trans = this.transform;
            UIWidget parentWidget = trans.parent.GetComponent<UIWidget>();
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
            if (null != this.特殊效果)
            {
                this.特殊效果.depth = this.depth + 6;
                this.特殊效果.CalcRelativeBounds = false;
            }
            if (null != this.物品名)
            {
                this.物品名.depth = this.depth + 11;
            }
            trans.localPosition = pos;

            SingletonMBT<NGUI2DRootPanel>.Inst.AddItemIcon(this);
            return true;
        }
    }
}
