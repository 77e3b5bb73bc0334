/*
 * Loads loading-screen tip text by integer ID and returns a random tip for display. Each row is a
 * single text column. Lookups go through a cached key like the other Lua tables.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    using System;
    using UnityEngine;
    using UniLua;
    using Assets.Script.Text;
    public class LoadingTipsLuaTable : LuaTableReader<LoadingTipsLuaTable, LoadingTipsLuaTable.KeyDesc, LoadingTipsLuaTable.ValDesc>
    {
		public const LuaTableType TableType = LuaTableType.LoadingTips;
        public static LoadingTipsLuaTable Inst { get{ return LuaDataTableProxy.Inst[LuaTableType.LoadingTips] as LoadingTipsLuaTable; } }
		/// <summary>
		/// Random.Range with int bounds excludes the maximum, so this picks an ID from 1 to Count.
		/// It relies on the tip IDs running from 1 to N with no gaps.
		/// </summary>
		public string RandomTips { get{ int random = UnityEngine.Random.Range(1, mTableDatas.Count + 1);return (this[random] as ValDesc).Context;} }
        public ValDesc this[int id] { 
            get {
                // Reuses the one static key, so the key is only valid until the next lookup. A
                // missing ID returns null.
                KeyDesc key = KeyDesc.GenKey(id);
                if (!mTableDatas.ContainsKey(key))
                    return null;
                var val = mTableDatas[key] as ValDesc;
                return val;
            } 
        }

		public class KeyDesc : LuaTableKeyValue
        {
			private int id;
            public KeyDesc() { }

            static KeyDesc CackeKey = new KeyDesc();
			public override int Count{ get{ return 1;}}
			public override bool Init (StkId[] ps)
			{
				if (!LuaDataReadHelper.ReadNumber<int>(ps[0].V, out id))
					return false;
				GenHashCode();
				return true;
			}

			private void GenHashCode ()
			{
				// The hash is the tip ID itself.
				mHashCode = id;
			}

			public int ID { get { return id; } }
			internal static KeyDesc GenKey(int id)
			{
				CackeKey.id = id;
				CackeKey.GenHashCode();
				return CackeKey;
			}
        }

        public class ValDesc : LuaTableKeyValue
        {
			private string context = string.Empty;

            public ValDesc() { }

            public override int Count { get { return 1; } }

            public override bool Init(StkId[] ps)
            {
                int i = 0;
                context = LuaDataReadHelper.ReadUtf8String(ps[i++].V);
                return true;
            }

			public string Context { get { return context; } }
        }
    }
}
