/*
 * Rich-text view that decides which gift and privilege sections to show for the VIP level in
 * VIP等级. Its tag handler sets mHasGiftItem at VIP_AWARD_GIFT_TITLE, and the gift tags that follow
 * are shown or hidden by that flag, so the title tag must come first in the text. VIP_FREEDOM tags
 * are expanded by parsing the level's FreedomStr with this same handler. When the level changes,
 * Update resets the parse state held here and in the base class and sets 重新解析 so the text is
 * rebuilt.
 */
using Assets.Script.Tools;
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Objects.Characters;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.UIView.Item;

namespace Assets.Script.UIView.VIP
{
    public class VIPFreedomRichView : GiftItemRichTextView
    {
        public byte VIP等级;//setup by parent. 

        /// <summary>
        /// Level the current parse was built for. It starts at 0, so a view that begins at level 0
        /// skips the first reset.
        /// </summary>
        byte mLastVIPLv;
        VIPLuaTable.ValDesc mVipMetaData;
        bool mHasGiftItem = false;
        Dictionary<byte, TwoData<byte, short>> mFreedomList = new Dictionary<byte, TwoData<byte, short>>();

        override protected bool OnHandleTagBegin(HtmlTagType tag, string value)
        {
            // Loaded lazily in case tags arrive before Update has loaded the row; when the level
            // has no row, every tag goes to the base handler.
            if (mVipMetaData == null)
            {
                mVipMetaData = VIPLuaTable.Inst[VIP等级];
            }
            if (mVipMetaData != null)
            {
                switch (tag)
                {
                    case HtmlTagType.VIP_AWARD_GIFT_TITLE://礼包描述
                        int id = -1;
                        // Level 1 takes its gift id from the FIRST_RECHARGE_GIFT_ID array, indexed
                        // by the player's job; other levels read the id from the level row by job.
                        if (VIP等级 == 1)
                        {
                            int[] giftIDList = ConstLuaTable.Inst.IntArrayValue(ConstName.FIRST_RECHARGE_GIFT_ID);
                            id = giftIDList[LocalPlayer.Inst.Job];
                        }
                        else
                        {
                            id = mVipMetaData[(LuaSupport.LuaDataTable.职业类型)LocalPlayer.Inst.Job];
                        }
                        ItemLuaTable.ValDesc trItem = ItemLuaTable.Inst[id];

                        // Without an item, this title's own text is suppressed, and the gift tags
                        // below are suppressed too.
                        mHasGiftItem = null != trItem;
                        if (!mHasGiftItem)
                        {
                            NextTextIsNotShow = true;
                        }
                        // Unlike the other cases, this one leaves the switch and still reaches the
                        // base handler.
                        break;
                    case HtmlTagType.GIFT_GIVE_COIN_TITLE:
                    case HtmlTagType.GIFT_GIVE_COIN_TYPE:
                    case HtmlTagType.GIFT_GIVE_ITEM_TITLE:
                    case HtmlTagType.GIFT_GIVE_ITEM:
                    case HtmlTagType.GIFT_RANDOM_ITEM_TITLE1:
                    case HtmlTagType.GIFT_RANDOM_ITEM_TITLE2:
                    case HtmlTagType.GIFT_RANDOM_ITEM:
                        // Gift detail tags go to the base handler only when a gift exists;
                        // otherwise their following text is suppressed and the tag is treated as
                        // handled.
                        if (!mHasGiftItem)
                        {
                            NextTextIsNotShow = true;
                        }
                        else
                        {
                            return base.OnHandleTagBegin(tag, value);
                        }
                        return true;
                    case HtmlTagType.VIP_AWARD_GIFT_NONE:
                        // This is the inverse case: the "no gift" text is hidden when a gift
                        // exists.
                        if (mHasGiftItem)
                        {
                            NextTextIsNotShow = true;
                        }
                        return true;
                    case HtmlTagType.VIP_FREEDOM://vip freedom
                        if (!string.IsNullOrEmpty(mVipMetaData.FreedomStr))
                        {
                            // The nested parser feeds the same handlers, so tags inside FreedomStr
                            // render inline in this view; the tree it returns is not used.
                            HtmlParse hpFreedom = new HtmlParse();
                            hpFreedom.OnReadTagBegin += this.OnHandleTagBegin;
                            hpFreedom.OnReadTagEnd += OnHandleTagEnd;
                            hpFreedom.OnReadText += OnCreateText;

                            StrTreeNode ndRootFree = null;
                            hpFreedom.DoParseString(mVipMetaData.FreedomStr, out ndRootFree);
                        }
                        return true;
                }
            }

            return base.OnHandleTagBegin(tag, value);
        }

        override protected void Update()
        {
            // Example: the parent changes VIP等级 from 3 to 4, and on the next frame the gift lists,
            // random-count bounds and error flag are cleared, the row for level 4 is loaded, and a
            // reparse is requested before base.Update runs.
            if (mLastVIPLv != VIP等级)
            {
                mGivedItemList.Clear();
                mRandomItemMinNum = mRandomItemMaxNum = 0;
                mRandomItemList.Clear();
                mParasGiftItemError = false;
                mLastVIPLv = VIP等级;
                mFreedomList.Clear();
                mHasGiftItem = false;
                mVipMetaData = VIPLuaTable.Inst[VIP等级];

                重新解析 = true;
            }
            base.Update();
        }

    }
}
