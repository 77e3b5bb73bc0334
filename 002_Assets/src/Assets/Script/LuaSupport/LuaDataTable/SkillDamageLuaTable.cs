/*
 * Reads the skill damage table, keyed by skill id, level and segment. Each row carries 29 property
 * columns, which PropDataBase parses. One indexer fetches a single segment. The other gathers all
 * segments of a skill level by probing segment numbers upward from 1.
 */
using System;
using System.IO.Compression;
using System.Collections.Generic;
using UnityEngine;
using UniLua;
using ISoldier = UnityEngine.Object;
using ICSharpCode.SharpZipLib.Zip;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Shared;
namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class SkillDamageLuaTable : LuaTableReader<SkillDamageLuaTable, SkillDamageLuaTable.KeyDesc, SkillDamageLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.SkillDamage;
        public SkillDamageLuaTable()
        {
        }

        public static SkillDamageLuaTable Inst
        {
            get
            {
                return LuaDataTableProxy.Inst[LuaTableType.SkillDamage] as SkillDamageLuaTable;
            }
        }

        public ValDesc[] this[int id, byte lvl]
        {
            get
            {
                // Probing stops at the first missing segment number, so a gap hides all later
                // segments. If segment 1 is absent the result is an empty array, not null.
                // Example: with segments 1, 2 and 4 present, two rows are returned.
                byte seg = 1;
                List<ValDesc> rets = new List<ValDesc>();
                // The post-increment makes this first key use segment 1 and leaves seg at 2 for
                // the next probe.
                var k = KeyDesc.GenKey(id, lvl, seg++);
                while (mTableDatas.ContainsKey(k))
                {
                    rets.Add(mTableDatas[k]);
                    k = KeyDesc.GenKey(id, lvl, seg++);
                }
                return rets.ToArray();
            }
        }

        public ValDesc this[int id, byte lvl, byte seg]
        {
            get
            {
                var k = KeyDesc.GenKey(id, lvl, seg);
                if (!mTableDatas.ContainsKey(k))
                    return null;
                var ret = mTableDatas[k];
                return ret;
            }
        }

        public class KeyDesc : LuaTableKeyValue
        {
            byte lv;
            byte seg;
            int id = -1;
            public KeyDesc()
            {
            }

            void GenHashCode()
            {
                // Example: id 12, level 3, segment 2 gives 12*100000 + 3*1000 + 2 = 1203002.
                mHashCode = id*100000+lv*1000+seg;
            }

            static KeyDesc CackeKey = new KeyDesc();
            internal static KeyDesc GenKey(int id, byte lv,  byte seg)
            {
                CackeKey.id = id;
                CackeKey.lv = lv;
                CackeKey.seg = seg;
                CackeKey.GenHashCode();
                return CackeKey;
            }

            public override int Count
            {
                get { return 3; }
            }

            public override bool Init(UniLua.StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber(ps[0].V, out id))
                    return false;
                if (!LuaDataReadHelper.ReadNumber(ps[1].V, out lv))
                    return false;
                if (!LuaDataReadHelper.ReadNumber(ps[2].V, out seg))
                    return false;
                GenHashCode();
                return true;
            }
        }
        public class ValDesc : LuaTableKeyValue
        {
            PropDataBase propData = new PropDataBase();
            public ValDesc()
            {
            }

            public override int Count
            {
                get { return 29; }
            }

            /// <summary>
            /// All 29 columns are handed to PropDataBase.ReadLuaData, which advances index itself.
            /// </summary>
            public override bool Init(UniLua.StkId[] ps)
            {
                int index = 0;
                if (!propData.ReadLuaData(ps, ref index))
                    return false;
                return true;
            }

            public double this[属性项类型 t]
            {
                get
                {
                    // Returns the value that PropDataBase holds for property type t.
                    return propData.ValueWithProp(t);
                }
            }
        }
    }
}
