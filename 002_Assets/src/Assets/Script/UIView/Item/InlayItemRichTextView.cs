/*
 * Rich text that expands custom tags with data from the InlayItemLuaTable entry for 物品ID. The
 * per-part gem tags print that part's property values, ASPELL_INLAY_ATTR prints the added
 * attributes, and CURSE_NEED_SPELL_PART names the other items of each suit the item belongs to.
 * The entry is cached in mMetaData on the first tag. Setting 更新 clears the cache and sets 重新解析 on
 * the next Update, so the text is rebuilt for the current 物品ID. After parsing, the enclosing
 * ScrollViewport is reset.
 */
using UnityEngine;
using Assets.Script.LuaSupport;
using Assets.Script.Tools;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.UIView.Control;
using Assets.Script.Text;

namespace Assets.Script.UIView.Item
{
    public class InlayItemRichTextView : SimpleRichText
    {
        /// <summary>
        /// Set to request a rebuild; Update consumes it and sets it back to false.
        /// </summary>
        public bool 更新;
        /// <summary>
        /// Cache for the entry; changing 物品ID without setting 更新 keeps the old entry in use.
        /// </summary>
        private InlayItemLuaTable.ValDesc mMetaData;

        public int 物品ID;

        protected override bool OnHandleTagBegin(HtmlTagType tag, string value)
        {
            if (null == this.mMetaData)
            {
                // Looked up only while the cache is empty. If the id has no entry, every tag falls
                // through to the base handler.
                this.mMetaData = InlayItemLuaTable.Inst[this.物品ID];
            }
            if (null != this.mMetaData)
            {
                switch (tag)
                {
                    case HtmlTagType.GEM_INLAY_PART0:
                    case HtmlTagType.GEM_INLAY_PART1:
                    case HtmlTagType.GEM_INLAY_PART2:
                    case HtmlTagType.GEM_INLAY_PART3:
                    case HtmlTagType.GEM_INLAY_PART4:
                    case HtmlTagType.GEM_INLAY_PART5:
                    case HtmlTagType.GEM_INLAY_PART6:
                    case HtmlTagType.GEM_INLAY_PART7:
                        TwoData<byte, double>[] datas = null;
                        // Maps PART0 to PART7 onto the eight equipment parts, in order from 武器 to
                        // 戒指.
                        switch (tag)
                        {
                            case HtmlTagType.GEM_INLAY_PART0: datas = this.mMetaData[装备物品类型.武器]; break;
                            case HtmlTagType.GEM_INLAY_PART1: datas = this.mMetaData[装备物品类型.头部]; break;
                            case HtmlTagType.GEM_INLAY_PART2: datas = this.mMetaData[装备物品类型.胸部]; break;
                            case HtmlTagType.GEM_INLAY_PART3: datas = this.mMetaData[装备物品类型.手部]; break;
                            case HtmlTagType.GEM_INLAY_PART4: datas = this.mMetaData[装备物品类型.腿部]; break;
                            case HtmlTagType.GEM_INLAY_PART5: datas = this.mMetaData[装备物品类型.脚部]; break;
                            case HtmlTagType.GEM_INLAY_PART6: datas = this.mMetaData[装备物品类型.项链]; break;
                            case HtmlTagType.GEM_INLAY_PART7: datas = this.mMetaData[装备物品类型.戒指]; break;
                        }
                        // Gem values are written without line breaks between them.
                        this.DoAddPropValueTexts(datas, true);
                        return true;
                    case HtmlTagType.ASPELL_INLAY_ATTR:
                        this.DoAddPropValueTexts(this.mMetaData.AddAttrs, false);
                        return true;
                    case HtmlTagType.CURSE_NEED_SPELL_PART:
                        // A missing suit is skipped, but the line break depends on the loop index,
                        // so a second suit still starts a new line even when the first was
                        // skipped.
                        for (int index = 0; index < this.mMetaData.SuitIDs.Count; index++ )
                        {
                            SuitItemLuaTable.ValDesc suitMeta = SuitItemLuaTable.Inst[this.mMetaData.SuitIDs[index]];
                            if (null == suitMeta)
                            {
                                continue;
                            }
                            if (index > 0)
                            {
                                this.DoChangeLine();
                            }
                            this.OnCreateText(SharedShowStrings.可与.ToString());
                            int indexOfList1 = 0;
                            for (int index1 = 0; index1 < suitMeta.SuitsItemID.Length; index1++)
                            {
                                // The item itself is left out of the list of partners.
                                if (suitMeta.SuitsItemID[index1] == this.物品ID)
                                {
                                    continue;
                                }
                                ItemLuaTable.ValDesc tempItemMeta = ItemLuaTable.Inst[suitMeta.SuitsItemID[index1]];
                                if (null == tempItemMeta)
                                {
                                    continue;
                                }
                                // Calls the base tag handlers directly, so each name is colored by
                                // its quality without parsing a font tag.
                                base.OnHandleTagBegin(HtmlTagType.FONT_COLOR, tempItemMeta.QualityColorHTTPStr);
                                string tempString = tempItemMeta.ShortName;
                                // indexOfList1 counts only names actually written, so the
                                // separator comes before every name after the first: a suit of
                                // self, A and B prints A、B.
                                if (indexOfList1 > 0)
                                {
                                    tempString = "、" + tempString;
                                }
                                this.OnCreateText(tempString);
                                base.OnHandleTagEnd(HtmlTagType.FONT_COLOR);
                                indexOfList1++;
                            }
                            this.OnCreateText(SharedShowStrings.咒文组合.ToString() + "。");
                        }
                        return true;
                }
            }
            // Handles tags not listed above, and every tag when no entry was found.
            return base.OnHandleTagBegin(tag, value);
        }
        /// <summary>
        /// Writes nothing if FetchPropIndexs returns false. Each resulting pair gives a label
        /// string and its values.
        /// </summary>
        private void DoAddPropValueTexts(TwoData<byte, double>[] datas, bool isGem)
        {
            TwoData<string, TwoData<byte, double>[]>[] newDatas = null;
            if (PropLuaTable.FetchPropIndexs(datas, out newDatas))
            {
                string tempText = string.Empty;
                for (int index = 0 ; index < newDatas.Length; index++)
                {
                    datas = newDatas[index].Second;
                    // A single value is formatted by EquipRichTextView.GetPropValueText at scale
                    // 1.0. Several values become a range joined by ~, each truncated to int: 3.7
                    // and 8 give 3~8, shown as label+3~8 for gems and label：3~8 otherwise. An
                    // empty group gives the label with nothing after it.
                    if (datas.Length == 1)
                    {
                        tempText = EquipRichTextView.GetPropValueText(newDatas[index].First, datas[0], isGem, 1.0f);
                    }
                    else
                    {
                        string valueString = string.Empty;
                        for (int index1 = 0; index1 < datas.Length; index1++)
                        {
                            if (index1 != 0)
                            {
                                valueString += "~";
                            }
                            valueString += ((int)datas[index1].Second).ToString();
                        }
                        if (isGem)
                        {
                            tempText = string.Format("{0}+{1}", newDatas[index].First, valueString);
                        }
                        else
                        {
                            tempText = string.Format("{0}：{1}", newDatas[index].First, valueString);
                        }
                    }
                    this.OnCreateText(tempText);
                    // Attribute lines each end in a line break, while gem entries run together.
                    if (!isGem)
                    {
                        this.DoChangeLine();
                    }
                }
            }
        }
        /// <summary>
        /// Repositions the enclosing scroll view once the new text is laid out.
        /// </summary>
        protected override void OnParseOvered()
        {
            ScrollViewport scrollViewport = this.GetComponentInParent<ScrollViewport>();
            if (null != scrollViewport)
            {
                scrollViewport.ResetPosition();
            }
        }
        protected override void Update()
        {
            // The cache is cleared before base.Update so that the re-parse it triggers looks up
            // the entry again.
            if (this.更新)
            {
                this.mMetaData = null;
                this.重新解析 = true;
                this.更新 = false;
            }
            base.Update();
        }
    }
}
