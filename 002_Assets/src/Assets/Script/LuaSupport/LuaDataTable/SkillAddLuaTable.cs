/*
 * Reads the skill-add table, keyed by a single id. Each row names a change type, a job, a skill
 * type, a skill id and an integer value. Enum columns arrive as ints and are cast without range
 * checks. The indexer returns null when the id is absent.
 */
using System;
using System.IO.Compression;
using UnityEngine;
using UniLua;
using ISoldier = UnityEngine.Object;
using ICSharpCode.SharpZipLib.Zip;
using Assets.Script.LuaSupport.LuaDataTable;
namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class SkillAddLuaTable : LuaTableReader<SkillAddLuaTable, SkillAddLuaTable.KeyDesc, SkillAddLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.SkillAdd;

        public SkillAddLuaTable()
        {
        }

        public static SkillAddLuaTable Inst
        {
            get
            {
                return LuaDataTableProxy.Inst[LuaTableType.SkillAdd] as SkillAddLuaTable;
            }
        }

        public ValDesc this[int id]
        {
            get
            {
                // Each GenKey call overwrites the static key, so it is used for the lookup at
                // once.
                var k = KeyDesc.GenKey(id);
                if (!mTableDatas.ContainsKey(k))
                    return null;
                var ret = mTableDatas[k];
                return ret;
            }
        }

        public class KeyDesc : LuaTableKeyValue
        {
            internal int id = -1;
            public KeyDesc()
            {
            }

            void GenHashCode()
            {
                mHashCode = id;
            }
            static KeyDesc CackeKey = new KeyDesc();
            internal static KeyDesc GenKey(int id)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }
            public override int Count
            {
                get { return 1; }
            }

            /// <summary>
            /// The single key column is read, and the hash is set to the id itself.
            /// </summary>
            public override bool Init(UniLua.StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber(ps[0].V, out id))
                    return false;
                GenHashCode();
                return true;
            }
        }
        public class ValDesc : LuaTableKeyValue
        {
            int value;
            /// <summary>
            /// The three enum fields hold max, and skillID holds -1, until Init reads their
            /// columns.
            /// </summary>
            技能改变类型 addType = 技能改变类型.max;
            职业类型 jobType = 职业类型.max;
            技能类型 skillType = 技能类型.max;
            int skillID = -1;

            public ValDesc()
            {
            }

            public override int Count
            {
                get { return 5; }
            }

            /// <summary>
            /// Reads five columns in order: change type, job, skill type, skill id and value. Each
            /// enum column is read into tempValue and cast straight after, before the next read
            /// reuses it. A failed read returns false and leaves the later fields at their
            /// defaults.
            /// </summary>
            public override bool Init(UniLua.StkId[] ps)
            {
                int index = 0, tempValue = -1;
                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out tempValue))
                    return false;
                addType = (技能改变类型)tempValue;

                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out tempValue))
                    return false;
                jobType = (职业类型)tempValue;

                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out tempValue))
                    return false;
                skillType = (技能类型)tempValue;
    
                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out skillID))
                    return false;

                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out value))
                    return false;

                return true;
            }
            public 技能改变类型 ChangeType { get { return addType; } }
            public 职业类型 JobType { get { return jobType; } }
            public 技能类型 SkillType { get { return skillType; } }
            public int SkillID { get { return skillID; } }
            public int Value { get { return value; } }
        }
    }
}
