/*
 * Loads suit rows from a Lua data table, each keyed by an integer id, and links every item a suit
 * lists back to that suit. KeyDesc turns the first column into a key whose hash is the id, and
 * ValDesc reads the remaining 25 columns. OnDataLoaded then pushes the suit id into the equipment
 * or inlay item table for each listed item. The id indexer reuses one shared static key, so
 * lookups must run one at a time and the key it builds must not be kept.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Script.Text;
using Assets.Script.Tools;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class SuitItemLuaTable : LuaTableReader<SuitItemLuaTable, SuitItemLuaTable.KeyDesc, SuitItemLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.SuitItem;
        public SuitItemLuaTable() { }

        public static SuitItemLuaTable Inst { get { return LuaDataTableProxy.Inst[LuaTableType.SuitItem] as SuitItemLuaTable; } }

        /// <summary>
        /// For each item id in the row, adds this suit's id to the matching item: to the equipment
        /// table when IsEquipSuit is true, otherwise to the inlay item table. Ids not found in that
        /// table are skipped without error, so an item gets the link only if its table already
        /// holds its row.
        /// </summary>
        protected override void OnDataLoaded(SuitItemLuaTable.KeyDesc k, SuitItemLuaTable.ValDesc d)
        {
            if (d.SuitsItemID != null)
            {
                for (int i = 0; i < d.SuitsItemID.Length; i++)
                {
                    if (d.IsEquipSuit)
                    {
                        var equip = EquipLuaTable.Inst[d.SuitsItemID[i]];
                        if (equip != null) equip.AddSuitID(k.id);
                    }
                    else
                    {
                        var inlay = InlayItemLuaTable.Inst[d.SuitsItemID[i]];
                        if (inlay != null) inlay.AddSuitID(k.id);
                    }
                }
            }
        }

        public class KeyDesc : LuaTableKeyValue
        {
            /// <summary>
            /// Stays -1 until Init reads the first column.
            /// </summary>
            internal int id = -1;

            public KeyDesc() { }

            /// <summary>
            /// A single key shared by every GenKey call, so a lookup allocates nothing; each call
            /// overwrites its id and hash.
            /// </summary>
            static KeyDesc CackeKey = new KeyDesc();
            public override int Count { get { return 1; } }
            public override bool Init(UniLua.StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber<int>(ps[0].V, out id)) return false;
                // The hash is the id itself, e.g. id 3001 gives hash 3001.
                GenHashCode();
                return true;
            }
            void GenHashCode()
            {
                mHashCode = id;
            }
            /// <summary>
            /// Returns the shared instance rather than a new key, so the result is valid only until
            /// the next call and must never be stored as a dictionary key.
            /// </summary>
            internal static KeyDesc GenKey(int id)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }
        }
        public class ValDesc : LuaTableKeyValue
        {
            bool isEquipSuit = true;            
            咒语品质 quality = 咒语品质.max;
            string name = string.Empty;

            int[] suitsItemID;

            /// <summary>
            /// One attribute array per column, appended in column order; Init adds to this list
            /// rather than replacing it.
            /// </summary>
            List<TwoData<byte, double>[]> addAttrs = new List<TwoData<byte, double>[]>();

            int[] addSkillLvs;
            int[] changeSkillCD;

            public ValDesc() { }

            /// <summary>
            /// 1 type flag + 1 quality + 1 name + 1 item id list + 7 attribute arrays + 7 skill
            /// level numbers + 7 cooldown numbers = 25.
            /// </summary>
            public override int Count { get { return 25; } }
            public override bool Init(UniLua.StkId[] ps)
            {
                int idx = 0;
                int n = 0;
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out n)) return false;
                // Only 0 marks an equipment suit; any other number, e.g. 1 or 2, marks an inlay
                // suit.
                isEquipSuit = n ==0;
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out n)) return false;
                // Cast without a range check; a value outside the named qualities falls through to
                // the default branch of each quality property below.
                quality = (咒语品质)n;
                name = LuaDataReadHelper.ReadUtf8String(ps[idx++].V);

                // A null result means the column could not be read, so the row is rejected.
                if (LuaDataReadHelper.ReadNumberArray<int>(ps[idx++].V, out suitsItemID) == null) return false;

                TwoData<byte, double>[] addAttr = null;
                // Seven attribute columns in a row; if a later one fails, the arrays already
                // appended stay in addAttrs and Init returns false.
                if (!LuaDataReadHelper.ReadPropDataArray(ps[idx++].V, out addAttr)) return false; addAttrs.Add(addAttr);
                if (!LuaDataReadHelper.ReadPropDataArray(ps[idx++].V, out addAttr)) return false; addAttrs.Add(addAttr);
                if (!LuaDataReadHelper.ReadPropDataArray(ps[idx++].V, out addAttr)) return false; addAttrs.Add(addAttr);
                if (!LuaDataReadHelper.ReadPropDataArray(ps[idx++].V, out addAttr)) return false; addAttrs.Add(addAttr);
                if (!LuaDataReadHelper.ReadPropDataArray(ps[idx++].V, out addAttr)) return false; addAttrs.Add(addAttr);
                if (!LuaDataReadHelper.ReadPropDataArray(ps[idx++].V, out addAttr)) return false; addAttrs.Add(addAttr);
                if (!LuaDataReadHelper.ReadPropDataArray(ps[idx++].V, out addAttr)) return false; addAttrs.Add(addAttr);

                // Scratch list for two groups of seven numbers; ToArray copies it out, so Clear
                // can reuse it for the cooldowns.
                List<int> def = new List<int>();
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out n)) return false;  def.Add(n);
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out n)) return false;  def.Add(n);
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out n)) return false;  def.Add(n);
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out n)) return false;  def.Add(n);
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out n)) return false;  def.Add(n);
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out n)) return false;  def.Add(n);
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out n)) return false;  def.Add(n);
                addSkillLvs = def.ToArray();
                def.Clear();
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out n)) return false;  def.Add(n);
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out n)) return false;  def.Add(n);
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out n)) return false;  def.Add(n);
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out n)) return false;  def.Add(n);
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out n)) return false;  def.Add(n);
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out n)) return false;  def.Add(n);
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out n)) return false;  def.Add(n);
                changeSkillCD = def.ToArray();
                return true;
            }

            public bool IsEquipSuit { get { return isEquipSuit; } }
            public string Name { get { return name; } }
            public int[] SuitsItemID { get { return suitsItemID; } }
            public List<TwoData<byte, double>[]> AddAttrs { get { return addAttrs; } }
            public int[] AddSkillLvs { get { return addSkillLvs; } }
            public int[] ChangeSkillCDs { get { return changeSkillCD; } }
            /// <summary>
            /// Raw enum number of the quality.
            /// </summary>
            public int QualityValue { get { return (int)quality; } }
            /// <summary>
            /// Sprite name per quality; any unlisted value gives an empty string.
            /// </summary>
            public string QualityImageName
            {
                get
                {
                    switch (quality)
                    {
                        case 咒语品质.黑: return "灰色品质边框";
                        case 咒语品质.白: return "白色品质边框";
                        case 咒语品质.绿: return "绿色品质边框";
                        case 咒语品质.蓝: return "蓝色品质边框";
                        case 咒语品质.紫: return "紫色品质边框";
                        case 咒语品质.红: return "红色品质边框";
                        case 咒语品质.金: return "金色品质边框";
                        default: return string.Empty;
                    }
                }
            }
            /// <summary>
            /// Six-digit hex RGB text without a leading '#', falling back to white for unlisted
            /// values.
            /// </summary>
            public string QualityColorHTTPStr
            {
                get
                {
                    switch (quality)
                    {
                        case 咒语品质.黑: return "000000";
                        case 咒语品质.白: return "ffffff";
                        case 咒语品质.绿: return "00ff1e";
                        case 咒语品质.蓝: return "0086ff";
                        case 咒语品质.紫: return "ff00ff";
                        case 咒语品质.红: return "ff0000";
                        case 咒语品质.金: return "ffd700";
                        default: return "ffffff";
                    }
                }
            }
            /// <summary>
            /// The same qualities as UnityEngine.Color with channels from 0 to 1; an unlisted
            /// quality gives white.
            /// </summary>
            public UnityEngine.Color QualityColor
            {
                get
                {
                    switch (quality)
                    {
                        case 咒语品质.黑: return UnityEngine.Color.black;
                        case 咒语品质.白: return new UnityEngine.Color(1, 1, 1); ;
                        case 咒语品质.绿: return new UnityEngine.Color(0, 1, 0.12f);
                        case 咒语品质.蓝: return new UnityEngine.Color(0, 0.52f, 1);
                        case 咒语品质.紫: return new UnityEngine.Color(1, 0, 1);
                        case 咒语品质.红: return new UnityEngine.Color(1, 0, 0);
                        case 咒语品质.金: return new UnityEngine.Color(1, 0.84f, 0);
                        default: return new UnityEngine.Color(1, 1, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Seven, the same as the number of attribute, skill level and cooldown columns each row
        /// reads in ValDesc.Init.
        /// </summary>
        public static int SuitPartMaxNum { get { return 7; } }
        /// <summary>
        /// Returns null when no row has this id.
        /// </summary>
        public ValDesc this[int id]
        {
            get
            {
                KeyDesc key = KeyDesc.GenKey(id);
                if (!mTableDatas.ContainsKey(key)) return null;
                ValDesc r = mTableDatas[key];
                return r;
            }
        }
    }
}
