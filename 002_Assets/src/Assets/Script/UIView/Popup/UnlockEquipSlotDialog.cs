/*
 * Shows the items and coins needed to unlock a slot on a piece of equipment, marks each shortfall
 * in red, and sends the unlock request when confirmed. SetParam stores the equipment, slot index
 * and bag type, disables the confirm button and starts DoBuildView. DoBuildView fills the
 * requirement icons over several frames and enables the button only when every requirement is met.
 * OnUnlockSlot picks the request arguments according to the bag type and then closes the dialog.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Item;
using System;
using System.Collections;
using UnityEngine;
namespace Assets.Script.UIView.Popup
{
    public class UnlockEquipSlotDialog : PopupDialogView
    {
        /// <summary>
        /// Bag type the equipment sits in, which decides the identifier OnUnlockSlot sends. It
        /// stays max until SetParam sets it.
        /// </summary>
        public 装备背包类型 装备所在背包 = 装备背包类型.max;

        public GameObject[] 需求物品;

        public UILabel 需求游戏币;

        public UIButton 确定按钮;

        private EquipItemData mEquipData;

        private byte mSlotIndex;

        protected override void SetParam(params object[] ps)
        {
            // Needs exactly three values: equipment data, slot index and bag type. Any other count
            // closes the dialog at once.
            if (ps.Length != 3)
            {
                this.OnClose();
                return;
            }
            // Confirming stays off until DoBuildView has checked every requirement.
            this.确定按钮.isEnabled = false;
            this.mEquipData = (ps[0] as EquipItemData);
            // The index arrives boxed as int, so it is unboxed to int before it is narrowed to
            // byte. A direct (byte) cast of the boxed value would throw.
            this.mSlotIndex = (byte)(int)ps[1];
            this.装备所在背包 = (装备背包类型)ps[2];
            base.StartCoroutine(this.DoBuildView());
        }

        public override void FadeOut()
        {
            base.FadeOut();
        }

        private IEnumerator DoBuildView()
        {
            // Starts true and is cleared by any item with no owned match, any short count, a
            // missing table entry or too few coins.
            bool canUnlock = true;
            EquipLuaTable.ValDesc data = EquipLuaTable.Inst[this.mEquipData.id];
            if (null != data)
            {
                SharedItemBag itemBag = AutoSingleT<SharedItemBag>.Inst;
                TwoData<int, byte>[] needItems = data.GetUnlockSlotNeedItems(this.mSlotIndex);
                for (int i = 0; i < this.需求物品.Length; i++)
                {
                    // Removes any IconViewItemBase component found under the holder before a new
                    // icon is added. Object.Destroy on a component removes only that component,
                    // not its GameObject.
                    IconViewItemBase icon = this.需求物品[i].GetComponentInChildren<IconViewItemBase>();
                    if (null != icon)
                    {
                        UnityEngine.Object.Destroy(icon);
                    }
                    if (needItems != null)
                    {
                        // Holders beyond the number of requirements, or every holder when there
                        // are no requirements, are only cleared.
                        if (i < needItems.Length)
                        {
                            int hasCount = 0;
                            // hasCount is passed by ref, and its value after the call is shown as
                            // the owned count. When matches exist, the first one supplies the
                            // icon.
                            ItemBaseData[] items = itemBag.FindItems(needItems[i].First, ref hasCount);
                            if (items != null)
                            {
                                IconViewDynamicItem newIcon = SharedUIViewData.AddDynamicItemIcon(items[0], this.需求物品[i], null, true, 16, -1, false, string.Empty, string.Empty);
                                yield return 0;
                                // The count text reads owned/needed. For example, 2/5 turns red
                                // and blocks unlocking, while 5/5 stays white.
                                string text = hasCount.ToString() + "/" + needItems[i].Second.ToString();
                                if (newIcon.数值 != null && newIcon.数值.Length > 0)
                                {
                                    for (int ic = 0; ic < newIcon.数值.Length; ic++)
                                    {
                                        UnityEngine.Object.Destroy(newIcon.数值[ic].gameObject);
                                    }
                                }
                                // Replaces the icon's 数值 sprites with the count, anchored
                                // bottom-right and inset 5 units. For an 80×80 边框 the anchor sits
                                // at (35, −35).
                                newIcon.数值 = SharedUIViewData.AddUISprites(newIcon.gameObject, UI图包类型.物品图标图包1, text, 0, UIWidget.Pivot.BottomRight, new Vector3((float)newIcon.边框.width * 0.5f - 5f, -(float)newIcon.边框.height * 0.5f + 5f), null, UIBasicSprite.Type.Sliced, 12, 21);
                                yield return 0;
                                if (hasCount >= needItems[i].Second)
                                {
                                    for (int ic = 0; ic < newIcon.数值.Length; ic++)
                                    {
                                        newIcon.数值[ic].color = Color.white;
                                    }
                                }
                                else
                                {
                                    for (int ic = 0; ic < newIcon.数值.Length; ic++)
                                    {
                                        newIcon.数值[ic].color = Color.red;
                                    }
                                    canUnlock = false;
                                }
                                newIcon.SetData(BagType.bag, items[0], true);
                            }
                            else
                            {
                                // With no owned item of that id, a static icon is built from the
                                // id, the count is always red and unlocking is blocked.
                                IconViewStaticItem newIcon2 = SharedUIViewData.AddStaticItemIcon(needItems[i].First, 0, this.需求物品[i], null, true, 17, 0, 0);
                                yield return 0;
                                string text = hasCount.ToString() + "/" + needItems[i].Second.ToString();
                                if (newIcon2.数值 != null && newIcon2.数值.Length > 0)
                                {
                                    for (int ic = 0; ic < newIcon2.数值.Length; ic++)
                                    {
                                        UnityEngine.Object.Destroy(newIcon2.数值[ic].gameObject);
                                    }
                                }
                                newIcon2.数值 = SharedUIViewData.AddUISprites(newIcon2.gameObject, UI图包类型.物品图标图包1, text, 0, UIWidget.Pivot.BottomRight, new Vector3((float)newIcon2.边框.width * 0.5f - 5f, -(float)newIcon2.边框.height * 0.5f + 5f), null, UIBasicSprite.Type.Sliced, 12, 21);
                                yield return 0;
                                for (int ic = 0; ic < newIcon2.数值.Length; ic++)
                                {
                                    newIcon2.数值[ic].color = Color.red;
                                }
                                newIcon2.SetData(needItems[i].First, 0, true);
                                canUnlock = false;
                            }
                        }
                    }
                }
            }
            // Without a table entry the cost shows as 0, yet it is still red and unlocking stays
            // blocked.
            int needCoins = (null != data) ? data.GetUnlockSlotNeedCoins(this.mSlotIndex) : 0;
            if (null != data && LocalPlayer.Inst.ConsumeInfo.Money >= needCoins)
            {
                this.需求游戏币.color = Color.white;
            }
            else
            {
                this.需求游戏币.color = Color.red;
                canUnlock = false;
            }
            this.需求游戏币.text = needCoins.ToString();
            this.确定按钮.isEnabled = canUnlock;
            yield break;
        }

        private void OnUnlockSlot()
        {
            // Equipment in the general bag is identified by its bag index. Elsewhere it is
            // identified by its equip type from the item table, and nothing is sent if the id is
            // not an equipment item.
            if (this.装备所在背包 == 装备背包类型.背包)
            {
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_EquipOpenSolt>.Create(new object[]
                {
                    this.装备所在背包,
                    (int)this.mEquipData.index
                }));
            }
            else
            {
                ItemLuaTable.ValDesc valDesc = ItemLuaTable.Inst[this.mEquipData.id];
                if (null != valDesc && valDesc.ItemType == 物品类型.装备)
                {
                    AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_EquipOpenSolt>.Create(new object[]
                    {
                        this.装备所在背包,
                        (int)valDesc.EquipType
                    }));
                }
            }
            // Closes whether or not a request was sent.
            this.OnClose();
        }
    }
}
