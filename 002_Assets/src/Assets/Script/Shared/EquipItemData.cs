/*
 * Holds one equipment item read from a stream: level, enhancement level, slot count, affix and
 * curse ids, three attribute lists and the socketed entries. ReadData fills the fields in a fixed
 * order and Write emits them in that same order after base.Write, so the two must change together.
 * Text, ChatText and the two PrefixText properties look up the item and its prefix and suffix in
 * the Lua tables and build colour-tagged names. GetBaseInfoText turns the base attributes into
 * display lines, and Equals also compares the level.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Text;
using Assets.Script.Tools;

namespace Assets.Script.Shared
{
    /// <summary>
    ///     装备数据
    /// </summary>
    public class EquipItemData : ItemBaseData
    {
        #region 私有

        /// <summary>
        ///     等级
        /// </summary>
        private int lv;

        /// <summary>
        ///     强化等级
        /// </summary>
        private int strong;

        /// <summary>
        ///     附魔数量
        /// </summary>
        private int slot;

        /// <summary>
        /// Filled by ReadData in declaration order; slv0, slv1, scd0 and scd1 are exposed through
        /// PreSkillID, SufSkillID, PreSkillCD and SufSkillCD.
        /// </summary>
        private int preId;
        private int sufId;
        private int slv0;
        private int slv1;
        private int scd0;
        private int scd1;
        private int curId;

        /// <summary>
        /// 基础属性
        /// </summary>
        public TwoData<byte, double>[] baseAttrs;

        /// <summary>
        /// 词缀属性
        /// </summary>
        public TwoData<byte, double>[] pfAttrs;

        /// <summary>
        /// 词条属性
        /// </summary>
        public TwoData<byte, double>[] pbAttrs;

        /// <summary>
        /// 镶嵌属性
        /// </summary>
        public Dictionary<byte, SlotedAttr> slotAttrs = new Dictionary<byte, SlotedAttr>();

        #endregion

        /// <summary>
        /// Reads straight from the stream, so its position must already be at the first equipment
        /// field (lv).
        /// </summary>
        public EquipItemData(Stream s)
        {
            ReadData(s);
        }

        public override 物品类型 ItemType
        {
            get
            {
                return 物品类型.装备;
            }
        }

        /// <summary>
        /// 插槽数量
        /// </summary>
        public int SlotNum
        {
            get { return slot; }
        }

        public int PreID
        {
            get { return preId; }
        }

        public int SufID
        {
            get { return sufId; }
        }

        public int PreSkillID
        {
            get { return slv0; }
        }

        public int SufSkillID
        {
            get { return slv1; }
        }

        public int PreSkillCD
        {
            get { return scd0; }
        }

        public int SufSkillCD
        {
            get { return scd1; }
        }

        public int CursesID
        {
            get { return curId; }
        }

        /// <summary>
        /// Reads ten ints, then four byte-counted groups: base, prefix-word and entry attributes as
        /// (byte id, double value) pairs, then socket entries as (pos, itemId, locked).
        /// </summary>
        public void ReadData(Stream s)
        {
            s.Read(out lv);
            s.Read(out strong);
            s.Read(out slot);
            s.Read(out preId);
            s.Read(out sufId);
            s.Read(out slv0);
            s.Read(out slv1);
            s.Read(out scd0);
            s.Read(out scd1);
            s.Read(out curId);

            // A count of zero skips the group and leaves the array as it was, null on a new
            // object.
            byte pas = 0;
            s.Read(out pas);
            if (pas > 0)
            {
                baseAttrs = new TwoData<byte, double>[pas];
                for (int i = 0; i < pas; i++)
                {
                    byte a = 0;
                    double d = 0;
                    s.Read(out a);
                    s.Read(out d);

                    baseAttrs[i] = new TwoData<byte, double>(a, d);
                }
            }

            pas = 0;
            s.Read(out pas);
            if (pas > 0)
            {
                pfAttrs = new TwoData<byte, double>[pas];
                for (int i = 0; i < pas; i++)
                {
                    byte a = 0;
                    double d = 0;
                    s.Read(out a);
                    s.Read(out d);

                    pfAttrs[i] = new TwoData<byte, double>(a, d);
                }
            }

            pas = 0;
            s.Read(out pas);
            if (pas > 0)
            {
                pbAttrs = new TwoData<byte, double>[pas];
                for (int i = 0; i < pas; i++)
                {
                    byte a = 0;
                    double d = 0;
                    s.Read(out a);
                    s.Read(out d);

                    pbAttrs[i] = new TwoData<byte, double>(a, d);
                }
            }

            // slotAttrs is not cleared here, so entries from an earlier read stay unless the same
            // position arrives again.
            pas = 0;
            s.Read(out pas);
            if (pas > 0)
            {
                for (int i = 0; i < pas; i++)
                {
                    SlotedAttr sa = new SlotedAttr();
                    s.Read(out sa.pos);
                    s.Read(out sa.itemId);
                    s.Read(out sa.locked);
                    // A repeated position replaces the earlier entry, so the last one in the
                    // stream wins.
                    if (slotAttrs.ContainsKey(sa.pos))
                    {
                        slotAttrs.Remove(sa.pos);
                    }
                    slotAttrs.Add(sa.pos, sa);
                }
            }
        }

        /// <summary>
        /// Field order must match ReadData exactly.
        /// </summary>
        public override void Write(Stream s)
        {
            base.Write(s);
            s.Write(lv);
            s.Write(strong);
            s.Write(slot);
            s.Write(preId);
            s.Write(sufId);
            s.Write(slv0);
            s.Write(slv1);
            s.Write(scd0);
            s.Write(scd1);
            s.Write(curId);

            // A null array is written as count 0, which ReadData reads back as a null array.
            int baseCount = baseAttrs == null ? 0 : baseAttrs.Length;
            // The count is cast to a byte to match the one-byte count ReadData expects.
            s.Write((byte)baseCount);
            for (int i = 0; i < baseCount; i++)
            {
                s.Write(baseAttrs[i].First);
                s.Write(baseAttrs[i].Second);
            }

            int pfCount = pfAttrs == null ? 0 : pfAttrs.Length;
            s.Write((byte)pfCount);
            for (int i = 0; i < pfCount; i++)
            {
                s.Write(pfAttrs[i].First);
                s.Write(pfAttrs[i].Second);
            }

            int pbCount = pbAttrs == null ? 0 : pbAttrs.Length;
            s.Write((byte)pbCount);
            for (int i = 0; i < pbCount; i++)
            {
                s.Write(pbAttrs[i].First);
                s.Write(pbAttrs[i].Second);
            }

            // Socket entries are written with their dictionary key as the position, followed by
            // itemId and locked.
            s.Write((byte)slotAttrs.Count);
            foreach (byte p in slotAttrs.Keys)
            {
                s.Write(p);
                s.Write(slotAttrs[p].itemId);
                s.Write(slotAttrs[p].locked);
            }
        }

        /// <summary>
        /// Returns an empty string when the item id has no row in ItemLuaTable; otherwise it
        /// optionally adds the prefix/suffix markup, then the quality-coloured name.
        /// </summary>
        public override string Text
        {
            get
            {
                ItemLuaTable.ValDesc vd = ItemLuaTable.Inst[id];
                string text = string.Empty;
                if (vd == null)
                {
                    return text;
                }

                PrefixLuaTable.ValDesc vd1 = PrefixLuaTable.Inst[PreID];
                PrefixLuaTable.ValDesc vd2 = PrefixLuaTable.Inst[SufID];

                // The affix part is wrapped in a white tag only when at least one of the two
                // lookups succeeds. For example, a prefix alone yields [ffffff][colour]name[-]
                // followed by the 之 string and the closing [-].
                if (vd1 != null || vd2 != null)
                {
                    //[ B488FF]狂暴[-]之[ C371FE]熊熊[-]之[ B488FF]头盖骨[-]的[-]
                    text = "[ffffff]";

                    if (vd1 != null)
                    {
                        text += string.Format("[{0}]{1}[-]{2}", vd1.QualityColorHTTPStr, vd1.Name,
                            SharedShowStrings.之.ToString());
                    }

                    if (vd2 != null)
                    {
                        text += string.Format("[{0}]{1}[-]{2}", vd2.QualityColorHTTPStr, vd2.Name,
                            SharedShowStrings.的.ToString());
                    }

                    text += "[-]";
                }

                // When Lv is above zero, a space and "+Lv" are appended in the colour
                // EquipLuaTable gives for that level. At Lv 0, only the coloured name is added.
                if (Lv > 0)
                {
                    text += string.Format("[{0}]{1}[-] [{2}]+{3}[-]", vd.QualityColorHTTPStr, vd.Name,
                        EquipLuaTable.GetStLvColorStr(Lv), Lv);
                }
                else
                {
                    text += string.Format("[{0}]{1}[-]", vd.QualityColorHTTPStr, vd.Name);
                }

                return text;
            }
        }

        /// <summary>
        /// Builds a chat link whose brackets take colorText. richText selects HTML-style font tags;
        /// otherwise it uses the same [colour]…[-] codes as Text. The item name itself carries no
        /// quality colour here.
        /// </summary>
        public override string ChatText(string colorText, bool richText)
        {
            ItemLuaTable.ValDesc vd = ItemLuaTable.Inst[id];
            if (vd == null)
            {
                return string.Empty;
            }

            string text = string.Empty;

            if (richText)
            {
                // Opens the outer colour and the literal "[", which are closed at the end by
                // "]</font>" or "][-]".
                text = "<font color=\"" + colorText + "\">[";
            }
            else
            {
                text = "[" + colorText + "][";
            }

            PrefixLuaTable.ValDesc vd1 = PrefixLuaTable.Inst[PreID];
            PrefixLuaTable.ValDesc vd2 = PrefixLuaTable.Inst[SufID];

            // Same affix rules as Text, with white wrapping and the 之 or 的 string after each found
            // prefix or suffix, in whichever tag style richText selects.
            if (vd1 != null || vd2 != null)
            {
                if (richText)
                {
                    text += "<font color=\"ffffff\">";

                    if (vd1 != null)
                    {
                        text += string.Format("<font color=\"{0}\">{1}</font>{2}", vd1.QualityColorHTTPStr, vd1.Name,
                            SharedShowStrings.之.ToString());
                    }

                    if (vd2 != null)
                    {
                        text += string.Format("<font color=\"{0}\">{1}</font>{2}", vd2.QualityColorHTTPStr, vd2.Name,
                            SharedShowStrings.的.ToString());
                    }

                    text += "</font>";
                }
                else
                {
                    //[ B488FF]狂暴[-]之[ C371FE]熊熊[-]之[ B488FF]头盖骨[-]的[-]
                    text += "[ffffff]";

                    if (vd1 != null)
                    {
                        text += string.Format("[{0}]{1}[-]{2}", vd1.QualityColorHTTPStr, vd1.Name,
                            SharedShowStrings.之.ToString());
                    }

                    if (vd2 != null)
                    {
                        text += string.Format("[{0}]{1}[-]{2}", vd2.QualityColorHTTPStr, vd2.Name,
                            SharedShowStrings.的.ToString());
                    }

                    text += "[-]";
                }
            }

            // Only the "+Lv" part is coloured, by the level colour. With Lv 0 the bare name is
            // appended.
            if (Lv > 0)
            {
                if (richText)
                {
                    text += string.Format("{0} <font color=\"{1}\">+{2}</font>", vd.Name,
                        EquipLuaTable.GetStLvColorStr(Lv), Lv);
                }
                else
                {
                    text += string.Format("{0} [{1}]+{2}[-]", vd.Name, EquipLuaTable.GetStLvColorStr(Lv), Lv);
                }
            }
            else
            {
                text += vd.Name;
            }

            // Closes the bracket and the outer colour opened at the start, so both branches stay
            // balanced.
            if (richText)
            {
                text += "]</font>"; ;
            }
            else
            {
                text += "][-]";
            }

            return text;
        }

        public int Lv
        {
            get
            {
                return lv;
            }
        }

        public int Strong
        {
            get
            {
                return strong;
            }
        }

        /// <summary>
        /// 获取词缀文本 白色底
        /// </summary>
        public string PrefixTextWhite
        {
            get
            {
                string text = string.Empty;

                // Uses the raw fields, which hold the same values as PreID and SufID. Returns an
                // empty string when neither id is found.
                PrefixLuaTable.ValDesc vd1 = PrefixLuaTable.Inst[preId];
                PrefixLuaTable.ValDesc vd2 = PrefixLuaTable.Inst[sufId];

                if (vd1 != null || vd2 != null)
                {
                    //[ B488FF]狂暴[-]之[ C371FE]熊熊[-]之[ B488FF]头盖骨[-]的[-]
                    text = "[ffffff]";

                    if (vd1 != null)
                    {
                        text += string.Format("[{0}]{1}[-]{2}", vd1.QualityColorHTTPStr, vd1.Name,
                            SharedShowStrings.之.ToString());
                    }

                    if (vd2 != null)
                    {
                        text += string.Format("[{0}]{1}[-]{2}", vd2.QualityColorHTTPStr, vd2.Name,
                            SharedShowStrings.的.ToString());
                    }

                    text += "[-]";
                }

                return text;
            }
        }

        /// <summary>
        /// 获取词缀文本 黑色底
        /// </summary>
        public string PrefixTextBlack
        {
            get
            {
                string text = string.Empty;

                // Builds the same prefix/suffix markup as PrefixTextWhite.
                PrefixLuaTable.ValDesc vd1 = PrefixLuaTable.Inst[preId];
                PrefixLuaTable.ValDesc vd2 = PrefixLuaTable.Inst[sufId];

                if (vd1 != null || vd2 != null)
                {
                    //[ B488FF]狂暴[-]之[ C371FE]熊熊[-]之[ B488FF]头盖骨[-]的[-]
                    text = "[ffffff]";

                    if (vd1 != null)
                    {
                        text += string.Format("[{0}]{1}[-]{2}", vd1.QualityColorHTTPStr, vd1.Name,
                            SharedShowStrings.之.ToString());
                    }

                    if (vd2 != null)
                    {
                        text += string.Format("[{0}]{1}[-]{2}", vd2.QualityColorHTTPStr, vd2.Name,
                            SharedShowStrings.的.ToString());
                    }

                    text += "[-]";
                }

                return text;
            }
        }

        /// <summary>
        /// Returns an empty array when there are no base attributes or when FetchPropIndexs reports
        /// failure. Otherwise each group it returns, a label plus its (id, value) pairs, becomes
        /// one "label：value" line, scaled by ratio.
        /// </summary>
        public string[] GetBaseInfoText(float ratio = 1)
        {
            if (baseAttrs == null)
            {
                return new string[0];
            }
            List<string> attrs = new List<string>();

            TwoData<string, TwoData<byte, double>[]>[] pas = null;
            if (PropLuaTable.FetchPropIndexs(baseAttrs, out pas))
            {
                string s = string.Empty;

                for (int i = 0; i < pas.Length; i++)
                {
                    TwoData<byte, double>[] aps = pas[i].Second;
                    // A single pair is formatted by its prop-table show type. Percentages multiply
                    // by 100 with two decimals (0.125 → "12.50%"); other values are truncated to
                    // int (37.8 → "37").
                    if (aps.Length == 1)
                    {
                        PropLuaTable.ValDesc vd0 = PropLuaTable.Inst[(int)aps[0].First];
                        if (vd0 != null)
                        {
                            if (vd0.ShowType == 属性值显示类型.百分比)
                            {
                                s = string.Format("{0}：{1:F2}%", pas[i].First, (float)aps[0].Second * 100 * ratio);
                            }
                            else
                            {
                                s = string.Format("{0}：{1}", pas[i].First, (int)((float)aps[0].Second * ratio));
                            }
                        }
                        else
                        {
                            // A single-value group whose id is missing from PropLuaTable produces
                            // no line.
                            continue;
                        }
                    }
                    else
                    {
                        // Several pairs form a range joined by "~", each scaled and truncated. For
                        // example, values 10 and 20 at ratio 1.5 give "15~30".
                        string ss = string.Empty;

                        for (int j = 0; j < aps.Length; j++)
                        {
                            if (j != 0)
                            {
                                ss += "~";
                            }

                            ss += ((int)((float)aps[j].Second * ratio)).ToString();
                        }

                        s = string.Format("{0}：{1}", pas[i].First, ss);
                    }

                    attrs.Add(s);
                }
            }
            return attrs.ToArray();
        }

        /// <summary>
        /// Hashes only by the base object, so items that differ only in lv can share a hash, which
        /// Equals allows.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Requires obj to be an EquipItemData with the same lv, and only then defers to the base
        /// comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            EquipItemData eid = obj as EquipItemData;
            if (eid == null)
            {
                return false;
            }

            if (lv != eid.lv)
            {
                return false;
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// 镶嵌的属性
        /// </summary>
        public class SlotedAttr
        {
            /// <summary>
            /// 位置
            /// </summary>
            internal byte pos;
            /// <summary>
            /// 物品id
            /// </summary>
            internal int itemId;
            /// <summary>
            /// 是否锁定
            /// </summary>
            internal byte locked;
            /// <summary>
            /// Fields are set directly by ReadData through their internal access.
            /// </summary>
            public SlotedAttr()
            {

            }

            /// <summary>
            /// 是否锁定
            /// </summary>
            public bool Locked
            {
                get
                {
                    // Only the exact value 1 counts as locked; any other byte reads as unlocked.
                    return locked == 1;
                }
            }
        }
    }
}
