/*
 * Lists the gamble shop's items from SharedShopBag in a scroll table. InitView hooks OnItemOpt to
 * the table and then calls OnRefushUI, which writes the buy count, clears the table and adds one
 * row per entry. Each add fires OnItemOpt, which hands the entry to that row's GambleShopItem.
 * 售完标记 is shown only when there is nothing to list.
 */
using UnityEngine;
using Assets.Script.Text;
using Assets.Script.Logic.Models;
using Assets.Script.Tools;
using Assets.Script.Network.TcpIP;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;
using Assets.Script.Objects.Characters;
using Assets.Script.UIView.Control;
using Assets.Script.LuaSupport.LuaDataTable;
using System.Collections.Generic;
using Assets.Script.UIView.Popup;
using Assets.Script.Objects;
using Assets.Script.UIView.Template;
using Assets.Script.UIHlp;

namespace Assets.Script.UIView.Item
{
    /// <summary>
    /// 赌博商店视窗
    /// </summary>
    public class GambleShopView : UISingleViewFadePanel<GambleShopView>
    {
        /// <summary>
        /// 可买装备列表
        /// </summary>
        public Scrolling.ScrollTableView 列表;
        /// <summary>
        /// 装备购买次数
        /// </summary>
        public UILabel 购买次数;
        /// <summary>
        /// 已售标记
        /// </summary>
        public GameObject 售完标记;
        
        
        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }
            // Subscribed before the first refresh so that the rows added by OnRefushUI already
            // receive their data.
            列表.OnItemOpt += OnItemOpt;
            OnRefushUI();
            return true;
        }

        public override bool OnRefushUI(params object[] ps)
        {
            //更新买卖次数
            购买次数.text = AutoSingleT<SharedShopBag>.Inst.GambleBuyTimes.ToString();
            //更新装备列表
            //先清除所有
            列表.ClearItem();
            //重新装载物品
            SharedShopBag shopBag = AutoSingleT<SharedShopBag>.Inst;
            List<GambleItemData> itemList = new List<GambleItemData>();
            // Copies the collection's Values into a list so rows can be added by index, in the
            // collection's enumeration order.
            itemList.AddRange(shopBag.GambleItemList.Values);

            for (int i = 0; i < itemList.Count; i++)
            {
                // Each row receives its entry as the single element of the params array, which
                // OnItemOpt reads back as ps[0].
                列表.AddItem(new object[] { itemList[i] });
            }
            //如果没有东西，则为已出售
            if (itemList.Count > 0)
            {
                售完标记.SetActive(false);
            }
            else
            {
                售完标记.SetActive(true);
            }
            return true;
        }

        void OnItemOpt(int index, Scrolling.TableItemOpt opt, GameObject item, params object[] ps)
        {
            switch (opt)
            {
                case Scrolling.TableItemOpt.add:
                case Scrolling.TableItemOpt.insert:
                    // Only add and insert carry data. Other operations are ignored, and a call
                    // with no params leaves the row as it was.
                    if (ps.Length >= 1)
                    {
                        //更新条目数据
                        GambleItemData itemSource = ps[0] as GambleItemData;
                        GambleShopItem gameItem = item.GetComponent<GambleShopItem>();
                        gameItem.SetParams(itemSource);
                    }
                    break;
            }
        }


    }

}
