/*
 * Configures an item icon from a bag item record, stacks its child sprites' draw depths above the
 * parent widget, gives the 强化等级 sprites a pulsing alpha tween, and registers the icon with the
 * NGUI2DRootPanel singleton. Every SetData overload ends in the five-argument one. The count
 * overloads store a value in mPendingCount, which that final overload moves into mRealCount and
 * then resets to -1, so a count override lasts for a single SetData call. On click,
 * OnItemGridClick subscribers can cancel; otherwise the item's ItemLuaTable entry chooses which
 * detail popup opens, with OnDialogClose passed as the popup callback, and every click path ends
 * with AutoSelect cleared.
 */
using UnityEngine;
using Assets.Script.LuaSupport;
using Assets.Script.Tools;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Text;
using Assets.Script.Shared;
using Assets.Script.UIView;
using Assets.Script.UIView.Chara;

namespace Assets.Script.UIView.Item
{
    public class IconViewDynamicItem : IconViewItemBase
    {
        /// <summary>
        /// Returning false from a handler stops OnClick before any popup opens; with several
        /// subscribers only the last one's return value counts.
        /// </summary>
        public delegate bool GridEventHandler(IconViewItemBase icon, BagType bag, ItemBaseData itemData);

        public event GridEventHandler OnItemGridClick;
        /// <summary>
        /// Handed to PopupDialogView.Popup as the callback for whichever detail popup OnClick
        /// opens.
        /// </summary>
        public event Popup.PopupDialogView.ButtonEventHandler OnDialogClose;

        /// <summary>
        /// These sprites are faded with the rest of the icon, sit at depth +7, and each gets its
        /// own TweenAlpha in SetData.
        /// </summary>
        public UISprite[] 强化等级;
        public UISprite 绑定角标;
        public UISprite 强化蒙版;
        public UISprite 强化特效;
        public UISprite 新物品;

        public BagType Bag
        {
            get { return this.mBagType; }
        }

        public short ItemIndex
        {
            get { return this.mItemData.index; }
        }

        public byte ItemCount
        {
            // Uses the override from a count SetData overload when one was given, otherwise the
            // item's own count; both are cast to byte, so 300 wraps to 44. Needs SetData to have
            // supplied a non-null item.
            get { return mRealCount == -1 ? (byte)this.mItemData.count : (byte)mRealCount; }
        }

        public ItemBaseData ItemData
        {
            get { return this.mItemData; }
        }

        public bool IsNewItem
        {
            get { return mIsNewItem; }
            set { mIsNewItem = value; }
        }

        public override bool AutoSelect
        {
            get { return mAutoSelect; }
            set { mAutoSelect = value; }
        }

        /// <summary>
        /// Applies the base fade first and then the sprites only this subclass owns, so the whole
        /// icon fades as one.
        /// </summary>
        public override float Alpha
        {
            set
            {
                base.Alpha = value;
                if (null != 强化蒙版)
                {
                    强化蒙版.alpha = value;
                }
                if (null != 绑定角标)
                {
                    绑定角标.alpha = value;
                }
                if (强化等级 != null && 强化等级.Length > 0)
                {
                    for (int i = 0; i < 强化等级.Length; i++)
                    {
                        强化等级[i].alpha = value;
                    }
                }
                if (null != 强化特效)
                {
                    强化特效.alpha = value;
                }
            }
        }

        /// <summary>
        /// Stays BagType.max until SetData assigns a bag.
        /// </summary>
        private BagType mBagType = BagType.max;
        private ItemBaseData mItemData;
        private bool mAutoSelect = false;
        private bool mIsNewItem = false;
        /// <summary>
        /// -1 means ItemCount falls back to the item's own count; any other value replaces it.
        /// </summary>
        private int mRealCount = -1;
        /// <summary>
        /// Holds a count from a count overload until the final SetData overload consumes it.
        /// </summary>
        private int mPendingCount = -1;

