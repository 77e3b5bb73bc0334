/*
 * Drives a panel where the player picks a piece of equipment from the bag or from what is worn,
 * sees its slots, and inlays or removes gems and 咒文 in those slots. Clicks on bag items arrive in
 * OnItemSelected, which opens a detail popup whose confirm callback either loads the equipment
 * through OnUpdateEquip or starts an inlay request. OnUpdateEquip records the selection as a bag
 * type and an index, then starts the DoUpdateEquip coroutine, which rebuilds the icon, slot views,
 * lock buttons and labels over several frames. Inlay and removal requests go to the server as
 * lock-screen messages. When the item bag changes, OnRefushUI only sets a flag, and UpdateBefore
 * then reloads the selected equipment or clears the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using Assets.Script.Shared;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Text;
using Assets.Script.UIView.Popup;
using Assets.Script.Network.TcpIP;
using Assets.Script.Tools;
using Assets.Script.Network.Messages;
using Assets.Script.UIView.Template;
using Assets.Script.UIHlp;
using Assets.Script.Logic.Models;

namespace Assets.Script.UIView.Item
{
    public class EquipInlayView : UISingleViewFadePanel<EquipInlayView>
    {
        /// <summary>
        /// Bag grid created under 背包面板 in InitView. It may be null, so each use checks it first.
        /// </summary>
        private ItemGridsViewPanel mItemBag;

        public GameObject 背包面板;
        public GameObject 装备格, 锁定槽;
        public GameObject[] 装备槽;
        public EquipInlayRichTextView 镶嵌属性;
        public UILabel 前后缀名;
        public UILabel 装备名;
        public UILabel 强化等级;

        /// <summary>
        /// Equipment currently loaded into the panel. It is null until OnUpdateEquip finds an
        /// equipment item, and null again after DoClear.
        /// </summary>
        public EquipItemData PutonEquip { get { return mPutonEquip; } }

        private EquipItemData mPutonEquip;

        /// <summary>
        /// Set by OnRefushUI and consumed once in UpdateBefore, so several bag updates before the
        /// next UpdateBefore cause a single rebuild.
        /// </summary>
        private bool mUpdateBag;

        /// <summary>
        /// Container of the selected equipment. BagType.max together with an index of -1 means
        /// nothing is selected.
        /// </summary>
        private BagType mSelectedEquipBagType = BagType.max;

        /// <summary>
        /// For the bag container this is a bag slot index read as a short. For the equip container
        /// it is cast to 装备物品类型.
        /// </summary>
        private int mSelectedEquipIndex = -1;

        /// <summary>
        /// Bag index of the gem or 咒文 chosen for inlay. OnItemSelected sets it only when the
        /// material passes its checks, and OnReadyInlay sends it to the server.
        /// </summary>
        private int mSelectedMaterialIndex = -1;

        /// <summary>
        /// True only for a non-negative index in the bag or equip container; the BagType.max left
        /// by DoClear makes it false.
        /// </summary>
        public bool HasEquip
        {
            get
            {
                return mSelectedEquipIndex >= 0 && (BagType.equip == mSelectedEquipBagType || BagType.bag == mSelectedEquipBagType);
            }
        }

        /// <summary>
        /// Creates the bag grid, hooks its selection event, shows it in inlay mode and subscribes
        /// to bag updates. DestroyImpl removes that subscription.
        /// </summary>
        protected override bool InitView()
        {
            if (!base.InitView()) return false;

            mItemBag = SharedUIViewData.AddItemGridPanel(背包面板);
            if (null != mItemBag)
            {
                mItemBag.OnItemGridSelected += OnItemSelected;
                mItemBag.transform.localPosition = UnityEngine.Vector3.zero;
                mItemBag.UpdateBag(背包显示场合.装备镶嵌界面);

                // The Contains check keeps the grid's root panel from being added to 忽略淡入关联面板
                // twice.
                if (!忽略淡入关联面板.Contains(mItemBag.RootPanel))
                {
                    忽略淡入关联面板.Add(mItemBag.RootPanel);
                }
            }

            装备名.text = string.Empty;
            强化等级.text = string.Empty;
            前后缀名.text = string.Empty;

            if (null != InSceneLogicModel.Inst)
            {
                InSceneLogicModel.Inst.OnUpdateItemBag += OnRefushUI;
            }

            return true;
        }

        /// <summary>
        /// Marks the bag grid as ready only once fading in has finished.
        /// </summary>
        protected override void OnFadeOvered(bool fadeIn)
        {
            base.OnFadeOvered(fadeIn);

            if (fadeIn && null != mItemBag)
            {
                mItemBag.Already = true;
            }
        }

        public override bool OnRefushUI(params object[] ps)
        {
            mUpdateBag = true;
            return true;
        }

        /// <summary>
        /// Routes a bag click by item type. For equipment, clicking the piece already shown offers
        /// 取下, a different piece offers 替换, and with nothing selected the popup offers 选中. Always
        /// returns false.
        /// </summary>
        private bool OnItemSelected(BagType bag, ItemBaseData itemData)
        {
            if (itemData.ItemType == 物品类型.装备)
            {
                if (HasEquip)
                {
                    // The same container and the same index as the loaded equipment means the
                    // click is on the piece already shown.
                    if (mSelectedEquipBagType == bag && mSelectedEquipIndex == itemData.index)
                    {
                        PopupDialogView.Popup(弹框类型.装备物品详情, OnGetOutEquip, new object[] { 物品操作类型.取下, bag, itemData, false });
                    }
                    else
                    {
                        PopupDialogView.Popup(弹框类型.装备物品详情, OnReplaceEquip, new object[] { 物品操作类型.替换, bag, itemData, false });
                    }
                }
                else
                {
                    PopupDialogView.Popup(弹框类型.装备物品详情, OnPutEquip, new object[] { 物品操作类型.选中, bag, itemData, false });
                }
            }
            else
            {
                if (null != mPutonEquip)
                {
                    // While equipment is loaded, item types other than 宝石 and 咒文 get no popup at
                    // all.
                    if (itemData.ItemType == 物品类型.宝石 || itemData.ItemType == 物品类型.咒文)
                    {
                        ItemLuaTable.ValDesc itemInfo = ItemLuaTable.Inst[itemData.id];
                        int needCoin = 0;
                        InlayItemLuaTable.ValDesc inlayInfo = InlayItemLuaTable.Inst[itemData.id];
                        // With no inlay table entry, the coin cost stays at 0.
                        if (null != inlayInfo) needCoin = inlayInfo.InlayNeedCoins;
                        // A 咒文 with PaterType 0, or a material whose LimitLV exceeds the
                        // equipment's Strong value, gets a popup with 物品操作类型.max and no callback,
                        // so it can only be viewed. For example, LimitLV 5 on equipment with
                        // Strong 3 takes this branch.
                        if ((itemData.ItemType == 物品类型.咒文 && itemInfo.PaterType == 0) || itemInfo.LimitLV > mPutonEquip.Strong)
                        {
                            PopupDialogView.Popup(弹框类型.镶嵌物品详情, new object[] { 物品操作类型.max, itemData, (byte)0, 货币类型.铜钱, needCoin });
                        }
                        else
                        {
                            // Stored here so that OnReadyInlay knows which bag item to send.
                            mSelectedMaterialIndex = itemData.index;
                            PopupDialogView.Popup(弹框类型.镶嵌物品详情, OnReadyInlay, new object[] { 物品操作类型.选中, itemData, (byte)0, 货币类型.铜钱, needCoin });
                        }
                    }
                }
                else
                {
                    // Without loaded equipment, any non-equipment item only gets a detail popup
                    // with no callback.
                    PopupDialogView.Popup(弹框类型.镶嵌物品详情, new object[] { 物品操作类型.max, itemData });
                }
            }

            return false;
        }

        /// <summary>
        /// Destroys the equipment icon, each slot's inlay views and the first UIButton found under
        /// each slot. It then clears the attribute view and labels and resets the selection fields
        /// to nothing selected. With clearOnly false it also hides the slot objects, so callers
        /// that need them visible must activate them afterwards.
        /// </summary>
        private void DoClear(bool clearOnly)
        {
            IconViewItemBase[] icons = 装备格.GetComponentsInChildren<IconViewItemBase>();
            for (int i = 0; i < icons.Length; ++i)
            {
                GameObject.Destroy(icons[i].gameObject);
            }

            for (int i = 0; i < 装备槽.Length; ++i)
            {
                InlayItemGridView[] slots = 装备槽[i].GetComponentsInChildren<InlayItemGridView>();
                for (int j = 0; j < slots.Length; ++j)
                {
                    GameObject.Destroy(slots[j].gameObject);
                }

                UIButton lockButton = 装备槽[i].GetComponentInChildren<UIButton>();
                if (null != lockButton)
                {
                    GameObject.Destroy(lockButton.gameObject);
                }

                if (!clearOnly)
                {
                    装备槽[i].SetActive(false);
                }
            }

            镶嵌属性.Clear();

            mSelectedEquipBagType = BagType.max;
            mSelectedEquipIndex = -1;
            mPutonEquip = null;
            mSelectedMaterialIndex = -1;

            前后缀名.text = string.Empty;
            装备名.text = string.Empty;
            强化等级.text = string.Empty;
        }

        /// <summary>
        /// On confirm with exactly two callback arguments, reads the bag type and the item, loads
        /// that equipment, and switches the bag grid to the 宝石 page for picking materials. Any
        /// other button does nothing, and the method returns true in every case.
        /// </summary>
        private bool OnPutEquip(弹框按钮 t, params object[] ps)
        {
            if (弹框按钮.确认 == t && ps.Length == 2)
            {
                BagType bag = (BagType)((int)ps[0]);
                ItemBaseData itemData = ps[1] as ItemBaseData;
                OnUpdateEquip(bag, itemData.index);

                if (null != mItemBag)
                {
                    mItemBag.OnChangePage(背包筛选类型.宝石);
                }
            }
            return true;
        }

        /// <summary>
        /// Replacing works the same as a fresh put-on, because OnUpdateEquip clears the old
        /// selection first.
        /// </summary>
        private bool OnReplaceEquip(弹框按钮 t, params object[] ps)
        {
            if (弹框按钮.确认 == t)
            {
                OnPutEquip(t, ps);
            }
            return true;
        }

        /// <summary>
        /// On confirm, clears the panel, re-activates every slot object that DoClear(false) hid,
        /// and switches the bag back to the 装备 page. It is also hooked to the equipment icon's
        /// dialog-close event.
        /// </summary>
        private bool OnGetOutEquip(弹框按钮 t, params object[] ps)
        {
            if (弹框按钮.确认 == t)
            {
                DoClear(false);
                for (int i = 0; i < 装备槽.Length; ++i)
                {
                    装备槽[i].SetActive(true);
                }

                if (null != mItemBag)
                {
                    mItemBag.OnChangePage(背包筛选类型.装备);
                }
            }
            return true;
        }

        /// <summary>
        /// Handles a click on a filled slot. It opens the removal popup with the item id, a count
        /// of 1, the slot index as a byte and the StrikeNeedCoins cost, which is 0 without a table
        /// entry. Confirming goes to OnUnInlay.
        /// </summary>
        private void OnViewInlayItem(int index, int itemID)
        {
            int needCoin = 0;
            InlayItemLuaTable.ValDesc inlayInfo = InlayItemLuaTable.Inst[itemID];
            if (null != inlayInfo) needCoin = inlayInfo.StrikeNeedCoins;
            PopupDialogView.Popup(弹框类型.镶嵌物品详情, OnUnInlay, new object[] { 物品操作类型.取下, itemID, 1, (byte)index, 货币类型.铜钱, needCoin });
        }

        /// <summary>
        /// Runs the deferred refresh. It reloads the selected equipment from the bag data if there
        /// is one, otherwise clears without hiding the slots, and then resets the flag.
        /// </summary>
        protected override void UpdateBefore()
        {
            if (mUpdateBag)
            {
                if (HasEquip)
                {
                    OnUpdateEquip(mSelectedEquipBagType, mSelectedEquipIndex);
                }
                else
                {
                    DoClear(true);
                }
                mUpdateBag = false;
            }
        }

        /// <summary>
        /// Clears the panel, then looks up the item in the container given by bag. If nothing is
        /// found, the panel stays cleared and the selection stays reset; otherwise the method
        /// stores the selection and restarts DoUpdateEquip.
        /// </summary>
        public void OnUpdateEquip(BagType bag, int index)
        {
            DoClear(false);

            ItemBaseData item = null;
            if (BagType.bag == bag)
            {
                item = AutoSingleT<SharedItemBag>.Inst[((short)index)];
            }
            else if (BagType.equip == bag)
            {
                item = AutoSingleT<SharedItemBag>.Inst[((装备物品类型)index)];
            }

            if (null == item)
            {
                return;
            }

            mSelectedEquipBagType = bag;
            mSelectedEquipIndex = index;
            // A non-equipment item still records the selection but leaves mPutonEquip null, so
            // DoUpdateEquip draws nothing.
            if (item.ItemType ==物品类型.装备)
            {
                mPutonEquip = item as EquipItemData;
            }

            // Stops any earlier rebuild so that two coroutines don't add icons to the same slots.
            StopAllCoroutines();
            StartCoroutine(DoUpdateEquip());
        }

        /// <summary>
        /// Builds the view for mPutonEquip. Slots below SlotNum are open, and each gets an inlay
        /// icon if slotAttrs holds an entry for it. Slots from SlotNum up to SlotMaxNum get a lock
        /// button, and slots at or above SlotMaxNum are hidden. For example, SlotNum 2 and
        /// SlotMaxNum 4 on five slot objects gives slots 0 and 1 open, 2 and 3 locked, and 4
        /// hidden.
        /// </summary>
        IEnumerator DoUpdateEquip()
        {
            if (null != mPutonEquip)
            {
                IconViewDynamicItem newIcon = SharedUIViewData.AddDynamicItemIcon(mPutonEquip, 装备格);
                newIcon.OnDialogClose += OnGetOutEquip;
                newIcon.SetData(mSelectedEquipBagType, mPutonEquip, 物品操作类型.取下, true);

                ItemLuaTable.ValDesc itemMetaData = ItemLuaTable.Inst[mPutonEquip.id];
                EquipLuaTable.ValDesc equipMetaData = EquipLuaTable.Inst[mPutonEquip.id];
                for (int i = 0; i < 装备槽.Length; ++i)
                {
                    IconViewItemBase icon = 装备槽[i].GetComponentInChildren<IconViewItemBase>();
                    if (null != icon)
                    {
                        GameObject.Destroy(icon.gameObject);
                    }

                    if (i < equipMetaData.SlotMaxNum)
                    {
                        装备槽[i].SetActive(true);
                        EquipSlotLockButton lockButton = 装备槽[i].GetComponentInChildren<EquipSlotLockButton>();
                        if (i < mPutonEquip.SlotNum)
                        {
                            if (null != lockButton)
                            {
                                GameObject.Destroy(lockButton.gameObject);
                            }

                            // Waits one frame, since Object.Destroy only takes effect at the end
                            // of the current frame.
                            yield return 0;

                            if (mPutonEquip.slotAttrs.ContainsKey((byte)i))
                            {
                                EquipItemData.SlotedAttr slot = mPutonEquip.slotAttrs[(byte)i];

                                bool cursesPart = false;
                                // The slot counts as part of the curse set when the equipment has
                                // a CursesID and the slot's item id appears in that set's
                                // SuitsItemID list. This flag is passed to AddInlayItemIcon.
                                if (null != slot && mPutonEquip.CursesID > 0)
                                {
                                    SuitItemLuaTable.ValDesc cursesData = SuitItemLuaTable.Inst[mPutonEquip.CursesID];
                                    if (null != cursesData && null != cursesData.SuitsItemID)
                                    {
                                        for (int j = 0; j < cursesData.SuitsItemID.Length; ++j)
                                        {
                                            if (cursesData.SuitsItemID[j] == slot.itemId)
                                            {
                                                cursesPart = true; break;
                                            }
                                        }
                                    }
                                }

                                InlayItemGridView inlayIcon = SharedUIViewData.AddInlayItemIcon(new UnityEngine.Vector2(60.0f, 60.0f), 装备槽[i], cursesPart);
                                // Passes the slot index, the equipment type, the slot's item id
                                // with its Locked flag, and a flag that is true only when SlotNum
                                // is 0 or less; the remaining arguments are fixed.
                                inlayIcon.SetData(i, itemMetaData.EquipType,
                                    new TwoData<int, bool>(slot.itemId, slot.Locked),
                                    mPutonEquip.SlotNum <= 0, UnityEngine.Vector3.zero, true, true,
                                    22, -42.0f);
                                inlayIcon.OnItemGridClick += OnViewInlayItem;
                            }
                        }
                        else
                        {
                            // A lock button is created only if the slot has none. The new button
                            // is given its slot index and opens the unlock popup when clicked.
                            if (null == lockButton)
                            {
                                GameObject lockObj = GameObject.Instantiate(锁定槽) as GameObject;
                                lockObj.SetActive(true);
                                lockObj.transform.parent = 装备槽[i].transform;
                                lockObj.transform.localPosition = UnityEngine.Vector3.zero;
                                lockObj.transform.localScale = UnityEngine.Vector3.one;

                                lockButton = 装备槽[i].GetComponentInChildren<EquipSlotLockButton>();
                                lockButton.槽 = i;
                                lockButton.OnSlotClicked += OnOpenUnlockSlotPanel;
                            }

                            yield return 0;
                        }
                    }
                    else
                    {
                        装备槽[i].SetActive(false);
                    }
                }

                前后缀名.text = mPutonEquip.PrefixTextWhite;
                装备名.text = itemMetaData.Name;
                装备名.color = itemMetaData.QualityColor;
                // The enhancement level is shown as a plus sign and the level, so Lv 7 gives "+7";
                // a level of 0 or below shows nothing.
                if (mPutonEquip.Lv > 0)
                {
                    强化等级.text = "+" + mPutonEquip.Lv.ToString(); 
                }
                else
                {
                    强化等级.text = string.Empty;
                }

                // Hands the equipment to the attribute view and sets 更新属性 so that the view
                // redraws.
                镶嵌属性.装备数据 = mPutonEquip;
                镶嵌属性.更新属性 = true;
            }
        }

        /// <summary>
        /// On confirm, re-reads the selected equipment from the bag data, maps the container to
        /// 装备背包类型, and takes the slot from ps[2]. A slot whose attribute is Locked first asks for a
        /// second confirmation and passes the container and slot on to OnRealUnInlay. Any other
        /// slot is removed at once.
        /// </summary>
        private bool OnUnInlay(弹框按钮 t, params object[] ps)
        {
            if (弹框按钮.确认 == t)
            {
                装备背包类型 equipBag = 装备背包类型.max;
                EquipItemData equipInfo = null;
                if (BagType.bag == mSelectedEquipBagType)
                {
                    equipBag = 装备背包类型.背包;
                    ItemBaseData itemData = AutoSingleT<SharedItemBag>.Inst[((short)mSelectedEquipIndex)];
                    if (null != itemData)
                    {
                        equipInfo = itemData as EquipItemData;
                    }
                }
                else if (BagType.equip == mSelectedEquipBagType)
                {
                    equipBag = 装备背包类型.身上;
                    equipInfo = AutoSingleT<SharedItemBag>.Inst[((装备物品类型)mSelectedEquipIndex)];
                }

                if (null != equipInfo)
                {
                    byte slot = (byte)ps[2];
                    if (equipInfo.slotAttrs.ContainsKey(slot))
                    {
                        EquipItemData.SlotedAttr attr = equipInfo.slotAttrs[slot];
                        if (null != attr && attr.Locked)
                        {
                            PopupDialogView.Popup(弹框类型.确认提示, OnRealUnInlay, new object[] { SharedShowStrings.拆除提示.ToString(),
                                SharedShowStrings.拆除已生成咒语效果的咒文.ToString() + "，" + SharedShowStrings.会导致该咒语及其所有生效咒文消失.ToString()
                                + "，" + SharedShowStrings.确定拆除.ToString() + "？", new object[]{ equipBag, slot } });
                            return true;
                        }
                    }

                    OnRealUnInlay(弹框按钮.确认, new object[] { equipBag, slot });
                }
            }
            return true;
        }

        /// <summary>
        /// On confirm, sends C2S_EquipUnInlay wrapped in C2S_Msg_LockScreen, with the container,
        /// the selected equipment index and the slot widened to int.
        /// </summary>
        private bool OnRealUnInlay(弹框按钮 t, params object[] ps)
        {
            if (弹框按钮.确认 == t)
            {
                装备背包类型 equipBag = (装备背包类型)((int)ps[0]);
                byte slot = (byte)ps[1];
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_EquipUnInlay>.Create(new object[] { equipBag, mSelectedEquipIndex, (int)slot }));
            }
            return true;
        }

        /// <summary>
        /// On confirm with equipment loaded, inlays the chosen material into the lowest open slot
        /// below SlotNum that has no slotAttrs entry. For example, SlotNum 3 with entries at 0 and
        /// 2 sends the request for slot 1.
        /// </summary>
        private bool OnReadyInlay(弹框按钮 t, params object[] ps)
        {
            if (弹框按钮.确认 == t && null != mPutonEquip)
            {
                EquipLuaTable.ValDesc equipMetaData = EquipLuaTable.Inst[mPutonEquip.id];

                装备背包类型 equipBag = 装备背包类型.max;
                if (BagType.bag == mSelectedEquipBagType)
                {
                    equipBag = 装备背包类型.背包;
                }
                else if (BagType.equip == mSelectedEquipBagType)
                {
                    equipBag = 装备背包类型.身上;
                }

                // Stays true when no empty open slot was found.
                bool alreadyOpen = true;

                // 优先将宝石镶嵌在孔内
                for (int i = 0; i < mPutonEquip.SlotNum; ++i)
                {
                    if (!mPutonEquip.slotAttrs.ContainsKey((byte)i))
                    {
                        AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_EquipInlay>.Create(new object[] { equipBag, mSelectedMaterialIndex, mSelectedEquipIndex, i }));
                        alreadyOpen = false;
                        break;
                    }
                }

                // If every open slot is filled, the method offers to open a new slot while SlotNum
                // is below SlotMaxNum, and otherwise shows a slots-full error.
                if (alreadyOpen)
                {
                    // 孔不够才开启新的孔
                    if (mPutonEquip.SlotNum < equipMetaData.SlotMaxNum)
                    {
						PopupDialogView.Popup(弹框类型.开启插槽2, new object[] {mPutonEquip, mPutonEquip.SlotNum, equipBag});
                    }
                    else
                    {
                        PopupDialogView.Popup(弹框类型.错误提示, new object[] {
                            SharedShowStrings.提示.ToString(), SharedShowStrings.装备插槽已满.ToString() + "，" + SharedShowStrings.不能继续镶嵌.ToString()
                        });
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Opens the unlock popup when the equipment is below its SlotMaxNum. The popup receives
        /// the current SlotNum and the container type.
        /// </summary>
        private void OnOpenUnlockSlotPanel(int slot)
        {
            EquipLuaTable.ValDesc equipMetaData = EquipLuaTable.Inst[mPutonEquip.id];
            if (mPutonEquip.SlotNum == equipMetaData.SlotMaxNum)
            {
                return;
            }

            装备背包类型 equipBag = 装备背包类型.max;
            if (BagType.bag == mSelectedEquipBagType)
            {
                equipBag = 装备背包类型.背包;
            }
            else if (BagType.equip == mSelectedEquipBagType)
            {
                equipBag = 装备背包类型.身上;
            }

            if (mPutonEquip.SlotNum < equipMetaData.SlotMaxNum)
            {
                PopupDialogView.Popup(弹框类型.开启插槽1, new object[] { mPutonEquip, mPutonEquip.SlotNum, equipBag });
            }
        }

        /// <summary>
        /// Fades out the bag grid together with the panel.
        /// </summary>
        public override void OnClose()
        {
            if(null != mItemBag)
            {
                mItemBag.FadeOut();
            }
            base.OnClose();
        }

        /// <summary>
        /// Removes the bag-update handler that InitView added.
        /// </summary>
        protected override void DestroyImpl()
        {
            if (null != InSceneLogicModel.Inst)
            {
                InSceneLogicModel.Inst.OnUpdateItemBag -= OnRefushUI;
            }
        }
    }
}
