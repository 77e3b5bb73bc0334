/*
 * The base of every data-table reader. The table is a list of rows; each row holds K's Count
 * columns and then V's Count columns. ReadTable builds K and V of each row through their Init,
 * keeps them in mTableDatas and hands each pair to OnDataLoaded. A row that is not a table, has
 * another number of columns, fails its Init or repeats a key is logged and left out; the rest of
 * the table is still read, and ReadTable then returns false.
 */
using System;
using System.Collections.Generic;
using UniLua;
using UnityEngine;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public abstract class LuaTableReader<T, K, V> : ILuaTableReader
        where T : LuaTableReader<T, K, V>
        where K : LuaTableKeyValue, new()
        where V : LuaTableKeyValue, new()
    {
        protected Dictionary<K, V> mTableDatas = new Dictionary<K, V>();
        public Dictionary<K, V> Datas { get { return mTableDatas; } }

        public bool ReadTable(LuaTable table)
        {
            if (table == null) { return false; }
            int kc = new K().Count;
            int vc = new V().Count;
            bool ret = true;
            for (int r = 1; r <= table.Length; ++r)
            {
                string err = null;
                var row = table.GetInt(r).V.HValue();
                if (row == null || row.Length != kc + vc)
                {
                    err = string.Format("应有{0}列, 实有{1}列", kc + vc, row == null ? 0 : row.Length);
                }
                else
                {
                    var k = new K { Holder = this };
                    var v = new V { Holder = this };
                    try
                    {
                        if (!k.Init(Columns(row, 0, kc)) || !v.Init(Columns(row, kc, vc))) { err = "数据格式错误"; }
                        else if (mTableDatas.ContainsKey(k)) { err = "键重复"; }
                        else
                        {
                            mTableDatas.Add(k, v);
                            OnDataLoaded(k, v);
                        }
                    }
                    catch (Exception e)
                    {
                        err = e.ToString();
                    }
                }
                if (err != null)
                {
                    Debug.LogError(string.Format("{0}第{1}行: {2}", typeof(T).Name, r, err));
                    ret = false;
                }
            }
            OnTableReadOvered();
            return ret;
        }

        private static StkId[] Columns(LuaTable row, int from, int count)
        {
            var ps = new StkId[count];
            for (int i = 0; i < count; ++i) { ps[i] = row.GetInt(from + i + 1); }
            return ps;
        }

        protected virtual void OnDataLoaded(K k, V d)
        {
        }

        protected virtual void OnTableReadOvered()
        {
        }

        public virtual void OnDestroy()
        {
        }
    }
}