        /// <summary>
        /// 由于背包、装备栏、商城面板、宗门商店面板 需要使用道具详情面板   -- 注：未发现其他UI需要使用
        /// 拍卖行、邮箱为了避免收发道具时覆盖道具信息缓存，须使用显示下标bool？标识SetData方法第一种情况（未存信息），这种情况下不能使用弹出面板，
        /// SetData方法第一种情况需要弹出面板则再调用另外两种
        /// </summary>
        public bool SetData(BagType bag, short index, ItemBaseData itemData, bool canTigger)
        {
            // Only this overload writes mShowIndex, so the other overloads leave any earlier index
            // in place.
            this.mShowIndex = index;
            return this.SetData(bag, itemData, 物品操作类型.max, this.transform.localPosition, canTigger);
        }

        public bool SetData(BagType bag, ItemBaseData itemData, bool canTigger = true)
        {
            return this.SetData(bag, itemData, 物品操作类型.max, this.transform.localPosition, canTigger);
        }

        public bool SetData(BagType bag, ItemBaseData itemData, int count, bool canTigger)
        {
            // Consumed and reset inside the final SetData overload.
            this.mPendingCount = count;
            return this.SetData(bag, itemData, 物品操作类型.max, this.transform.localPosition, canTigger);
        }

        public bool SetData(BagType bag, ItemBaseData itemData, Vector3 pos, bool canTigger)
        {
            return this.SetData(bag, itemData, 物品操作类型.max, pos, canTigger);
        }
        public bool SetData(BagType bag, ItemBaseData itemData, 物品操作类型 t, bool canTigger = true)
        {
            return this.SetData(bag, itemData, t, this.transform.localPosition, canTigger);
        }

        public bool SetData(BagType bag, ItemBaseData itemData, int count, 物品操作类型 t, bool canTigger)
        {
            this.mPendingCount = count;
            return this.SetData(bag, itemData, t, this.transform.localPosition, canTigger);
        }

