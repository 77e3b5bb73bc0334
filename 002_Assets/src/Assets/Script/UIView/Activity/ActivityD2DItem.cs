/*
 * Displays one entry of an activity list and routes its button either to entering the activity or
 * to buying extra entries. When the ActivityInfo already holds its data, SetParam fills the entry.
 * It computes the free entries left from MaxTimes and Times, and the purchases left from the VIP
 * table for the player's VIP level, then raises OnInfoGottaed. Without data, it blanks the
 * counters and requests the info from the server. OnGoTo checks which of 前往 and 购买 SetParam left
 * active to decide what a click does, then raises OnGoToBtnClick.
 */
using UnityEngine;
using Assets.Script.Shared;
using Assets.Script.Objects.Characters;
using Assets.Script.Tools;
using Assets.Script.LuaSupport.LuaDataTable;
using LuaDataTable = Assets.Script.LuaSupport.LuaDataTable;
using System.Collections.Generic;
using Assets.Script.Network.TcpIP;
using Assets.Script.Network.Messages;
using Assets.Script.Text;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Chat;
using Assets.Script.UIView.Popup;

namespace Assets.Script.UIView.Activity
{
    public class ActivityD2DItem : MonoBehaviour
    {
        #region inspector参数
        public UISprite 图片;
        public UILabel 活动名;
        public UILabel 活动简介;
        public UILabel 需求等级;
        public UILabel 可购买次数;
        public UILabel 可前往次数;
        public UIButton 前往按钮;

        public GameObject 前往;
        public GameObject 购买;
        #endregion

        private ActivityInfo mInfo;
        /// <summary>
        /// Price of the next purchase, read from the VIP price table; 0 when nothing can be bought.
        /// </summary>
        private int mBuyPrices = 0;
        public delegate void EventHandler();
        public delegate void InfoEventHandler(活动绑定功能类型 t, ActivityD2DItem item);
        public event EventHandler OnGoToBtnClick;
        /// <summary>
        /// Raised by SetParam only when the info already holds its data.
        /// </summary>
        public event InfoEventHandler OnInfoGottaed;

        public void SetParam(ActivityInfo info)
        {
            mInfo = info;
            // Only the two supported activity types get an enabled button here; when data is
            // present, the checks further down set it again.
            switch (mInfo.FuncType)
            {
                case 活动绑定功能类型.无尽挑战:
                case 活动绑定功能类型.天降财神:
                    前往按钮.isEnabled = true;
                    break;
                default:
                    前往按钮.isEnabled = false;
                    break;
            }
            活动名.text = info.Name;

            if (info.DataOvered)
            {
                byte vip_lv = SharedVipInfo.Inst.VipLv;
                图片.spriteName = mInfo.Image;
                活动简介.text = info.Desc;
                需求等级.text = string.Format("（{0}{1}）", SharedShowStrings.需要等级.ToString(), info.Lv.ToString());
                if (LocalPlayer.Inst.Lvl < info.Lv)
                {
                    需求等级.color = Color.red;
                }
                else
                {
                    需求等级.color = Color.white;
                }

                // c is the count GetABTimes returns for the instance, and list maps a purchase
                // number to its price. Both keep their empty values for other activity types, or
                // when the VIP level has no table entry.
                int c = 0;
                Dictionary<byte, short> list = null;
                int sid = 0;
                VIPLuaTable.ValDesc vipx = VIPLuaTable.Inst[vip_lv];
                if (vipx != null)
                {
                    switch (info.FuncType)
                    {
                        case 活动绑定功能类型.无尽挑战:
                            sid = LuaDataTable.ConstLuaTable.Inst.IntValue(ConstName.FOREVER_FIGHT_INSTANCE_ID);
                            c = SharedCopyScenesInfo.Inst.SceneChaps.GetABTimes(sid);
                            list = vipx[VIP特权购买类型.无尽挑战];
                            break;
                        case 活动绑定功能类型.天降财神:
                            sid = LuaDataTable.ConstLuaTable.Inst.IntValue(ConstName.GOLD_GOD_INSTANCE_ID);
                            c = SharedCopyScenesInfo.Inst.SceneChaps.GetABTimes(sid);
                            list = vipx[VIP特权购买类型.天降财神];
                            break;
                    }
                }
                // Free entries left are MaxTimes minus Times, shown as 0 in red once they are used
                // up.
                int max_times = info.MaxTimes;
                if (info.Times >= max_times)
                {
                    可前往次数.text = 0.ToString();
                    可前往次数.color = Color.red;
                }
                else
                {
                    可前往次数.text = (max_times - info.Times).ToString();
                    可前往次数.color = Color.white;
                }

                bool buy_can_goto = false;
                if (vipx != null)
                {
                    可购买次数.transform.parent.gameObject.SetActive(true);
                    if (list != null)
                    {
                        // list.Count is the number of purchases offered, and the next price is
                        // looked up at key c + 1. With three prices and c = 1, two purchases
                        // remain and the price is list[2].
                        if (c >= list.Count)
                        {
                            可购买次数.text = 0.ToString();
                            可购买次数.color = Color.red;
                            mBuyPrices = 0;
                            buy_can_goto = false;
                        }
                        else
                        {
                            可购买次数.text = (list.Count - c).ToString();
                            可购买次数.color = Color.white;
                            mBuyPrices = list[(byte)(c + 1)];
                            buy_can_goto = true;
                        }
                    }
                }
                else
                {
                    可购买次数.transform.parent.gameObject.SetActive(false);
                    mBuyPrices = 0;
                }

                // Starts in go mode and switches to buy mode below only when free entries are used
                // up but a purchase is possible. For example, MaxTimes 2, Times 2 and one purchase
                // left enables the button with 购买 shown. A player level below info.Lv disables the
                // button in every case.
                购买.SetActive(false);
                前往.SetActive(true);

                if ((info.Times >= max_times && !buy_can_goto) || LocalPlayer.Inst.Lvl < info.Lv)
                {
                    前往按钮.isEnabled = false;
                }
                else
                {
                    前往按钮.isEnabled = true;
                    if (info.Times >= max_times && buy_can_goto)
                    {
                        前往.SetActive(false);
                        购买.SetActive(true);
                    }
                }

                if (OnInfoGottaed != null)
                {
                    OnInfoGottaed(mInfo.FuncType, this);
                }
            }
            else
            {
                // No data yet: only the purchase row's visibility is set, based on whether the VIP
                // table has a list for this type. Both counters are blanked, and the info for
                // info.ID is requested with C2S_GetActivityInfo through C2S_Msg_LockScreen.
                byte vip_lv = SharedVipInfo.Inst.VipLv;
                VIPLuaTable.ValDesc vipx = VIPLuaTable.Inst[vip_lv];
                if (vipx != null)
                {
                    Dictionary<byte, short> list = null;
                    switch (info.FuncType)
                    {
                        case 活动绑定功能类型.无尽挑战:
                            list = vipx[VIP特权购买类型.无尽挑战];
                            break;
                        case 活动绑定功能类型.天降财神:
                            list = vipx[VIP特权购买类型.天降财神];
                            break;
                    }
                    if (list != null)
                    {
                        可购买次数.transform.parent.gameObject.SetActive(false);
                    }
                    else
                    {
                        可购买次数.transform.parent.gameObject.SetActive(true);
                    }
                    可购买次数.text = string.Empty;
                    可前往次数.text = string.Empty;
                }
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_GetActivityInfo>.Create(info.ID));
            }
        }

