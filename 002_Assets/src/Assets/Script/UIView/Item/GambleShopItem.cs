/*
 * Shows one gamble-shop entry from a GambleItemData. SetParams stores the entry's index, currency,
 * price and equip part, and rebuilds the icon under 图标. It then colors the price and enables or
 * disables the buy button by comparing the price with the local player's balance. OnBuyItem later
 * forwards the stored values to the buy popup, so SetParams must run before it.
 */
using UnityEngine;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Popup;
using Assets.Script.Objects.Characters;
using Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.UIView.Item
{
    /// <summary>
    /// 赌博商店条目
    /// </summary>
    class GambleShopItem : MonoBehaviour
    {
        /// <summary>
        /// 物品图标
        /// </summary>
        public GameObject 图标;
        /// <summary>
        /// 货币图标
        /// </summary>
        public UISprite 货币图标;
        /// <summary>
        /// 价格
        /// </summary>
        public UILabel 价格;
        /// <summary>
        /// 价格文字原始颜色
        /// </summary>
        public Color 价格原始颜色 = Color.black;
        /// <summary>
        /// 购买按钮
        /// </summary>
        public UIButton 购买按钮;

        /// <summary>
        /// 索引
        /// </summary>
        private short mIndex;
        /// <summary>
        /// 货币类型
        /// </summary>
        private 货币类型 mPriceType = 货币类型.max;
        /// <summary>
        /// 金额
        /// </summary>
        private int mPrices;
        /// <summary>
        /// 物品位置
        /// </summary>
        private Text.装备物品类型 mEquipPart = Text.装备物品类型.max;

        /// <summary>
        /// 设置信息
        /// </summary>
        /// <param name="item"></param>
        public void SetParams(GambleItemData item)
        {
            mIndex = item.Index;
            mPriceType = item.PriceType;
            mPrices = item.Prices;
            mEquipPart = item.EquipPart;

            // Any icon left from an earlier SetParams call is destroyed before a new one is added,
            // so only the current entry's icon stays under 图标.
            IconViewGambleEquip icon = 图标.GetComponentInChildren< IconViewGambleEquip >();
            //如果之前有图标，先删除
            if( ( null != icon ) )
            {
                //拍扁图标
                Destroy(icon.gameObject);
            }
        	
            icon = SharedUIViewData.AddGambleEquipIcon(item.EquipPart, 图标);
            icon.SetData(item.EquipPart, true);
   
            PropLuaTable.ValDesc pd = PropLuaTable.Inst[(int)mPriceType];
            if( null != pd )
            {
                货币图标.spriteName = pd.Image;
            }
            价格.text = mPrices.ToString();

            // Only 铜钱 and 元宝 read a balance. For any other currency curPrices stays 0, so any
            // price above 0 counts as unaffordable.
            long curPrices = 0;
            switch (mPriceType)
            {
                case 货币类型.铜钱:
                    curPrices = LocalPlayer.Inst.ConsumeInfo.Money;
                    break;
                case 货币类型.元宝:
                    curPrices = LocalPlayer.Inst.ConsumeInfo.Gold;
                    break;
            }
            //钱不够时文字显示红色高亮
            if (curPrices < mPrices)
            {
                // Example: with 500 铜钱 and a price of 800, 500 < 800, so the price turns red and
                // buying is blocked.
                价格.color = Color.red;
                购买按钮.isEnabled = false;
            }
            else
            {
                // Restores 价格原始颜色 so that a red set by an earlier call does not remain once the
                // balance or the entry changes.
                价格.color = 价格原始颜色;
                购买按钮.isEnabled = true;
            }
        }

        /// <summary>
        /// 购买该项物品
        /// </summary>
        private void OnBuyItem()
        {
            //打开弹出框
            PopupDialogView.Popup(弹框类型.买卖物品, new object[] { 物品买卖类型.商店买入, (int)mIndex, mPriceType, mPrices, mEquipPart });
        }
        
    }
}
