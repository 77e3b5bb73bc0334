/*
 * Drives the gem compose page. Picking a gem in the embedded item grid opens a detail popup, and
 * confirming it fills the requirement and product slots; 合成按钮 is enabled only when enough gems and
 * coins are held. OnComposed sends the request and remembers the gem's slot and id. When a bag
 * update later calls OnRefushUI, DoUpdateBag locks the panel, flies the requirement icons into the
 * product slot, then either rebuilds the page for the same gem and shows the product popup or
 * clears the page. Selecting the spell-swap tab switches back to the gem tab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Shared;
using Assets.Script.Logic.Models;
using Assets.Script.Tools;
using Assets.Script.Network.Messages;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.UIView.Control;
using Assets.Script.UIView.Template;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Popup;
using Assets.Script.Network.TcpIP;
using Assets.Script.Text;
using Assets.Script.Objects.Characters;

namespace Assets.Script.UIView.Item
{
    /// <summary>
    /// 煅炼视图
    /// </summary>
    public class GemComposeView : UISingleViewFadePanel<GemComposeView>
    {
        /// <summary>
        /// 最多需要数量
        /// </summary>
        public const byte CompMaxNeedItemCount = 8;
        /// <summary>
        /// 宝石合成勾选
        /// </summary>
        public UIToggle 宝石合成页签;
        /// <summary>
        /// 咒文置换勾选
        /// </summary>
        public UIToggle 咒文置换页签;
        /// <summary>
        /// 背包面板节点
        /// </summary>
        public GameObject 背包面板;
        /// <summary>
        /// 成品图标
        /// </summary>
        public GameObject 成品图标;
        /// <summary>
        /// 需求图标
        /// </summary>
        public GameObject[] 需求图标;
        /// <summary>
        /// 合成按钮
        /// </summary>
        public UIButton 合成按钮;
        /// <summary>
        /// 所需铜钱
        /// </summary>
        public UILabel 合成消耗货币;

        /// <summary>
        /// 锁定层
        /// </summary>
        public GameObject 锁定层;

        /// <summary>
        /// 物品栏
        /// </summary>
        ItemGridsViewPanel mItemBag;
        /// <summary>
        /// 选中的宝石
        /// </summary>
        ItemBaseData mSelectGemItem;
        /// <summary>
        /// 是否已经上次请求合成上次
        /// </summary>
        int mLastComposeID;
        /// <summary>
        /// 合成后的配置
        /// </summary>
        InlayItemLuaTable.ValDesc mComposedGemData;

        /// <summary>
        /// 飞行速度
        /// </summary>
        public float 图标飞行速度 = 100f;
        /// <summary>
        /// 图标缩放速度
        /// </summary>
        public float 图标缩放速度 = 2;
        /// <summary>
        /// 上一次合成的格子
        /// </summary>
        short mLastComposeIndex = -1;

        /// <summary>
        /// 物品重新刷新中（停止操作中……）
        /// </summary>
        bool mUpdateBag;
        /// <summary>
        /// 刷新背包时的飞行动画协程
        /// </summary>
        Coroutine mFlyingRoutine;
        /// <summary>
        /// 刷新背包时的宝石信息更新协程
        /// </summary>
        Coroutine mInlayRoutine;
        /// <summary>
        /// 物品栏是否更新中
        /// </summary>
        /// <value>The update bag.</value>
        public bool BagUpdating
        {
            // True from the moment OnRefushUI starts a refresh until DoUpdateBag reaches its end.
            // A refresh cut short by a newer one leaves it true for the newer run.
            get{return mUpdateBag;}
        }
        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }

            // The panel starts unlocked, with no cost shown and composing disabled until a gem is
            // chosen and checked in DoUpdateInlay.
            锁定层.SetActive(false);
            合成消耗货币.text = "0";
            合成按钮.isEnabled = false;
            
            UIToggledObjects togs = 咒文置换页签.GetComponent<UIToggledObjects>();
            if( null != togs )
            {
                // Turned off so that selecting 咒文置换页签, which OnChangePage immediately reverts,
                // does not drive the objects tied to that toggle.
                togs.enabled = false;
            }
            //绑定直接刷新接口
            if( null != InSceneLogicModel.Inst )
            {
                // Every bag update refreshes this view. The handler is removed again in
                // DestroyImpl.
                InSceneLogicModel.Inst.OnUpdateItemBag += OnRefushUI;
            }

            UpdateComposePage();
            return true;
        }
        /// <summary>
        /// 渐变结束回调
        /// </summary>
        /// <param name="fadeIn"></param>
        protected override void OnFadeOvered(bool fadeIn)
        {
            base.OnFadeOvered(fadeIn);
            if (fadeIn )
            {
                //激活物品栏时间注册
                if (null != mItemBag)
                {
                    // The grid is marked Already only once the fade-in has finished.
                    mItemBag.Already = true;
                }
            }
        }
        public override bool OnRefushUI(params object[] ps)
        {
            // Only a coroutine started by name can be stopped by name, which is why DoUpdateBag is
            // started with a string. Its nested fly and inlay coroutines must be stopped
            // separately, because stopping the parent does not stop coroutines it started.
            StopCoroutine("DoUpdateBag");
            if (null != mFlyingRoutine)
            {
                StopCoroutine(mFlyingRoutine);
                mFlyingRoutine = null;
            }
            if (null != mInlayRoutine)
            {
                StopCoroutine(mInlayRoutine);
                mInlayRoutine = null;
            }
            mUpdateBag = true;
            StartCoroutine("DoUpdateBag");
            return true;
        }

        public void OnChangePage()
        {
            // UIToggle.current is the toggle whose change triggered this callback. The call for a
            // toggle being switched off is ignored.
            if (!UIToggle.current.value)
            {
                return;
            }
            if (UIToggle.current == 咒文置换页签)
            {
                PopupDialogView.Popup(弹框类型.错误提示, new object[]{
                                                                SharedShowStrings.提示.ToString(),
                                                                SharedShowStrings.此功能暂未开放.ToString() + "，" + SharedShowStrings.敬请期待.ToString()
                                                                });
                // Forces the gem tab back on so the unopened spell-swap page does not stay
                // selected.
                宝石合成页签.value = true;
            }
        }

        bool OnTempClose(弹框按钮 t, params object[] ps)
        {
            // Returns true for any button, because the product popup opened from DoUpdateBag needs
            // no follow-up.
            return true;
        }
        /// <summary>
        /// 刷新背包：等待解除锁定
        /// </summary>
        /// <returns>The update bag.</returns>
        IEnumerator DoUpdateBag()
        {
            yield return 0;
            //首先锁定界面
            锁定层.SetActive(true);
            // Each refresh first plays the flying icons for whatever requirement slots are active.
            // The rest of the refresh waits until the last icon has had time to arrive.
            mFlyingRoutine = StartCoroutine(DoFlyingIcons());
            yield return mFlyingRoutine;
            mFlyingRoutine = null;
            // Looks up what now sits in the slot recorded by OnComposed. If gems of the same id
            // remain there after a compose, the page is rebuilt for them.
            mSelectGemItem = AutoSingleT<SharedItemBag>.Inst[mLastComposeIndex];
            //如果还是选中这个物品
            if (null != mSelectGemItem && mSelectGemItem.id == mLastComposeID)
            {
                // mComposedGemData is re-read for the gem still in the slot, so the requirement
                // slots and the button state reflect the reduced stack.
                mComposedGemData = InlayItemLuaTable.Inst[mSelectGemItem.id];
                //合成
                if (null != mComposedGemData)
                {
                    mInlayRoutine = StartCoroutine(DoUpdateInlay());
                    yield return mInlayRoutine;
                    mInlayRoutine = null;
                    yield return 0;
                    // The popup shows the item given by CompProductItemID with 物品操作类型.max, and
                    // OnTempClose simply lets it close.
                    PopupDialogView.Popup(弹框类型.镶嵌物品详情, new PopupDialogView.ButtonEventHandler(OnTempClose),
                        new object[] { 物品操作类型.max, mComposedGemData.CompProductItemID,0 });
                }
            }
            else
            {
                //清空合成面板
                IconViewItemBase itemIcon = null;
                //成品图标
                itemIcon = 成品图标.GetComponentInChildren<IconViewItemBase>();

                if ((null != itemIcon))
                {
                    Destroy(itemIcon.gameObject);
                }
                //逐个清理需求图标
                for (int i = 0; i < 需求图标.Length; i++)
                {
                    // Slots hidden by DoUpdateInlay are reactivated here, so an empty page shows
                    // all 需求图标.
                    需求图标[i].SetActive(true);
                    itemIcon = 需求图标[i].GetComponentInChildren<IconViewItemBase>();
                    if ((null != itemIcon))
                    {
                        Destroy(itemIcon.gameObject);
                    }
                }
                合成消耗货币.text = "0";
                合成按钮.isEnabled = false;
                mSelectGemItem = null;
                // Restores the values the fields start with, so nothing from the previous compose
                // carries into the next refresh.
                mLastComposeIndex = -1;
                mLastComposeID = 0;
                mComposedGemData = null;
            }  
            //解锁界面
            锁定层.SetActive(false);
            mUpdateBag = false;
        }
        /// <summary>
        /// 执行飞行动画
        /// </summary>
        IEnumerator DoFlyingIcons()
        {
            // Collects the 图标 sprite of each IconViewDynamicItem found under an active requirement
            // slot. Slots without one add nothing.
            List<UISprite> iconList = new List<UISprite>();
            for(int i = 0;i < 需求图标.Length;i++)
            {
                if (需求图标[i].activeSelf)
                {
                    IconViewDynamicItem icon = 需求图标[i].GetComponentInChildren<IconViewDynamicItem>();
                    if (null != icon && null != icon.图标)
                    {
                        iconList.Add(icon.图标);
                    }
                }
            }
            yield return 0;
            float time = 0;
            for (int i = 0; i < iconList.Count; i++)
            {
                // A copy of the sprite flies, so the original icon stays in its slot.
                GameObject spObj = GameObject.Instantiate(iconList[i].gameObject) as GameObject;
                UISprite sp = spObj.GetComponent<UISprite>();
                // The copy is drawn 10 above the root panel's depth so it shows on top while it
                // flies.
                sp.depth = RootPanel.depth + 10;
                Transform flyTrans = spObj.transform;
                // The copy is first placed at the source icon's origin and then moved under 成品图标.
                // Setting Transform.parent keeps the world position, so localPosition now holds
                // the offset from the product slot.
                flyTrans.parent = iconList[i].transform.parent;
                flyTrans.localPosition = Vector3.zero;
                flyTrans.parent = 成品图标.transform;
                flyTrans.localScale = Vector3.one;
                float dist = flyTrans.localPosition.magnitude;
                // Flight time is distance divided by 图标飞行速度: an offset of 200 at speed 100 takes 2
                // seconds.
                time = dist / 图标飞行速度;
                StartCoroutine(DoFlySingleGemIcon(flyTrans, time));
                // The next icon is launched after half of this flight time, so flights overlap.
                // With 2-second flights, icons start 1 second apart.
                yield return new WaitForSeconds(time * 0.5f);
            }
            // Waits half of the last flight time again before finishing. With no icons, time is 0
            // and this returns at once. The last icon's grow and shrink phase may still be running
            // when it returns.
            yield return new WaitForSeconds(time * 0.5f);
        }
        IEnumerator DoFlySingleGemIcon(Transform flyTrans,float timer)
        {
            // Moves the copy linearly from its offset to the product slot's origin over timer
            // seconds, then grows it to 1.2 and shrinks it to 0 before destroying it.
            Vector3 startPos = flyTrans.localPosition;
            float delay = 0;
            while (delay < timer)
            {
                yield return 0;
                delay += Time.deltaTime;
                // delay/timer runs from 0 to at least 1, and at 1 the position is startPos minus
                // startPos, which is zero. The line after the loop removes any overshoot from the
                // last frame.
                flyTrans.localPosition = startPos + (delay/timer)*(-startPos);
            }
            flyTrans.localPosition = Vector3.zero;
            float scale = 1;
            while (scale < 1.20f)
            {
                yield return 0;
                // With 图标缩放速度 at 2, growing from 1 to 1.2 takes about 0.1 seconds and shrinking
                // from 1.2 to 0 about 0.6 seconds.
                scale += 图标缩放速度 * Time.deltaTime;
                flyTrans.localScale = new Vector3(scale, scale, scale);
            }
            while (scale > 0)
            {
                yield return 0;
                scale -= 图标缩放速度 * Time.deltaTime;
                flyTrans.localScale = new Vector3(scale, scale, scale);
            }
            flyTrans.localScale = Vector3.zero;
            Destroy(flyTrans.gameObject);
        }

        /// <summary>
        /// 更新宝石合成
        /// </summary>
        public void UpdateComposePage()
        {
            //初始化物品包裹
            if (null == mItemBag)
            {
                // The item grid is created only on the first call, and its selection event is
                // wired to OnGemSelected.
                mItemBag = SharedUIViewData.AddItemGridPanel(背包面板);
                mItemBag.OnItemGridSelected += OnGemSelected;
                //增加黄昏界面，在淡入时同步显示和隐藏
                if (!忽略淡入关联面板.Contains(mItemBag.RootPanel))
                {
                    忽略淡入关联面板.Add(mItemBag.RootPanel);
                }
            }
            // Every call, including the first, refills the grid for the 宝石合成界面 context.
            mItemBag.UpdateBag(背包显示场合.宝石合成界面);
        }
        /// <summary>
        /// 宝石选择
        /// </summary>
        /// <param name="bag"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        bool OnGemSelected(BagType bag, ItemBaseData item)
        {
            // A gem opens the detail popup in 合成 mode with OnReadyCompose as its button handler,
            // and false is returned. A null item or any other item type returns true.
            if (item != null && item.ItemType == 物品类型.宝石)
            {
                PopupDialogView.Popup(弹框类型.镶嵌物品详情, new PopupDialogView.ButtonEventHandler(OnReadyCompose),
                    new object[] { 物品操作类型.合成, item });
                return false;
            }
            return true;
        }
        /// <summary>
        /// 询问是否开始合成
        /// </summary>
        /// <returns>The ready compose.</returns>
        /// <param name="t">T.</param>
        /// <param name="ps">Ps.</param>
        bool OnReadyCompose(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认)
            {
                // ps[0] is taken as the item passed to the popup. A missing config leaves the page
                // as it is and still returns true.
                mSelectGemItem = ps[0] as ItemBaseData;
                //查找合成物品
                mComposedGemData = InlayItemLuaTable.Inst[mSelectGemItem.id];
                if (null != mComposedGemData)
                {
                    //合成成功，但是下一个宝石为空时，预合成等级到头了
                    if( mComposedGemData.CompProductItemID <= 0 )
                    {
                        // A CompProductItemID of 0 or below means there is no next gem. An error
                        // popup is shown and false is returned without touching the slots.
                        PopupDialogView.Popup(弹框类型.错误提示, new object[] { 
                            SharedShowStrings.提示.ToString(),
                            SharedShowStrings.当前宝石已达最高等级.ToString() + "，"+ SharedShowStrings.不能继续合成.ToString() 
                            });
                        return false;
                    }
                    // Started without storing the coroutine, so OnRefushUI cannot stop this run
                    // through mInlayRoutine.
                    StartCoroutine(DoUpdateInlay());
                }
            }
            return true;
        }
        /// <summary>
        /// 执行宝石信息更新
        /// </summary>
        IEnumerator DoUpdateInlay()
        {
            SharedItemBag itemBag = AutoSingleT<SharedItemBag>.Inst;
            // CompNeedItemNum decides how many requirement slots are used. hasCount is filled by
            // FindGroupItems and is later compared with needCount to decide whether the button is
            // enabled.
            int needCount = mComposedGemData.CompNeedItemNum;
            int hasCount = 0;
            List<TwoData<ItemBaseData, byte>> itemList = itemBag.FindGroupItems(mSelectGemItem.id, true, ref hasCount);
            int index = 0;
            for (int i = 0; i < needCount; i++)
            {
                // Filling stops at the number of 需求图标 slots or when no grouped stack is left.
                if (i >= 需求图标.Length)
                {
                    break;
                }
                if (itemList.Count <= 0)
                {
                    break;
                }
                //扣除使用的格子
                ItemBaseData itemData = itemList[0].First;
                // Each slot takes one gem from the first stack in the list, and a stack is dropped
                // once its count reaches 0. Example: with a need of 3 and stacks (A,2),(B,5),
                // slots 0 and 1 show A, A is removed, and slot 2 shows B.
                itemList[0].Second--;
                if (itemList[0].Second <= 0)
                {
                    itemList.RemoveAt(0);
                }
                //需求图标
                需求图标[i].SetActive(true);
                IconViewItemBase itemIcon = 需求图标[i].GetComponentInChildren<IconViewItemBase>();
                if ((null != itemIcon))
                {
                    Destroy(itemIcon.gameObject);
                }
                IconViewDynamicItem icon = SharedUIViewData.AddDynamicItemIcon(itemData, 需求图标[i]);
                if(null != icon)
                {
                    // Each filled slot shows a single gem, whatever the stack size.
                    icon.SetData(BagType.bag, itemData, 1, true);
                    //以防止快速连续创建出错
                    yield return 0;
                }
                // index counts the filled slots, so the next loop starts right after them.
                index++;
            }
            //缺少部分应该是米黄色格子
            for (int i = index; i < needCount; i++)
            {                
                // Slots the bag cannot fill show a static icon of the same gem under a grey
                // translucent mask, drawn 3 above the icon's depth.
                需求图标[i].SetActive(true);
                IconViewItemBase itemIcon = 需求图标[i].GetComponentInChildren<IconViewItemBase>();
                if ((null != itemIcon))
                {
                    Destroy(itemIcon.gameObject);
                }
                IconViewStaticItem icon = SharedUIViewData.AddStaticItemIcon(mSelectGemItem.id, 0, 需求图标[i]);
                if(null != icon)
                {
                    icon.SetData(mSelectGemItem.id, 0, true);
                    UISprite maskSp = SharedUIViewData.AddUISprite(icon.gameObject, UI图包类型.D_jiugongge, "蒙版1", null, UIBasicSprite.Type.Sliced);
                    if( null != maskSp )
                    {
                        maskSp.color = new Color(0.7f,0.7f,0.7f,0.4f);
                        maskSp.depth = icon.depth + 3;
                    }
                    yield return 0;
                } 
                index++;             
            }
            //剩余的格子将不会使用，移除
            for (int i = index; i < 需求图标.Length; i++)
            {         
                // Slots beyond needCount lose their icon and are hidden. The reset branch of
                // DoUpdateBag shows them again.
                IconViewItemBase itemIcon = 需求图标[i].GetComponentInChildren<IconViewItemBase>();
                if ((null != itemIcon))
                {
                    Destroy(itemIcon.gameObject);
                }
                需求图标[i].SetActive(false);
            }
            //更新合成目标
            IconViewStaticItem productIcon = 成品图标.GetComponentInChildren<IconViewStaticItem>();
            if ((null != productIcon))
            {
                Destroy(productIcon.gameObject);
            }
            //老板说，没有合成后的目标就不显示图标，以前显示的是和消耗一样的
            if (mComposedGemData != null)
            {
                productIcon = SharedUIViewData.AddStaticItemIcon(mComposedGemData.CompProductItemID, 0, 成品图标);
                if (null != productIcon)
                {
                    productIcon.SetData(mComposedGemData.CompProductItemID, 0, true);
                    yield return 0;
                }
            }
            //是否满足合成条件
            if (mComposedGemData != null)
            {
                bool money = false;
                // Coins are checked against the player's Money, and a cost above it turns the
                // label red.
                if ( mComposedGemData.CompNeedCoins > LocalPlayer.Inst.ConsumeInfo.Money)
                {
                    合成消耗货币.color = Color.red;
                    money = false;
                }
                else
                {
                    合成消耗货币.color = Color.white;
                    money = true;
                }
                合成消耗货币.text = mComposedGemData.CompNeedCoins.ToString();
                // Both conditions must hold. For example, a need of 3 with a hasCount of 2 keeps
                // the button off even when there are enough coins.
                if ( hasCount >= needCount && money)
                {
                    合成按钮.isEnabled = true;
                }
                else
                {
                    合成按钮.isEnabled = false;
                }
            }
        }
        void OnComposed()
        {
            if (mSelectGemItem != null)
            {
                // Sends a single-gem compose request for the selected gem's id, wrapped in
                // C2S_Msg_LockScreen.
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_GemCompose>.Create(宝石合成类型.单个,mSelectGemItem.id));
                // The slot and id are remembered so that DoUpdateBag can tell, after the bag
                // refresh, whether gems of the same id remain in that slot.
                mLastComposeIndex = mSelectGemItem.index;
                mLastComposeID = mSelectGemItem.id;
            }
        }

        public override void OnClose()
        {
            if( null != mItemBag )
            {
                // The embedded grid is closed before the base panel closes.
                mItemBag.OnClose();
            }
            base.OnClose();
        }

        protected override void DestroyImpl()
        {
            //解除面板刷新绑定
            if( null != InSceneLogicModel.Inst )
            {
                // Balances the subscription made in InitView, so a destroyed view is no longer
                // refreshed by bag updates.
                InSceneLogicModel.Inst.OnUpdateItemBag -= OnRefushUI;
            }
        }
    }
}
