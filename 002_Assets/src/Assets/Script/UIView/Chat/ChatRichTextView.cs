/*
 * Turns chat messages into the rich-text markup that SimpleRichText renders, and handles the links
 * inside that markup. ParseChatMsg adds channel, VIP and sender parts. It turns [rrggbb]…[-] color
 * codes and [/name] emoticons into tags, and wraps each attached item's chat text in an ITEM link
 * whose number indexes the item list filled by AddChatMsg and PlayerPopMsg. OnLinkClicked reads
 * those links back, along with ACTOR links and the ROOM links that SendEnterRoomWorldChat sends to
 * the world channel. Bubble mode shows one replaced message and cuts overflow with an ellipsis,
 * while normal mode appends messages and indents wrapped lines.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using UnityEngine;
using stdNGUIUtil = Assets.Script.Tools.NGUIUtil;
using Assets.Script.UIHlp;
using Assets.Script.Objects.Characters;
using Assets.Script.Text;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.TcpIP;
using Assets.Script.UIView.Main;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.CopyScene;
using Assets.Script.UIView.PVP;
using Assets.Script.UIView.Item;
using Assets.Script.Tools;
using Assets.Script.UIView.Control;

namespace Assets.Script.UIView.Chat
{
    public class ChatRichTextView : SimpleRichText
    {
        /// <summary>
        /// When true the view acts as a speech bubble: ParseChatMsg runs in pop mode, overflow is
        /// cut with an ellipsis, and new lines get no indent.
        /// </summary>
        public bool 对话气泡;

        /// <summary>
        /// Items linked from every parsed message, in the order they were found; the number in an
        /// ITEM link is the item's index here, and the list grows with each message.
        /// </summary>
        List<ItemBaseData> mItemList = new List<ItemBaseData>();
        public List<ItemBaseData> ItemList
        {
            get { return mItemList; }
        }

        /// <summary>
        /// Marker drawn against the right edge when bubble text overflows.
        /// </summary>
        static string ReplaceLimitText = "....";

        /// <summary>
        /// Cleared by the CHAT_NEXT_LINE_NOT_ADD_SPACE tag that ends each non-bubble message, and
        /// by PlayerPopMsg; while it is false, DoChangeLineAfter skips one indent and then sets it
        /// back to true.
        /// </summary>
        bool mNextLineAddSpace = true;

        public void AddChatMsg(ChatMessage msg)
        {
            // A leading "<br>" is only wanted when text is already present, so the first message
            // starts on the first line.
            bool cl = !string.IsNullOrEmpty(内容);
            string str = ParseChatMsg(msg, mItemList, cl, false);
            AddText(str);        
        }

        public void PlayerPopMsg(ChatMessage msg)
        {
            string str = ParseChatMsg(msg, mItemList, false, 对话气泡);
            // Set before SetText so the first line change during parsing adds no indent.
            mNextLineAddSpace = false;
            SetText(str);
        }

        /// <summary>
        /// In bubble mode, makes room for "...." at the end of the current line and draws it
        /// right-aligned; in normal mode it does nothing.
        /// </summary>
        protected override void DoReplaceLimitText()
        {
            if (!对话气泡)
            {
                return;
            }
            UIFont font = stdNGUIUtil.FindFont(动态字体类型.SIMHEI);
            int fontSize = mFontSizeTagStack.Peek();
            Vector2 rtSize = CalcTextPrintSize(ReplaceLimitText, font.dynamicFont, fontSize, FontStyle.Normal, true, 1000000, 1000000);
            float canUsedWidth = CalcNowLineCanUsedSpace();
            // The marker fits in the remaining width, so it is placed with its right edge on the
            // view's right edge.
            if (rtSize.x <= canUsedWidth)
            {
                mNowWritePos.x = 视图尺寸.x - rtSize.x;
                DoAddText(ReplaceLimitText, string.Empty, string.Empty, string.Empty, false);
                return;
            }
            float needWidth = rtSize.x;
            // Otherwise, frees space by working back from the last unit on the line until the
            // marker fits.
            for (int i = mNowLineUnits.Count - 1; i >= 0; i--) 
            {
                UIWidget selItem = mNowLineUnits[i];
                int selItemWidth = selItem.width;
                if (selItem is UILabel)
                {
                    UILabel selText = selItem as UILabel;
                    string selTextText = selText.text;
                    Vector2 selTextCanUsedSize = new Vector2(selItemWidth, 0);
                    // Left edge in view coordinates, taken from the centered position; e.g. view
                    // width 200, label x 20 and width 80 give 20 + 100 - 40 = 80.
                    float selTextLeft = selText.transform.localPosition.x + 视图尺寸.x * 0.5f - selItemWidth * 0.5f;
                    // Drops one trailing character at a time until the gap between the label's
                    // right edge and the view edge holds needWidth; with the numbers above and a
                    // needWidth of 50, the label is trimmed until it is at most 70 wide.
                    while (needWidth > (视图尺寸.x - selTextLeft - selTextCanUsedSize.x)) 
                    {
                        selTextText = selTextText.Substring(0, selTextText.Length - 1);
                        if (string.IsNullOrEmpty(selTextText)) 
                        {
                            break;
                        }
                        selTextCanUsedSize = CalcTextPrintSize(selTextText, font.dynamicFont, selText.fontSize, FontStyle.Normal, true, 1000000, 1000000);
                    }
                    // An emptied label is destroyed and its whole width counts toward the room
                    // needed, then the loop moves on to the previous unit.
                    if (string.IsNullOrEmpty(selTextText)) 
                    {
                        needWidth -= selItemWidth;
                        GameObject.Destroy(selItem.gameObject);
                        mNowLineUnits.RemoveAt(i);
                        selItem = null;
                    }
                    else 
                    {
                        Transform selTransform = selText.transform;
                        selText.text = selTextText;
                        Vector3 pos = selTransform.localPosition;
                        // Shifts the label left by half the lost width so the shortened label
                        // keeps its left edge.
                        pos.x -= (selItemWidth - selTextCanUsedSize.x) * 0.5f;
                        selTransform.localPosition = pos;
                        // A trimmed label that still has text leaves enough room, so this ends the
                        // search.
                        needWidth = -1;
                    }
                }
                else
                {
                    needWidth -= selItemWidth;
                    GameObject.Destroy(selItem.gameObject);
                    mNowLineUnits.RemoveAt(i);
                    selItem = null;
                }

                // If every unit is removed without getting here, no marker is written.
                if (needWidth < 0.0f)
                {
                    mNowWritePos.x = 视图尺寸.x - rtSize.x;
                    DoAddText(ReplaceLimitText, string.Empty, string.Empty, string.Empty, false, true);
                    break;
                }
            }
        }

        /// <summary>
        /// In normal mode, indents each new line with three spaces, except for the one line change
        /// that follows a cleared flag.
        /// </summary>
        protected override void DoChangeLineAfter()
        {
            if (对话气泡)
            {
                return;
            }
            if (mNextLineAddSpace)
            {
                DoAddText("   ", string.Empty, string.Empty, string.Empty, false);
            }
            else
            {
                mNextLineAddSpace = true;
            }
        }

        /// <summary>
        /// cl adds a leading line break; pop leaves out the channel, VIP and sender parts and the
        /// end-of-message tag. Each found item is appended to itemList, and its position there sets
        /// the ITEM link number.
        /// </summary>
        public static string ParseChatMsg(ChatMessage msg, List<ItemBaseData> itemList, bool cl, bool pop) 
        {
            string retStr = string.Empty;
            string str = ReplaceEmoticon(msg.Msg);

            if (!pop)
            {
                if (cl)
                {
                    retStr = "<br>";
                }
                retStr += "<font color=\"" + msg.ChannelColorStr + "\">";
                retStr += msg.ChannelFormat;
                retStr += "</font>";
                retStr += msg.VipFormat;
                retStr += "<font color=\"" + msg.WhoColorStr + "\">";
                retStr += msg.WhoFormat;
                retStr += "</font>";
            }

            // E.g. "[a1b2c3]" becomes <font color="a1b2c3">, and each "[-]" below becomes </font>.
            var regex = new Regex(@"\[([0-9A-Fa-f]{6})\]");
            str = regex.Replace(str, delegate(Match match)
            {
                string tmp = match.Value.Replace("[", string.Empty);
                tmp = tmp.Replace("]", string.Empty);
                return "<font color=\"" + tmp + "\">";
            });

            regex = new Regex(@"\[-\]");
            str = regex.Replace(str, delegate(Match match) { return "</font>"; });

            string strPart = string.Empty;
            // Each item is searched for only in the text after the previous link, so items are
            // linked only when they appear in the message in msg.items order; an item that is not
            // found is neither linked nor added.
            if (msg.items != null && msg.items.Length > 0) 
            {
                for (int i = 0; i < msg.items.Length; ++i) 
                {
                    ItemLuaTable.ValDesc vd = ItemLuaTable.Inst[msg.items[i].id];
                    string needCheckStr = msg.items[i].ChatText(vd.QualityColorHTTPStr, true);
                    if (str.Contains(needCheckStr)) 
                    {
                        itemList.Add(msg.items[i]);
                        int pos = str.IndexOf(needCheckStr);
                        strPart += str.Substring(0, pos);
                        strPart += "<a href=\"";
                        // The index is the item's position in itemList; e.g. the third item ever
                        // added gives ITEM=2.
                        strPart += 超链接类型.ITEM.ToString() + "=" + (itemList.Count - 1).ToString();
                        strPart += "\" color=\"";
                        strPart += vd.QualityColorHTTPStr + "\">";
                        strPart += needCheckStr;
                        strPart += "</a></aend>";
                        str = str.Substring(pos + needCheckStr.Length);
                    }
                }
            }

            strPart += str;
            retStr += strPart;
            if (!pop) 
            {
                // Tells OnHandleTagBegin that the next line change starts a new message and needs
                // no indent.
                retStr += "<CHAT_NEXT_LINE_NOT_ADD_SPACE>";
            }
            else
            {
                // Bubble mode swaps the hex color ffffff for 000000 everywhere in the markup.
                retStr = retStr.Replace("ffffff", "000000");
            }
            return retStr;
        }

        /// <summary>
        /// Replaces each [/name] whose name is in the emoticon table with an animated image tag;
        /// unknown names are left as typed.
        /// </summary>
        public static string ReplaceEmoticon(string msg)
        {
            Regex regex = new Regex(@"\[/[^\[\]]+\]");
            msg = regex.Replace(msg, delegate(Match match)
            {
                // Strips "[/" and "]"; e.g. "[/smile]" has length 8, so Substring(2, 5) gives
                // "smile".
                string str = match.Value.Substring(2, match.Value.Length - 3);
                EmoticonLuaTable.ValDesc vd = EmoticonLuaTable.Inst[str];
                if (vd == null)
                {
                    return match.Value;
                }
                str = "<imganim id = \"chatface/" + vd.Format + "/" + vd.First + "/" + vd.FPS.ToString() + "\">";
                return str;
            });
            return msg;
        }

        /// <summary>
        /// Posts a world-channel message that announces a room; it returns without sending if insID
        /// is not in the instance table.
        /// </summary>
        public static void SendEnterRoomWorldChat(int insID, string roomID, int waveNum)
        {
            InstanceLuaTable.ValDesc instVD = InstanceLuaTable.Inst[insID];
            if (instVD == null)
            {
                return;
            }
            string msg = SharedShowStrings.创建了.ToString() + SharedShowStrings.副本.ToString() + "[" + InstanceLuaTable.InstTypeHTTPColor(instVD.InsType) + "]" + instVD.HorName + "[-]";
            // Only the FOREVER_FIGHT instance shows a wave, counted from one, so waveNum 0 reads
            // as wave 1.
            if (insID == ConstLuaTable.Inst.IntValue(ConstName.FOREVER_FIGHT_INSTANCE_ID))
            {
                msg += "(" + SharedShowStrings.第.ToString() + (waveNum + 1).ToString() + SharedShowStrings.波.ToString() + ")";
            }
            msg += "，" + SharedShowStrings.需要高手前往帮忙.ToString() + "。"; 
            msg += "<a href=\"";
            // Three colon-separated fields (owner actor ID, instance ID and room ID), which match
            // the ids.Length == 3 check in OnLinkClicked.
            msg += 超链接类型.ROOM.ToString() + "=" + LocalPlayer.Inst.ActorID + ":" + insID.ToString() + ":" + roomID; 
            // The color code is left for ParseChatMsg on the receiving side to turn into a font
            // tag, and the closing </font> ends that tag.
            msg += "\">[06ff1e][";
            msg += SharedShowStrings.进入房间.ToString() + "]</a></aend></font>";
            TcpIPNetwork.Inst.SendMessage(C2S_Chat.Create(聊天频道.世界, string.Empty, string.Empty, msg, string.Empty, null));
        }

        protected override void OnParseOvered()
        {
            // After parsing, resets the enclosing viewport if there is one and scrolls it by a
            // large negative amount using the new bounds.
            ScrollViewport sv = GetComponentInParent<ScrollViewport>();
            if (null != sv)
            {
                sv.ResetPosition();
                sv.Scroll(-99999, this.Bounds.size, this.内容锚定方向);
            }
        }

        public void RemoveFirstChatMsg()
        {
            RemoveTextAt(0);
        }

        /// <summary>
        /// Link data is "TYPE=fields". The type is matched by substring in the order ACTOR, ITEM,
        /// ROOM, and the part after '=' holds colon-separated fields or an item index.
        /// </summary>
        protected override void OnLinkClicked(UIHyperLinkLabel sender, object data)
        {
            base.OnLinkClicked(sender, data);
            string str = data as string;
            //点击玩家
            if (str.Contains(超链接类型.ACTOR.ToString()))
            {
                string[] params1 = str.Split("=".ToCharArray());
                if (params1.Length == 2)
                {
                    string params2 = params1[1];
                    string[] ids = params2.Split(":".ToCharArray());
                    // Needs exactly two fields, and ignores clicks on the local player's own name.
                    if (ids.Length == 2 && ids[0] != LocalPlayer.Inst.ActorID)
                    {
                        PopupDialogView.Popup(弹框类型.玩家功能列表, ids[0], ids[1]);
                    }
                }
            }
            //点击物品
            else if (str.Contains(超链接类型.ITEM.ToString())) 
            {
                string[] params1 = str.Split("=".ToCharArray());
                if (params1.Length == 2)
                {
                    string params2 = params1[1];
                    int index = Int32.Parse(params2);
                    // The index comes from ParseChatMsg and is checked against mItemList before
                    // use.
                    if (index >= 0 && index < mItemList.Count)
                    {
                        ItemBaseData ibd = mItemList[index];
                        // Each listed item type opens its own detail dialog, and every other type
                        // falls to the generic item dialog.
                        switch (ibd.ItemType)
                        {
                            case 物品类型.装备:
                                PopupDialogView.Popup(
                                    弹框类型.装备物品详情,
                                    物品操作类型.max,
                                    Assets.Script.Shared.BagType.max,
                                    ibd,
                                    false);
                                break;
                            case 物品类型.咒文:
                            case 物品类型.宝石:
                                PopupDialogView.Popup(
                                    弹框类型.镶嵌物品详情,
                                    物品操作类型.max,
                                    ibd);
                                break;
                            case 物品类型.礼包:
                                PopupDialogView.Popup(
                                    弹框类型.礼包物品详情,
                                    物品操作类型.max,
                                    ibd);
                                break;
                            default:
                                PopupDialogView.Popup(
                                    弹框类型.物品详情,
                                    物品操作类型.max,
                                    ibd);
                                break;
                        }
                    }
                }
            }
            //进入房间
            else if (str.Contains(超链接类型.ROOM.ToString()))
            {
                // Joining is refused while a room or fight view is open, while in ring state, or
                // when the arena view is open with a queue signup.
                if (null != UISingleViewFadePanel<CopySceneRoomView>.Inst
                    || null != UISingleViewFadePanel<FightingMainView>.Inst
                    || LocalPlayer.Inst.InRingState
                    || (null != UISingleViewFadePanel<ArenaMainView>.Inst && SharedArenaInfo.LastSignedInQueue))
                {
                    PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.你当前所处的状态无法加入房间.ToString() + "。");
                    return;
                }
                string[] params1 = str.Split("=".ToCharArray());
                if (params1.Length == 2)
                {
                    string params2 = params1[1];
                    string[] ids = params2.Split(":".ToCharArray());
                    if (ids.Length == 3)
                    {
                        int insID = 0;
                        string roomOwnerId = ids[0];
                        // A player cannot join a room they created.
                        if (roomOwnerId == LocalPlayer.Inst.ActorID)
                        {
                            PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.你无法加入自己创建的房间.ToString() + "。");
                            return;
                        }
                        // A non-numeric instance ID is ignored without any message.
                        if (Int32.TryParse(ids[1], out insID))
                        {
                            SharedCopyScenesInfo.ForceEnterRoom(insID, ids[2]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the chat-only tag, then lets the base class process every tag, including that
        /// one.
        /// </summary>
        protected override bool OnHandleTagBegin(HtmlTagType tag, string value)
        {
            switch (tag)
            {
                case HtmlTagType.CHAT_NEXT_LINE_NOT_ADD_SPACE:
                    mNextLineAddSpace = false;
                    break;
            }
            return base.OnHandleTagBegin(tag, value);
        }        
    }
}
