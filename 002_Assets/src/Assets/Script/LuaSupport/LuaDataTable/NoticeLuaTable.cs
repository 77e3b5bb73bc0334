/*
 * Reads the notice table, mapping an integer ID from the first Lua column to a title and text read
 * as UTF-8 strings. Rows are returned by ID through a single static key that each lookup rewrites.
 */
using UniLua;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class NoticeLuaTable : LuaTableReader<NoticeLuaTable, NoticeLuaTable.KeyDesc, NoticeLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.Notice;
        public NoticeLuaTable() : base() { }
        public static NoticeLuaTable Inst
        {
            get
            {
                return LuaDataTableProxy.Inst[LuaTableType.Notice] as NoticeLuaTable;
            }
        }

        public ValDesc this[int id]
        {
            get
            {
                // The returned key is a single static instance rewritten on every call; a missing
                // ID gives null.
                KeyDesc k = KeyDesc.GenKey(id);
                if (!mTableDatas.ContainsKey(k))
                {
                    return null;
                }
                else
                {
                    ValDesc desc = mTableDatas[k];
                    return desc;
                }
            }
        }

        public class KeyDesc : LuaTableKeyValue
        {
            /// <summary>
            /// Stays -1 until Init reads a valid integer; the hash is set only when that read
            /// succeeds.
            /// </summary>
            int id = -1;
            public KeyDesc() : base() { }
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
            internal static KeyDesc GenKey(int id)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }
        }

        public class ValDesc : LuaTableKeyValue
        {
            string title = string.Empty;
            string text = string.Empty;
            public ValDesc() : base() { }
            public override int Count { get { return 2; } }

            /// <summary>
            /// Always returns true, because the two string columns are read without any success
            /// check.
            /// </summary>
            public override bool Init(StkId[] ps)
            {
                int n = 0;
                title = LuaDataReadHelper.ReadUtf8String(ps[n++].V);
                text = LuaDataReadHelper.ReadUtf8String(ps[n++].V);
                return true;
            }
            public string Title { get { return title; } }
            public string Text { get { return text; } }
        }
    }
}
