/*
 * Extends SimpleRichText so its tag handling can render the contents of the gift item 物品ID. Coin
 * tags show a currency image and amount, and item tags list fixed and random rewards in their
 * quality colors. A tag's following text is hidden through NextTextIsNotShow when the gift has no
 * matching part. GIFT_GIVE_ITEM_TITLE loads the reward lists and the random count range into
 * fields, so it must come before the GIFT_GIVE_ITEM and GIFT_RANDOM tags that read them. Setting
 * 更新 clears that state and has the base class parse again.
 */
using System;
using System.Collections.Generic;
using Assets.Script.UIView.Control;
using UnityEngine;
using Assets.Script.Tools;
using Assets.Script.Text;
using Assets.Script.LuaSupport.LuaDataTable;

using Assets.Script.Shared;

using Assets.Script.Logic.Models;


using Assets.Script.UIView.Popup;

using Assets.Script.Network.TcpIP;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;

using Assets.Script.UIView.Template;

using Assets.Script.UIHlp;

using Assets.Script.LuaSupport;

using Assets;



namespace Assets.Script.UIView.Item
{
    /// <summary>
    /// 礼包物品的富文本tag解析
    /// </summary>
    public class GiftItemRichTextView : SimpleRichText
    {
        #region 通过编辑器设置的值
        /// <summary>
        /// 物品ID
        /// </summary>
        public int 物品ID;
        /// <summary>
        /// 更新
        /// </summary>
        public bool 更新;
        #endregion
        #region 仅作为解析礼包时需要的记录值
        /// <summary>
        /// 礼包物品赠送物品最小个数(不会大于0)
        /// </summary>
        protected int mRandomItemMinNum;
        /// <summary>
        /// 礼包物品赠送物品最大个数(不会大于0)
        /// </summary>
        protected int mRandomItemMaxNum;
        /// <summary>
        /// 读取礼包参数出错
        /// </summary>
        protected bool mParasGiftItemError;
        /// <summary>
        /// 被赠送的物品表
        /// </summary>
        protected List<TwoData<int, short>> mGivedItemList = new List<TwoData<int, short>>();
        /// <summary>
        /// 被从随机包中赠送的物品表
        /// </summary>
        protected List<TwoData<int, short>> mRandomItemList = new List<TwoData<int, short>>();
        #endregion

