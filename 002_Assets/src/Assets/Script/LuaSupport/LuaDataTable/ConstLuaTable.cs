/*
 * The game's constants: each row is a ConstName and its values, kept as strings and read as an
 * int, a number, an int array or an array of pairs ("a,b").
 */
using System;
using System.Globalization;
using Assets.Script.Tools;
using UniLua;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    /// <summary>
    /// 常量名(常量表的键)
    /// </summary>
    public enum ConstName
    {
        ARENA_JOIN_LEVEL,
        CRIT_BASE_PARAM,
        CRIT_LEVEL_FIX_PARAM,
        FATAL_BASE_PARAM,
        FATAL_LEVEL_FIX_PARAM,
        FIRST_RECHARGE_GIFT_ID,
        FIRST_RMB_2_GOLD_RATIO,
        FOREVER_FIGHT_INSTANCE_ID,
        GAMBLE_OPEN_LEVEL,
        GOLD_GOD_INSTANCE_ID,
        MAX_ARENA_DELAY,
        MAX_FRIEND_NUM,
        MIN_CRIT_RATIO,
        MIN_FATAL_RATIO,
        OEXP_MAX_HOUR,
        OEXP_OPEN_LEVEL,
        RECHARGE_STEP_ICON,
        RECHARGE_STEP_RATIO,
        RELIFE_COST_GOLD_NUM,
        RELIFE_COST_ITEM_ID,
        RELIFE_COST_ITEM_NUM,
        RING_MAX_GOLD,
        RING_MAX_SILVER,
        RING_MIN_GOLD,
        RING_MIN_LEVEL,
        RING_MIN_SILVER,
        RMB_2_GOLD_RATIO,
        SKILL_RANKUP_COST,
        WEAK_BUFF_CLEAR_COST,
        WRITE_MAIL_LEVEL,
    }

    /// <summary>
    /// Reader for the constant table: each row has one name column and one value column and is
    /// keyed by name, and its values stay as raw strings until one of the typed getters parses
    /// them.
    /// </summary>
    public class ConstLuaTable : LuaTableReader<ConstLuaTable, ConstLuaTable.KeyDesc, ConstLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.Const;

        /// <summary>
        /// Looked up through LuaDataTableProxy on every access; it is null if the proxy holds no
        /// Const reader or holds one of another type.
        /// </summary>
        public static ConstLuaTable Inst { get { return LuaDataTableProxy.Inst[LuaTableType.Const] as ConstLuaTable; } }

        public ValDesc this[ConstName name]
        {
            get
            {
                ValDesc v;
                // Uses the one shared key that GenKey refills, so a lookup allocates nothing; a
                // name missing from the table gives null.
                return mTableDatas.TryGetValue(KeyDesc.GenKey(name.ToString()), out v) ? v : null;
            }
        }

        public int IntValue(ConstName name)
        {
            var v = this[name];
            int ret = 0;
            // Only the first value is read; a missing row, no values or text that doesn't parse
            // all give 0.
            if (v != null && v.values.Length > 0) { int.TryParse(v.values[0], out ret); }
            return ret;
        }

        public double SingleValue(ConstName name)
        {
            var v = this[name];
            double ret = 0;
            // Parsed with the invariant culture, so "1.5" reads as 1.5 whatever the device locale;
            // a failed parse gives 0.
            if (v != null && v.values.Length > 0) { double.TryParse(v.values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out ret); }
            return ret;
        }

        public int[] IntArrayValue(ConstName name)
        {
            var v = this[name];
            // A missing row gives an empty array; an entry that doesn't parse becomes 0 while the
            // others keep their values.
            if (v == null) { return new int[0]; }
            var ret = new int[v.values.Length];
            for (int i = 0; i < ret.Length; ++i) { int.TryParse(v.values[i], out ret[i]); }
            return ret;
        }

        /// <summary>
        /// Each value is "a,b", trimmed and converted, e.g. "3, 10" as &lt;int,int&gt; gives
        /// (3,10). Any bad entry, including one with no comma, is caught and makes the whole call
        /// return false with arr null; a missing row also returns false.
        /// </summary>
        public bool ArrayValue2s<T1, T2>(ConstName name, out TwoData<T1, T2>[] arr)
        {
            arr = null;
            var v = this[name];
            if (v == null) { return false; }
            var ret = new TwoData<T1, T2>[v.values.Length];
            try
            {
                for (int i = 0; i < ret.Length; ++i)
                {
                    var two = v.values[i].Split(',');
                    ret[i] = new TwoData<T1, T2>((T1)Convert.ChangeType(two[0].Trim(), typeof(T1), CultureInfo.InvariantCulture), (T2)Convert.ChangeType(two[1].Trim(), typeof(T2), CultureInfo.InvariantCulture));
                }
            }
            catch (Exception)
            {
                return false;
            }
            arr = ret;
            return true;
        }

        public class KeyDesc : LuaTableKeyValue
        {
            string name = string.Empty;

            static KeyDesc CackeKey = new KeyDesc();
            internal static KeyDesc GenKey(string name)
            {
                // Every call overwrites this one shared instance, so a returned key is good only
                // until the next call and must not be kept as a dictionary key or shared across
                // threads.
                CackeKey.name = name;
                CackeKey.mHashCode = name.GetHashCode();
                return CackeKey;
            }

            public override int Count { get { return 1; } }

            public override bool Init(StkId[] ps)
            {
                name = LuaDataReadHelper.ReadUtf8String(ps[0].V);
                mHashCode = name.GetHashCode();
                // A name that is empty, or neither a string nor a number, fails Init, so
                // LuaTableReader logs the row and leaves it out.
                return name.Length > 0;
            }
        }

        public class ValDesc : LuaTableKeyValue
        {
            public string[] values;

            public override int Count { get { return 1; } }

            public override bool Init(StkId[] ps)
            {
                // A single string becomes a one-element array, and any other non-table value
                // becomes an empty array, which Init still accepts.
                values = LuaDataReadHelper.ReadStringArray(ps[0].V);
                return true;
            }
        }
    }
}
