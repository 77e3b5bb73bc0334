/*
 * Renders an equipment item's inlay section inside a rich-text parse by intercepting custom tags.
 * On the first handled tag it caches the item, upgrade and equip metadata for 装备数据.
 * EQUIP_INLAY_ATTR emits the curse-set bonus, and EQUIP_INLAY_ATTR1 to EQUIP_INLAY_ATTR8 each emit
 * one socket line. DoAddPropValueTexts formats attribute lists per category. Some categories get a
 * grey percentage showing how close each value is to its maximum. Setting 更新属性 clears the cache
 * and forces a re-parse on the next Update. After parsing, the enclosing ScrollViewport is reset.
 */
using Assets.Script.Shared;
using Assets.Script.Text;
using System;
using Assets.Script.Tools;
using Assets.Script.UIView.Control;
using UnityEngine;
using Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.UIView.Item
{
    public class EquipInlayRichTextView : SimpleRichText
    {
        /// <summary>
        /// Set true to drop cached metadata and re-parse on the next Update.
        /// </summary>
        public bool 更新属性;
        public EquipItemData 装备数据;
        protected override bool OnHandleTagBegin(HtmlTagType tag, string value)
        {
            if (装备数据 != null)
            {
                // Filled once and kept until Update clears it. Upgrade data is keyed by item id
                // and the level truncated to a byte.
                if (null == mEquipItemMetaData)
                {
                    mEquipItemMetaData = ItemLuaTable.Inst[装备数据.id];
                    mEquipUpgradeData = EquipUpgradeLuaTable.Inst[装备数据.id, (byte)装备数据.Lv];
                }
                if (null == mEquipMetaData)
                {
                    mEquipMetaData = EquipLuaTable.Inst[装备数据.id];
                }
                // If either the item or the equip metadata is missing, every tag falls through to
                // the base handler.
                if (null != mEquipItemMetaData && null != mEquipMetaData)
                {
                    switch (tag)
                    {
                        case HtmlTagType.EQUIP_INLAY_ATTR:
                            {
                                if (装备数据.CursesID > 0)
                                {
                                    // The curse block opens with a vertical space of 8 and a
                                    // two-space text before the set name.
                                    base.OnHandleTagBegin(HtmlTagType.SPACE_VER, "8");
                                    OnCreateText("  ");
                                    base.OnHandleTagEnd(HtmlTagType.SPACE);
                                    SuitItemLuaTable.ValDesc cursesMetaData = SuitItemLuaTable.Inst[装备数据.CursesID];
                                    if (null != cursesMetaData && null != cursesMetaData.SuitsItemID)
                                    {
                                        // The bonus tier is the set's member count minus 2. For
                                        // example, 4 members read AddAttrs[2]. A set with fewer
                                        // than 2 members gives a negative index and nothing is
                                        // shown.
                                        int index = cursesMetaData.SuitsItemID.Length - 2;
                                        if (index >= 0 && index < cursesMetaData.AddAttrs.Count)
                                        {
                                            TwoData<byte, double>[] addAttrsDatas = cursesMetaData.AddAttrs[index];
                                            if (null != addAttrsDatas)
                                            {
                                                // The name is drawn in the set's quality colour,
                                                // then closes the vertical space opened above, then
                                                // adds a nested red SharedShowStrings.角色唯一 note in
                                                // parentheses.
                                                base.OnHandleTagBegin(HtmlTagType.FONT_COLOR, cursesMetaData.QualityColorHTTPStr);
                                                OnCreateText(cursesMetaData.Name);
                                                base.OnHandleTagEnd(HtmlTagType.SPACE_VER);
                                                base.OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "ff0000");
                                                OnCreateText("(" +  SharedShowStrings.角色唯一.ToString() + ")");
                                                base.OnHandleTagEnd(HtmlTagType.FONT_COLOR);
                                                base.OnHandleTagEnd(HtmlTagType.FONT_COLOR);
                                                DoChangeLine();
                                                DoAddPropValueTexts(addAttrsDatas, 装备属性大类.咒语);
                                            }
                                        }
                                    }
                                }
                            }
                            // After the curse block, the tag is still passed on to the base
                            // handler below.
                            break;
                        case HtmlTagType.EQUIP_INLAY_ATTR1:
                        case HtmlTagType.EQUIP_INLAY_ATTR2:
                        case HtmlTagType.EQUIP_INLAY_ATTR3:
                        case HtmlTagType.EQUIP_INLAY_ATTR4:
                        case HtmlTagType.EQUIP_INLAY_ATTR5:
                        case HtmlTagType.EQUIP_INLAY_ATTR6:
                        case HtmlTagType.EQUIP_INLAY_ATTR7:
                        case HtmlTagType.EQUIP_INLAY_ATTR8:
                            {
                                EquipItemData.SlotedAttr slotData = null;
                                bool hasSloted = false;
                                int slotIndex = 0;
                                // For slot N, the tag renders nothing when the equipment allows
                                // N-1 slots or fewer. The slot counts as opened when SlotNum
                                // exceeds N-1, and its inlay is read from slotAttrs[N-1] if
                                // present. For example, with SlotMaxNum 3 and SlotNum 2: ATTR1 and
                                // ATTR2 are opened, ATTR3 shows the unopened text, and ATTR4 shows
                                // nothing.
                                switch (tag)
                                {
                                    case HtmlTagType.EQUIP_INLAY_ATTR1: if (mEquipMetaData.SlotMaxNum <= 0) { return true; } if (装备数据.SlotNum > 0) { hasSloted = true; if (装备数据.slotAttrs.ContainsKey(0)) { slotData = 装备数据.slotAttrs[0]; } } slotIndex = 1; break;
                                    case HtmlTagType.EQUIP_INLAY_ATTR2: if (mEquipMetaData.SlotMaxNum <= 1) { return true; } if (装备数据.SlotNum > 1) { hasSloted = true; if (装备数据.slotAttrs.ContainsKey(1)) { slotData = 装备数据.slotAttrs[1]; } } slotIndex = 2; break;
                                    case HtmlTagType.EQUIP_INLAY_ATTR3: if (mEquipMetaData.SlotMaxNum <= 2) { return true; } if (装备数据.SlotNum > 2) { hasSloted = true; if (装备数据.slotAttrs.ContainsKey(2)) { slotData = 装备数据.slotAttrs[2]; } } slotIndex = 3; break;
                                    case HtmlTagType.EQUIP_INLAY_ATTR4: if (mEquipMetaData.SlotMaxNum <= 3) { return true; } if (装备数据.SlotNum > 3) { hasSloted = true; if (装备数据.slotAttrs.ContainsKey(3)) { slotData = 装备数据.slotAttrs[3]; } } slotIndex = 4; break;
                                    case HtmlTagType.EQUIP_INLAY_ATTR5: if (mEquipMetaData.SlotMaxNum <= 4) { return true; } if (装备数据.SlotNum > 4) { hasSloted = true; if (装备数据.slotAttrs.ContainsKey(4)) { slotData = 装备数据.slotAttrs[4]; } } slotIndex = 5; break;
                                    case HtmlTagType.EQUIP_INLAY_ATTR6: if (mEquipMetaData.SlotMaxNum <= 5) { return true; } if (装备数据.SlotNum > 5) { hasSloted = true; if (装备数据.slotAttrs.ContainsKey(5)) { slotData = 装备数据.slotAttrs[5]; } } slotIndex = 6; break;
                                    case HtmlTagType.EQUIP_INLAY_ATTR7: if (mEquipMetaData.SlotMaxNum <= 6) { return true; } if (装备数据.SlotNum > 6) { hasSloted = true; if (装备数据.slotAttrs.ContainsKey(6)) { slotData = 装备数据.slotAttrs[6]; } } slotIndex = 7; break;
                                    case HtmlTagType.EQUIP_INLAY_ATTR8: if (mEquipMetaData.SlotMaxNum <= 7) { return true; } if (装备数据.SlotNum > 7) { hasSloted = true; if (装备数据.slotAttrs.ContainsKey(7)) { slotData = 装备数据.slotAttrs[7]; } } slotIndex = 8; break;
                                }
                                // There are three outcomes: a filled slot shows the inlaid item,
                                // an opened empty slot shows the this[2] text, and an unopened
                                // slot shows the this[3] text. Both texts are prefixed by the slot
                                // number.
                                if (hasSloted)
                                {
                                    if (null != slotData)
                                    {
                                        ItemLuaTable.ValDesc itemMetaData = ItemLuaTable.Inst[slotData.itemId];
                                        if (null != itemMetaData)
                                        {
                                            InlayItemLuaTable.ValDesc inlayMetaData = InlayItemLuaTable.Inst[slotData.itemId];
													base.OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, itemMetaData.QualityColorHTTPStr);
													OnCreateText(itemMetaData.Name + this[0]);
													base.OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                                            // For 镶嵌物品类型.宝石, attributes are chosen by this
                                            // equipment's EquipType. 咒文 first moves to a new line
                                            // and lists its fixed AddAttrs.
                                            if (null != inlayMetaData && inlayMetaData.InlayType == 镶嵌物品类型.宝石)
                                            {
                                                DoAddPropValueTexts(inlayMetaData[mEquipItemMetaData.EquipType], 装备属性大类.宝石);
                                            }
                                            else if (null != inlayMetaData && inlayMetaData.InlayType == 镶嵌物品类型.咒文)
                                            {
                                                DoChangeLine();
                                                DoAddPropValueTexts(inlayMetaData.AddAttrs, 装备属性大类.咒文);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        OnCreateText(slotIndex.ToString() + this[1] + this[0] + this[2]);
                                        DoChangeLine();
                                    }
                                }
                                else
                                {
                                    OnCreateText(slotIndex.ToString() + this[1] + this[0] + this[3]);
                                    DoChangeLine();
                                }
                                // Slot tags are fully handled here and never reach the base
                                // handler.
                                return true;
                            }
                    }
                }
            }
            return base.OnHandleTagBegin(tag, value);
        }

        /// <summary>
        /// Emits one text run per attribute, with layout depending on the category t.
        /// </summary>
        void DoAddPropValueTexts(TwoData<byte, double>[] datas, 装备属性大类 t)
        {
            // 基础 groups attributes through PropLuaTable.FetchPropIndexs. A group of one shows a
            // single value. A larger group shows a range joined by "~", with each value scaled by
            // IncRatio and truncated to int.
            if (t == 装备属性大类.基础)
            {
                TwoData<string, TwoData<byte, double>[]>[] results = null;
                if (PropLuaTable.FetchPropIndexs(datas, out results))
                {
                    string showPropName = string.Empty;
                    for (int i = 0; i < results.Length; ++i)
                    {
                        bool showWheigth = false;
                        double wheigth = 0;
                        datas = results[i].Second;
                        if (datas.Length == 1)
                        {
                            EquipLuaTable.ValDesc equipMetaData = EquipLuaTable.Inst[装备数据.id];
                            if (null != equipMetaData)
                            {
                                wheigth = equipMetaData.MaxInt * equipMetaData[(属性项类型)datas[0].First];
                                wheigth = (datas[0].Second * mEquipUpgradeData.IncRatio) / wheigth;
                            }
                            showPropName = EquipRichTextView.GetPropValueText(results[i].First, datas[0], false, mEquipUpgradeData.IncRatio);
                            showWheigth = true;
                        }
                        else
                        {
                            string t1 = string.Empty;
                            EquipLuaTable.ValDesc equipMetaData = EquipLuaTable.Inst[装备数据.id];
                            for (int j = 0; j < datas.Length; ++j)
                            {
                                if (j != 0)
                                {
                                    t1 += "~";
                                }
                                t1 += ((int)(datas[j].Second * mEquipUpgradeData.IncRatio)).ToString();
                                if (null != equipMetaData)
                                {
                                    double wheigth2 = equipMetaData.MaxInt * equipMetaData[(属性项类型)datas[j].First];
                                    wheigth += datas[j].Second * mEquipUpgradeData.IncRatio / wheigth2;
                                }
                            }
                            // A range shows the mean of its per-value weights. For example, values
                            // 10 and 20 over a maximum of 40 give (0.25 + 0.5) / 2 = 0.375.
                            wheigth /= datas.Length;
                            showPropName = String.Format("{0}：{1}", results[i].First, t1);
                            showWheigth = true;
                        }
                        OnCreateText(showPropName);
                        if (showWheigth)
                        {
                            base.OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "aaaaaa");
                            // Truncated, not rounded: 0.375 becomes 37 and is shown as "(37%)".
                            wheigth = (int)(wheigth * 100);
                            OnCreateText("(" + ((int)wheigth).ToString() + "%)");
                            base.OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                        }
                        DoChangeLine();
                    }

                }
            }
            else
            {
                // 咒文 and 咒语 lists are indented by 30 and put one attribute per line.
                if (t == 装备属性大类.咒文 || t == 装备属性大类.咒语)
                {
                    base.OnHandleTagBegin(Tools.HtmlTagType.SPACE_HOR, "30");
                }
                bool otherLine = false;
                string showPropText = string.Empty;
                for (int i = 0; i < datas.Length; ++i)
                {
                    bool showWheigth = false;
                    double wheigth = 0;
                    // Prefix and suffix weights use PrefixLuaTable by PreID or SufID and apply no
                    // upgrade ratio: value ÷ (MaxInt × factor).
                    if (t == 装备属性大类.前缀 || t == 装备属性大类.后缀)
                    {
                        PrefixLuaTable.ValDesc preMetaData = null;
                        if (t == 装备属性大类.前缀)
                        {
                            preMetaData = PrefixLuaTable.Inst[装备数据.PreID];
                        }
                        else
                        {
                            preMetaData = PrefixLuaTable.Inst[装备数据.SufID];
                        }

                        if (null != preMetaData)
                        {
                            wheigth = preMetaData.MaxInt * preMetaData[(属性项类型)datas[i].First];
                            wheigth = datas[i].Second / wheigth;
                        }
                        PropLuaTable.ValDesc propMetaData = PropLuaTable.Inst[datas[i].First];
                        if (null != propMetaData)
                        {
                            showPropText = EquipRichTextView.GetPropValueText(propMetaData.Name1, datas[i], false, 1);
                        }
                        showWheigth = true;
                    }
                    else
                    {
                        PropLuaTable.ValDesc propMetaData = PropLuaTable.Inst[datas[i].First];
                        if (null != propMetaData)
                        {
                            // The 宝石 flag is passed to GetPropValueText only for gem attributes.
                            showPropText = EquipRichTextView.GetPropValueText(propMetaData.Name1, datas[i], t == 装备属性大类.宝石, 1);
                        }
                    }
                    OnCreateText(showPropText);
                    if (showWheigth)
                    {
                        base.OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "aaaaaa");
                        wheigth = (int)(wheigth * 100);
                        OnCreateText("(" + ((int)wheigth).ToString() + "%)");
                        base.OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                    }
                    if (t == 装备属性大类.咒文 || t == 装备属性大类.咒语)
                    {
                        DoChangeLine();
                    }
                    else
                    {
                        // Other categories keep attributes on one line. After the second
                        // attribute, a 30-unit horizontal space opens once, and otherLine records
                        // that it must be closed.
                        if (i == 1)
                        {
                            base.OnHandleTagBegin(Tools.HtmlTagType.SPACE_HOR, "30");
                            otherLine = true;
                        }
                    }
                }
                // Gem attributes end with a line break after the whole list.
                if (t == 装备属性大类.宝石)
                {
                    DoChangeLine();
                }

                // Closes the one horizontal space opened either at the start (咒文/咒语) or after the
                // second attribute.
                if (t == 装备属性大类.咒文 || t == 装备属性大类.咒语 || otherLine)
                {
                    base.OnHandleTagEnd(Tools.HtmlTagType.SPACE_HOR);
                }
            }
        }

        /// <summary>
        /// Requires a ScrollViewport ancestor. Resetting it shows the newly parsed content from its
        /// starting position.
        /// </summary>
        protected override void OnParseOvered()
        {
            ScrollViewport svp = GetComponentInParent<ScrollViewport>();
            svp.ResetPosition();
        }

        private ItemLuaTable.ValDesc mEquipItemMetaData;
        private EquipUpgradeLuaTable.ValDesc mEquipUpgradeData;
        private EquipLuaTable.ValDesc mEquipMetaData;
        /// <summary>
        /// The cache is cleared before base.Update, so the re-parse requested through 重新解析 fetches
        /// fresh metadata.
        /// </summary>
        protected override void Update()
        {
            if (更新属性)
            {
                mEquipItemMetaData = null;
                mEquipUpgradeData = null;
                mEquipMetaData = null;
                重新解析 = true;
                更新属性 = false;
            }
            base.Update();
        }
    }
}
