/*
 * A Unity component for one equipment cell that rebuilds its item icon and raises a click event
 * carrying its slot type. The equipment comes from an explicit argument, from SharedPlayerInfo's
 * LastPlayerInfo, or from SharedItemBag, the last two keyed by 类型.
 */
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Item;
using UnityEngine;

namespace Assets.Script.UIView.Chara
{
    public class CharacterEquipCellModel : MonoBehaviour
    {
        /// <summary>
        /// Used as the lookup key into both sources and as the event argument.
        /// </summary>
        public 装备物品类型 类型 = 装备物品类型.max;
        public event ClickEventHandler OnEquipCellClicked;
        public void UpdateGrid(EquipItemData equip)
        {
            // Any existing icon is removed first, so a null equipment leaves the cell empty.
            IconViewDynamicItem idi = GetComponentInChildren<IconViewDynamicItem>();
            if (null != idi)
            {
                Destroy(idi.gameObject);
            }
            if (null != equip)
            {
                idi = SharedUIViewData.AddDynamicItemIcon(equip, gameObject);
                idi.SetData(BagType.othEquip, equip);
            }
        }
        public void UpdateGrid(bool otherPlr)
        {
            IconViewDynamicItem idi = GetComponentInChildren<IconViewDynamicItem>();
            if (null != idi)
            {
                Destroy(idi.gameObject);
            }
            EquipItemData equip = null;
            // Which source to use also decides the operation type passed to SetData below.
            if (otherPlr)
            {
                equip = SharedPlayerInfo.Inst.LastPlayerInfo[类型];
            }
            else
            {
                equip = SharedItemBag.Inst[类型];
            }
            if (null != equip)
            {
                idi = SharedUIViewData.AddDynamicItemIcon(equip, gameObject);
                if (otherPlr)
                {
                    // Another player's item gets 物品操作类型.max, while the player's own item gets 装备.
                    idi.SetData(BagType.equip, equip, 物品操作类型.max);
                }
                else
                {
                    idi.SetData(BagType.equip, equip, 物品操作类型.装备);
                }
            }
        }
        void OnTigger()
        {
            // Nothing is raised when no handler is subscribed.
            if (OnEquipCellClicked != null) OnEquipCellClicked(类型);
        }
        public delegate void ClickEventHandler(装备物品类型 etype);
    }
}
