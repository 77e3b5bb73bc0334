/*
 * Orders (item id, short) pairs for sorting by looking up each First in ItemLuaTable. Higher
 * QualityValue comes first, then higher LimitLV. Ids missing from the table are placed last, ties
 * return 0, and Second is ignored.
 */
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    internal class ItemQualityAndLvComparer : IComparer<Assets.Script.Tools.TwoData<int, short>>
    {
        public int Compare(Assets.Script.Tools.TwoData<int, short> x, Assets.Script.Tools.TwoData<int, short> y)
        {
            var ix = ItemLuaTable.Inst[x.First];
            var iy = ItemLuaTable.Inst[y.First];
            if (ix == null) return iy == null ? 0 : 1;
            if (iy == null) return -1;
            if (ix.QualityValue < iy.QualityValue) return 1;
            if (ix.QualityValue > iy.QualityValue) return -1;
            if (ix.LimitLV < iy.LimitLV) return 1;
            if (ix.LimitLV > iy.LimitLV) return -1;
            return 0;
        }
    }
}
