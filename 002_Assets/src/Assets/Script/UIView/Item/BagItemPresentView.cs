/*
 * Shows the details of one bag item in a singleton fade panel and drives the sell, use, dismantle,
 * view and chat-share actions on it. The selected bag and slot live in two static fields:
 * UpdateItem sets them, OnClose resets them to sentinels, and each action handler re-reads the
 * item from the shared item bag through them instead of caching it. OnRefushUI only raises a flag.
 * UpdateBefore consumes that flag, fades the panel out when the slot holds no item, and otherwise
 * rebuilds the panel through UpdateItem. Use, dismantle and sell either act at once or open a
 * popup whose callback sends the network request.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Assertions;

namespace Assets.Script.UIView.Item
{
    using System;
    using Assets.Script.LuaSupport.LuaDataTable;
    using Assets.Script.Network.Messages;
    using Assets.Script.Network.TcpIP;
    using Assets.Script.Objects;
    using Assets.Script.Objects.Characters;
    using Assets.Script.Shared;
    using Assets.Script.Text;
    using Assets.Script.Tools;
    using Assets.Script.UIHlp;
    using Assets.Script.UIView;
    using UnityEngine;
    using Assets.Script.UIView.Chat;
    using Assets.Script.LuaSupport;
    using Assets.Script.UIView.Popup;
    using Assets.Script.UIView.Control;

    public class BagItemPresentView : UISingleViewFadePanel<BagItemPresentView>
    {
        /// <summary>
        /// Which bag the shown item came from; BagType.max means no item is selected. Being static,
        /// it is shared by every instance and readable without one.
        /// </summary>
        public static BagType 背包 = BagType.max;
        /// <summary>
        /// Slot of the shown item, read as a short bag index or cast to an equipment slot depending
        /// on 背包; -1 means no slot.
        /// </summary>
        public static int 物品背包索引 = -1;

        public GameObject 物品图标;
        public UILabel 售价;
        public GameObject 售价单位;
        public GameObject 物品标题;
        public GameObject 装备标题;
        public SimpleRichText 物品介绍;
        public UIButton 出售按钮;
        public UIButton 使用按钮;
        public UIButton 分享按钮;
        public UILabel 物品绑定类型;
        public UILabel 装备绑定类型;

        public Transform 指引箭头;

        public GameObject 使用按钮标题;
        public GameObject 分解按钮标题;

        /// <summary>
        /// Set by OnRefushUI and cleared by UpdateBefore after a rebuild, so several refresh
        /// requests before the next UpdateBefore collapse into one rebuild.
        /// </summary>
        private bool mUpdateItemBag = false;
        /// <summary>
        /// Item type taken from the table row in UpdateItem; OnViewItem uses it to choose the
        /// detail popup.
        /// </summary>
        private 物品类型 mViewItemType = 物品类型.max;
        /// <summary>
        /// Maps each attribute enum value to its label; every UpdateItem rebuilds it for either the
        /// equipment or the plain item attribute set.
        /// </summary>
        private Dictionary<Enum, UILabel> mDictAttributes = new Dictionary<Enum, UILabel>();

        #region override methods

        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }

            // The guide arrow's widgets are made non-static so NGUI keeps updating them when the
            // arrow is moved under the use button, and its panel is forced fully opaque.
            UIPanel panel = 指引箭头.GetComponent<UIPanel>();

            if (null != panel)
            {
                panel.widgetsAreStatic = false;
                panel.alpha = 1;
            }

            // The arrow stays hidden until DoGuideWaitInited places it.
            指引箭头.gameObject.SetActive(false);

            分享按钮.isEnabled = false;    //暂时隐藏分享按钮。
            // This only schedules the first rebuild; the content is filled in later by
            // UpdateBefore.
            OnRefushUI();

            return true;
        }

        public override bool OnRefushUI(params object[] ps)
        {
            // Defers the work to UpdateBefore, which rebuilds from the current static bag and
            // slot.
            mUpdateItemBag = true;
            return true;
        }
        //父级界面传来需要显示 物品索引
        public bool UpdateItem(int index, BagType bt)
        {
            // assign global value
            背包 = bt;
            物品背包索引 = index;
            // Both statics are already set here, so the action handlers and later refreshes target
            // this slot even when the method returns false below; the lookup uses the short bag
            // index whatever bt is.
            ItemBaseData itemData = AutoSingleT<SharedItemBag>.Inst[(short)index];
            if (itemData == null) return false;
            var valDesc = ItemLuaTable.Inst[itemData.id];
            if (valDesc == null) return false;

            // On equipment the use button shows the dismantle caption; other items show the use
            // caption and report the slot to the bag through OnViewdNewItem.
            if (itemData.ItemType == 物品类型.装备)
            {
                使用按钮标题.SetActive(false);
                分解按钮标题.SetActive(true);
            }
            else
            {
                分解按钮标题.SetActive(false);
                使用按钮标题.SetActive(true);
                AutoSingleT<SharedItemBag>.Inst.OnViewdNewItem((short)物品背包索引);
            }

            // Binding hints appear only for items that are not bound yet but bind when equipped or
            // used.
            if (!itemData.binded && itemData.bindType == 绑定类型.装备或使用绑定)
            {
                装备绑定类型.gameObject.SetActive(true);
                物品绑定类型.gameObject.SetActive(true);
            }
            else
            {
                装备绑定类型.gameObject.SetActive(false);
                物品绑定类型.gameObject.SetActive(false);
            }

            mViewItemType = valDesc.ItemType;
            //  add item icon
            IconViewDynamicItem icon = 物品图标.GetComponentInChildren<IconViewDynamicItem>();
            // The previous icon is destroyed before a new one is added, so repeated rebuilds don't
            // stack icons under the holder.
            if (null != icon)
                GameObject.Destroy(icon.gameObject);

            icon = SharedUIViewData.AddDynamicItemIcon(itemData, 物品图标);
            icon.SetData(BagType.bag, itemData, true);
            // if this item can not selled
            if (!AutoSingleT<SharedItemBag>.Inst.CanSelled((short)index))
            {
                // Unsellable items hide the whole price row by deactivating the label's parent,
                // and the sell button is disabled.
                售价.transform.parent.gameObject.SetActive(false);
                出售按钮.isEnabled = false;
            }
            else
            {
                // sell price
                售价.text = valDesc.SellPrice.ToString();
                售价单位.SetActive(true);
                出售按钮.isEnabled = true;

                售价.transform.parent.gameObject.SetActive(true);
            }
            // if it can be used
            if (itemData.ItemType == 物品类型.装备)
            {
                // For equipment this button dismantles, so it is always enabled; for other items
                // the bag decides whether the slot is usable.
                使用按钮.isEnabled = true;
            }
            else
            {
                使用按钮.isEnabled = AutoSingleT<SharedItemBag>.Inst.CanUsed((short)index);
            }

            // This branch follows the table row's type, while the button captions above followed
            // the bag item's own type.
            if (mViewItemType == 物品类型.装备)
            {
                物品标题.gameObject.SetActive(false);
                装备标题.gameObject.SetActive(true);

                EquipItemData equipData = itemData as EquipItemData;
                // If the row says equipment but the bag item is not EquipItemData, the rebuild
                // stops here after the buttons and icon were already updated.
                if (equipData == null) return false;
                PrefixLuaTable.ValDesc preDesc = PrefixLuaTable.Inst[equipData.PreID];
                PrefixLuaTable.ValDesc sufDesc = PrefixLuaTable.Inst[equipData.SufID];
                List<Enum> t_item = new List<Enum>();
                // Collects each equipment attribute from 前后缀名 up to but excluding max;
                // GenEnumDictValues resolves a label for each one under this panel.
                for (装备物品属性类型 t = 装备物品属性类型.前后缀名; t < 装备物品属性类型.max; ++t)
                {
                    t_item.Add(t);
                }

                mDictAttributes = SharedUIViewData.GenEnumDictValues<UILabel>(gameObject, t_item
                    , out mDictAttributes);

                UILabel nameLabel = null, lvLabel = null;
                // Prefix and suffix names are wrapped in quality colour tags, each followed by a
                // white connector string; with neither present, the affix label gets an empty
                // string.
                string preStr = string.Empty;
                if (preDesc != null)
                {
                    preStr += string.Format("[{0}]{1}[ffffff]{2}", preDesc.QualityColorHTTPStr, preDesc.Name, SharedShowStrings.之);
                }
                if (sufDesc != null)
                {
                    preStr += string.Format("[{0}]{1}[ffffff]{2}", sufDesc.QualityColorHTTPStr, sufDesc.Name, SharedShowStrings.的);
                }

                SharedUIViewData.UpdateAttributeLabel(装备物品属性类型.前后缀名, preStr, ref mDictAttributes);
                string nameStr = string.Empty;
                // An enhanced item appends its level in that level's colour: at Lv 3 the text is
                // the quality-coloured name, a space, then +3 in the level colour. At Lv 0 only
                // the name is shown.
                if (equipData.Lv > 0)
                {
                    nameStr += string.Format("[{0}]{1} [{2}]+{3}", valDesc.QualityColorHTTPStr
                        , valDesc.Name, EquipLuaTable.GetStLvColorStr(equipData.Lv), equipData.Lv);
                }
                else
                {
                    nameStr += string.Format("[{0}]{1}", valDesc.QualityColorHTTPStr, valDesc.Name);
                }
                SharedUIViewData.UpdateAttributeLabel(装备物品属性类型.装备名, nameStr, ref mDictAttributes);

                // Items that every job can use show the shared 全部 string instead of the job enum's
                // name.
                if (valDesc.LimitJob == 职业类型.所有)
                {
                    nameLabel = SharedUIViewData.UpdateAttributeLabel(装备物品属性类型.角色名,
                        SharedShowStrings.全部.ToString(), ref mDictAttributes);
                }
                else
                {
                    nameLabel = SharedUIViewData.UpdateAttributeLabel(装备物品属性类型.角色名,
                        valDesc.LimitJob.ToString(), ref mDictAttributes);
                }

                SharedUIViewData.UpdateAttributeLabel(装备物品属性类型.装备等级,
                    equipData.Strong, ref mDictAttributes);

                SharedUIViewData.UpdateAttributeLabel(装备物品属性类型.穿戴部位,
                    valDesc.EquipType, ref mDictAttributes);

                lvLabel = SharedUIViewData.UpdateAttributeLabel(
                    装备物品属性类型.穿戴等级, valDesc.LimitLV, ref mDictAttributes);

                if (null != nameLabel)
                {
                    // The job label takes the can't-equip colour only when the item is
                    // job-restricted and the player's job differs; otherwise it is reset to white,
                    // so a previous item's colour does not carry over.
                    if (LocalPlayer.Inst.Job != (int)valDesc.LimitJob
                        && valDesc.LimitJob != 职业类型.所有)
                    {
                        nameLabel.color = EquipLuaTable.CanNotEquipWithJobColor;
                    }
                    else
                    {
                        nameLabel.color = Color.white;
                    }
                }

                if (null != lvLabel)
                {
                    // For example, a level 20 player viewing an item with LimitLV 30 sees the
                    // level label in the can't-equip colour; at level 30 or above it is white.
                    if (LocalPlayer.Inst.Lvl < valDesc.LimitLV)
                    {
                        lvLabel.color = EquipLuaTable.CanNotEquipWithLvColor;
                    }
                    else
                    {
                        lvLabel.color = Color.white;
                    }
                }
            }
            else
            {
                物品标题.gameObject.SetActive(true);
                装备标题.gameObject.SetActive(false);

                List<Enum> t_item = new List<Enum>();
                // Labels are resolved for every plain item attribute from 物品名 up to max, but only
                // the name and count are filled in below.
                for (物品属性类型 t = 物品属性类型.物品名; t < 物品属性类型.max; ++t)
                {
                    t_item.Add(t);
                }

                mDictAttributes = SharedUIViewData.GenEnumDictValues<UILabel>(gameObject, t_item
                    , out mDictAttributes);

                UILabel nameLabel = SharedUIViewData.UpdateAttributeLabel(物品属性类型.物品名,
                    valDesc.Name, ref mDictAttributes);
                SharedUIViewData.UpdateAttributeLabel(物品属性类型.物品数量,
                    itemData.count, ref mDictAttributes);

                if (null != nameLabel)
                {
                    // Plain items colour the name label directly with the quality colour instead
                    // of using embedded colour tags.
                    nameLabel.color = valDesc.QualityColor;
                }
            }

            if (null != 物品介绍)
            {
                // The description is followed by a line break and a size-24 font tag, which the
                // rich-text control parses.
                string curStr = valDesc.Desc;
                curStr += "<br>";
                curStr += "<font size=\"24\">";
                物品介绍.SetText(curStr);
            }

            return true;
        }

        //物品分解指引按钮按下处理。
        public void OnPointToUseBtn()
        {
            // The coroutine is started by name, so only a by-name stop can end it.
            StartCoroutine("DoGuideWaitInited");
        }

        IEnumerator DoGuideWaitInited()
        {
            // Polls once per frame until both inherited flags, mInited and mReadyShowing, are
            // true.
            while (!mInited || !mReadyShowing)
            {
                yield return 0;
            }

            //父节点是使用按钮。
            指引箭头.parent = 使用按钮.transform;
            // Assigning parent keeps the arrow's world transform, so local position and scale are
            // reset afterwards: the arrow sits 60 units right of the button's centre at unit
            // scale.
            指引箭头.localPosition = new Vector3(60, 0, 0);
            指引箭头.localScale = Vector3.one;
            指引箭头.gameObject.SetActive(true);
        }

        #endregion

        #region event handlers

        private void OnSendToChat()
        {
            // 根据背包index发送到聊天页面
            switch (背包)
            {
                // The equipment bag reads the same static slot cast to an equipment slot instead
                // of a bag index; any other bag type sends nothing but still closes both views.
                case BagType.bag:
                    var itemData = AutoSingleT<SharedItemBag>.Inst[(short)物品背包索引];
                    ChatMainView.OnSendItem(BagType.bag, itemData, this,
                        UISingleViewFadePanel<CharacterBagView>.Inst);
                    break;
                case BagType.equip:
                    var equipData = AutoSingleT<SharedItemBag>.Inst[(装备物品类型)物品背包索引];
                    ChatMainView.OnSendItem(BagType.equip, equipData, this,
                        UISingleViewFadePanel<CharacterBagView>.Inst);
                    break;
                default:
                    break;
            }

            // close current view
            OnGoTo();
            UISingleViewFadePanel<CharacterBagView>.Inst.OnGoTo();
        }

        private void OnSharedToWB()
        {
        }

        private void OnSellItem()
        {
            // Re-reads the item at the static slot. A missing item returns silently, but a missing
            // table row shows an error popup.
            var itemData = AutoSingleT<SharedItemBag>.Inst[(short)物品背包索引];
            if (itemData == null) return ;

            var valDesc = ItemLuaTable.Inst[itemData.id];
            if (valDesc == null)
            {
                UIView.Popup.PopupDialogView.Popup(弹框类型.错误提示, new object[]
                    {SharedShowStrings.错误.ToString(),
                                                    SharedShowStrings.物品数据错误.ToString()});
                return ;
            }
            // Sellable rows open the sale popup priced in 铜钱 at the table's sell price; other rows
            // get an error popup saying the item can't be sold.
            if (valDesc.CanSelled)
            {
                UIView.Popup.PopupDialogView.Popup(弹框类型.买卖物品,
                    物品买卖类型.背包卖出, itemData, 货币类型.铜钱, valDesc.SellPrice);
            }
            else
            {
                UIView.Popup.PopupDialogView.Popup(弹框类型.错误提示, new object[]
                    {SharedShowStrings.错误.ToString(), SharedShowStrings.该物品不可出售.ToString()});
            }
        }

        private void OnUseItem()
        {
            var itemData = AutoSingleT<SharedItemBag>.Inst[(short)物品背包索引];

            if (itemData == null)
                return;

            if (itemData.ItemType == 物品类型.装备)
            {
                EquipItemData equipItemData = itemData as EquipItemData;
                // Equipment with socketed gems or spells, or with quality value 4 or above, needs
                // confirmation, and the gem warning wins when both apply. Quality 4 without gems
                // shows the quality warning; quality 2 without gems dismantles at once.
                bool hadGem = equipItemData.slotAttrs.Count > 0;
                var valDesc = ItemLuaTable.Inst[itemData.id];
                bool highQuality = (valDesc != null && valDesc.QualityValue >= 4);
                //判断是否为紫装，确认框提示
                if (hadGem || highQuality)
                {
                    if (hadGem)

                        UIView.Popup.PopupDialogView.Popup(弹框类型.确认提示,
                        new PopupDialogView.ButtonEventHandler(OnRealResolveItem),
                        new object[] { SharedShowStrings.装备分解.ToString(),
                                            SharedShowStrings.该装备已镶嵌了宝石或咒文.ToString()+"，"
                                            +SharedShowStrings.分解后则宝石或咒文也随之消失.ToString()+"，"
                                            +SharedShowStrings.确定分解吗.ToString()+"？"});
                    else
                        UIView.Popup.PopupDialogView.Popup(弹框类型.确认提示,
                        new PopupDialogView.ButtonEventHandler(OnRealResolveItem),
                        new object[] { SharedShowStrings.装备分解.ToString(),
                                            SharedShowStrings.该装备为紫色及其以上品质.ToString()+"，"
                                            +SharedShowStrings.确定分解吗.ToString()+"？"});
                }
                else
                {
                    // Without a warning, the confirm handler is called directly with the confirm
                    // button, the same path an accepted popup takes.
                    OnRealResolveItem(弹框按钮.确认, null);
                }
            }
            else
            {

                //（进出副本地图：对使用物品有影响）
                if (ItemLuaTable.mAddBuffList.ContainsKey(itemData.id))
                {
                    //获取该物品所属的BUFF ID
                    int m_BuffID = ItemLuaTable.mAddBuffList[itemData.id].Bgein;
                    if (LocalPlayer.Inst.HasSameBuff(m_BuffID))
                    {
                        //此处提示保留对话框
                        UIView.Popup.PopupDialogView.Popup(弹框类型.确认提示,
                        new PopupDialogView.ButtonEventHandler(OnRealUseItem),
                        new object[] { SharedShowStrings.替换状态.ToString(),
                                            SharedShowStrings.使用该物品会替换已有的同名状态.ToString()+"，"
                                            +SharedShowStrings.确定替换.ToString()+"？"});
                        return;
                    }
                }


                OnRealUseItem(弹框按钮.确认, null);
            }
        }

        /// <summary>
        /// Static form of the dismantle flow with the same gem and quality checks. The index is
        /// captured by the lambdas, the guide arrow is left untouched, and non-equipment items are
        /// ignored.
        /// </summary>
        public static void OnResolveItem(short index)
        {
            var itemData = AutoSingleT<SharedItemBag>.Inst[(index)];
            if (itemData == null)
                return;
            if (itemData.ItemType == 物品类型.装备)
            {
                EquipItemData equipItemData = itemData as EquipItemData;
                bool hadGem = equipItemData.slotAttrs.Count > 0;
                var valDesc = ItemLuaTable.Inst[itemData.id];
                bool highQuality = (valDesc != null && valDesc.QualityValue >= 4);
                //判断是否为紫装，确认框提示
                if (hadGem || highQuality)
                {
                    if (hadGem)
                        UIView.Popup.PopupDialogView.Popup(弹框类型.确认提示,
                        new PopupDialogView.ButtonEventHandler((t, ps) =>
                        {
                            if (t == 弹框按钮.确认)
                            {
                                AutoSingleT<TcpIPNetwork>.Inst.SendMessage
                                    (C2S_Msg_NoLock<C2S_EquipResolve>.Create((int)index));
                            }
                            // The handler returns true after either button; only confirm sends the
                            // request.
                            return true;
                        }),
                        new object[] { SharedShowStrings.装备分解.ToString(),
                                            SharedShowStrings.该装备已镶嵌了宝石或咒文.ToString()+"，"
                                            +SharedShowStrings.分解后则宝石或咒文也随之消失.ToString()+"，"
                                            +SharedShowStrings.确定分解吗.ToString()+"？"});
                    else
                        UIView.Popup.PopupDialogView.Popup(弹框类型.确认提示,
                        new PopupDialogView.ButtonEventHandler((t, ps) =>
                        {
                            if (t == 弹框按钮.确认)
                            {
                                AutoSingleT<TcpIPNetwork>.Inst.SendMessage
                                    (C2S_Msg_NoLock<C2S_EquipResolve>.Create((int)index));
                            }
                            return true;
                        }),
                        new object[] { SharedShowStrings.装备分解.ToString(),
                                            SharedShowStrings.该装备为紫色及其以上品质.ToString()+"，"
                                            +SharedShowStrings.确定分解吗.ToString()+"？"});
                }
                else
                {
                    AutoSingleT<TcpIPNetwork>
                        .Inst.SendMessage(C2S_Msg_NoLock<C2S_EquipResolve>
                        .Create(((int)index)));
                }
            }
        }

        /// <summary>
        /// Popup callback for dismantling. Only the confirm button hides the guide arrow and sends
        /// the request for the current static slot; any button returns true.
        /// </summary>
        private bool OnRealResolveItem(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认)
            {
                指引箭头.gameObject.SetActive(false);
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_EquipResolve>.Create(物品背包索引));
            }

            return true;
        }

        /// <summary>
        /// Same pattern as the dismantle callback, but it sends C2S_UseItem for the current slot.
        /// </summary>
        private bool OnRealUseItem(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认)
            {
                指引箭头.gameObject.SetActive(false);
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_UseItem>.Create(物品背包索引));
            }

            return true;
        }

        private void OnViewItem()
        {
            var item = AutoSingleT<SharedItemBag>.Inst[(short)物品背包索引];

            if (item == null)
                return;

            // Chooses the detail popup from the type cached by UpdateItem. Gems and spells share
            // one popup, and any unlisted type falls through to the generic one.
            switch (mViewItemType)
            {
                case 物品类型.装备:
                    // Equipment details also get the operation type, the source bag and false as
                    // arguments.
                    UIView.Popup.PopupDialogView.Popup(弹框类型.装备物品详情,
                        物品操作类型.装备,
                        背包,
                        item,
                        false);
                    break;
                case 物品类型.咒文:
                case 物品类型.宝石:
                    UIView.Popup.PopupDialogView.Popup(弹框类型.镶嵌物品详情, item);
                    break;
                case 物品类型.礼包:
                    UIView.Popup.PopupDialogView.Popup(弹框类型.礼包物品详情, item);
                    break;
                default:
                    UIView.Popup.PopupDialogView.Popup(弹框类型.物品详情, item);
                    break;
            }

            // After the popup opens, the slot is reported as viewed, whatever the item type.
            AutoSingleT<SharedItemBag>.Inst.OnViewdNewItem((short)物品背包索引);
        }

        #endregion

        #region extern methods

        protected override void UpdateBefore()
        {
            // Runs the deferred rebuild. If neither the bag index nor the equipment slot holds an
            // item, the panel fades out and the flag stays set.
            if (mUpdateItemBag)
            {
                var itemData = AutoSingleT<SharedItemBag>.Inst[(short)物品背包索引];
                if (itemData == null)
                {
                    var equipData = AutoSingleT<SharedItemBag>.Inst[(装备物品类型)物品背包索引];
                    if (equipData == null)
                    {
                        FadeOut();
                        return ;
                    }
                }

                // When only the equipment-slot lookup finds something, UpdateItem still runs and
                // returns false at its own bag-index lookup.
                UpdateItem(物品背包索引, 背包);
                mUpdateItemBag = false;
            }
        }

        public override void OnClose()
        {
            base.OnClose();
            // Resets the statics to their sentinels, so later refreshes and static readers see no
            // selection.
            背包 = BagType.max;
            物品背包索引 = -1;
        }

        #endregion
    }
}
