/*
 * Reads tutorial guide descriptions keyed by GuideType, one UTF-8 string per row. They come back
 * through an indexer that returns null on a miss and reuses one shared lookup key.
 */
using UnityEngine;
using Assets.Script.Events;
using UniLua;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class GuideLuaTable : LuaTableReader<GuideLuaTable, GuideLuaTable.KeyDesc, GuideLuaTable.ValDesc>
    {
		public const LuaTableType TableType = LuaTableType.Guide;

        public GuideLuaTable()
        {
        }

        public static GuideLuaTable Inst
        {
            get
            {
                return LuaDataTableProxy.Inst[LuaTableType.Guide] as GuideLuaTable;
            }
        }

        /// <summary>
        /// Returns null when no description exists for t.
        /// </summary>
        public ValDesc this[GuideType t]
        {
            get
            {
                KeyDesc k = KeyDesc.GenKey(t);
                if (!mTableDatas.ContainsKey(k))
                {
                    return null;
                }
                ValDesc val = mTableDatas[k];
                return val;
            }
        }

        public class KeyDesc : LuaTableKeyValue
        {
            internal GuideType type = GuideType.max;

            public KeyDesc()
            {
            }

            static KeyDesc CackeKey = new KeyDesc();
            public override int Count
            {
                get { return 1; }
            }

            /// <summary>
            /// ty is assigned to type only when ReadNumber succeeds; otherwise Init returns false
            /// and type stays max.
            /// </summary>
            public override bool Init(StkId[] ps)
            {
                int ty=-1;
                if (!LuaDataReadHelper.ReadNumber(ps[0].V, out ty))
                {
                    return false;
                }
                type = (GuideType)ty;
                GenHashCode();
                return true;
            }

            void GenHashCode()
            {
                mHashCode =(int)type;
            }

            /// <summary>
            /// Overwrites and returns the single shared key, which serves only for the lookup and
            /// must not be stored.
            /// </summary>
            internal static KeyDesc GenKey(GuideType type)
            {
                CackeKey.type = type;
                CackeKey.GenHashCode();
                return CackeKey;
            }
        }

        public class ValDesc : LuaTableKeyValue
        {
            string desc = string.Empty;

            public ValDesc()
            {
            }

            public override int Count
            {
                get { return 1; }
            }

            public override bool Init(StkId[] ps)
            {
                int index = 0;
                desc = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                return true;
            }

            public string Desc
            {
                get { return desc; }
            }
        }
        
    }
}
