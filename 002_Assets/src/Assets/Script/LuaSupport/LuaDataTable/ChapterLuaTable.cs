/*
 * Loads chapter rows from Lua data, keyed by chapter id, and keeps a reverse map from instance id
 * to chapter id. ValDesc.Init reads nine columns in order and rejects any row without a clip list.
 * OnDataLoaded records the mapping only for chapters whose clip list holds exactly one instance.
 * GetIDWithInstID and GetWithInstID read that map, and the id indexer uses a shared cached key
 * that every GenKey call overwrites.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Tools;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class ChapterLuaTable : LuaTableReader<ChapterLuaTable, ChapterLuaTable.KeyDesc, ChapterLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.Chapter;
        /// <summary>
        /// Maps an instance id to its chapter id, filled only from single-instance chapters;
        /// instances in longer clip lists are not in it.
        /// </summary>
        private Dictionary<int, int> mInstIDChapterMapper = new Dictionary<int, int>();

        public ChapterLuaTable()
            : base()
        {

        }

        public static ChapterLuaTable Inst
        {
            get
            {
                return LuaDataTableProxy.Inst[LuaTableType.Chapter] as ChapterLuaTable;
            }
        }

        protected override void OnDataLoaded(KeyDesc k, ValDesc d)
        {
            // ClipList.Length needs a clip list, and Init rejects rows without one. If several
            // single-instance chapters name the same instance, the first one loaded keeps it.
            if (d.ClipList.Length == 1 && !mInstIDChapterMapper.ContainsKey(d.ClipList[0]))
            {
                mInstIDChapterMapper.Add(d.ClipList[0], k.ID);
            }
        }

        public ValDesc this[int id]
        {
            get
            {
                var key = KeyDesc.GenKey(id);
                if (!mTableDatas.ContainsKey(key)) { return null; }
                var t = mTableDatas[key];
                return t;
            }
        }

        public int GetIDWithInstID(int insID)
        {
            if (!mInstIDChapterMapper.ContainsKey(insID))
            {
                // An unmapped instance id gives 0 rather than throwing.
                return 0;
            }
            return mInstIDChapterMapper[insID];
        }

        public ValDesc GetWithInstID(int insID)
        {
            if (!mInstIDChapterMapper.ContainsKey(insID))
            {
                return null;
            }
            // Chains the two lookups, and gives null if the instance is unmapped or the mapped
            // chapter id has no row.
            return this[mInstIDChapterMapper[insID]];
        }

        //key表结构
        public class KeyDesc : LuaTableKeyValue
        {
            protected int id = -1; //id1(4Byte)
            /// <summary>
            /// Shared instance returned by GenKey; its id is overwritten on every call.
            /// </summary>
            private static KeyDesc CackeKey = new KeyDesc();

            public override bool Init(UniLua.StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber<int>(ps[0].V, out id))
                {
                    return false;
                }
                GenHashCode();
                return true;
            }

            protected void GenHashCode()
            {
                mHashCode = id;
            }

            public override int Count
            {
                get { return 1; }
            }

            internal static KeyDesc GenKey(int id)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }
            public int ID
            {
                get
                {
                    return id;
                }
            }
        }

        //val表结构
        public class ValDesc : LuaTableKeyValue
        {
            private string name = string.Empty;
            private int enterID = -1;
            private int[] unlockInsIDs;
            private int[] unlockTaskIDs;
            private byte unlockLV;
            private 职业类型 job = 职业类型.max;
            private Text.副本类型 type = Text.副本类型.max;
            private int[] cliplist;
            private string image = string.Empty;

            public ValDesc()
                : base()
            {
            }

            public override int Count
            {
                // Matches the columns Init reads: name, entry id, job, instance type, unlocking
                // instances, unlocking tasks, unlock level, clip list and image.
                get { return 9; }
            }

            public override bool Init(UniLua.StkId[] ps)
            {
                int i = 0;
                name = LuaDataReadHelper.ReadUtf8String(ps[i++].V);

                if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out enterID))
                {
                    return false;
                }
                int temp = 0;
                if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out temp))
                {
                    return false;
                }
                // The cast accepts any integer, so values outside the enum become unnamed 职业类型
                // values instead of errors.
                job = (职业类型)temp;
                if(!LuaDataReadHelper.ReadNumber<int>(ps[i++].V,out temp))
                {
                    return false;
                }
                type = (Text.副本类型)temp;
                // A null result is accepted for both unlock arrays, unlike the clip list below.
                unlockInsIDs = LuaDataReadHelper.ReadNumberArray<int>(ps[i++].V, out unlockInsIDs);
                unlockTaskIDs = LuaDataReadHelper.ReadNumberArray<int>(ps[i++].V, out unlockTaskIDs);
                if (!LuaDataReadHelper.ReadNumber<byte>(ps[i++].V, out unlockLV))
                {
                    return false;
                }
                cliplist = LuaDataReadHelper.ReadNumberArray<int>(ps[i++].V, out cliplist);
                // A chapter with no clip list fails to load.
                if (cliplist == null)
                {
                    Debug.LogError("读取章节表时，副本ID序列为空！");
                    return false;
                }

                image = LuaDataReadHelper.ReadUtf8String(ps[i++].V);

                return true;
            }
            /// <summary>
            /// 章节名称
            /// </summary>
            public string Name { get { return name; } }
            /// <summary>
            /// 入口副本ID
            /// </summary>
            public int EnterID { get { return enterID; } }
            /// <summary>
            /// 所需职业
            /// </summary>
            public 职业类型 NeedJob { get { return job; } }
            /// <summary>
            /// 排序筛选副本类型
            /// </summary>
            public Assets.Script.Text.副本类型 InsType { get { return type; } }
            /// <summary>
            /// 解锁所需通关的副本ID，为空表示无
            /// </summary>
            public int[] NeedInsIDs { get { return unlockInsIDs; } }
            /// <summary>
            /// 解锁需要完成的任务ID，为空表示无
            /// </summary>
            public int[] NeedTaskIDs { get { return unlockTaskIDs; } }
            /// <summary>
            /// 解锁所需等级，为0表示无
            /// </summary>
            public byte UnlockLv { get { return unlockLV; } }
            /// <summary>
            /// 章节副本列表，并且决定了自动进入的顺序
            /// </summary>
            public int[] ClipList { get { return cliplist; } }
            /// <summary>
            /// 章节界面显示的图片
            /// </summary>
            public string Image { get { return image; } }
        }
    }
}
