/*
 * Shows the first-recharge gift for the player's job as a row of item icons that scrolls sideways
 * on its own, and offers a way to open the VIP recharge view. InitView reads the gift id from a
 * per-job constant array, adds one icon per dropped item plus a trailing blank widget, and then
 * starts DoAutoScroll. The scroll runs once per frame until a drag finishes, which stops every
 * coroutine on the view.
 */
namespace Assets.Script.UIView.Activity
{
    using Assets.Script.LuaSupport.LuaDataTable;
    using Assets.Script.Objects.Characters;
    using Assets.Script.Tools;
    using Assets.Script.UIHlp;
    using Assets.Script.UIView.Item;
    using Assets.Script.UIView.VIP;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class FirstRechargeView : UISingleViewFadePanel<FirstRechargeView>
    {
        public ScrollViewport 滚动;
        public UIWrapContent 列表;
        public GameObject 美女91;
        public GameObject 美女;
        public float 滚动速度 = 100f;
        public float 循环间隔距离 = 100f;
        private Vector2 mItemSize = Vector2.zero;

        /// <summary>
        /// Waits until the list has children, resets the scroll, pauses 3 seconds, then moves the
        /// content each frame from its current x by 滚动速度 units per second (100 with the default)
        /// without bounds checks. It never ends by itself.
        /// </summary>
        private IEnumerator DoAutoScroll(float scroll1Dist, float scroll2Dist)
        {
            while (this.列表.Childrens.Count <= 0)
            {
                yield return 0;
            }
            this.滚动.ResetPosition();
            yield return new WaitForSeconds(3f);
            scroll1Dist = this.滚动.transform.localPosition.x;
            while (true)
            {
                yield return 0;
                this.滚动.ScrollNotChcekBounds(scroll1Dist, Vector2.zero, UIWidget.Pivot.Center);
                scroll1Dist -= this.滚动速度 * Time.deltaTime;
            }
        }

        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }
            this.滚动.onDragFinished = () => base.StopAllCoroutines();
            int[] giftIds = ConstLuaTable.Inst.IntArrayValue(ConstName.FIRST_RECHARGE_GIFT_ID);
            // The player's job value is used directly as an index into the constant array, so each
            // job needs an entry there.
            int giftId = giftIds[LocalPlayer.Inst.Job];
            List<TwoData<int, short>> itemList = new List<TwoData<int, short>>();
            List<TwoData<int, short>> dropedList = new List<TwoData<int, short>>();
            int minNum = 0;
            int maxNum = 0;
            if (ItemLuaTable.GetGiftDropedItems(giftId, ref itemList, ref minNum, ref maxNum, ref dropedList))
            {
                for (int i = 0; i < itemList.Count; i++)
                {
                    int itemId = itemList[i].First;
                    int itemCount = itemList[i].Second;
                    IconViewStaticItem item = SharedUIViewData.AddStaticItemIcon(itemId, itemCount, this.列表.gameObject, null, true, 0x11);
                    item.滚动容器 = this.滚动;
                    item.特殊效果 = SharedUIViewData.AddEquipIntensifyEffect(UI图包类型.装备边框特效, "qianghua79_", Vector3.zero, Vector3.one, Vector3.zero, item.transform, null);
                    if (null != item.特殊效果)
                    {
                        item.SetData(itemId, itemCount, true);
                        // x is set to the item index here only to give an order;
                        // SortBasedOnScrollMovement below lays the children out.
                        item.transform.localPosition = new Vector3(i, 0f, 0f);
                        if (i == 0)
                        {
                            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(item.transform, true);
                            this.mItemSize = bounds.size;
                            // The spacing comes from the first item's bounds plus 4; for example,
                            // a width of 80.3 gives an itemSize of 85.
                            this.列表.itemSize = Mathf.CeilToInt(this.mItemSize.x) + 4;
                        }
                    }
                }
                // Adds a blank widget the size of an item after the last icon, so the row ends
                // with an empty slot.
                UIWidget widget = NGUITools.AddWidget<UIWidget>(this.列表.gameObject);
                widget.width = (int) this.mItemSize.x;
                widget.height = (int) this.mItemSize.y;
                widget.transform.localPosition = new Vector3(itemList.Count, 0f, 0f);
            }
            this.列表.SortBasedOnScrollMovement();
            float scroll2Dist = -this.滚动.panel.width - this.循环间隔距离;
            base.StartCoroutine(this.DoAutoScroll(0f, scroll2Dist));
            // Chooses which of the two GameObjects is shown from the platform SDK id.
            if (PlatformSDKInterface.SDK_ID == 0x3ea)
            {
                this.美女.SetActive(false);
                this.美女91.SetActive(true);
            }
            else
            {
                this.美女91.SetActive(false);
                this.美女.SetActive(true);
            }
            return true;
        }

        private void OnRecharge()
        {
            SharedUIViewData.LoadUIViewRes<VIPRechargeView>(界面类型.VIP充值界面, null);
        }
    }
}
