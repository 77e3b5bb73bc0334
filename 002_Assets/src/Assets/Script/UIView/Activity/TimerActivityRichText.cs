/*
 * Renders activity rich text: item tags become clickable item links for the activity whose key is
 * held in 活动ID, and clicks on those links are handled here. While the text is parsed,
 * OnHandleTagBegin looks up the activity's preview or exchange item list and emits one hyperlink
 * per entry, with "ITEM=id,count" as its data. Tags it does not expand go to the base class.
 * OnLinkClicked later reads that data back: item links open a detail popup chosen by item type,
 * and action links carrying "(id,param)" send a command message to the server. 活动ID must be set
 * before the text is parsed, because the item lookups use it.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.UIView.Control;
using Assets.Script.UIView.Popup;
using UnityEngine;

namespace Assets.Script.UIView.Activity
{
    public class TimerActivityRichText : SimpleRichText
    {
        public int 活动ID;

        /// <summary>
        /// Only A_ENABLE tags change this during parsing, and they OR into it, so once true it
        /// stays true unless reset through the property.
        /// </summary>
        private bool mHasEnabledAction;
        public bool HasEnabledAction
        {
            get { return mHasEnabledAction; }
            set { mHasEnabledAction = value; }
        }

        protected override bool OnHandleTagBegin(HtmlTagType tag, string value)
        {
            switch (tag)
            {
                case HtmlTagType.A_ENABLE:
                    // Any value containing "true" sets the flag.
                    mHasEnabledAction |= value.Contains("true");
                    break;
                case HtmlTagType.ITEM_INDEX:    //预览物品
                case HtmlTagType.ITEM_EXCHANGE1:    //兑换物品
                case HtmlTagType.ITEM_EXCHANGE2:    //兑换物品
                    int itemIndex = 0;
                    if (!int.TryParse(value, out itemIndex))
                        return false;

                    // Tag values are 1-based: "1" becomes index 0, while "0" or a negative value
                    // is rejected with false.
                    itemIndex--;
                    if (itemIndex < 0)
                        return false;

                    //获取物品配置表数据
                    ActivityInfo info = AutoSingleT<SharedActivityInfo>.Inst[活动ID];
                    if (info == null)
                        return false;

                    //获取物品列表
                    TwoData<int, short>[] items = null;
                    if (tag == HtmlTagType.ITEM_INDEX)  //预览
                        items = info[(int)itemIndex];
                    else if (tag == HtmlTagType.ITEM_EXCHANGE1)  //兑换1
                        items = info.ExchangeItem1((int)itemIndex);
                    else if (tag == HtmlTagType.ITEM_EXCHANGE2)  //兑换2
                        items = info.ExchangeItem2((int)itemIndex);

                    // An empty list returns false, the same result as a value that fails to parse.
                    if (null == items || items.Length <= 0)
                        return false;

                    //分项添加物品连接
                    for (int index = 0; index < items.Length; ++index)
                    {
                        int id = items[index].First;
                        short count = items[index].Second;
                        // Only preview lists end with "。" after their last item.
                        AddItemHyperLink(index, items.Length, id, count, tag == HtmlTagType.ITEM_INDEX);
                    }
                    return true;
            }
            return base.OnHandleTagBegin(tag, value);
        }

        /// <summary>
        /// Writes one item link by opening A_HREF, FONT_COLOR and A_COLOR through the tag handler,
        /// adding the label, then closing the tags in reverse order. For id 1001 and count 3, the
        /// link data is "ITEM=1001,3", which OnLinkClicked parses, and the label is the name
        /// followed by "X3". A "，" follows every item except the last, which gets "。" only when
        /// addEnd is true.
        /// </summary>
        private void AddItemHyperLink(int idx, int maxNum, int id, short count, bool addEnd)
        {
            string itemName = string.Empty;
            ItemLuaTable.ValDesc item = ItemLuaTable.Inst[id];
            if(null == item)
            {
                // With no table entry, the label is a fixed placeholder and the font colour falls
                // back to "ffffff".
                itemName = "[UNKNOW_ITEM]";
            }
            else
            {
                itemName += item.Name;
                // A count of zero or less shows only the item name.
                if(count > 0)
                    itemName += "X" + count;
            }

            OnHandleTagBegin(HtmlTagType.A_HREF, "ITEM=" + id + "," + count);
            if (null != item)
                OnHandleTagBegin(HtmlTagType.FONT_COLOR, item.QualityColorHTTPStr);
            else
                OnHandleTagBegin(HtmlTagType.FONT_COLOR, "ffffff");
            OnHandleTagBegin(HtmlTagType.A_COLOR, "00ffffff");
            OnCreateText(itemName);
            OnHandleTagEnd(HtmlTagType.A_COLOR);
            OnHandleTagEnd(HtmlTagType.FONT_COLOR);
            OnHandleTagEnd(HtmlTagType.A_HREF);
            if(idx == maxNum - 1)
            {
                if (addEnd)
                {
                    OnCreateText("。");
                }
            }
            else
            {
                OnCreateText("，");
            }
        }

        protected override void OnLinkClicked(UIHyperLinkLabel sender, object data)
        {
            base.OnLinkClicked(sender, data);
            string str = data as string;
            if (string.IsNullOrEmpty(str))
                return;

            // The data is upper-cased before it is compared with the link type names.
            str = str.ToUpper();
            // This check runs first, so data that contains both type names is treated as an
            // action.
            if (str.Contains(超链接类型.ACTION.ToString()))
            {
                str = str.Replace(" ", string.Empty);//去空格
                str = str.Replace("　", string.Empty);//去全角空格
                int lhs_index = str.IndexOf("(");
                int rhs_index = str.IndexOf(")");
                // Takes the text between the first "(" and the first ")": "ACTION(12, 3)" becomes
                // "12,3" once spaces are removed.
                string cmdStr = str.Substring(lhs_index + 1, rhs_index - lhs_index - 1);
                string[] cmds = cmdStr.Split(",".ToCharArray());
                // Exactly two integers are needed; any other shape sends nothing.
                if (cmds.Length == 2)
                {
                    string val0 = cmds[0];
                    string val1 = cmds[1];
                    int id = -1;
                    int param = -1;
                    if (!int.TryParse(val0, out id)) return;
                    if (!int.TryParse(val1, out param)) return;

                    AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_SendLinkCommand>.Create(new object[]{(int)id, (int)param}));
                }
            }
            else if (str.Contains(超链接类型.ITEM.ToString()))
            {
                // Takes everything after the first "=", so "ITEM=1001,3" yields "1001,3".
                string newStr = str.Substring(str.IndexOf("=") + 1); 
                string[] cmds = newStr.Split(",".ToCharArray());
                if (cmds.Length == 2)
                {
                    string val0 = cmds[0];
                    string val1 = cmds[1];
                    int id = 0;
                    short count = 0;
                    if (!int.TryParse(val0, out id)) return;
                    if (!short.TryParse(val1, out count)) return;
                    // An id with no table entry opens no popup.
                    ItemLuaTable.ValDesc item = ItemLuaTable.Inst[id];
                    if (null != item)
                    {
                        // The equipment popup also gets BagType.max and false around id and count,
                        // and each popup receives the count widened to int.
                        switch (item.ItemType)
                        {
                            case 物品类型.装备:
                                PopupDialogView.Popup(弹框类型.装备物品详情, new object[] { BagType.max, id, (int)count, false });
                                break;
                            case 物品类型.咒文:
                            case 物品类型.宝石:
                                PopupDialogView.Popup(弹框类型.镶嵌物品详情, new object[] { id, (int)count });
                                break;
                            case 物品类型.礼包:
                                PopupDialogView.Popup(弹框类型.礼包物品详情, new object[] { id, (int)count} );
                                break;
                            default:
                                PopupDialogView.Popup(弹框类型.物品详情, new object[] { id, (int)count });
                                break;
                        }
                    }
                }
            }
        }
    }
}