        /// <summary>
        /// The click follows the state SetParam left. With 前往 active, it closes the activity list
        /// if one is open and opens the multiplayer activity view for the instance ID. With 购买
        /// active, it opens the purchase dialog with that ID and mBuyPrices. OnGoToBtnClick is
        /// raised afterwards for every activity type.
        /// </summary>
        public void OnGoTo()
        {
            switch (mInfo.FuncType)
            {
                case 活动绑定功能类型.无尽挑战:
                    int fid = LuaDataTable.ConstLuaTable.Inst.IntValue(ConstName.FOREVER_FIGHT_INSTANCE_ID);
                    if (前往.activeSelf)
                    {
                        if (null != UISingleViewFadePanel<ActivityView>.Inst)
                        {
                            UISingleViewFadePanel<ActivityView>.Inst.OnClose();
                        }
                        MultiActivityCopySceneView v = SharedUIViewData.LoadUIViewRes<MultiActivityCopySceneView>(界面类型.多人活动界面);
                        v.副本ID = fid;
                        v.类型 = 活动绑定功能类型.无尽挑战;
                    }
                    else if (购买.activeSelf)
                    {
                        PopupDialogView.Popup(弹框类型.购买副本次数, false, fid, mBuyPrices);
                    }
                    break;
                case 活动绑定功能类型.天降财神:
                    int gid = LuaDataTable.ConstLuaTable.Inst.IntValue(ConstName.GOLD_GOD_INSTANCE_ID);
                    if (前往.activeSelf)
                    {
                        if (null != UISingleViewFadePanel<ActivityView>.Inst)
                        {
                            UISingleViewFadePanel<ActivityView>.Inst.OnClose();
                        }
                        MultiActivityCopySceneView v = SharedUIViewData.LoadUIViewRes<MultiActivityCopySceneView>(界面类型.多人活动界面);
                        v.副本ID = gid;
                        v.类型 = 活动绑定功能类型.天降财神;
                    }
                    else if (购买.activeSelf)
                    {
                        PopupDialogView.Popup(弹框类型.购买副本次数, false, gid, mBuyPrices);
                    }
                    break;
            }

            if (OnGoToBtnClick != null)
            {
                OnGoToBtnClick();
            }
        }
    }
}
