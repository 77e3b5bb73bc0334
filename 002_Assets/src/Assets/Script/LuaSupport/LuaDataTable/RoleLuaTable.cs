/*
 * Reads the role table, whose rows are keyed by job and level and hold model, movement, experience
 * and box-size settings for that level. KeyDesc.Init and ValDesc.Init fill keys and values column
 * by column. OnDataLoaded builds a per-job list of the levels that grant advance points, and
 * GetAdvUnLockLvs and GetAdvLockNextLv answer from that list. Lookups go through one shared
 * KeyDesc, so a key returned by GenKey is only valid until the next GenKey call.
 */
using System;
using System.IO.Compression;
using System.Collections.Generic;
using UnityEngine;
using UniLua;
using ISoldier = UnityEngine.Object;
using ICSharpCode.SharpZipLib.Zip;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Tools;
namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class RoleLuaTable : LuaTableReader<RoleLuaTable, RoleLuaTable.KeyDesc, RoleLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.Role;

        /// <summary>
        /// Maps job id to (level, advance points) pairs, in the order rows reach OnDataLoaded. Only
        /// rows with a positive GivedAdvPT are recorded.
        /// </summary>
        private Dictionary<byte, List<TwoData<byte, byte>>> mSkillAdvPTList = new Dictionary<byte, List<TwoData<byte, byte>>>();
        public RoleLuaTable()
        {
        }

        public static RoleLuaTable Inst
        {
            get
            {
                return LuaDataTableProxy.Inst[LuaTableType.Role] as RoleLuaTable;
            }
        }

        /// <summary>
        /// Rows that grant no points return early, so a job with none gets no entry and
        /// GetAdvUnLockLvs returns null for it. The sbyte level is stored cast to byte.
        /// </summary>
        protected override void OnDataLoaded(KeyDesc k, ValDesc d)
        {
            if (d.GivedAdvPT <= 0)
                return;

            if (!mSkillAdvPTList.ContainsKey(k.jobID))
                mSkillAdvPTList.Add(k.jobID, new List<TwoData<byte, byte>> { new TwoData<byte, byte>((byte)k.level, d.GivedAdvPT) });
            else
                mSkillAdvPTList[k.jobID].Add(new TwoData<byte, byte>((byte)k.level, d.GivedAdvPT));
        }

        public ValDesc this[int job, int level]
        {
            get
            {
                // GenKey rewrites the shared static key, so the key is used for the lookup at
                // once, before any other GenKey call can change it.
                var k = KeyDesc.GenKey(job, level);
                // Returns null rather than throwing when no row exists for this job and level.
                if (!mTableDatas.ContainsKey(k))
                    return null;
                var ret = mTableDatas[k];
                return ret;
            }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so changes made by the caller alter the
        /// table's data. Returns null when the job has no advance-point rows.
        /// </summary>
        public List<TwoData<byte, byte>> GetAdvUnLockLvs(职业类型 j)
        {
            if (mSkillAdvPTList.ContainsKey((byte)j))
                return mSkillAdvPTList[(byte)j];
            return null;
        }

        /// <summary>
        /// Returns the first recorded level above lv, or 999 when the job has no entry or every
        /// recorded level is at or below lv. Example: with levels 5, 10, 20 and lv 10, the loop
        /// skips 5 and 10 and returns 20. The result is the smallest such level only if rows were
        /// loaded in ascending level order.
        /// </summary>
        public int GetAdvLockNextLv(职业类型 j, int lv)
        {
            if (!mSkillAdvPTList.ContainsKey((byte)j))
                return 999;

            var advLvs = mSkillAdvPTList[(byte)j];
            for (int i = 0; i < advLvs.Count; i++)
            {
                var temp = advLvs[i];
                if (temp.First <= lv) continue;
                return temp.First;
            }
            return 999;
        }

        /// <summary>
        /// Maps three jobs to a fixed image name; any other job yields an empty string.
        /// </summary>
        public static string GetJobImage(职业类型 j)
        {
             switch (j)
             {
                 case 职业类型.孙悟空: return "孙悟空头像";
                 case 职业类型.猪八戒: return "猪八戒头像";
                 case 职业类型.嫦娥: return "嫦娥头像";
             }
             return string.Empty;
        }

        public class KeyDesc : LuaTableKeyValue
        {
            internal byte jobID = 0;
            internal sbyte level = 0;
            public KeyDesc()
            {
            }

            /// <summary>
            /// Example: job 3, level 12 gives hash 3*100 + 12 = 312.
            /// </summary>
            void	 GenHashCode()
            {
                mHashCode = jobID*100 + level;
            }
            /// <summary>
            /// One instance is reused by every GenKey call, so no key is allocated per lookup.
            /// </summary>
            static KeyDesc CackeKey = new KeyDesc();
            internal static KeyDesc GenKey(int jobID, int level)
            {
                CackeKey.jobID = (byte)jobID;
                CackeKey.level = (sbyte)level;
                CackeKey.GenHashCode();
                return CackeKey;
            }
            public override int Count
            {
                get { return 2; }
            }

            /// <summary>
            /// Columns 0 and 1 are job id and level. The hash is computed only after both reads
            /// succeed, and returning false rejects the row.
            /// </summary>
            public override bool Init(UniLua.StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber(ps[0].V, out jobID))
                    return false;
                if (!LuaDataReadHelper.ReadNumber(ps[1].V, out level))
                    return false;
                GenHashCode();
                return true;
            }
        }
        public class ValDesc : LuaTableKeyValue
        {
            internal int modelID;
            internal int animGroupID;
            string name = string.Empty;
            short offlineExp;
            bool isMan;
            byte givedAdvPT;     //升级时给予的升级点数
            internal float moveSpeed;
            internal long nextLvlNeedExp;
            internal float jumpHeight;
            float attackBoxWidth;
            float attackBoxHeight;
            float moveBoxWidth;
            float moveBoxHeight;
            internal float gravity;

            public ValDesc()
            {
            }

            public override int Count
            {
                get { return 14; }
            }

            /// <summary>
            /// Reads the 14 columns in fixed order, advancing index once per column, so reordering
            /// any read here shifts every later field. Any failed numeric read returns false, but
            /// the name column is read without a check. Column 4 is read as an int, and only the
            /// value 1 counts as male. Speed, jump height, both box sizes and gravity go through
            /// ReadPixel2U3DNumber instead of ReadNumber.
            /// </summary>
            public override bool Init(UniLua.StkId[] ps)
            {
                int index = 0, b = 0;
                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out modelID))
                    return false;
                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out animGroupID))
                    return false;

                name = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out offlineExp))
                    return false;

                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out b))
                    return false;
                isMan = (b == 1);

                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out givedAdvPT))
                    return false;

                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[index++].V, out moveSpeed))
                    return false;
                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out nextLvlNeedExp))
                    return false;
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[index++].V, out jumpHeight))
                    return false;

                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[index++].V, out attackBoxWidth))
                    return false;
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[index++].V, out attackBoxHeight))
                    return false;

                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[index++].V, out moveBoxWidth))
                    return false;
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[index++].V, out moveBoxHeight))
                    return false;

                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[index++].V, out gravity))
                    return false;

                return true;
            }

            public int ModelID { get { return modelID; } }
            public int AnimGroupID { get { return animGroupID; } }
            public string Name { get { return name; } }
            public short OfflineExp { get { return offlineExp; } }

            public bool IsMan { get { return isMan; } }
            public float MoveSpeed { get { return moveSpeed; } }
            public long LvlUpNeedExp { get { return nextLvlNeedExp; } }
            public float JumpHeight { get { return jumpHeight; } }
            /// <summary>
            /// A new Vector2 is built from the stored width and height on each access.
            /// </summary>
            public Vector2 AttackBoxSize { get { return new Vector2(attackBoxWidth, attackBoxHeight); } }
            public Vector2 MoveBoxSize { get { return new Vector2(moveBoxWidth,  moveBoxHeight);} }
            public float Gravity { get{ return gravity;} }
            public byte GivedAdvPT { get { return givedAdvPT; } }
        }
    }
}
