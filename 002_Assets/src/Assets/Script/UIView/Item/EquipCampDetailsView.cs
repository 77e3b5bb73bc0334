/*
 * Shows the equipped item in one part slot on the left and a candidate item from a bag index on
 * the right, and lets the player equip the right-hand item. UpdateDetails stores the part, bag
 * type and index in static fields, then fills the icon, title and rich-text panel for each side.
 * The wear button is enabled only when the target bag is BagType.equip and SharedItemBag allows
 * equipping that index. OnPointToEquipBtn starts a coroutine that waits for the view to be ready,
 * then attaches a guide arrow to the wear button. OnEquip sends the equip request for the stored
 * index and closes the view, and UpdateBefore can re-run UpdateDetails from the stored statics.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Control;
using Assets.Script.UIView.Item;
using System;
using System.Collections;
using Assets.Script.Text;

namespace Assets.Script.UIView.Item
{
    public class EquipCampDetailsView : UISingleViewFadePanel<EquipCampDetailsView>
    {
        #region 配置界面变量
        /// <summary>
        /// Bag of the right-hand item. Only BagType.equip lets the wear button be enabled.
        /// </summary>
        public static BagType 目标背包;

        public UnityEngine.GameObject 物品图标槽左;
        public UnityEngine.GameObject 物品图标槽右;
        public EquipDetailsTitleView 源属性标题;
        public EquipDetailsTitleView 目标属性标题;
        public EquipRichTextView 源属性面板;
        public EquipRichTextView 目标属性面板;
        public UIButton 穿戴按钮;
        #endregion

        /// <summary>
        /// Static, so the last values passed to UpdateDetails are reused by UpdateBefore and
        /// OnEquip. max and -1 mark "nothing selected".
        /// </summary>
        public static Text.装备物品类型 源部件 = Text.装备物品类型.max;
        public static short 目标物品索引 = -1;
        private bool mUpdateItemBag;
        public UnityEngine.Transform 指引箭头;
        protected override bool InitView()
        {
            if (!base.InitView()) { return false; }
            // The arrow's panel is made non-static and fully opaque so it redraws when it is later
            // moved under the button. The arrow stays hidden until a guide asks for it.
            UIPanel arrowPanel = 指引箭头.GetComponent<UIPanel>();
            if (null != arrowPanel)
            {
                arrowPanel.widgetsAreStatic = false;
                arrowPanel.alpha = 1;
            }
            指引箭头.gameObject.SetActive(false);

            return true;
        }

        /// <summary>
        /// A bag change closes the comparison instead of refreshing it.
        /// </summary>
        public void OnUpdateBag()
        {
            OnClose();
        }

        public void UpdateDetails(Text.装备物品类型 part, BagType tb, short rightItemIndex)
        {
            // Stored first so later refreshes and the equip request use exactly these values.
            源部件 = part; 目标背包 = tb;目标物品索引 = rightItemIndex;

            EquipItemData srcData = SharedItemBag.Inst[源部件];
            // The `as` cast yields null when the item at that index is not equipment, which skips
            // the whole right side.
            EquipItemData dscData = SharedItemBag.Inst[目标物品索引] as EquipItemData;
            if (null != srcData)
            {
                ItemLuaTable.ValDesc metaData = ItemLuaTable.Inst[srcData.id];
                if (metaData != null)
                {
                    // The previous icon is destroyed before a new one is added, so the slot does
                    // not collect icons across calls.
                    IconViewDynamicItem oldIcon = 物品图标槽左.GetComponentInChildren<IconViewDynamicItem>();
                    if (null != oldIcon)
                    {
                        UnityEngine.Object.Destroy(oldIcon.gameObject);
                    }
                    IconViewDynamicItem newIcon = SharedUIViewData.AddDynamicItemIcon(srcData, 物品图标槽左, null, false, 16, -1, false, string.Empty, string.Empty);
                    newIcon.SetData(BagType.equip, srcData, false);

                    源属性标题.UpdateTitle(srcData, metaData);
                    源属性面板.装备数据 = srcData;
                    源属性面板.重新解析 = true;
                }
            }
            if (null != dscData)
            {
                ItemLuaTable.ValDesc metaData = ItemLuaTable.Inst[dscData.id];
                if (metaData != null)
                {
                    IconViewDynamicItem oldIcon = 物品图标槽右.GetComponentInChildren<IconViewDynamicItem>();
                    if (null != oldIcon)
                    {
                        UnityEngine.Object.Destroy(oldIcon.gameObject);
                    }
                    IconViewDynamicItem newIcon = SharedUIViewData.AddDynamicItemIcon(dscData, 物品图标槽右, null, false, 16, -1, false, string.Empty, string.Empty);
                    newIcon.SetData(BagType.bag, dscData, false);

                    目标属性标题.UpdateTitle(dscData, metaData);
                    目标属性面板.装备数据 = dscData;
                    // The equipped item is passed as the comparison target, so the right panel is
                    // parsed against it. 重新解析 requests a re-parse.
                    目标属性面板.装备对比目标 = srcData;
                    目标属性面板.重新解析 = true;

                    // The button state is touched only when the right item and its metadata exist.
                    // Otherwise it keeps its previous state.
                    if (目标背包 == BagType.equip && SharedItemBag.Inst.CanEquip(目标物品索引))
                    {
                        if (null != 穿戴按钮)
                        {
                            穿戴按钮.isEnabled = true;
                        }
                    }
                    else
                    {
                        if (null != 穿戴按钮)
                        {
                            穿戴按钮.isEnabled = false;
                        }
                    }
                }
            }

        }

        public void OnPointToEquipBtn()
        {
            StartCoroutine("DoGuideWaitInited");
        }
		
        /// <summary>
        /// Polls once per frame until both mInited and mReadyShowing are set, then parents the
        /// arrow to the button at 60 units to its right.
        /// </summary>
        private IEnumerator DoGuideWaitInited()
        {
            while (!mInited || !mReadyShowing)
            {
                yield return 0;
            }

            指引箭头.parent = 穿戴按钮.transform;
            指引箭头.localPosition = new UnityEngine.Vector3(60, 0, 0);
            指引箭头.localScale = UnityEngine.Vector3.one;
            指引箭头.gameObject.SetActive(true);
        }
		
        private void OnEquip()
        {
            指引箭头.gameObject.SetActive(false);
            // Equips the item at the stored bag index, sent as an int.
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_EnOrUnEquip>.Create(装备穿戴类型.穿上, (int)目标物品索引));
            OnClose();
        }

        /// <summary>
        /// While a refresh is pending, the view fades out if either side's item is gone. Otherwise
        /// it rebuilds from the stored part, bag and index.
        /// </summary>
        protected override void UpdateBefore()
        {
            if (mUpdateItemBag)
            {
                EquipItemData srcData = SharedItemBag.Inst[源部件];
                if (null == srcData)
                {
                    FadeOut();
                    return;
                }
                ItemBaseData dscData = SharedItemBag.Inst[目标物品索引];
                if (null == dscData)
                {
                    FadeOut();
                    return;
                }

                UpdateDetails(源部件, 目标背包, 目标物品索引);

                mUpdateItemBag = false;
            }
        }
    }
}
