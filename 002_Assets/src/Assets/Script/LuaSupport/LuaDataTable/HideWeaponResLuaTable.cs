/*
 * Reads the display resources for hidden weapons by integer id. A row holds a hide delay, the part
 * to hide and its name, start and end effects, and start and end sound id arrays. Rows come back
 * through an indexer that returns null on a miss and reuses one shared key whose hash is the id
 * itself.
 */
using System;
using UnityEngine;
using UniLua;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class HideWeaponResLuaTable : LuaTableReader<HideWeaponResLuaTable, HideWeaponResLuaTable.KeyDesc, HideWeaponResLuaTable.ValDesc>
    {
		public const LuaTableType TableType = LuaTableType.HideWeaponRes;

        public HideWeaponResLuaTable()
        {
        }

        public static HideWeaponResLuaTable Inst
        {
            get
            {
                return LuaDataTableProxy.Inst[LuaTableType.HideWeaponRes] as HideWeaponResLuaTable;
            }
        }

        /// <summary>
        /// Returns null when no row has this id.
        /// </summary>
        public ValDesc this[int id]
        {
            get
            {
                KeyDesc k = KeyDesc.GenKey(id);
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
            int id = -1;

            public KeyDesc()
            {
            }

            static KeyDesc CackeKey = new KeyDesc();
            public override int Count
            {
                get { return 1; }
            }

            public override bool Init(StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber(ps[0].V, out id))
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
            /// Overwrites and returns the shared key, which serves only for the lookup.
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
            float hideDelay;
            string 隐藏部件 = String.Empty;
            string 部件名称 = String.Empty;
            string 开始特效 = String.Empty;
            string 结束特效 = String.Empty;
            int[] 开始音效;
            int[] 结束音效;

            public ValDesc()
            {
            }

            public override int Count
            {
                get { return 7; }
            }

            /// <summary>
            /// Reads the seven columns in order. The delay and both sound arrays must parse, while
            /// the four strings are taken as read.
            /// </summary>
            public override bool Init(StkId[] ps)
            {
                int index = 0;
                if (!LuaDataReadHelper.ReadNumber2Float_MS(ps[index++].V, out hideDelay))
                {
                    return false;
                }
                隐藏部件 = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                部件名称 = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                开始特效 = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                结束特效 = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                // Only a null result fails the row.
                if (LuaDataReadHelper.ReadNumberArray(ps[index++].V, out 开始音效) == null)
                {
                    return false;
                }
                if (LuaDataReadHelper.ReadNumberArray(ps[index++].V, out 结束音效) == null)
                {
                    return false;
                }
                return true;
            }

            public float HideDelay { get { return hideDelay; } }
            /// <summary>
            /// These setters change the stored row itself, because the indexer returns the table's
            /// own instance; every later lookup of that id sees the change.
            /// </summary>
            public string HidePart { get { return 隐藏部件; } set { 隐藏部件 = value; } }
            public string PartName { get { return 部件名称; } set { 部件名称 = value; } }
            public string StartEffect { get { return 开始特效; } set { 开始特效 = value; } }
            public string OveredEffect { get { return 结束特效; } set { 结束特效 = value; } }
            public int[] StartSounds { get { return 开始音效; } }
            public int[] EndedSounds { get { return 结束音效; } }
        }
        
    }
}
