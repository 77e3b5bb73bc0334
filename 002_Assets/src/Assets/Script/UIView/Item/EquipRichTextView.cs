/*
 * Expands equipment-specific tags in a rich-text template into coloured text lines, inlay icons
 * and suit listings for one item, falling back to the SimpleRichText base for every other tag.
 * OnHandleTagBegin is the hub: on the first tag after 装备数据 is set it loads the item and upgrade
 * config rows, then handles each tag. Attribute arrays go through DoAddPropValueTexts and
 * GetPropValueText, and skill bonuses through GetSkillAddLv and GetSkillAddCD. Tags share state
 * through fields: EQUIP_INLAY_ICON fills the inlay cache that EQUIP_INLAY_ATTR reads, and
 * EQUIP_SUIT_TITLE fills the suit fields that EQUIP_SUIT_PART and EQUIP_SUIT_ATTR read, so the
 * template must emit those tags in that order. Update clears these caches whenever a reparse is
 * pending.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.UIView.Item
{

    // 装备详情窗口中创建出的富文本
    public class EquipRichTextView : Control.SimpleRichText
    {
        /// <summary>
        /// Setting this true makes the next Update null 装备数据 and both cached config rows, request a
        /// reparse through 重新解析, and reset this flag; until 装备数据 is assigned again, every tag goes
        /// straight to the base handler.
        /// </summary>
        public bool 更新物品 = false;
        /// <summary>
        /// Item that CheckCampResult compares attributes against; while it is null, CheckCampResult
        /// finds no matches and returns null.
        /// </summary>
        public Shared.EquipItemData 装备对比目标 = null;
        /// <summary>
        /// Item being described; while it is null, OnHandleTagBegin skips every equipment case and
        /// hands all tags to the base class.
        /// </summary>
        public Shared.EquipItemData 装备数据    = null;
        /// <summary>
        /// Item config row, loaded on the first tag after 装备数据 is set and cleared by Update; its
        /// EquipType picks gem attributes and is passed to inlay icons.
        /// </summary>
        private LuaSupport.LuaDataTable.ItemLuaTable.ValDesc mEquipMetaData    = null;
        /// <summary>
        /// Upgrade row keyed by item id and the level cast to byte; its IncRatio scales every base
        /// attribute value and the quality percentage derived from it.
        /// </summary>
        private LuaSupport.LuaDataTable.EquipUpgradeLuaTable.ValDesc mEquipUpgradeData = null;
        /// <summary>
        /// Index into the equipment's SuitIDs list that the next EQUIP_SUIT_TITLE reads;
        /// EQUIP_SUIT_ATTR increments it after each suit, and Update resets it to 0 on reparse.
        /// </summary>
        private byte mSuitIndex = 0;        // 当前第几个套装
        /// <summary>
        /// Number of suit members found equipped, counted by EQUIP_SUIT_TITLE; it decides the green
        /// colouring of the title, member names and tiers, and is reset to 0 after each suit's
        /// attribute block.
        /// </summary>
        private byte mEquipedSuitPartCount = 0; // 当前穿在身上的属于同一部分套装的件数
        /// <summary>
        /// Config row of the suit now being rendered; set by EQUIP_SUIT_TITLE, read by
        /// EQUIP_SUIT_ATTR, and set back to null at the end of that block.
        /// </summary>
        private LuaSupport.LuaDataTable.SuitItemLuaTable.ValDesc mSuitMetaData = null;          // 当前套装的配置数据
        /// <summary>
        /// One (item id, Locked) pair per filled slot, appended in slot order by EQUIP_INLAY_ICON
        /// and listed by EQUIP_INLAY_ATTR; it is cleared only in Update during a reparse, so
        /// entries accumulate if the icon tag is handled twice in one parse.
        /// </summary>
        private List<Tools.TwoData<int, bool>>  mInlayAttrs = new List<Tools.TwoData<int, bool>>();        // 镶嵌属性的缓存
        /// <summary>
        /// One (member name, found equipped) pair per suit member that is an equipment item, filled
        /// by EQUIP_SUIT_TITLE, printed by EQUIP_SUIT_PART and cleared after each suit's attribute
        /// block.
        /// </summary>
        private List<Tools.TwoData<string, bool>>  mSuitPartList = new List<Tools.TwoData<string, bool>>(); // 拥有的套装件数的缓存

        // 这里要特殊处理下对于物品数据中属性数组为null的情况，要自己获取属性加词条中的属性项
        protected override bool OnHandleTagBegin(Tools.HtmlTagType tag, string value)
        {
            // Each equipment case returns true once both the item data and its config row exist,
            // so the base class never sees those tags; unrelated tags, and every tag while data is
            // missing, reach base.OnHandleTagBegin at the end.
            if (装备数据 != null)
            {
                // Loads both rows together only while the item row is null, so an id absent from
                // ItemLuaTable is looked up again on every tag, and nothing in this method
                // refreshes the rows when 装备数据 changes.
                if (mEquipMetaData == null)
                {
                    mEquipMetaData    = LuaSupport.LuaDataTable.ItemLuaTable.Inst[装备数据.id];
                    mEquipUpgradeData = LuaSupport.LuaDataTable.EquipUpgradeLuaTable.Inst[装备数据.id, (byte)装备数据.Lv];
                }
                // Without an item config row, even equipment tags fall through to the base
                // handler.
                if (mEquipMetaData != null)
                {
                    switch (tag)
                    {
                        // 基础属性
                        case Tools.HtmlTagType.EQUIP_BASE_ATTR_TITLE:
                            {
                                // The title is kept and nothing is written here; NextTextIsNotShow
                                // hides the template text that follows when the item has no base
                                // attributes.
                                if (装备数据.baseAttrs == null)
                                {
                                    NextTextIsNotShow = true;
                                }
                            }
                            return true;
                        case Tools.HtmlTagType.EQUIP_BASE_ATTR:
                            {
                                if (装备数据.baseAttrs == null)
                                {
                                    NextTextIsNotShow = true;
                                }
                                else
                                {
                                    // The 基本属性 category sends the array down the grouped path of
                                    // DoAddPropValueTexts, which scales values by the upgrade
                                    // IncRatio.
                                    DoAddPropValueTexts(装备数据.baseAttrs, LuaSupport.LuaDataTable.装备属性大类.基本属性);
                                }
                            }
                            return true;

                        // 前缀
                        case Tools.HtmlTagType.EQUIP_PREFIX1_TITLE:
                            {
                                // The prefix block is hidden only when all three sources are
                                // absent: no prefix attribute array, and neither a level-bonus id
                                // nor a cooldown-bonus id above zero.
                                if (装备数据.pfAttrs == null && 装备数据.PreSkillID <= 0 && 装备数据.PreSkillCD <= 0)
                                {
                                    NextTextIsNotShow = true;
                                }
                                else
                                {
                                    // The prefix name comes from PrefixLuaTable by PreID and is
                                    // drawn in its quality colour; when the row is missing,
                                    // nothing is written, but the section is still not hidden.
                                    LuaSupport.LuaDataTable.PrefixLuaTable.ValDesc tPVD = LuaSupport.LuaDataTable.PrefixLuaTable.Inst[装备数据.PreID];
                                    if (tPVD != null)
                                    {
                                        // This nested call reaches no equipment case and passes
                                        // through to the base handler; every FONT_COLOR begin is
                                        // paired with an end so the colour stack stays balanced.
                                        OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, tPVD.QualityColorHTTPStr);
                                        OnCreateText(tPVD.Name);
                                        DoChangeLine();
                                        OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                                    }
                                }
                            }
                            return true;
                        case Tools.HtmlTagType.EQUIP_PREFIX1:
                            {
                                if (装备数据.pfAttrs == null && 装备数据.PreSkillID <= 0 && 装备数据.PreSkillCD <= 0)
                                {
                                    NextTextIsNotShow = true;
                                }
                                else
                                {
                                    // A prefix can have skill bonuses without attributes, so a
                                    // null array only skips the attribute lines.
                                    if (装备数据.pfAttrs != null)
                                    {
                                        DoAddPropValueTexts(装备数据.pfAttrs, LuaSupport.LuaDataTable.装备属性大类.前缀);
                                    }
                                    string needJobStr1 = string.Empty;
                                    LuaSupport.LuaDataTable.职业类型 needJob1 = LuaSupport.LuaDataTable.职业类型.max;
                                    // With jobColor true, the returned text leaves out the job,
                                    // which comes back separately through the ref parameters; an
                                    // empty return means PreSkillID has no SkillAddLuaTable row or
                                    // points to an unknown skill.
                                    string addStr1 = GetSkillAddLv(装备数据.PreSkillID, true, ref needJobStr1, ref needJob1);
                                    if (!string.IsNullOrEmpty(addStr1))
                                    {
                                        OnCreateText(addStr1);
                                        // The job label is green when the bonus applies to 所有 or
                                        // its job value equals the local player's Job, otherwise
                                        // red; for example a needJob1 of 2 against Job 3 is shown
                                        // red.
                                        if (needJob1 == LuaSupport.LuaDataTable.职业类型.所有 || (int)needJob1 == Objects.Characters.LocalPlayer.Inst.Job)
                                        {
                                            OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "00ff00");
                                            OnCreateText(needJobStr1);
                                            OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                                    
                                        }
                                        else
                                        {
                                            OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "ff0000");
                                            OnCreateText(needJobStr1);
                                            OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                                        }
                                        DoChangeLine();
                                    }
                                    // The same ref variables are reused; whenever GetSkillAddCD
                                    // returns a non-empty string with jobColor true it has
                                    // overwritten both, so values left by the level line never
                                    // colour the cooldown line.
                                    addStr1 = GetSkillAddCD(装备数据.PreSkillCD, true, ref needJobStr1, ref needJob1);
                                    if (!string.IsNullOrEmpty(addStr1))
                                    {
                                        OnCreateText(addStr1);
                                        if (needJob1 == LuaSupport.LuaDataTable.职业类型.所有 || (int)needJob1 == Objects.Characters.LocalPlayer.Inst.Job)
                                        {
                                            OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "00ff00");
                                            OnCreateText(needJobStr1);
                                            OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);

                                        }
                                        else
                                        {
                                            OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "ff0000");
                                            OnCreateText(needJobStr1);
                                            OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                                        }
                                    }
                                    // This line break closes the cooldown line; the level line
                                    // already ended with its own break.
                                    DoChangeLine();
                                }
                            }
                            return true;

                        // 后缀
                        case Tools.HtmlTagType.EQUIP_PREFIX2_TITLE:
                            {
                                // The suffix mirrors the prefix but tests pbAttrs, SufSkillID and
                                // SufSkillCD.
                                if (装备数据.pbAttrs == null && 装备数据.SufSkillID <= 0 && 装备数据.SufSkillCD <= 0)
                                {
                                    NextTextIsNotShow = true;
                                }
                                else
                                {
                                    // Under the same condition in which the prefix tags set
                                    // NextTextIsNotShow, it is cleared here so the suffix text
                                    // that follows is shown.
                                    if (装备数据.pfAttrs == null && 装备数据.PreSkillID <= 0 && 装备数据.PreSkillCD <= 0)
                                    {
                                        NextTextIsNotShow = false;
                                    }
                                    // Suffix names also live in PrefixLuaTable, looked up by SufID
                                    // instead of PreID.
                                    LuaSupport.LuaDataTable.PrefixLuaTable.ValDesc tSVD = LuaSupport.LuaDataTable.PrefixLuaTable.Inst[装备数据.SufID];
                                    if (tSVD != null)
                                    {
                                        OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, tSVD.QualityColorHTTPStr);
                                        OnCreateText(tSVD.Name);
                                        DoChangeLine();
                                        OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                                    }
                                }
                            }
                            return true;
                        case Tools.HtmlTagType.EQUIP_PREFIX2:
                            {
                                if (装备数据.pbAttrs == null && 装备数据.SufSkillID <= 0 && 装备数据.SufSkillCD <= 0)
                                {
                                    NextTextIsNotShow = true;
                                }
                                else
                                {
                                    // Clears the flag again for the suffix body, for the same
                                    // reason as in the suffix title.
                                    if (装备数据.pfAttrs == null && 装备数据.PreSkillID <= 0 && 装备数据.PreSkillCD <= 0)
                                    {
                                        NextTextIsNotShow = false;
                                    }
                                    if (装备数据.pbAttrs != null)
                                    {
                                        // Suffix attributes use the 后缀 category, so their quality
                                        // percentage comes from the SufID row.
                                        DoAddPropValueTexts(装备数据.pbAttrs, LuaSupport.LuaDataTable.装备属性大类.后缀);
                                    }
                                    string needJobStr1 = string.Empty;
                                    LuaSupport.LuaDataTable.职业类型 needJob1 = LuaSupport.LuaDataTable.职业类型.max;
                                    string addStr1 = GetSkillAddLv(装备数据.SufSkillID, true, ref needJobStr1, ref needJob1);
                                    if (!string.IsNullOrEmpty(addStr1))
                                    {
                                        OnCreateText(addStr1);
                                        if (needJob1 == LuaSupport.LuaDataTable.职业类型.所有 || (int)needJob1 == Objects.Characters.LocalPlayer.Inst.Job)
                                        {
                                            OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "00ff00");
                                            OnCreateText(needJobStr1);
                                            OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                                        }
                                        else
                                        {
                                            OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "ff0000");
                                            OnCreateText(needJobStr1);
                                            OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                                        }
                                        DoChangeLine();
                                    }
                                    addStr1 = GetSkillAddCD(装备数据.SufSkillCD, true, ref needJobStr1, ref needJob1);
                                    if (!string.IsNullOrEmpty(addStr1))
                                    {
                                        OnCreateText(addStr1);
                                        if (needJob1 == LuaSupport.LuaDataTable.职业类型.所有 || (int)needJob1 == Objects.Characters.LocalPlayer.Inst.Job)
                                        {
                                            OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "00ff00");
                                            OnCreateText(needJobStr1);
                                            OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                                        }
                                        else
                                        {
                                            OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "ff0000");
                                            OnCreateText(needJobStr1);
                                            OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                                        }
                                    }
                                    DoChangeLine();
                                }
                            }
                            return true;

                        // 镶嵌信息
                        case Tools.HtmlTagType.EQUIP_INLAY_TITLE:
                            {
                                // Inlay sections exist only for equipment whose EquipLuaTable row
                                // has SlotMaxNum above 0; setting the flag to false in the other
                                // branch undoes a hide left by an earlier tag.
                                LuaSupport.LuaDataTable.EquipLuaTable.ValDesc inlayEVD = LuaSupport.LuaDataTable.EquipLuaTable.Inst[装备数据.id];
                                if (inlayEVD == null || inlayEVD.SlotMaxNum <= 0)
                                {
                                    NextTextIsNotShow = true;
                                }
                                else
                                {
                                    NextTextIsNotShow = false;
                                }
                            }
                            return true;
                        case Tools.HtmlTagType.EQUIP_INLAY_ICON:
                            {
                                LuaSupport.LuaDataTable.EquipLuaTable.ValDesc inlayEVD = LuaSupport.LuaDataTable.EquipLuaTable.Inst[装备数据.id];
                                if (inlayEVD == null || inlayEVD.SlotMaxNum <= 0)
                                {
                                    NextTextIsNotShow = true;
                                }
                                else
                                {
                                    // SlotNum counts unlocked slots, and the counter drops once
                                    // per slot, so slot positions at or past SlotNum are drawn
                                    // locked; for example SlotMaxNum 4 and SlotNum 2 give unlocked
                                    // slots 0 and 1 and locked slots 2 and 3.
                                    int equipedInlayCount = 装备数据.SlotNum;
                                    for (int count = 0; count < inlayEVD.SlotMaxNum; count++)
                                    {
                                        Tools.TwoData<int, bool> index = null;
                                        // A slot gets an entry only while it is still within the
                                        // unlocked count and slotAttrs holds its index; empty
                                        // unlocked slots pass a null item to the icon.
                                        if (equipedInlayCount > 0 && 装备数据.slotAttrs.ContainsKey((byte)count))
                                        {
                                            Shared.EquipItemData.SlotedAttr slot = 装备数据.slotAttrs[(byte)count];
                                            index = new Tools.TwoData<int, bool>(slot.itemId, slot.Locked);
                                            mInlayAttrs.Add(index);
                                        }

                                        bool tCursesPart = false;
                                        // tCursesPart marks an icon whose inlaid item id appears
                                        // in the SuitsItemID list of the item's curse suit
                                        // (CursesID); empty slots are never marked.
                                        if (index != null && 装备数据.CursesID > 0)
                                        {
                                            LuaSupport.LuaDataTable.SuitItemLuaTable.ValDesc tik = LuaSupport.LuaDataTable.SuitItemLuaTable.Inst[装备数据.CursesID];
                                            if (tik != null && tik.SuitsItemID != null)
                                            {
                                                for (int i = 0; i < tik.SuitsItemID.Length; i++)
                                                {
                                                    if (tik.SuitsItemID[i] == index.First)
                                                    {
                                                        tCursesPart = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        // Adds one icon per slot position, so the icon count
                                        // always equals SlotMaxNum whatever the fill state.
                                        DoAddInlayIcon(count, index, equipedInlayCount <= 0, tCursesPart);
                                        // Decremented even for empty slots, because it tracks
                                        // unlocked positions and not filled ones.
                                        equipedInlayCount--;
                                    }
                                }
                            }
                            return true;
                        case Tools.HtmlTagType.EQUIP_INLAY_ATTR:
                            {
                                LuaSupport.LuaDataTable.EquipLuaTable.ValDesc inlayEVD = LuaSupport.LuaDataTable.EquipLuaTable.Inst[装备数据.id];
                                if (inlayEVD == null || inlayEVD.SlotMaxNum <= 0)
                                {
                                    NextTextIsNotShow = true;
                                }
                                else
                                {
                                    // 先显示咒语属性
                                    if (装备数据.CursesID > 0)
                                    {
                                        LuaSupport.LuaDataTable.SuitItemLuaTable.ValDesc tik = LuaSupport.LuaDataTable.SuitItemLuaTable.Inst[装备数据.CursesID];
                                        if (tik != null && tik.SuitsItemID != null)
                                        {
                                            // 激活的属性意味着满足了镶嵌条件，而满足了镶嵌条件的镶嵌物个数小于套装数（已经发送过来的咒语属性条目数/2）
                                            int activeIndex = tik.SuitsItemID.Length - 2;
                                            // Example: a curse suit with 4 members gives
                                            // activeIndex 2, which must exist in AddAttrs; suits
                                            // with fewer than 2 members, or too few AddAttrs rows,
                                            // write no curse block.
                                            if (activeIndex >= 0 && activeIndex < tik.AddAttrs.Count)
                                            {
                                                Tools.TwoData<byte, double>[] tAttrs = tik.AddAttrs[activeIndex];
                                                if (tAttrs != null)
                                                {
                                                    // The suit name is drawn in its quality colour with
                                                    // a red 角色唯一 marker nested inside; the two ends
                                                    // close the red colour first and then the quality
                                                    // colour.
                                                    OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, tik.QualityColorHTTPStr);
                                                    OnCreateText(tik.Name);
                                                    OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "ff0000");
                                                    OnCreateText("(" + Text.SharedShowStrings.角色唯一.ToString() + ")");
                                                    OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                                                    OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                                                    DoChangeLine();
                                                    // The SPACE_SEGMENT of 30 indents the curse
                                                    // attribute lines under the name until the matching
                                                    // end tag.
                                                    OnHandleTagBegin(Tools.HtmlTagType.SPACE_SEGMENT, "30");
                                                    DoAddPropValueTexts(tAttrs, LuaSupport.LuaDataTable.装备属性大类.咒语);
                                                    OnHandleTagEnd(Tools.HtmlTagType.SPACE_SEGMENT);
                                                }
                                            }
                                        }
                                    }

                                    // This list is filled only by EQUIP_INLAY_ICON, so when the
                                    // icon tag does not come first in the same parse, no inlaid
                                    // item is listed.
                                    if (mInlayAttrs.Count > 0)
                                    {
                                        for (int i = 0; i < mInlayAttrs.Count; i++)
                                        {
                                            bool tUnknowAttr = false;
                                            // An inlaid id with no InlayItemLuaTable row gets only
                                            // the [未知属性] placeholder and no name line.
                                            LuaSupport.LuaDataTable.InlayItemLuaTable.ValDesc tIVD = LuaSupport.LuaDataTable.InlayItemLuaTable.Inst[mInlayAttrs[i].First];
                                            if (tIVD == null)
                                            {
                                                tUnknowAttr = true;
                                            }
                                            else
                                            {
                                                // The display name comes from the general item
                                                // table, while the inlay table supplies the type and
                                                // attributes.
                                                LuaSupport.LuaDataTable.ItemLuaTable.ValDesc tIVD1 = LuaSupport.LuaDataTable.ItemLuaTable.Inst[mInlayAttrs[i].First];
                                                OnCreateText(tIVD1.Name);
                                                DoChangeLine();
                                                OnHandleTagBegin(Tools.HtmlTagType.SPACE_SEGMENT, "30");
                                                if (tIVD.InlayType == LuaSupport.LuaDataTable.镶嵌物品类型.宝石)
                                                {
                                                    // Gem attributes depend on the type of the equipment
                                                    // they sit in, and the 宝石 category makes
                                                    // GetPropValueText print them without the "："
                                                    // separator.
                                                    DoAddPropValueTexts(tIVD[mEquipMetaData.EquipType], LuaSupport.LuaDataTable.装备属性大类.宝石);
                                                }
                                                else if (tIVD.InlayType == LuaSupport.LuaDataTable.镶嵌物品类型.咒文)
                                                {
                                                    DoAddPropValueTexts(tIVD.AddAttrs, LuaSupport.LuaDataTable.装备属性大类.咒文);
                                                }
                                                else
                                                {
                                                    // An inlay type other than 宝石 or 咒文 still writes its
                                                    // name and an empty indent before the placeholder.
                                                    tUnknowAttr = true;
                                                }
                                                OnHandleTagEnd(Tools.HtmlTagType.SPACE_SEGMENT);
                                            }
                                            if (tUnknowAttr)
                                            {
                                                DoAddText("[未知属性]", string.Empty, string.Empty, string.Empty, false);
                                            }
                                        }
                                    }
                                }
                            }
                            return true;

                        // 套装信息
                        case Tools.HtmlTagType.EQUIP_SUIT_TITLE:
                            {
                                // Each pass reads SuitIDs[mSuitIndex]; once the index reaches the
                                // list length nothing is written and mSuitMetaData stays null,
                                // which ends the self-calls at the end of EQUIP_SUIT_ATTR.
                                LuaSupport.LuaDataTable.EquipLuaTable.ValDesc tEVD = LuaSupport.LuaDataTable.EquipLuaTable.Inst[装备数据.id];
                                if (tEVD != null && tEVD.SuitIDs.Count > mSuitIndex)
                                {
                                    // A suit id with no SuitItemLuaTable row also leaves
                                    // mSuitMetaData null, so rendering stops at that suit even if
                                    // more ids follow.
                                    mSuitMetaData = LuaSupport.LuaDataTable.SuitItemLuaTable.Inst[tEVD.SuitIDs[mSuitIndex]];
                                    if (mSuitMetaData != null && mSuitMetaData.SuitsItemID.Length > 0)
                                    {
                                        for (int i = 0; i < mSuitMetaData.SuitsItemID.Length; i++)
                                        {
                                            LuaSupport.LuaDataTable.ItemLuaTable.ValDesc tIVD = LuaSupport.LuaDataTable.ItemLuaTable.Inst[mSuitMetaData.SuitsItemID[i]];
                                            if (tIVD == null)
                                            {
                                                continue;
                                            }
                                            // Non-equipment members are neither counted nor
                                            // listed, so they do not appear in the member count
                                            // shown in the title.
                                            if (!tIVD.IsEquip)
                                            {
                                                continue;
                                            }
                                            Shared.EquipItemData tED = null;
                                            // The piece in each equip slot is taken from the other
                                            // player's info when the attribute view is in 查看其他玩家
                                            // mode and LastPlayerInfo exists, otherwise from the
                                            // ranking view's Selected entry when one is set, and
                                            // otherwise from the local item bag.
                                            var tCV = UIView.UISingleViewFadePanel<Chara.CharacterAttributeView>.Inst;
                                            if (null != tCV && tCV.查看其他玩家 && Tools.AutoSingleT<Shared.SharedPlayerInfo>.Inst.LastPlayerInfo != null)
                                            {
                                                tED = Tools.AutoSingleT<Shared.SharedPlayerInfo>.Inst.LastPlayerInfo[tIVD.EquipType];
                                            }
                                            else
                                            {
                                                var tr = UIView.UISingleViewFadePanel<UIView.Society.RankingView>.Inst;
                                                if (null != tr && tr.Selected != null)
                                                {
                                                    tED = tr.Selected[tIVD.EquipType];
                                                }
                                                else
                                                {
                                                    tED = Tools.AutoSingleT<Shared.SharedItemBag>.Inst[tIVD.EquipType];
                                                }
                                            }
                                            // A member counts as equipped only when the item in
                                            // its slot has exactly that member's id.
                                            bool tHave = (tED != null && tED.id == mSuitMetaData.SuitsItemID[i]);
                                            if (tHave)
                                            {
                                                mEquipedSuitPartCount ++;
                                            }
                                            mSuitPartList.Add(new Tools.TwoData<string,bool>(tIVD.Name, tHave));
                                        }

                                        // Example: a five-member suit with two of them found gives
                                        // the suit name, the 套装 text and "(2/5)"; the denominator
                                        // counts every SuitsItemID entry, including any skipped
                                        // non-equipment ones.
                                        string tStr = string.Format("{0}{1}({2}/{3})", mSuitMetaData.Name, Text.SharedShowStrings.套装.ToString(), mEquipedSuitPartCount, mSuitMetaData.SuitsItemID.Length);
                                        // The title turns green as soon as at least one member is
                                        // found equipped.
                                        if (mEquipedSuitPartCount > 0)
                                        {
                                            OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "00ff00");
                                            OnCreateText(tStr);
                                            OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                                        }
                                        else
                                        {
                                            OnCreateText(tStr);
                                        }
                                        DoChangeLine();
                                    }
                                }
                            }
                            return true;
                        case Tools.HtmlTagType.EQUIP_SUIT_PART:
                            {
                                if (mSuitPartList != null)
                                {
                                    // Member names are written one after another on a single line,
                                    // equipped ones in green, followed by one line break.
                                    for (int i = 0; i < mSuitPartList.Count; i++)
                                    {
                                        Tools.TwoData<string, bool> td = mSuitPartList[i];
                                        if (td.Second)
                                        {
                                            OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "00ff00");
                                            OnCreateText(td.First);
                                            OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                                        }
                                        else
                                        {
                                            OnCreateText(td.First);
                                        }
                                    }
                                    DoChangeLine();
                                }
                            }
                            return true;
                        case Tools.HtmlTagType.EQUIP_SUIT_ATTR:
                            {
                                if (mSuitMetaData != null)
                                {
                                    // Tier labels start at 两件 and the enum value advances with i,
                                    // so tier i carries the label i steps after 两件 and is lit when
                                    // more than i+1 members are equipped; for example 3 equipped
                                    // members light tiers 0 and 1.
                                    Text.SharedShowStrings tNum = Text.SharedShowStrings.两件;
                                    float tSuitSpace = 0.0f;
                                    int tRealWriteIndex = 0;
                                    // Reads AddAttrs, AddSkillLvs and ChangeSkillCDs at every
                                    // index below SuitPartMaxNum, so each suit row needs at least
                                    // that many entries in all three.
                                    for (int i = 0; i < LuaSupport.LuaDataTable.SuitItemLuaTable.SuitPartMaxNum; i++, tNum ++)
                                    {
                                        LuaSupport.LuaDataTable.SkillAddLuaTable.ValDesc addLv = LuaSupport.LuaDataTable.SkillAddLuaTable.Inst[mSuitMetaData.AddSkillLvs[i]];
                                        LuaSupport.LuaDataTable.SkillAddLuaTable.ValDesc addCD = LuaSupport.LuaDataTable.SkillAddLuaTable.Inst[mSuitMetaData.ChangeSkillCDs[i]];

                                        // A tier with no attributes and no skill bonus writes
                                        // nothing, not even its label.
                                        if (mSuitMetaData.AddAttrs[i].Length <= 0
                                            && addLv == null
                                            && addCD == null)
                                        {
                                            continue;
                                        }

                                        // tRealWriteIndex counts the items the previous tier
                                        // wrote; above 1 it had opened a SPACE_HOR segment for its
                                        // continuation lines, which is closed here before the next
                                        // label.
                                        if (tRealWriteIndex > 1)
                                        {
                                            OnHandleTagEnd(Tools.HtmlTagType.SPACE_HOR);
                                        }
                                        tRealWriteIndex = 0;

                                        // The tier is green when the equipped count is above i+1,
                                        // the threshold used for every part of the tier below.
                                        if (mEquipedSuitPartCount > i + 1)
                                        {
                                            OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "00ff00");
                                            OnCreateText(tNum.ToString() + "：");
                                            OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                                        }
                                        else
                                        {
                                            OnCreateText(tNum.ToString() + "：");
                                        }

                                        if (mSuitMetaData.AddAttrs[i].Length > 0)
                                        {
                                            if (mSuitMetaData.AddAttrs[i].Length > 1)
                                            {
                                                // tSuitSpace is the current write x after the label
                                                // minus the current font size, plus 4; it becomes
                                                // the SPACE_HOR value under which the tier's
                                                // remaining items are written.
                                                tSuitSpace = (mNowWritePos.x - mFontSizeTagStack.Peek()) + 4;
                                                // With two or more attributes, only the first goes
                                                // on the label line; the rest follow inside a
                                                // SPACE_HOR segment.
                                                Tools.TwoData<byte, double>[] tempAttrs = new Tools.TwoData<byte, double>[] { mSuitMetaData.AddAttrs[i][0] };
                                                if (mEquipedSuitPartCount > i + 1)
                                                {
                                                    OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "00ff00");
                                                    DoAddPropValueTexts(tempAttrs, LuaSupport.LuaDataTable.装备属性大类.套装);
                                                    OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                                                }
                                                else
                                                {
                                                    DoAddPropValueTexts(tempAttrs, LuaSupport.LuaDataTable.装备属性大类.套装);
                                                }
                                                tRealWriteIndex++;
                                                // Copies attributes 1 to n-1; for example 3
                                                // attributes leave 2 for the SPACE_HOR segment.
                                                tempAttrs = new Tools.TwoData<byte, double>[mSuitMetaData.AddAttrs[i].Length - 1];
                                                for (int j = 0; j < tempAttrs.Length; j++)
                                                {
                                                    tempAttrs[j] = mSuitMetaData.AddAttrs[i][j + 1];
                                                }
                                                OnHandleTagBegin(Tools.HtmlTagType.SPACE_HOR, tSuitSpace.ToString());
                                                if (mEquipedSuitPartCount > i + 1)
                                                {
                                                    OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "00ff00");
                                                    DoAddPropValueTexts(tempAttrs, LuaSupport.LuaDataTable.装备属性大类.套装);
                                                    OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                                                }
                                                else
                                                {
                                                    DoAddPropValueTexts(tempAttrs, LuaSupport.LuaDataTable.装备属性大类.套装);
                                                }
                                                tRealWriteIndex++;
                                            }
                                            else
                                            {
                                                if (mEquipedSuitPartCount > i + 1)
                                                {
                                                    OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "00ff00");
                                                    DoAddPropValueTexts(mSuitMetaData.AddAttrs[i], LuaSupport.LuaDataTable.装备属性大类.套装);
                                                    OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                                                }
                                                else
                                                {
                                                    DoAddPropValueTexts(mSuitMetaData.AddAttrs[i], LuaSupport.LuaDataTable.装备属性大类.套装);
                                                }
                                                tRealWriteIndex++;
                                            }
                                        }

                                        // 增加技能等级
                                        string needJobStr1 = string.Empty;
                                        LuaSupport.LuaDataTable.职业类型 needJob1 = LuaSupport.LuaDataTable.职业类型.max;
                                        // With jobColor false, the job name is built into the
                                        // returned text and the ref variables stay as they are.
                                        string addStr1 = GetSkillAddLv(mSuitMetaData.AddSkillLvs[i], false, ref needJobStr1, ref needJob1);
                                        if (!string.IsNullOrEmpty(addStr1))
                                        {
                                            // A SPACE_HOR segment is opened only when exactly one
                                            // item is already written; with two or more, the
                                            // segment from the attribute split is already open.
                                            if (tRealWriteIndex == 1)
                                            {
                                                OnHandleTagBegin(Tools.HtmlTagType.SPACE_HOR, tSuitSpace.ToString());
                                            }
                                            if (mEquipedSuitPartCount > i + 1)
                                            {
                                                OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "00ff00");
                                                OnCreateText(addStr1);
                                                OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                                                tRealWriteIndex++;
                                            }
                                            else
                                            {
                                                OnCreateText(addStr1);
                                                tRealWriteIndex++;
                                            }
                                        }

                                        // 减少技能冷却
                                        addStr1 = GetSkillAddCD(mSuitMetaData.ChangeSkillCDs[i], false, ref needJobStr1, ref needJob1);
                                        if (!string.IsNullOrEmpty(addStr1))
                                        {
                                            if (tRealWriteIndex == 1)
                                            {
                                                OnHandleTagBegin(Tools.HtmlTagType.SPACE_HOR, tSuitSpace.ToString());
                                            }
                                            if (mEquipedSuitPartCount > i + 1)
                                            {
                                                OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "00ff00");
                                                OnCreateText(addStr1);
                                                OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                                            }
                                            else
                                            {
                                                OnCreateText(addStr1);
                                            }
                                        }
                                    }

                                    // After all tiers the suit is finished: the index advances,
                                    // the per-suit state is cleared, and the three suit tags are
                                    // handled again directly so every SuitIDs entry renders in
                                    // turn, until EQUIP_SUIT_TITLE finds no further suit.
                                    DoChangeLine();
                                    mSuitIndex ++;
                                    mEquipedSuitPartCount = 0;
                                    mSuitPartList.Clear();
                                    mSuitMetaData = null;
                                    OnHandleTagBegin(Tools.HtmlTagType.EQUIP_SUIT_TITLE, string.Empty);
                                    OnHandleTagBegin(Tools.HtmlTagType.EQUIP_SUIT_PART, string.Empty);
                                    OnHandleTagBegin(Tools.HtmlTagType.EQUIP_SUIT_ATTR, string.Empty);
                                }
                            }
                            return true;
                    }
                }
            }
            // Reached by every non-equipment tag, such as the nested FONT_COLOR and SPACE tags
            // issued above, and by all tags while item data or its config row is missing.
            return base.OnHandleTagBegin(tag, value);
        }

        /// <summary>
        /// Builds the text of a skill-level bonus from its SkillAddLuaTable row. SkillID -1 means a
        /// bonus to a skill category: the SkillType name, prefixed with 所有 unless the type itself
        /// is 所有, then 技能 and "+Value". Any other SkillID names that skill. With jobColor true, the
        /// job is returned in parentheses through jobStr and as needJob; with jobColor false, it is
        /// appended to the text. Returns an empty string, leaving both refs untouched, when the row
        /// or the named skill is missing.
        /// </summary>
        public static string GetSkillAddLv(int addID, bool jobColor, ref string jobStr, ref LuaSupport.LuaDataTable.职业类型 needJob)
        {
            LuaSupport.LuaDataTable.SkillAddLuaTable.ValDesc tSAVD = LuaSupport.LuaDataTable.SkillAddLuaTable.Inst[addID];
            if (tSAVD == null)
            {
                return string.Empty;
            }

            string str = string.Empty;
            if (tSAVD != null)
            {
                if (tSAVD.SkillID == -1)
                {
                    if (tSAVD.JobType == LuaSupport.LuaDataTable.职业类型.所有)
                    {
                        if (jobColor)
                        {
                            str = string.Format("{0}+{1}"
                                , (tSAVD.SkillType == LuaSupport.LuaDataTable.技能类型.所有 ? tSAVD.SkillType.ToString() : Text.SharedShowStrings.所有.ToString() + tSAVD.SkillType.ToString()) + Text.SharedShowStrings.技能.ToString()
                                , tSAVD.Value);
                            // A category bonus for 所有 jobs reports the combined 所有 and 角色 label
                            // and needJob 所有, which the callers always colour green.
                            jobStr = string.Format("({0})", Text.SharedShowStrings.所有.ToString() + Text.SharedShowStrings.角色.ToString());
                            needJob = LuaSupport.LuaDataTable.职业类型.所有;
                        }
                        else
                        {
                            str = string.Format("{0}+{1}({2})"
                                , (tSAVD.SkillType == LuaSupport.LuaDataTable.技能类型.所有 ? tSAVD.SkillType.ToString() : Text.SharedShowStrings.所有.ToString() + tSAVD.SkillType.ToString()) + Text.SharedShowStrings.技能.ToString()
                                , tSAVD.Value
                                , Text.SharedShowStrings.所有.ToString() + Text.SharedShowStrings.角色.ToString());
                        }
                    }
                    else
                    {
                        if (jobColor)
                        {
                            str = string.Format("{0}+{1}"
                                , (tSAVD.SkillType == LuaSupport.LuaDataTable.技能类型.所有 ? tSAVD.SkillType.ToString() : Text.SharedShowStrings.所有.ToString() + tSAVD.SkillType.ToString()) + Text.SharedShowStrings.技能.ToString()
                                , tSAVD.Value);
                            // A job-specific category bonus returns the enum name of its JobType,
                            // and callers compare that value with the local player's Job.
                            jobStr = string.Format("({0})", tSAVD.JobType.ToString());
                            needJob = tSAVD.JobType;
                        }
                        else
                        {
                            str = string.Format("{0}+{1}({2})"
                                , (tSAVD.SkillType == LuaSupport.LuaDataTable.技能类型.所有 ? tSAVD.SkillType.ToString() : Text.SharedShowStrings.所有.ToString() + tSAVD.SkillType.ToString()) + Text.SharedShowStrings.技能.ToString()
                                , tSAVD.Value
                                , tSAVD.JobType.ToString());
                        }
                    }
                }
                else
                {
                    LuaSupport.LuaDataTable.SkillLuaTable.ValDesc tSVD = LuaSupport.LuaDataTable.SkillLuaTable.Inst[tSAVD.SkillID];
                    if (tSVD != null)
                    {
                        if (jobColor)
                        {
                            // A specific-skill bonus takes its job from the skill row, not from
                            // the bonus row.
                            str = string.Format("{0}+{1}", tSVD.Name, tSAVD.Value);
                            jobStr = string.Format("({0})", tSVD.Job.ToString());
                            needJob = tSVD.Job;
                        }
                        else
                        {
                            str = string.Format("{0}+{1}({2})", tSVD.Name, tSAVD.Value, tSVD.Job.ToString());
                        }
                    }
                }
            }
            return str;
        }

        /// <summary>
        /// Builds the text of a skill-cooldown bonus with the same branches and ref behaviour as
        /// GetSkillAddLv. Value is in milliseconds with its sign inverted for display: a value of 0
        /// or more shows "-" and a negative value shows "+", followed by the magnitude times 0.001
        /// and 秒. For example, Value 1500 shows "-1.50" in the category branches, which use F2, and
        /// "-1.5" in the specific-skill branch, which uses default float formatting. Returns an
        /// empty string when the row or the named skill is missing.
        /// </summary>
        public static string GetSkillAddCD(int addID, bool jobColor, ref string jobStr, ref LuaSupport.LuaDataTable.职业类型 needJob)
        {
            LuaSupport.LuaDataTable.SkillAddLuaTable.ValDesc tSAVD = LuaSupport.LuaDataTable.SkillAddLuaTable.Inst[addID];
            if (tSAVD == null)
            {
                return string.Empty;
            }
            string str = string.Empty;
            if (tSAVD.SkillID == -1)
            {
                if (tSAVD.JobType == LuaSupport.LuaDataTable.职业类型.所有)
                {
                    if (jobColor)
                    {
                        // The label is the category text followed by 技能 and 冷却时间, so the sign sits
                        // directly before the seconds value.
                        str = string.Format("{0}{1}{2}{3:F2}"
                            , (tSAVD.SkillType == LuaSupport.LuaDataTable.技能类型.所有 ? tSAVD.SkillType.ToString() : Text.SharedShowStrings.所有.ToString() + tSAVD.SkillType.ToString()) + Text.SharedShowStrings.技能.ToString() + Text.SharedShowStrings.冷却时间.ToString()
                            , tSAVD.Value >= 0 ? "-" : "+"
                            , Mathf.Abs((float)tSAVD.Value) * 0.001f
                            , Text.SharedShowStrings.秒.ToString());
                        jobStr = string.Format("({0})", Text.SharedShowStrings.所有.ToString() + Text.SharedShowStrings.角色.ToString());
                        needJob = LuaSupport.LuaDataTable.职业类型.所有;
                    }
                    else
                    {
                        str = string.Format("{0}{1}{2}{3:F2}({4})"
                            , (tSAVD.SkillType == LuaSupport.LuaDataTable.技能类型.所有 ? tSAVD.SkillType.ToString() : Text.SharedShowStrings.所有.ToString() + tSAVD.SkillType.ToString()) + Text.SharedShowStrings.技能.ToString() + Text.SharedShowStrings.冷却时间.ToString()
                            , tSAVD.Value >= 0 ? "-" : "+"
                            , Mathf.Abs((float)tSAVD.Value) * 0.001f
                            , Text.SharedShowStrings.秒.ToString()
                            , Text.SharedShowStrings.所有.ToString() + Text.SharedShowStrings.角色.ToString());
                    }
                }
                else
                {
                    if (jobColor)
                    {
                        str = string.Format("{0}{1}{2}{3:F2}"
                            , (tSAVD.SkillType == LuaSupport.LuaDataTable.技能类型.所有 ? tSAVD.SkillType.ToString() : Text.SharedShowStrings.所有.ToString() + tSAVD.SkillType.ToString()) + Text.SharedShowStrings.技能.ToString() + Text.SharedShowStrings.冷却时间.ToString()
                            , tSAVD.Value >= 0 ? "-" : "+"
                            , Mathf.Abs((float)tSAVD.Value) * 0.001f
                            , Text.SharedShowStrings.秒.ToString());
                        jobStr = string.Format("({0})", tSAVD.JobType.ToString());
                        needJob = tSAVD.JobType;
                    }
                    else
                    {
                        str = string.Format("{0}{1}{2}{3:F2}({4})"
                            , (tSAVD.SkillType == LuaSupport.LuaDataTable.技能类型.所有 ? tSAVD.SkillType.ToString() : Text.SharedShowStrings.所有.ToString() + tSAVD.SkillType.ToString()) + Text.SharedShowStrings.技能.ToString() + Text.SharedShowStrings.冷却时间.ToString()
                            , tSAVD.Value >= 0 ? "-" : "+"
                            , Mathf.Abs((float)tSAVD.Value) * 0.001f
                            , Text.SharedShowStrings.秒.ToString()
                            , tSAVD.JobType.ToString());
                    }
                }
            }
            else
            {
                LuaSupport.LuaDataTable.SkillLuaTable.ValDesc tSVD = LuaSupport.LuaDataTable.SkillLuaTable.Inst[tSAVD.SkillID];
                if (tSVD != null)
                {
                    if (jobColor)
                    {
                        // This branch formats the seconds without F2, so whole or short values
                        // print without padded decimals.
                        str = string.Format("{0}{1}{2}{3}{4}", tSVD.Name, Text.SharedShowStrings.冷却时间.ToString(), tSAVD.Value >= 0 ? "-" : "+", Mathf.Abs((float)tSAVD.Value) * 0.001f, Text.SharedShowStrings.秒.ToString());
                        jobStr = string.Format("({0})", tSVD.Job.ToString());
                        needJob = tSVD.Job;
                    }
                    else
                    {
                        str = string.Format("{0}{1}{2}{3}{4}({5})", tSVD.Name, Text.SharedShowStrings.冷却时间.ToString(), tSAVD.Value >= 0 ? "-" : "+", Mathf.Abs((float)tSAVD.Value) * 0.001f, Text.SharedShowStrings.秒.ToString(), tSVD.Job.ToString());
                    }
                }
            }
            return str;
        }

        /// <summary>
        /// Formats one (attribute type, value) pair scaled by ratio. Attributes whose PropLuaTable
        /// ShowType is 百分比 show value*ratio*100 with two decimals, so 0.05 with ratio 1 becomes
        /// "+5.00%". That check runs first, before any per-type case. isGem drops the "：" between
        /// the name and the value.
        /// </summary>
        public static string GetPropValueText(string name, Tools.TwoData<byte, double> data, bool isGem, float ratio)
        {
            string showStr = string.Empty;
            LuaSupport.LuaDataTable.属性项类型 ptType = (LuaSupport.LuaDataTable.属性项类型)data.First;
            LuaSupport.LuaDataTable.PropLuaTable.ValDesc vd = LuaSupport.LuaDataTable.PropLuaTable.Inst[data.First];
            if (vd != null && vd.ShowType == LuaSupport.LuaDataTable.属性值显示类型.百分比)
            {
                if (isGem)
                {
                    showStr = string.Format("{0}+{1:F2}%", name, (data.Second * (double)ratio) * 100.0f);
                }
                else
                {
                    showStr = string.Format("{0}：+{1:F2}%", name, (data.Second * (double)ratio) * 100.0f);
                }
                return showStr;
            }
            // For this type, the value holds a SkillAddLuaTable id and not an amount; the text
            // shows the linked skill name plus its Value, and is empty when either lookup fails.
            if (ptType == LuaSupport.LuaDataTable.属性项类型.技能等级提升概率)
            {
                int addID = (int)data.Second;
                LuaSupport.LuaDataTable.SkillAddLuaTable.ValDesc tSAVD = LuaSupport.LuaDataTable.SkillAddLuaTable.Inst[addID];
                if (tSAVD != null)
                {
                    LuaSupport.LuaDataTable.SkillLuaTable.ValDesc tSVD = LuaSupport.LuaDataTable.SkillLuaTable.Inst[tSAVD.SkillID];
                    if (tSVD != null)
                    {
                        if (isGem)
                        {
                            showStr = string.Format("{0}+{1}", tSVD.Name, tSAVD.Value);
                        }
                        else
                        {
                            showStr = string.Format("{0}：{1}+{2}", name, tSVD.Name, tSAVD.Value);
                        }
                    }
                }
            }
            else if (ptType == LuaSupport.LuaDataTable.属性项类型.移动速度)
            {
                if (isGem)
                {
                    showStr = string.Format("{0}+{1}", name, (int)((data.Second * (double)ratio) * 1000.0f));
                }
                else
                {
                    showStr = string.Format("{0}：+{1}", name, (int)((data.Second * (double)ratio) * 1000.0f));
                }
            }
            else
            {
                // All other values are truncated to whole numbers, so 37.9 shows "+37".
                if (isGem)
                {
                    showStr = string.Format("{0}+{1}", name, (int)(data.Second * (double)ratio));
                }
                else
                {
                    showStr = string.Format("{0}：+{1}", name, (int)(data.Second * (double)ratio));
                }
            }
            return showStr;
        }

        // 对比本装备
        private 属性对比结果[] CheckCampResult(LuaSupport.LuaDataTable.装备属性大类 t, Tools.TwoData<byte, double>[] d)
        {
            // Only base, prefix and suffix attributes are compared; each one adds a result for
            // every entry of the same type in the matching array of 装备对比目标, and other categories
            // add none. An empty result list is returned as null.
            List<属性对比结果> cr = new List<属性对比结果>();
            if (装备对比目标 != null)
            {
                for (int i = 0; i < d.Length; i++)
                {
                    byte ptType = d[i].First;
                    double val  = d[i].Second;
                    switch (t)
                    {
                        // 基本属性
                        case LuaSupport.LuaDataTable.装备属性大类.基本属性:
                        case LuaSupport.LuaDataTable.装备属性大类.前缀:
                        case LuaSupport.LuaDataTable.装备属性大类.后缀:
                            {
                                Tools.TwoData<byte, double>[] tempArray = null;
                                if (t == LuaSupport.LuaDataTable.装备属性大类.基本属性)
                                {
                                    tempArray = 装备对比目标.baseAttrs;
                                }
                                else if (t == LuaSupport.LuaDataTable.装备属性大类.前缀)
                                {
                                    tempArray = 装备对比目标.pfAttrs;
                                }
                                else if (t == LuaSupport.LuaDataTable.装备属性大类.后缀)
                                {
                                    tempArray = 装备对比目标.pbAttrs;
                                }
                                for (int j = 0; j < tempArray.Length; j++)
                                {
                                    if (ptType == tempArray[j].First)
                                    {
                                        if (val > tempArray[j].Second)
                                        {
                                            cr.Add(属性对比结果.大于);
                                        }
                                        else if (val < tempArray[j].Second)
                                        {
                                            cr.Add(属性对比结果.小于);
                                        }
                                        else
                                        {
                                            cr.Add(属性对比结果.等于);
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            if (cr.Count > 0)
            {
                return cr.ToArray();
            }
            return null;
        }

        // 应用对比结果
        private void ApplyCampResult(属性对比结果[] campResults)
        {
            if (campResults != null)
            {
                int equalCount = 0;
                int lessCount  = 0;
                int moreCount  = 0;
                for (int i = 0; i < campResults.Length; i++)
                {
                    if (campResults[i] == 属性对比结果.等于)
                    {
                        equalCount ++;
                    }
                    else if (campResults[i] == 属性对比结果.小于)
                    {
                        lessCount ++;
                    }
                    else
                    {
                        moreCount ++;
                    }
                }
                if (moreCount > lessCount && moreCount > 0)
                {
                    OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "00ff00");
                    OnCreateText("　↑");
                    OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                }
                else if (lessCount > moreCount && lessCount > 0)
                {
                    OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "ff0000");
                    OnCreateText("　↓");
                    OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                }
                else
                {
                    OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "0000ff");
                    OnCreateText("　↔");
                    OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                }
            }
        }

        // 加入属性文字
        private void DoAddPropValueTexts(Tools.TwoData<byte, double>[] datas, LuaSupport.LuaDataTable.装备属性大类 t)
        {
            // The base path groups attributes by display label through FetchPropIndexs and writes
            // one line per group; all other categories write one line per attribute.
            if (t == LuaSupport.LuaDataTable.装备属性大类.基本属性)
            {
                Tools.TwoData<string, Tools.TwoData<byte, double>[]>[] td = null;
                if (LuaSupport.LuaDataTable.PropLuaTable.FetchPropIndexs(datas, out td))
                {
                    string showStr = string.Empty;
                    for (int i = 0; i < td.Length; i++)
                    {
                        bool percent = false;
                        double tnt   = 0;
                        datas = td[i].Second;
                        // A single-entry group is shown through GetPropValueText scaled by
                        // IncRatio, followed by a grey quality percentage.
                        if (datas.Length == 1)
                        {
                            LuaSupport.LuaDataTable.EquipLuaTable.ValDesc tEVD = LuaSupport.LuaDataTable.EquipLuaTable.Inst[装备数据.id];
                            if (tEVD != null)
                            {
                                LuaSupport.LuaDataTable.属性项类型 ptType = (LuaSupport.LuaDataTable.属性项类型)datas[0].First;
                                // The quality ratio is value*IncRatio*100 over
                                // ceil(MaxInt*weight*100) from the equipment row; for example
                                // MaxInt 100, weight 0.5 and value 40 at IncRatio 1 give 4000/5000
                                // = 0.8, shown as "(80%)". Without the row the ratio stays 0 and
                                // prints "(0%)".
                                tnt = UnityEngine.Mathf.CeilToInt((float)tEVD.MaxInt * (float)tEVD[ptType] * 100.0f);
                                if (ptType == LuaSupport.LuaDataTable.属性项类型.移动速度)
                                {
                                    // Movement speed values get the extra factor 1000 here,
                                    // matching how GetPropValueText displays them.
                                    tnt = (datas[0].Second * mEquipUpgradeData.IncRatio * 1000 * 100.0f) / tnt;
                                }
                                else
                                {
                                    tnt = (datas[0].Second * mEquipUpgradeData.IncRatio * 100.0f) / tnt;
                                }
                            }
                            showStr = GetPropValueText(td[i].First, datas[0], false, mEquipUpgradeData.IncRatio);
                            percent = true;
                        }
                        else
                        {
                            // A multi-entry group shows its scaled, truncated values joined by "~"
                            // in array order, and the percentage is the mean of the per-entry
                            // ratios.
                            string valStr = string.Empty;
                            LuaSupport.LuaDataTable.EquipLuaTable.ValDesc tEVD = LuaSupport.LuaDataTable.EquipLuaTable.Inst[装备数据.id];
                            for (int j = 0; j < datas.Length; j++)
                            {
                                if (j != 0)
                                {
                                    valStr += "~";
                                }
                                valStr += ((int)(datas[j].Second * mEquipUpgradeData.IncRatio)).ToString();
                                if (tEVD != null)
                                {
                                    LuaSupport.LuaDataTable.属性项类型 ptType = (LuaSupport.LuaDataTable.属性项类型)datas[j].First;
                                    double tnt1 = UnityEngine.Mathf.CeilToInt((float)tEVD.MaxInt * (float)tEVD[ptType] * 100.0f);
                                    if (ptType == LuaSupport.LuaDataTable.属性项类型.移动速度)
                                    {
                                        tnt += (datas[j].Second * mEquipUpgradeData.IncRatio * 1000 * 100.0f) / tnt1;
                                    }
                                    else
                                    {
                                        tnt += (datas[j].Second * mEquipUpgradeData.IncRatio * 100.0f) / tnt1;
                                    }
                                }
                            }
                            // Divides the summed ratios by the entry count; for example ratios 0.6
                            // and 0.8 give 0.7, shown as "(70%)".
                            tnt /= datas.Length;
                            showStr = string.Format("{0}：{1}", td[i].First, valStr);
                            percent = true;
                        }
                        OnCreateText(showStr);
                        if (percent)
                        {
                            OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "aaaaaa");
                            OnCreateText("(" + ((int)(tnt * 100)).ToString() + "%)");
                            OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                        }
                        DoChangeLine();
                    }
                }
            }
            else
            {
                string showStr = string.Empty;
                for (int i = 0; i < datas.Length; i++)
                {
                    bool percent = false;
                    double tnt   = 0;
                    // Prefix and suffix attributes are measured against their own PrefixLuaTable
                    // row, with no IncRatio, and always show a percentage, which is 0 when the row
                    // is missing.
                    if (t == LuaSupport.LuaDataTable.装备属性大类.前缀 || t == LuaSupport.LuaDataTable.装备属性大类.后缀)
                    {
                        LuaSupport.LuaDataTable.PrefixLuaTable.ValDesc tPVD = null;
                        if (t == LuaSupport.LuaDataTable.装备属性大类.前缀)
                        {
                            tPVD = LuaSupport.LuaDataTable.PrefixLuaTable.Inst[装备数据.PreID];
                        }
                        else
                        {
                            tPVD = LuaSupport.LuaDataTable.PrefixLuaTable.Inst[装备数据.SufID];
                        }
                        if (tPVD != null)
                        {
                            LuaSupport.LuaDataTable.属性项类型 ptType = (LuaSupport.LuaDataTable.属性项类型)datas[i].First;
                            tnt = UnityEngine.Mathf.CeilToInt((float)tPVD.MaxInt * (float)tPVD[ptType] * 100.0f);
                            if (ptType == LuaSupport.LuaDataTable.属性项类型.移动速度)
                            {
                                tnt = (datas[i].Second * 1000 * 100.0f) / tnt;
                            }
                            else
                            {
                                tnt = (datas[i].Second * 100.0f) / tnt;
                            }
                        }
                        LuaSupport.LuaDataTable.PropLuaTable.ValDesc tVD = LuaSupport.LuaDataTable.PropLuaTable.Inst[datas[i].First];
                        if (tVD != null)
                        {
                            showStr = GetPropValueText(tVD.Name1, datas[i], false, 1f);
                        }
                        percent = true;
                    }
                    else
                    {
                        // Gem, curse, spell and suit attributes get only their text; isGem is true
                        // for the 宝石 category alone, which removes the "：" separator.
                        LuaSupport.LuaDataTable.PropLuaTable.ValDesc tVD = LuaSupport.LuaDataTable.PropLuaTable.Inst[datas[i].First];
                        if (tVD != null)
                        {
                            showStr = GetPropValueText(tVD.Name1, datas[i], t == LuaSupport.LuaDataTable.装备属性大类.宝石, 1f);
                        }
                    }
                    OnCreateText(showStr);
                    if (percent)
                    {
                        OnHandleTagBegin(Tools.HtmlTagType.FONT_COLOR, "aaaaaa");
                        OnCreateText("(" + ((int)(tnt * 100)).ToString() + "%)");
                        OnHandleTagEnd(Tools.HtmlTagType.FONT_COLOR);
                    }
                    DoChangeLine();
                }
            }
        }

        // 加入镶嵌物显示
        private void DoAddInlayIcon(
        int index,
        Tools.TwoData<int, bool> inlayItem,
        bool notUnlock,
        bool cursesPart)
        {
            // The icon is created under 底板 at a nominal 60x60 size, measured against the space
            // left on the current line, and replaced on the next line when it does not fit.
            InlayItemGridView tIcon = UIHlp.SharedUIViewData.AddInlayItemIcon(new Vector2(60, 60), this.底板.gameObject, cursesPart, null);
            OnUnitAddBefore();
            float tLeftWidth = CalcNowLineCanUsedSpace();
            // Converts the write position into the icon's coordinates: x moves left by half of the
            // view width minus the icon width, and y moves down by half the icon height.
            Vector3 tIconPos = new Vector3(mNowWritePos.x - (视图尺寸.x - tIcon.width) * 0.5f, mNowWritePos.y - tIcon.height * 0.5f);
            tIcon.SetData(index, mEquipMetaData.EquipType, inlayItem, notUnlock, tIconPos, false, false, 22, -42f);
            Vector2 tIconSize = CalcUnitSize(new Vector2(tIcon.width, tIcon.height));
            // When the scaled icon is wider than the space left, it is destroyed and the call
            // repeats after a line break, so a new icon is made at the start of the next line.
            if (tIconSize.x > tLeftWidth)
            {
                NGUITools.Destroy(tIcon.gameObject);
                DoChangeLine();
                DoAddInlayIcon(index, inlayItem, notUnlock, cursesPart);
                return;
            }
            // The icon takes the size returned by CalcUnitSize before OnUnitAdded registers it
            // with the layout.
            tIcon.width = (int)tIconSize.x;
            tIcon.height = (int)tIconSize.y;
            OnUnitAdded(tIcon);
        }

        protected override void Update()
        {
            // A requested item refresh drops the data and both cached rows, so the next parse
            // reloads them once 装备数据 is assigned again.
            if (更新物品)
            {
                装备数据 = null;
                mEquipMetaData = null;
                mEquipUpgradeData = null;
                重新解析 = true;
                更新物品 = false;
            }
            // The inlay cache and suit index are reset before base.Update runs, so each parse
            // starts with no inlay entries and at the first suit.
            if (重新解析)
            {
                mInlayAttrs.Clear();
                mSuitIndex = 0;
            }

            base.Update();
        }
    }
}
