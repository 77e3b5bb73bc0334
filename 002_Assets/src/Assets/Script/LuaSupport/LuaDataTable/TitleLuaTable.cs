/*
 * Reads title rows keyed by an integer id, each holding two image names, a sort value and a
 * height. KeyDesc uses the id directly as the hash, and the indexer looks rows up through one
 * reused static key, returning null for unknown ids.
 */
using Assets.Script.Text;
using Assets.Script.Tools;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class TitleLuaTable : LuaTableReader<TitleLuaTable, TitleLuaTable.KeyDesc, TitleLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.Title;
        public TitleLuaTable() { }

        public static TitleLuaTable Inst { get { return LuaDataTableProxy.Inst[LuaTableType.Title] as TitleLuaTable; } }

        public class KeyDesc : LuaTableKeyValue
        {
            int id = -1;
            public KeyDesc() { }

            /// <summary>
            /// A shared lookup key that each GenKey call overwrites; the returned instance must not
            /// be stored.
            /// </summary>
            static KeyDesc CackeKey = new KeyDesc();
            public override int Count { get { return 1; } }
            public override bool Init(UniLua.StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber<int>(ps[0].V, out id)) return false;
                GenHashCode();
                return true;
            }
            void GenHashCode()
            {
                mHashCode = id;
            }
            internal static KeyDesc GenKey(int id)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }
        }
        public class ValDesc : LuaTableKeyValue
        {
            string image1 = string.Empty;
            string image2 = string.Empty;
            byte sortVal;
            byte height;

            public ValDesc() { }

            /// <summary>
            /// Two strings followed by two byte numbers.
            /// </summary>
            public override int Count { get { return 4; } }
            public override bool Init(UniLua.StkId[] ps)
            {
                int idx = 0;

                image1 = LuaDataReadHelper.ReadUtf8String(ps[idx++].V);
                image2 = LuaDataReadHelper.ReadUtf8String(ps[idx++].V);
                
                // Both numbers are read as byte, so these columns hold 0–255; if either read
                // fails, the row is rejected.
                if (!LuaDataReadHelper.ReadNumber<byte>(ps[idx++].V, out sortVal)) return false;
                if (!LuaDataReadHelper.ReadNumber<byte>(ps[idx++].V, out height)) return false;
                return true;
            }

            public string Image1 { get { return image1; } }
            public string Image2 { get { return image2; } }
            /// <summary>
            /// Widened to int for callers; the stored value never exceeds 255.
            /// </summary>
            public int SortVal { get { return sortVal; } }
            public int Height { get { return height; } }
        }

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