        /// <summary>
        /// Final overload that all the others reach.
        /// </summary>
        public bool SetData(BagType bag, ItemBaseData itemData, 物品操作类型 t, Vector3 pos, bool canTigger)
        {
            this.mBagType = bag;
            this.mItemData = itemData;
            // Moving the pending value and resetting it makes the override one-shot: SetData(bag,
            // item, 5, true) gives ItemCount 5, and a later SetData(bag, item) gives mRealCount
            // -1, so ItemCount is the item's count again.
            this.mRealCount = this.mPendingCount;
            this.mPendingCount = -1;
            this.mCanClick = canTigger;
            this.操作类型 = t;
            this.width = this.height = 90;

            Transform trans = this.transform;
            // Requires a parent transform. Without a UIWidget on the parent, this widget keeps its
            // current depth and the offsets below build on it.
            UIWidget parentWidget = trans.parent.GetComponent<UIWidget>();
            if (null != parentWidget)
            {
                // Child depths are fixed offsets from this widget, giving the order 底板, 图标, 蒙版,
                // 强化蒙版, 边框, then 等级不足, 绑定角标, 左上角标 and 数值 together at +6, 强化等级 at +7, 强化特效 at +10
                // and 物品名 at +11. With a parent depth of 20, this widget is 21, 底板 22 and 物品名 32.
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
            if (null != this.强化蒙版)
            {
                this.强化蒙版.depth = this.depth + 4;
            }
            if (null != this.边框)
            {
                this.边框.depth = this.depth + 5;
            }
            if (null != this.等级不足)
            {
                this.等级不足.depth = this.depth + 6;
            }
            if (null != this.绑定角标)
            {
                this.绑定角标.depth = this.depth + 6;
            }
            if (null != this.左上角标)
            {
                this.左上角标.depth = this.depth + 6;
            }
            if (数值 != null && 数值.Length > 0)
            {
                for (int i = 0; i < 数值.Length; i++)
                {
                    数值[i].depth = this.depth + 6;
                }
            }
            if (强化等级 != null && 强化等级.Length > 0)
            {
                for (int i = 0; i < 强化等级.Length; i++)
                {
                    强化等级[i].depth = this.depth + 7;
                }
            }
            if (null != this.强化特效)
            {
                this.强化特效.depth = this.depth + 10;
                this.强化特效.CalcRelativeBounds = false;
            }
            if (null != this.物品名)
            {
                this.物品名.depth = this.depth + 11;
            }
            if (强化等级 != null && 强化等级.Length > 0)
            {
                for (int i = 0; i < 强化等级.Length; i++)
                {
                    // Skipping sprites that already have a TweenAlpha keeps a reused icon from
                    // stacking another tween on each SetData.
                    if (null != 强化等级[i].gameObject.GetComponent<TweenAlpha>()) continue;
                    TweenAlpha tween = 强化等级[i].gameObject.AddComponent<TweenAlpha>();
                    // Ping-pongs alpha between 0 and 1 over 2 seconds; the added keys put 0 at 0.2
                    // and 1 at 0.8 of each pass, so each pass holds near its ends.
                    tween.style = UITweener.Style.PingPong;
                    tween.duration = 2;
                    tween.from = 0;
                    tween.to = 1;
                    tween.animationCurve.AddKey(0.2f, 0);
                    tween.animationCurve.AddKey(0.8f, 1);
                }
            }

            // Position is applied after layout, either the caller's pos or the current position
            // the shorter overloads pass in.
            trans.localPosition = pos;

            // Registration happens on every SetData call, including repeat calls on the same icon.
            SingletonMBT<NGUI2DRootPanel>.Inst.AddItemIcon(this);
            return true;
        }

        /// <summary>
        /// Each exit path clears AutoSelect, whether the click is blocked, cancelled or handled.
        /// </summary>
        public void OnClick()
        {
            if (!mCanClick)
            {
                this.AutoSelect = false;
                return;
            }
            if (null == this.mItemData)
            {
                this.AutoSelect = false;
                return;
            }
            bool isContinue = true;
            if (this.OnItemGridClick != null)
            {
                isContinue = this.OnItemGridClick(this, this.mBagType, this.mItemData);
            }
            if (!isContinue)
            {
                this.AutoSelect = false;
                return;
            }
            // With no table entry for the id, no popup opens.
            ItemLuaTable.ValDesc metaData = ItemLuaTable.Inst[this.mItemData.id];
            if (null != metaData)
            {
                switch (metaData.ItemType)
                {
                    case 物品类型.装备:
                        // When the character view exists and its 查看其他玩家 flag is set, the 装备物品详情
                        // popup gets 物品操作类型.max in place of this icon's 操作类型. Otherwise that view
                        // gets 角色装备详情. Without the view, 装备物品详情 is used with 操作类型.
                        CharacterAttributeView characterView = UISingleViewFadePanel<CharacterAttributeView>.Inst;
                        if (null != characterView)
                        {
                            if (characterView.查看其他玩家)
                            {
                                Popup.PopupDialogView.Popup(Popup.弹框类型.装备物品详情, this.OnDialogClose, new object[] { 物品操作类型.max, this.mBagType, this.mItemData, false });
                            }
                            else
                            {
                                Popup.PopupDialogView.Popup(Popup.弹框类型.角色装备详情, this.OnDialogClose, new object[] { 操作类型, this.mBagType, this.mItemData, false });
                            }
                        }
                        else
                        {
                            Popup.PopupDialogView.Popup(Popup.弹框类型.装备物品详情, this.OnDialogClose, new object[] { 操作类型, this.mBagType, this.mItemData, false });
                        }
                        break;
                    // 咒文 and 宝石 share the inlay popup, which gets only the operation type and the
                    // item, not the bag.
                    case 物品类型.咒文:
                    case 物品类型.宝石:
                        Popup.PopupDialogView.Popup(Popup.弹框类型.镶嵌物品详情, this.OnDialogClose, new object[] { 操作类型, this.mItemData });
                        break;
                    case 物品类型.礼包:
                        Popup.PopupDialogView.Popup(Popup.弹框类型.礼包物品详情, this.OnDialogClose, new object[] { 操作类型, this.mItemData });
                        break;
                    default:
                        Popup.PopupDialogView.Popup(Popup.弹框类型.物品详情, this.OnDialogClose, new object[] { 操作类型, this.mItemData });
                        break;
                }
            }
            this.AutoSelect = false;
        }
    }
}
