/*
 * Holds emoticon rows from a Lua data table, each with three strings (format, name, first) and an
 * fps byte, and offers lookup by integer id or by name. Rows are keyed by id through KeyDesc.
 * OnDataLoaded builds a second index from name to the same ValDesc objects as key/value pairs are
 * handed to it. Both indexers return null for unknown keys instead of throwing.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Text;
using UniLua;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class EmoticonLuaTable : LuaTableReader<EmoticonLuaTable, EmoticonLuaTable.KeyDesc, EmoticonLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.Emoticon;

        public class KeyDesc : LuaTableKeyValue
        {
            int id;
            public int ID { get { return id; } }
            public override int Count { get { return 1; } }
            public override bool Init(StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber<int>(ps[0].V, out id)) { return false; }
                GenHashCode();
                return true;
            }

            private void GenHashCode() { mHashCode = id; }

            private static KeyDesc CackeKey = new KeyDesc();
            internal static KeyDesc GenKey(int id)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }
        }

        public class ValDesc : LuaTableKeyValue
        {
            string format = string.Empty;
            string name = string.Empty;
            string first = string.Empty;
            /// <summary>
            /// The initializer 30 never survives a successful Init, because ReadNumber must assign
            /// its out parameter from the fourth column.
            /// </summary>
            byte fps = 30;

            public override int Count { get { return 4; } }
            public override bool Init(StkId[] ps)
            {
                int pIdx = 0;

                format = LuaDataReadHelper.ReadUtf8String(ps[pIdx++].V);
                name = LuaDataReadHelper.ReadUtf8String(ps[pIdx++].V);
                first = LuaDataReadHelper.ReadUtf8String(ps[pIdx++].V);
                if (!LuaDataReadHelper.ReadNumber<byte>(ps[pIdx++].V, out fps)) { return false; }

                return true;
            }

            public string Format { get { return format; } }
            public string Name { get { return name; } }
            public string First { get { return first; } }
            public int FPS { get { return fps; } }
        };

        public static EmoticonLuaTable Inst { get { return LuaDataTableProxy.Inst[LuaTableType.Emoticon] as EmoticonLuaTable; } }


        Dictionary<string, ValDesc> mNameMapper = new Dictionary<string, ValDesc>();
        /// <summary>
        /// Only the first row carrying a given name is indexed. Later rows with the same name stay
        /// reachable by id but not by name.
        /// </summary>
        protected override void OnDataLoaded(KeyDesc k, ValDesc d)
        {
            if (!mNameMapper.ContainsKey(d.Name))
            {
                mNameMapper.Add(d.Name, d);
            }
        }

        public ValDesc this[string n]
        {
            // A missing name yields null. Passing a null n makes the Dictionary lookup throw.
            get { return mNameMapper.ContainsKey(n) ? mNameMapper[n] : null; }
        }

        public ValDesc this[int id]
        {
            get
            {
                KeyDesc k = KeyDesc.GenKey(id);
                if (!mTableDatas.ContainsKey(k))
                {
                    return null;
                }
                ValDesc v = mTableDatas[k];
                return v;
            }
        }
    }
}
