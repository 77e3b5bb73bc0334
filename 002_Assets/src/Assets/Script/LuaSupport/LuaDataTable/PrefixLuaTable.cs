/*
 * Holds Lua-loaded lookup tables for equipment affixes and attribute display, plus the attribute
 * blocks they read. PrefixLuaTable maps an integer id to a ValDesc whose Init reads six header
 * columns and then passes the running column index to a PropDataBase, which reads 29 more values
 * in a fixed order. PropDataExt1 and PropDataExt2 read four extra columns before the base block
 * and answer their own attributes before falling back to the base. PropLuaTable maps attribute ids
 * to display metadata, which FetchPropIndexs uses to group (id, value) pairs under shared names in
 * display order.
 */
using System.Collections.Generic;
using Assets.Script.Text;
using UnityEngine;
using UniLua;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class PrefixLuaTable : LuaTableReader<PrefixLuaTable, PrefixLuaTable.KeyDesc, PrefixLuaTable.ValDesc>
    {
        /// <summary>
        /// Table kind under which the proxy stores this reader; Inst looks up the same value.
        /// </summary>
        public const LuaTableType TableType = LuaTableType.Prefix;

        public static PrefixLuaTable Inst
        {
            // The 'as' cast yields null if the proxy's entry is not a PrefixLuaTable.
            get { return LuaDataTableProxy.Inst[LuaTableType.Prefix] as PrefixLuaTable; }
        }

        /// <summary>
        /// Returns the row for id, or null when absent. The key is the shared KeyDesc instance,
        /// refilled on every call.
        /// </summary>
        public ValDesc this[int id]
        {
            get
            {
                KeyDesc temp = KeyDesc.GenKey(id);
                if (!mTableDatas.ContainsKey(temp))
                {
                    return null;
                }
                ValDesc ret = mTableDatas[temp];
                return ret;
            }
        }


        /// <summary>
        /// True when state and part share at least one set bit.
        /// </summary>
        static bool ContainsPart(uint state, uint part)
        {
            uint temp = part & state;
            return temp != 0;
        }
        /// <summary>
        /// Tests an equipment slot against a part mask by mapping each of the eight listed slot
        /// types to one bit, 1 up to 128. For example, state 5 (bits 1 and 4) matches 胸部 (4) since
        /// 5 &amp; 4 = 4, but does not match 头部 (2) since 5 &amp; 2 = 0.
        /// </summary>
        public static bool ContainsPart(uint state, 装备物品类型 t)
        {
            uint part = 0;
            switch (t)
            {
                case 装备物品类型.武器:
                    part = 1u;
                    break;
                case 装备物品类型.头部:
                    part = 2u;
                    break;
                case 装备物品类型.胸部:
                    part = 4u;
                    break;
                case 装备物品类型.手部:
                    part = 8u;
                    break;
                case 装备物品类型.腿部:
                    part = 16u;
                    break;
                case 装备物品类型.脚部:
                    part = 32u;
                    break;
                case 装备物品类型.项链:
                    part = 64u;
                    break;
                case 装备物品类型.戒指:
                    part = 128u;
                    break;
                // Any other type maps to every bit, so it matches any non-zero state and fails
                // only when state is 0.
                default:
                    part = uint.MaxValue;
                    break;
            }
            return ContainsPart(state, part);
        }

        /// <summary>
        /// Row key: one integer id column, used directly as the hash code.
        /// </summary>
        public class KeyDesc : LuaTableKeyValue
        {
            internal int id = -1;
            /// <summary>
            /// Shared instance overwritten and returned by GenKey; every lookup reuses this one
            /// object.
            /// </summary>
            static KeyDesc CackeKey = new KeyDesc();
            public override int Count { get { return 1; } }

            /// <summary>
            /// Fails when column 0 cannot be read as an int; on success the hash is set from the
            /// id.
            /// </summary>
            public override bool Init(StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber<int>(ps[0].V, out id))
                {
                    return false;
                }
                GenHashCode();
                return true;
            }

            void GenHashCode()
            {
                mHashCode = id;
            }

            /// <summary>
            /// Refills the shared key with id and refreshes its hash for a non-allocating
            /// dictionary lookup.
            /// </summary>
            internal static KeyDesc GenKey(int id)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }
        }

        /// <summary>
        /// One affix row. Its header fields are stored directly, and its attribute values live in
        /// propData and are read through the indexer.
        /// </summary>
        public class ValDesc : LuaTableKeyValue
        {

            string name = string.Empty;
            前后缀类型 type = 前后缀类型.max;
            uint partMask;
            /// <summary>
            /// Stays at max until Init overwrites it; both color getters fall back to white for
            /// max.
            /// </summary>
            前后缀品质 quality = 前后缀品质.max;
            int resetPrice;
            double maxInt;

            /// <summary>
            /// Base attribute block; this row reads exactly the 29 base columns and no extension
            /// columns.
            /// </summary>
            PropDataBase propData = new PropDataBase();


            /// <summary>
            /// Not read by Init; filled only through AddSuitID.
            /// </summary>
            List<int> suitIDs = new List<int>(); 

            public ValDesc()
            {
            }

            /// <summary>
            /// Six header columns plus the 29 columns read by PropDataBase.ReadLuaData.
            /// </summary>
            public override int Count { get { return 35; } }

            public override bool Init(StkId[] ps)
            {
                int index = 0;
                // Column 0 is taken as read, without a failure check. Columns 1 to 5 must be
                // numeric or Init returns false, and fields set before the failure keep their new
                // values.
                name = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                int templateTypeInt = 0;
                if (!LuaDataReadHelper.ReadNumber<int>(ps[index++].V, out templateTypeInt))
                {
                    return false;
                }
                // Type and quality are cast directly from the integer that was read.
                type = (前后缀类型)templateTypeInt;

                if (!LuaDataReadHelper.ReadNumber<uint>(ps[index++].V, out partMask))
                {
                    return false;
                }

                if (!LuaDataReadHelper.ReadNumber<int>(ps[index++].V, out templateTypeInt))
                {
                    return false;
                }
                quality = (前后缀品质)templateTypeInt;

                if (!LuaDataReadHelper.ReadNumber<int>(ps[index++].V, out resetPrice))
                {
                    return false;
                }

                if (!LuaDataReadHelper.ReadNumber<double>(ps[index++].V, out maxInt))
                {
                    return false;
                }
                // index is 6 here. ReadLuaData continues from that column and advances index
                // through column 34.
                if (!propData.ReadLuaData(ps, ref index))
                {
                    return false;
                }
                return true;
            }

            public string Name
            {
                get { return name; }
            }

            public 前后缀类型 Type
            {
                get { return type; }
            }
            public uint PartMask
            {
                get { return partMask; }
            }

            public 前后缀品质 Quality
            {
                get { return quality; }
            }

            public int ResetPrice 
            {
                get { return resetPrice; }
            }
            public double MaxInt
            {
                get { return maxInt; }
            }

            /// <summary>
            /// Returns the live list, so changes made by callers affect this row.
            /// </summary>
            public List<int> SuitIDs
            {
                get { return suitIDs; }
            }

             
            #region 颜色
            /// <summary>
            /// Six-digit hex RGB string without a leading '#'. Any quality not listed, including
            /// the default max, gives white.
            /// </summary>
            public string QualityColorHTTPStr
            {
                get
                {
                    switch (quality)
                    {
                        case 前后缀品质.白:
                            return "ffffff";
                        case 前后缀品质.绿:
                            return "00ff1e";
                        case 前后缀品质.蓝:
                            return "0086ff";
                        case 前后缀品质.紫:
                            return "ff00ff";
                        case 前后缀品质.红:
                            return "ff0000";
                        case 前后缀品质.金:
                            return "ffd700";
                    }
                    return "ffffff";
                }
            }

            /// <summary>
            /// Same colors as QualityColorHTTPStr expressed as 0..1 floats. For example, 0x86 / 255
            /// ≈ 0.52 gives the green channel of 蓝, and 0xd7 / 255 ≈ 0.84 gives the green channel
            /// of 金.
            /// </summary>
            public Color QualityColor
            {
                get
                {
                    switch (quality)
                    {
                        case 前后缀品质.白:
                            return new Color(1f, 1f, 1f);
                        case 前后缀品质.绿:
                            return new Color(0f, 1f, 0.12f);
                        case 前后缀品质.蓝:
                            return new Color(0f, 0.52f, 1f);
                        case 前后缀品质.紫:
                            return new Color(1f, 0f, 1f);
                        case 前后缀品质.红:
                            return new Color(1f, 0f, 0f);
                        case 前后缀品质.金:
                            return new Color(1f, 0.84f, 0f);
                    }
                    return new Color(1f, 1f, 1f);
                }
            }
            #endregion


            /// <summary>
            /// Adds id only once; a repeated id is ignored after a linear Contains scan.
            /// </summary>
            public void AddSuitID(int id)
            {
                if (!suitIDs.Contains(id))
                {
                    suitIDs.Add(id);
                }
            }

            /// <summary>
            /// Looks the value up in propData; attribute types that the base block does not hold
            /// return 0.
            /// </summary>
            public double this[属性项类型 t]
            {
                get
                {
                    return propData.ValueWithProp(t);
                }
            }
        }
    }


    /// <summary>
    /// Fixed block of 29 combat attributes read from consecutive Lua columns. The column order must
    /// match the read order in ReadLuaData.
    /// </summary>
    public class PropDataBase
    {
        int 最小攻击;
        int 最大攻击;
        int 生命;
        int 防御;
        int 命中;
        int 闪避;
        int 致命;
        double 暴击率; 
        int 暴击等级;
        double 暴击强度;
        int 移动速度;
        double 吸血率;

        int 最小水攻;
        int 最大水攻;
        int 水抗;

        int 最小火攻;
        int 最大火攻;
        int 火抗;

        int 最小雷攻;
        int 最大雷攻;
        int 雷抗;

        double 击飞率;
        double 抗击飞率;

        double 减速触发率;
        double 减速抵抗率;

        double 灼烧触发率;
        double 灼烧抵抗率;

        double 致盲触发率;
        double 致盲抵抗率;

        public PropDataBase()
        {
        }

        /// <summary>
        /// Reads 29 values starting at column i and leaves i just past them, so callers can
        /// continue reading. It stops at the first value that fails to parse and returns false.
        /// Fields already read keep their values, and i has already moved past the failed column.
        /// </summary>
        public virtual bool ReadLuaData(StkId[] ps, ref int i)
        {
            if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out 最小攻击))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out 最大攻击))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out 生命))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out 防御))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out 命中))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out 闪避))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out 致命))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<double>(ps[i++].V, out 暴击率))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out 暴击等级))
            {
                return false;
            }
            if (!LuaDataReadHelper.ReadNumber<double>(ps[i++].V, out 暴击强度))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out 移动速度))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<double>(ps[i++].V, out 吸血率))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out 最小水攻))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out 最大水攻))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out 水抗))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out 最小火攻))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out 最大火攻))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out 火抗))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out 最小雷攻))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out 最大雷攻))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out 雷抗))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<double>(ps[i++].V, out 击飞率))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<double>(ps[i++].V, out 抗击飞率))
            {
                return false;
            }
            if (!LuaDataReadHelper.ReadNumber<double>(ps[i++].V, out 减速触发率))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<double>(ps[i++].V, out 减速抵抗率))
            {
                return false;
            }
            if (!LuaDataReadHelper.ReadNumber<double>(ps[i++].V, out 灼烧触发率))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<double>(ps[i++].V, out 灼烧抵抗率))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<double>(ps[i++].V, out 致盲触发率))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<double>(ps[i++].V, out 致盲抵抗率))
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Maps an attribute type to its field, widening int fields to double. Any type without a
        /// field here returns 0.
        /// </summary>
        public virtual double ValueWithProp(属性项类型 t)
        {
            switch (t)
            {
                case 属性项类型.最小攻击:
                    return 最小攻击;
                case 属性项类型.最大攻击:
                    return 最大攻击;
                case 属性项类型.生命:
                    return 生命;
                case 属性项类型.防御:
                    return 防御;
                case 属性项类型.命中:
                    return 命中;
                case 属性项类型.闪避:
                    return 闪避;
                case 属性项类型.致命:
                    return 致命;
                case 属性项类型.暴击等级:
                    return 暴击等级;
                case 属性项类型.移动速度:
                    return 移动速度;
                case 属性项类型.最小水攻:
                    return 最小水攻;
                case 属性项类型.最大水攻:
                    return 最大水攻;
                case 属性项类型.水抗:
                    return 水抗;
                case 属性项类型.最小火攻:
                    return 最小火攻;
                case 属性项类型.最大火攻:
                    return 最大火攻;
                case 属性项类型.火抗:
                    return 火抗;
                case 属性项类型.最小雷攻:
                    return 最小雷攻;
                case 属性项类型.最大雷攻:
                    return 最大雷攻;
                case 属性项类型.雷抗:
                    return 雷抗;
                case 属性项类型.暴击率:
                    return 暴击率;
                case 属性项类型.暴击强度:
                    return 暴击强度;
                case 属性项类型.吸血率:
                    return 吸血率;
                case 属性项类型.击飞率:
                    return 击飞率;
                case 属性项类型.抗击飞率:
                    return 抗击飞率;
                case 属性项类型.减速触发率:
                    return 减速触发率;
                case 属性项类型.减速抵抗率:
                    return 减速抵抗率;
                case 属性项类型.灼烧触发率:
                    return 灼烧触发率;
                case 属性项类型.灼烧抵抗率:
                    return 灼烧抵抗率;
                case 属性项类型.致盲触发率:
                    return 致盲触发率;
                case 属性项类型.致盲抵抗率:
                    return 致盲抵抗率;
            }
            return 0;
        }
    }

    /// <summary>
    /// Adds four double attributes whose columns come before the 29 base columns.
    /// </summary>
    public class PropDataExt1 : PropDataBase
    {
        double 伤害区域宽度;
        double 伤害区域高度;
        double 气力恢复量;
        double 反伤率;
         
        public PropDataExt1()
        {
        }

        /// <summary>
        /// Reads its four columns first, then lets the base continue from the advanced i. A failure
        /// in either part returns false.
        /// </summary>
        public override bool ReadLuaData(StkId[] ps, ref int i)
        {
            if (!LuaDataReadHelper.ReadNumber<double>(ps[i++].V, out 伤害区域宽度))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<double>(ps[i++].V, out 伤害区域高度))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<double>(ps[i++].V, out 气力恢复量))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<double>(ps[i++].V, out 反伤率))
            {
                return false;
            }
            return base.ReadLuaData(ps, ref i);
        }


        /// <summary>
        /// Answers its own four attribute types and otherwise defers to the base mapping.
        /// </summary>
        public override double ValueWithProp(属性项类型 t)
        {
            switch (t)
            {
                case 属性项类型.伤害区域宽度:
                    return 伤害区域宽度;
                case 属性项类型.伤害区域高度:
                    return 伤害区域高度;
                case 属性项类型.气力恢复量:
                    return 气力恢复量;
                case 属性项类型.反伤率:
                    return 反伤率;
            }
            return base.ValueWithProp(t);
        }
    }

    /// <summary>
    /// Adds four doubles, 技能等级提升概率, 技能等级提升ID, 技能CD减少概率 and 技能CD减少ID, whose columns come before the
    /// base block.
    /// </summary>
    public class PropDataExt2 : PropDataBase
    {
        double 技能等级提升概率;
        double 技能等级提升ID;
        double 技能CD减少概率;
        double 技能CD减少ID;

        public PropDataExt2()
        {
        }

        /// <summary>
        /// Reads the four extension columns in field order, then the base block; a failure in
        /// either part returns false.
        /// </summary>
        public override bool ReadLuaData(StkId[] ps, ref int i)
        {
            if (!LuaDataReadHelper.ReadNumber<double>(ps[i++].V, out 技能等级提升概率))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<double>(ps[i++].V, out 技能等级提升ID))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<double>(ps[i++].V, out 技能CD减少概率))
            {
                return false;
            }

            if (!LuaDataReadHelper.ReadNumber<double>(ps[i++].V, out 技能CD减少ID))
            {
                return false;
            }
            return base.ReadLuaData(ps, ref i);
        }

        /// <summary>
        /// For the key 技能等级提升概率 this returns the 技能等级提升ID field, and for 技能CD减少概率 it returns
        /// 技能CD减少ID. Other types go to the base.
        /// </summary>
        public override double ValueWithProp(属性项类型 t)
        {
            switch (t)
            {
                case 属性项类型.技能等级提升概率:
                    return 技能等级提升ID;
                case 属性项类型.技能CD减少概率:
                    return 技能CD减少ID;
            }
            return base.ValueWithProp(t);
        }

        /// <summary>
        /// Uses the same two keys as ValueWithProp but returns the 概率 fields; other types go to the
        /// base.
        /// </summary>
        public double ValueWithProp1(属性项类型 t)
        {
            switch (t)
            {
                case 属性项类型.技能等级提升概率:
                    return 技能等级提升概率;
                case 属性项类型.技能CD减少概率:
                    return 技能CD减少概率;
            }
            return base.ValueWithProp(t);
        }
    }


    public class PropLuaTable : LuaTableReader<PropLuaTable, PropLuaTable.KeyDesc, PropLuaTable.ValDesc>
    {
        /// <summary>
        /// Table kind under which the proxy stores this reader; Inst looks up the same value.
        /// </summary>
        public const LuaTableType TableType = LuaTableType.Prop;

        public static PropLuaTable Inst
        {
            get { return LuaDataTableProxy.Inst[LuaTableType.Prop] as PropLuaTable; }
        }

        /// <summary>
        /// Groups (attribute id, value) pairs for display. Null pairs and ids with no row are
        /// dropped, and the rest are grouped by their row's Name2. A group of one yields (that
        /// row's Name1, [pair]). A larger group yields (Name2, pairs in ascending Index order).
        /// Returns false with outValues null when no group forms.
        /// </summary>
        public static bool FetchPropIndexs(Tools.TwoData<byte, double>[] props, out Tools.TwoData<string, Tools.TwoData<byte, double>[]>[] outValues)
        {
            outValues = null;
            // Maps Name2 to a list of (display Index, position in props) entries.
            Dictionary<string, List<Tools.TwoData<int, int>>> tempNameList = new Dictionary<string, List<Tools.TwoData<int, int>>>();
            for (int pi = 0; pi < props.Length; ++pi)
            {
                if (props[pi] == null)
                {
                    continue;
                }
                // The byte id widens to int, so the integer indexer is used.
                ValDesc val = Inst[props[pi].First];
                if (val != null)
                {
                    if (tempNameList.ContainsKey(val.Name2))
                    {
                        List<Tools.TwoData<int, int>> ll = tempNameList[val.Name2];
                        bool added = true;
                        // Inserts before the first entry with a larger Index, which keeps each
                        // list in ascending Index order and keeps equal Index values in input
                        // order. Example: A (Index 2) then B (Index 1) under one Name2 give [(1,
                        // B's position), (2, A's position)].
                        for (int li = 0; li < ll.Count; ++li)
                        {
                            if (ll[li].First > val.Index)
                            {
                                ll.Insert(li, new Tools.TwoData<int, int>(val.Index, pi));
                                added = false;
                                break;
                            }
                        }
                        // No larger Index was found, so the entry goes to the end.
                        if (added)
                        {
                            ll.Add(new Tools.TwoData<int, int>(val.Index, pi));
                        }
                    }
                    else
                    {
                        List<Tools.TwoData<int, int>> ll = new List<Tools.TwoData<int, int>>();
                        ll.Add(new Tools.TwoData<int, int>(val.Index, pi));
                        tempNameList.Add(val.Name2, ll);
                    }
                }
            }
            List<Tools.TwoData<string, Tools.TwoData<byte, double>[]>> temp = new List<Tools.TwoData<string, Tools.TwoData<byte, double>[]>>();
            foreach (var name in tempNameList.Keys)
            {
                // Each entry's Second is a position in props and is used to fetch the original
                // pair.
                List<Tools.TwoData<int, int>> indexs = tempNameList[name];
                if (indexs.Count == 1)
                {
                    Tools.TwoData<byte, double> nvalue = props[indexs[0].Second];
                    List<Tools.TwoData<byte, double>> l = new List<Tools.TwoData<byte, double>>();
                    l.Add(nvalue);
                    // A lone entry is labelled with its own row's Name1 instead of the shared
                    // Name2.
                    PropLuaTable.ValDesc val = Inst[nvalue.First];
                    if (val != null)
                    {
                        temp.Add(new Tools.TwoData<string, Tools.TwoData<byte, double>[]>(val.Name1, l.ToArray()));
                    }
                }
                else if (indexs.Count > 1)
                {
                    List<Tools.TwoData<byte, double>> values = new List<Tools.TwoData<byte, double>>();
                    for (int li = 0; li < indexs.Count; ++li)
                    {
                        Tools.TwoData<byte, double> nvalue = props[indexs[li].Second];
                        values.Add(nvalue);
                    }
                    // Groups of two or more are labelled with the shared Name2, holding the pairs
                    // in Index order.
                    temp.Add(new Tools.TwoData<string, Tools.TwoData<byte,double>[]>(name, values.ToArray()));
                }
            }
            // outValues stays null unless at least one group was emitted.
            if (temp.Count > 0)
            {
                outValues = temp.ToArray();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Enum overload; casts to int and uses the integer lookup.
        /// </summary>
        public ValDesc this[属性项类型 id]
        {
            get
            {
                return this[(int)id];
            }
        }

        /// <summary>
        /// Returns the row for id or null, using the shared KeyDesc instance.
        /// </summary>
        public ValDesc this[int id]
        {
            get
            {
                KeyDesc temp = KeyDesc.GenKey(id);
                if (!mTableDatas.ContainsKey(temp))
                {
                    return null;
                }
                ValDesc ret = mTableDatas[temp];
                return ret;
            }
        }

        /// <summary>
        /// Row key: one integer id column, used directly as the hash code.
        /// </summary>
        public class KeyDesc : LuaTableKeyValue
        {
            internal int id = -1;
            /// <summary>
            /// Shared instance overwritten and returned by GenKey; each lookup reuses this one
            /// object.
            /// </summary>
            static KeyDesc CackeKey = new KeyDesc();
            public override int Count { get { return 1; } }

            public override bool Init(StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber<int>(ps[0].V, out id))
                {
                    return false;
                }
                GenHashCode();
                return true;
            }

            void GenHashCode()
            {
                mHashCode = id;
            }

            /// <summary>
            /// Refills the shared key with id and refreshes its hash for a non-allocating lookup.
            /// </summary>
            internal static KeyDesc GenKey(int id)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }
        }

        /// <summary>
        /// Display metadata for one attribute. FetchPropIndexs groups attributes by Name2 and
        /// orders them by Index.
        /// </summary>
        public class ValDesc : LuaTableKeyValue
        {
            byte showIndex;
            string name1 = string.Empty;
            string name2 = string.Empty;
            属性值显示类型 showType = 属性值显示类型.max;
            string image = string.Empty;
            List<场景类型> introShowType = new List<场景类型>();
            string attrIncText = string.Empty;
            string attrDecText = string.Empty;

            public ValDesc()
            {
            }

            /// <summary>
            /// Eight columns, in the order Init reads them.
            /// </summary>
            public override int Count { get { return 8; } }


            public override bool Init(StkId[] ps)
            {
                int index = 0;
                // Only columns 2 and 3 are checked and can make Init fail. The string columns and
                // the enum-list column are assigned as read.
                name1 = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                name2 = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                if (!LuaDataReadHelper.ReadNumber<byte>(ps[index++].V, out showIndex))
                {
                    return false;
                }

                int temit = -1;
                if (!LuaDataReadHelper.ReadNumber<int>(ps[index++].V, out temit))
                {
                    return false;
                }
                showType = (属性值显示类型)temit;
                image = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                // Replaces the list built by the field initializer with the one read from column
                // 5.
                introShowType = LuaDataReadHelper.ReadEnumList<场景类型>(ps[index++].V);

                attrIncText = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                attrDecText = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                return true;
            }

            public string Name1
            {
                get { return name1; }
            }

            public string Name2
            {
                get { return name2; }
            }

            /// <summary>
            /// Read by FetchPropIndexs to order attributes within a group.
            /// </summary>
            public byte Index
            {
                get { return showIndex; }
            }

            public string Image
            {
                get { return image; }
            }

            public string AttrIncText
            {
                get { return attrIncText; }
            }

            public string AttrDecText
            {
                get { return attrDecText; }
            }

            public 属性值显示类型 ShowType
            {
                get { return showType; }
            }

            /// <summary>
            /// True when t is in the list read from column 5, found by a linear scan.
            /// </summary>
            public bool IsIntroShow(场景类型 t)
            {
                if (introShowType.Contains(t))
                {
                    return true;
                }
                return false;
            }
        }
    }
}