        /// <summary>
        /// 处理字符分隔符
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        protected override bool OnHandleTagBegin(HtmlTagType tag, string value)
        {
            switch (tag)
            {
                #region 礼包铜钱部分
                //礼包赠送铜钱标题
                #region
                case HtmlTagType.GIFT_GIVE_COIN_TITLE:
                    // This case ends with break rather than return. After possibly hiding the next
                    // text, the tag still goes to the base handler.
                    if (!ItemLuaTable.GiftIsCoins(物品ID))
                    {
                        NextTextIsNotShow = true;
                    }
                    break;
                    //礼包赠送铜钱类型
                    #endregion
                case HtmlTagType.GIFT_GIVE_COIN_TYPE:
                    if (!ItemLuaTable.GiftIsCoins(物品ID))
                    {
                        NextTextIsNotShow = true;
                    }
                    else
                    {
                        // For a coin gift, the currency image is emitted by handling an IMAGE_ID
                        // tag whose value is 公用图标图包1/ followed by the currency's Image, and the
                        // amount is passed on with SetParam.
                        bool bResult = false;
                        货币类型 moneyType = 货币类型.max;
                        long moneyNum = 0;
                        if (ItemLuaTable.GetGiftGivedCoins(物品ID, ref moneyType, ref moneyNum))
                        {
                            PropLuaTable.ValDesc val = PropLuaTable.Inst[(int)moneyType];
                            if (val != null)
                            {
                                bResult = OnHandleTagBegin(HtmlTagType.IMAGE_ID, UI图包类型.公用图标图包1.ToString() + "/" + val.Image);
                            }
                            SetParam(moneyNum);
                            // Returns false when the currency has no PropLuaTable entry, because
                            // no image tag was handled. The amount is still set.
                            return bResult;
                        }
                    }
                    // Reached when the gift is not a coin gift or its coin data cannot be read. In
                    // the second case the next text is not hidden.
                    return true;
                #endregion
                #region 礼包赠送确定物品部分
                //礼包赠送物品标题
                case HtmlTagType.GIFT_GIVE_ITEM_TITLE:
                    //不是礼包物品
                    if (!ItemLuaTable.GiftIsItems(物品ID))
                    {
                        NextTextIsNotShow = true;
                        // The error flag makes every later item and random tag hide its text as
                        // well.
                        mParasGiftItemError = true;
                    }//读取礼包赠送物品信息失败
                    else if (!ItemLuaTable.GetGiftDropedItems(物品ID, ref mGivedItemList, 
                        ref mRandomItemMinNum, ref mRandomItemMaxNum, ref mRandomItemList))
                    {
                        NextTextIsNotShow = true;
                        mParasGiftItemError = true;
                    }
                    else if (mGivedItemList.Count <= 0)
                    {
                        // An empty fixed list hides only this title. The random section is still
                        // decided by its own tags.
                        NextTextIsNotShow = true;
                    }
                    else
                    {
                        // The title line is the gift's own name followed by a colon, colored by
                        // its quality.
                        ItemLuaTable.ValDesc giftVal = ItemLuaTable.Inst[物品ID];
                        if (giftVal != null)
                        {
                            //标题
                            OnHandleTagBegin(HtmlTagType.FONT_COLOR, giftVal.QualityColorHTTPStr);
                            OnCreateText(giftVal.Name + ":");
                            OnHandleTagEnd(HtmlTagType.FONT_COLOR);
                        }
                    }
                    return true;
                //礼包赠送物品类型
                case HtmlTagType.GIFT_GIVE_ITEM:
                    // Skipped when the title tag failed or found no fixed rewards.
                    if (mParasGiftItemError || mGivedItemList.Count <= 0)
                    {
                        NextTextIsNotShow = true;
                    }
                    else
                    {
                        ItemLuaTable inst = ItemLuaTable.Inst;
                        for (int i = 0;i < mGivedItemList.Count;i++)
                        {
                            // Each reward name is wrapped in its quality color. Ids missing from
                            // ItemLuaTable are skipped.
                            ItemLuaTable.ValDesc val = inst[mGivedItemList[i].First];
                            if (val == null)
                            {
                                continue;
                            }
                            //名字颜色着色
                            OnHandleTagBegin(HtmlTagType.FONT_COLOR, val.QualityColorHTTPStr);
                            string outStr = string.Empty;
                            // Entries are joined with 、 and the last one ends with 。, and a count
                            // other than 1 is appended after X. Example: (A,1),(B,3) gives A、
                            // followed by BX3。
                            if (i < mGivedItemList.Count - 1)
                            {
                                if (mGivedItemList[i].Second == 1)
                                {
                                    outStr = val.Name + "、";
                                }
                                else
                                {
                                    outStr = val.Name + "X" + mGivedItemList[i].Second.ToString() + "、";
                                }
                            }
                            else
                            {
                                if (mGivedItemList[i].Second == 1)
                                {
                                    outStr = val.Name + "。";
                                }
                                else
                                {
                                    outStr = val.Name + "X" + mGivedItemList[i].Second.ToString() + "。";
                                }
                            }
                            OnCreateText(outStr);                            
                            OnHandleTagEnd(HtmlTagType.FONT_COLOR);
                        }
                        // A line break follows the whole list.
                        DoChangeLine();
                    }
                    return true;
                #endregion
                #region 礼包赠送随机物品部分
                // TITLE1 and TITLE2 exclude each other. TITLE1 shows when the random count is
                // fixed and passes it as one parameter; TITLE2 shows when it is a range and passes
                // both ends. Example: min 2, max 2 shows TITLE1 with 2, while min 1, max 3 shows
                // TITLE2 with 1 and 3.
                case HtmlTagType.GIFT_RANDOM_ITEM_TITLE1:
                    //包含随机部分,但是最小值和最大值相等
                    if (mParasGiftItemError || mRandomItemList.Count <= 0)
                    {
                        NextTextIsNotShow = true;
                    }   else if (mRandomItemMinNum != mRandomItemMaxNum)
                    {
                        NextTextIsNotShow = true;
                    }
                    else
                    {
                        SetParam(mRandomItemMinNum);
                    }
                    return true;
                //礼包赠送随机物品标题
                case HtmlTagType.GIFT_RANDOM_ITEM_TITLE2:
                    //包含随机部分 且最小值和最大值不相等
                    if (mParasGiftItemError || mRandomItemList.Count <= 0)
                    {
                        NextTextIsNotShow = true;
                    }
                    else if(mRandomItemMinNum == mRandomItemMaxNum)
                    {
                        NextTextIsNotShow = true;
                    }
                    else 
                    {
                        SetParam(mRandomItemMinNum,mRandomItemMaxNum);
                    }
                    return true;
                //礼包赠送随机物品内容
                case HtmlTagType.GIFT_RANDOM_ITEM:
                    // Random rewards are listed by name only, without counts, using the same 、 and
                    // 。 punctuation.
                    if (mParasGiftItemError || mRandomItemList.Count <= 0)
                    {
                        NextTextIsNotShow = true;
                    }
                    else
                    {
                        ItemLuaTable inst = ItemLuaTable.Inst;
                        for (int i = 0; i < mRandomItemList.Count; i++)
                        {
                            ItemLuaTable.ValDesc val = inst[mRandomItemList[i].First];
                            if (val == null)
                            {
                                continue;
                            }
                            //名字颜色着色
                            OnHandleTagBegin(HtmlTagType.FONT_COLOR, val.QualityColorHTTPStr);
                            string outStr = string.Empty;
                            if (i < mRandomItemList.Count - 1)
                            {
                                outStr = val.Name + "、";
                            }
                            else
                            {
                                outStr = val.Name + "。";
                            }
                            OnCreateText(outStr);
                            OnHandleTagEnd(HtmlTagType.FONT_COLOR);
                        }
                        DoChangeLine();
                    }
                    return true;

                #endregion
            }
            // Tags other than the gift ones, and GIFT_GIVE_COIN_TITLE after its check, are handled
            // by SimpleRichText.
            return base.OnHandleTagBegin(tag, value);
        }

        protected override void Update()
        {
            // The flag turns itself off, so the state is cleared once per request. The error flag
            // has to be cleared here because no tag handler ever sets it back to false.
            if (更新)
            {
                mGivedItemList.Clear();
                mRandomItemMinNum = mRandomItemMaxNum = 0;
                mRandomItemList.Clear();
                mParasGiftItemError = false;
                重新解析 = true;
                更新 = false;
            }
            // The base Update runs every frame after any reset, so the re-parse sees the cleared
            // state.
            base.Update();
        }
    }
}
