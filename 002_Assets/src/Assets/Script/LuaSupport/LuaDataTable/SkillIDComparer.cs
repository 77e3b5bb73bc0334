/*
 * Orders skill table rows by ID, for sorting lists of SkillLuaTable.ValDesc. Equal IDs give 0
 * directly; otherwise CaseInsensitiveComparer decides the order.
 */
using System;
using System.IO.Compression;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniLua;
using ISoldier = UnityEngine.Object;
using ICSharpCode.SharpZipLib.Zip;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Shared;
namespace Assets.Script.LuaSupport.LuaDataTable
{
    class SkillIDComparer : IComparer<SkillLuaTable.ValDesc>
    {
        System.Collections.CaseInsensitiveComparer ObjectCompare;
        public SkillIDComparer()
        {
            ObjectCompare = new System.Collections.CaseInsensitiveComparer();
        }
        public int Compare(SkillLuaTable.ValDesc x, SkillLuaTable.ValDesc y)
        {
            // Both x and y must be non-null, since ID is read from each.
            if (x.ID != y.ID)
                return ObjectCompare.Compare(x.ID, y.ID);
            return 0;
        }
    }
}
