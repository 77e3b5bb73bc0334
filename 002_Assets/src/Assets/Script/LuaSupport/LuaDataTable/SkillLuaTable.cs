/*
 * Holds the skill table read from Lua rows: each key is an integer skill ID (KeyDesc) and each
 * value is a 31-column record (ValDesc) parsed in a fixed column order, with hide-weapon IDs
 * pulled out of the row's action strings. OnDataLoaded receives each parsed pair, stamps the ID
 * onto the value, files 主动 skills by job and slot and 被动 skills by job, and records which skill
 * advances into which. OnTableReadOvered then sorts every grouped list with SkillIDComparer, so
 * the positional indexers read from that sorted order. Lookups by job fall back to the 无职业 group
 * when the job has no match.
 */
using System.Collections.Generic;
using Assets.Script.Shared;
using Assets.Script.Tools;
using UniLua;
using UnityEngine;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class SkillLuaTable : LuaTableReader<SkillLuaTable, SkillLuaTable.KeyDesc, SkillLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.Skill;

        public class KeyDesc : LuaTableKeyValue
        {
            /// <summary>
            /// Stays -1 until Init reads column 0; GenHashCode makes the hash code the ID itself.
            /// </summary>
            internal int id = -1;

            /// <summary>
            /// Single key shared by every GenKey call, so a lookup allocates no new key.
            /// </summary>
            private static KeyDesc CackeKey = new KeyDesc();

            public override int Count { get { return 1; } }

            public override bool Init(StkId[] ps)
            {
                // A non-numeric first column rejects the key.
                if (!LuaDataReadHelper.ReadNumber(ps[0].V, out id))
                    return false;
                GenHashCode();
                return true;
            }

            private void GenHashCode()
            {
                mHashCode = id;
            }

            /// <summary>
            /// Overwrites the shared CackeKey and returns it, so the result is only valid until the
            /// next GenKey call and must be used for the lookup at once, not kept.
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
            private string name = string.Empty;
            private string desc = string.Empty;
            /// <summary>
            /// job and type keep their max defaults unless Init reads them; OnDataLoaded only
            /// groups jobs below max.
            /// </summary>
            private 职业类型 job = 职业类型.max;
            private int animID = -1;
            private 技能类型 type = 技能类型.max;

            /// <summary>
            /// mode 0 makes IsTimeOverMode true; moveAble, skyMoveAble and airSmooth count as true
            /// only when exactly 1.
            /// </summary>
            private byte mode;
            private float time;
            private byte moveAble;
            private byte skyMoveAble;
            private byte airSmooth;

            private float flyEndSpeed;
            private float upGravity;
            private float downGravity;

            private float smoothStartTime;
            private float smoothTime;
            private float smoothDist;
            private float smoothHeight;

            /// <summary>
            /// Not a column: stays true unless a caller clears it through CanTurnFaceDir, as the
            /// table's skill-ID indexer does for two IDs.
            /// </summary>
            private bool canTurnFaceDir = true;

            private string beAttackEffect = string.Empty;
            private byte clobberCanBreak;

            private int cdtime;
            private byte slot;
            private int needLvl;

            private int advNextSkillID;

            /// <summary>
            /// Not a column: OnDataLoaded copies the key's ID here.
            /// </summary>
            private int id = -1;

            private int lvupLimit;
            private string image;

			private int[] lvlUpNeedExp;
			private int[] lvlUpNeedCoin;

            /// <summary>
            /// Built in Init from addHideWeapon calls found in the action columns rather than read
            /// from a column of its own.
            /// </summary>
            private int[] hideWeaponIDs;

            private int[] beAttackSound;

            private byte showName;

            /// <summary>
            /// Matches the 31 entries Init reads from ps in order, so adding or moving a column
            /// means changing both.
            /// </summary>
            public override int Count { get { return 31; } }

            public override bool Init(StkId[] ps)
            {
                // idx advances once per read, so the order of the reads below is the row's column
                // order; a failed numeric read returns false at once and leaves the later fields
                // untouched.
                int idx = 0;
                name = LuaDataReadHelper.ReadUtf8String(ps[idx++].V);
                desc = LuaDataReadHelper.ReadUtf8String(ps[idx++].V);
                // jobValue is reused below as the scratch int for the skill type.
                int jobValue = 0;
                if (!LuaDataReadHelper.ReadNumber(ps[idx++].V, out jobValue))
                    return false;
                job = (职业类型)jobValue;

                if (!LuaDataReadHelper.ReadNumber(ps[idx++].V, out animID))
                    return false;

                if (!LuaDataReadHelper.ReadNumber(ps[idx++].V, out jobValue))
                    return false;
                type = (技能类型)jobValue;

                if (!LuaDataReadHelper.ReadNumber(ps[idx++].V, out mode))
                    return false;

                if (!LuaDataReadHelper.ReadNumber2Float_MS(ps[idx++].V, out time))
                    return false;

                if (!LuaDataReadHelper.ReadNumber(ps[idx++].V, out moveAble))
                    return false;
                if (!LuaDataReadHelper.ReadNumber(ps[idx++].V, out skyMoveAble))
                    return false;
                if (!LuaDataReadHelper.ReadNumber(ps[idx++].V, out airSmooth))
                    return false;

                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[idx++].V, out flyEndSpeed))
                    return false;
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[idx++].V, out upGravity))
                    return false;
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[idx++].V, out downGravity))
                    return false;

                if (!LuaDataReadHelper.ReadNumber2Float_MS(ps[idx++].V, out smoothStartTime))
                    return false;
                if (!LuaDataReadHelper.ReadNumber2Float_MS(ps[idx++].V, out smoothTime))
                    return false;
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[idx++].V, out smoothDist))
                    return false;
                if (!LuaDataReadHelper.ReadPixel2U3DNumber(ps[idx++].V, out smoothHeight))
                    return false;

                if (!LuaDataReadHelper.ReadNumber(ps[idx++].V, out clobberCanBreak))
                    return false;

                if (!LuaDataReadHelper.ReadNumber(ps[idx++].V, out cdtime))
                    return false;

                if (!LuaDataReadHelper.ReadNumber(ps[idx++].V, out slot))
                    return false;

                if (!LuaDataReadHelper.ReadNumber(ps[idx++].V, out needLvl))
                    return false;

                if (!LuaDataReadHelper.ReadNumber(ps[idx++].V, out advNextSkillID))
                    return false;

                if (!LuaDataReadHelper.ReadNumber(ps[idx++].V, out lvupLimit))
                    return false;

                image = LuaDataReadHelper.ReadUtf8String(ps[idx++].V);

                // These per-level arrays are what this[int lv] and CanLevelUp index.
                lvlUpNeedExp = LuaDataReadHelper.ReadNumberArray<int>(ps[idx++].V, out lvlUpNeedExp);
                lvlUpNeedCoin = LuaDataReadHelper.ReadNumberArray<int>(ps[idx++].V, out lvlUpNeedCoin);

                // The action strings are only scanned here for addHideWeapon and are not kept on
                // the value.
                string[] beginAction = LuaDataReadHelper.ReadStringArray(ps[idx++].V);
                string[] endAction = LuaDataReadHelper.ReadStringArray(ps[idx++].V);
                List<int> wIDs = new List<int>();
                for (int i = 0; i < beginAction.Length; i++)
                {
                    if (beginAction[i].Contains("addHideWeapon"))
                    {
                        // Keeps the text between the first "(" and the next comma, e.g.
                        // addHideWeapon(12,1) yields 12; a non-integer there rejects the whole
                        // row.
                        string id = beginAction[i].Substring(beginAction[i].IndexOf("(") + 1);
                        id = id.Substring(0, id.IndexOf(","));
                        int wid = -1;
                        if (!int.TryParse(id, out wid))
                        {
                            return false;
                        }

                        wIDs.Add(wid);
                    }
                }

                // End actions are scanned only when no begin action hid a weapon, so a row with
                // calls in both keeps just the begin-action IDs.
                if (wIDs.Count == 0)
                {
                    for (int i = 0; i < endAction.Length; i++)
                    {
                        if (endAction[i].Contains("addHideWeapon"))
                        {
                            string id = endAction[i].Substring(endAction[i].IndexOf("(") + 1);
                            id = id.Substring(0, id.IndexOf(","));
                            int wid = -1;
                            if (!int.TryParse(id, out wid))
                            {
                                return false;
                            }
                            wIDs.Add(wid);
                        }
                    }
                }
                // With no call found this is an empty array, which IsHideWeapon reports as false.
                hideWeaponIDs = wIDs.ToArray();

                beAttackEffect = LuaDataReadHelper.ReadUtf8String(ps[idx++].V);

                if (!LuaDataReadHelper.ReadNumber(ps[idx++].V, out showName))
                    return false;

                // Only a null result fails here; the array itself reaches beAttackSound through
                // the out parameter.
                if (LuaDataReadHelper.ReadNumberArray<int>(ps[idx++].V, out beAttackSound) == null)
                    return false;

                return true;
            }

            public int ID { get { return id; } set { id = value; } }
            public string Name { get { return name; } }
            public string Desc { get { return desc; } }
            public 职业类型 Job { get { return job; } }
            public 技能类型 Type { get { return type; } }
            /// <summary>
            /// slot is stored as a byte and cast to 技能槽位 on each read.
            /// </summary>
            public 技能槽位 Slot { get { return (技能槽位)slot; } }

            public float Time { get { return time; } }
            public bool IsTimeOverMode { get { return mode == 0; } }

            public int AnimID { get { return animID; } }

            public float UpGravity { get { return upGravity; } }
            public float DownGravity { get { return downGravity; } }

            /// <summary>
            /// Distance over time, e.g. smoothDist 2 and smoothTime 0.5 give 4; either being 0
            /// returns 0 instead of dividing.
            /// </summary>
            public float SmoothSpeed { get { if (smoothTime == 0 || smoothDist == 0) return 0.0f; return smoothDist / smoothTime; } }
            public float SmoothDist { get { return smoothDist; } }
            public float SmoothStartTime { get { return smoothStartTime; } }
            public float SmoothHeight { get { return smoothHeight; } }
            public float SmoothTime { get { return smoothTime; } }
            /// <summary>
            /// Speeds at or below 0.001 count as no smooth movement.
            /// </summary>
            public bool HasSmooth { get { return SmoothSpeed > 0.001f; } }
            public bool AirHasSmooth { get { return airSmooth == 1; } }

            public float EndedSpeed { get { return flyEndSpeed; } }

            public bool CanMove { get { return moveAble == 1; } }

            public bool CanSkyMove { get { return skyMoveAble == 1; } }

            public string BeAttackEffect { get { return beAttackEffect; } }

            public int[] BeAttackSound
            {
                get { return beAttackSound; }
            }

            public bool IsHideWeapon
            {
                get { if (hideWeaponIDs != null) { return hideWeaponIDs.Length > 0; } return false; }
            }

            public int[] HideWeaponIDs
            {
                get
                {
                    return hideWeaponIDs;
                }
            }

        /// <summary>
        /// The only flag with a setter; a change here alters the stored value seen by every later
        /// reader.
        /// </summary>
        public bool CanTurnFaceDir { get { return canTurnFaceDir; } set { canTurnFaceDir = value; } }

            public bool CanBreakClobber { get { return clobberCanBreak == 1; } }

            public int UnLockLv { get { return needLvl; } }

            public int AdvNextSkillID { get { return advNextSkillID; } }

			/// <summary>
			/// Requires more than one exp entry.
			/// </summary>
			public bool CanLevelUp { get { return lvlUpNeedExp.Length > 1; } }
            public int CD
            {
                get
                {
                    return cdtime;
                }
            }

            public int LVUPLimit { get { return lvupLimit; } }

            public string Image { get { return image; } }

			/// <summary>
			/// Returns (exp, coin) for level index lv; null when lv is outside the exp array, while
			/// a shorter coin array just leaves coin at 0, e.g. with 3 exp and 2 coin entries lv 2
			/// gives (exp[2], 0) and lv 3 gives null.
			/// </summary>
			public TwoData<int, int> this[int lv]
			{
				get
				{ 
                    int exp = 0;
                    int coin = 0;
				    if (lv >= 0 && lv < lvlUpNeedExp.Length)
				    {
				        exp = lvlUpNeedExp[lv];
				    }
				    else
				    {
				        return null;
				    }

                    if (lv >= 0 && lv < lvlUpNeedCoin.Length)
                    {
                        coin = lvlUpNeedCoin[lv];
                    }

                    return new TwoData<int, int>(exp, coin);
				}
			}

            public bool ReleaseShowName
            {
                get { return showName == 1; }
            }
        }

        public SkillLuaTable()
        {
        }

        /// <summary>
        /// as yields null if the proxy entry is not a SkillLuaTable.
        /// </summary>
        public static SkillLuaTable Inst { get { return LuaDataTableProxy.Inst[LuaTableType.Skill] as SkillLuaTable; } }

        /// <summary>
        /// Active skills grouped by job (as sbyte), then slot (as byte); OnTableReadOvered sorts
        /// each inner list.
        /// </summary>
        private Dictionary<sbyte, Dictionary<byte, List<ValDesc>>> mPlayerMetaActiveSkillList = new Dictionary<sbyte, Dictionary<byte, List<ValDesc>>>();
        /// <summary>
        /// Passive skills grouped by job only.
        /// </summary>
        private Dictionary<sbyte, List<ValDesc>> mPlayerMetaPassivSkilleList = new Dictionary<sbyte, List<ValDesc>>();

        /// <summary>
        /// Maps an AdvNextSkillID to the ID of the skill that names it, so GetAdvPreSkillData can
        /// step back one advancement.
        /// </summary>
        private Dictionary<int, int> mSkillAdvPreSkillList = new Dictionary<int, int>();

        protected override void OnDataLoaded(KeyDesc k, ValDesc d)
        {
            // Logs when a timed skill ends before its smooth move does, e.g. Time 0.5 against
            // SmoothStartTime 0.2 plus SmoothTime 0.4 = 0.6 logs; Time 0 skips the check.
            if (d.Time > 0.0001f && d.Time < d.SmoothStartTime + d.SmoothTime)
            {
                Debug.LogError("技能[" + k.id + ":" + d.Name + "]的持续时间比前穿时间短，会导致玩家使用技能无法到达预期的位置！");
            }

            // Set before grouping so the grouped values and the advancement map carry the key's
            // ID.
            d.ID = k.id;
            sbyte jobID = (sbyte)d.Job;
            byte slotID = (byte)d.Slot;
            // Only jobs from 无职业 up to but not including max are grouped; others stay reachable
            // only through the skill-ID indexer.
            if (jobID >= (sbyte)职业类型.无职业 && jobID < (sbyte)职业类型.max)
            {
                // Skills whose type is neither 主动 nor 被动 are not grouped.
                if (d.Type == 技能类型.主动)
                {
                    if (!mPlayerMetaActiveSkillList.ContainsKey(jobID))
                    {
                        Dictionary<byte, List<ValDesc>> list = new Dictionary<byte, List<ValDesc>>();
                        list.Add(slotID, new List<ValDesc>() { d });

                        mPlayerMetaActiveSkillList.Add(jobID, list);
                    }
                    else
                    {
                        Dictionary<byte, List<ValDesc>> list = mPlayerMetaActiveSkillList[jobID];
                        if (!list.ContainsKey(slotID))
                        {
                            list.Add(slotID, new List<ValDesc>() { d });
                        }
                        else
                        {
                            list[slotID].Add(d);
                        }
                    }
                }
                else if (d.Type == 技能类型.被动)
                {
                    if (!mPlayerMetaPassivSkilleList.ContainsKey(jobID))
                    {
                        mPlayerMetaPassivSkilleList.Add(jobID, new List<ValDesc>() { d });
                    }
                    else
                    {
                        mPlayerMetaPassivSkilleList[jobID].Add(d);
                    }
                }
            }

            // Dictionary.Add throws on a repeated key, so at most one skill may name a given
            // AdvNextSkillID.
            if (d.AdvNextSkillID > 0)
            {
                mSkillAdvPreSkillList.Add(d.AdvNextSkillID, d.ID);
            }
        }

        /// <summary>
        /// Sorting each active and passive list with SkillIDComparer fixes the order that the index
        /// i in the positional indexers refers to.
        /// </summary>
        protected override void OnTableReadOvered()
        {
            //排序
            foreach (Dictionary<byte, List<ValDesc>> each in mPlayerMetaActiveSkillList.Values)
            {
                foreach (List<ValDesc> s in each.Values)
                {
                    SkillIDComparer c = new SkillIDComparer();
                    s.Sort(c);
                }
            }

            foreach (List<ValDesc> each in mPlayerMetaPassivSkilleList.Values)
            {
                SkillIDComparer c = new SkillIDComparer();
                each.Sort(c);
            }
        }

        /// <summary>
        /// ‘如果SKillID为10070或者是10071的话，会强制改变某些属性’
        /// </summary>
        public ValDesc this[int skillID]
        {
            get
            {
                // Looks up through the shared key; the value returned is the stored instance
                // itself.
                KeyDesc k = KeyDesc.GenKey(skillID);
                if (!mTableDatas.ContainsKey(k))
                    return null;
                ValDesc d = mTableDatas[k];
                // Clearing the flag alters the stored value, so it holds for every later reader of
                // these two skills, including GetAdvPreSkillData.
                if (skillID == 10070 || skillID == 10071)
                {
                    d.CanTurnFaceDir = false;
                }
                return d;
            }
        }

        /// <summary>
        /// Returns the i-th sorted active skill of job j in slot s; if the job, its slot or index i
        /// is missing it retries the same slot and index in the 无职业 group, e.g. i 3 on a slot with
        /// 2 skills falls through, and null when neither has it.
        /// </summary>
        public ValDesc this[职业类型 j, 技能槽位 s, int i]
        {
            get
            {
                if (mPlayerMetaActiveSkillList.ContainsKey((sbyte)j))
                {
                    Dictionary<byte, List<ValDesc>> l = mPlayerMetaActiveSkillList[(sbyte)j];
                    if (l.ContainsKey((byte)s))
                    {
                        List<ValDesc> m = l[(byte)s];
                        if (i >= 0 && i < m.Count)
                        {
                            return m[i];
                        }
                    }
                }
                if (mPlayerMetaActiveSkillList.ContainsKey((sbyte)职业类型.无职业))
                {
                    Dictionary<byte, List<ValDesc>> l = mPlayerMetaActiveSkillList[(sbyte)职业类型.无职业];
                    if (l.ContainsKey((byte)s))
                    {
                        List<ValDesc> m = l[(byte)s];
                        if (i >= 0 && i < m.Count)
                        {
                            return m[i];
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, with the same 无职业 fallback when the job or
        /// slot is absent.
        /// </summary>
        public List<ValDesc> this[职业类型 j, 技能槽位 s]
        {
            get
            {
                if (mPlayerMetaActiveSkillList.ContainsKey((sbyte)j))
                {
                    Dictionary<byte, List<ValDesc>> l = mPlayerMetaActiveSkillList[(sbyte)j];
                    if (l.ContainsKey((byte)s))
                    {
                        return l[(byte)s];
                    }
                }
                if (mPlayerMetaActiveSkillList.ContainsKey((sbyte)职业类型.无职业))
                {
                    Dictionary<byte, List<ValDesc>> l = mPlayerMetaActiveSkillList[(sbyte)职业类型.无职业];
                    if (l.ContainsKey((byte)s))
                    {
                        return l[(byte)s];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Passive counterpart: the i-th sorted passive skill of job j, else of 无职业, else null.
        /// </summary>
        public ValDesc this[职业类型 j, int i]
        {
            get
            {
                if (mPlayerMetaPassivSkilleList.ContainsKey((sbyte)j))
                {
                    List<ValDesc> l = mPlayerMetaPassivSkilleList[(sbyte)j];
                    if (i >= 0 && i < l.Count)
                    {
                        return l[i];
                    }
                }

                if (mPlayerMetaPassivSkilleList.ContainsKey((sbyte)职业类型.无职业))
                {
                    List<ValDesc> l = mPlayerMetaPassivSkilleList[(sbyte)职业类型.无职业];
                    if (i >= 0 && i < l.Count)
                    {
                        return l[i];
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the job's stored passive list, or the 无职业 list when the job has none.
        /// </summary>
        public List<ValDesc> this[职业类型 j]
        {
            get
            {
                if (mPlayerMetaPassivSkilleList.ContainsKey((sbyte)j))
                {
                    return mPlayerMetaPassivSkilleList[(sbyte)j];
                }

                if (mPlayerMetaPassivSkilleList.ContainsKey((sbyte)职业类型.无职业))
                {
                    return mPlayerMetaPassivSkilleList[(sbyte)职业类型.无职业];
                }

                return null;
            }
        }

        /// <summary>
        /// Takes the ID of an advanced skill and returns the skill that advances into it through
        /// the skill-ID indexer; null when no skill names id.
        /// </summary>
        public ValDesc GetAdvPreSkillData(int id)
        {
            if (!mSkillAdvPreSkillList.ContainsKey(id))
            {
                return null;
            }
            else
            {
                int preSkillID = mSkillAdvPreSkillList[id];

                return this[preSkillID];
            }
        }

        /// <summary>
        /// Indexes the SKILL_RANKUP_COST pairs by how many IDs AlreadyAvdSkills holds, e.g. with 3
        /// pairs and 1 ID it returns pair 1; with 3 or more IDs, or no such const, it returns (0,
        /// 0).
        /// </summary>
        public static TwoData<int, int> AdvNeedExpCoin
        {
            get
            {
                TwoData<int, int>[] expCoinArray = null;
                if (!ConstLuaTable.Inst.ArrayValue2s(ConstName.SKILL_RANKUP_COST, out expCoinArray))
                {
                    return new TwoData<int, int>(0, 0);
                }

                var ids = SharedPlayerSkillList.Inst.AlreadyAvdSkills;
                int n = ids.Count;
                if (n >= expCoinArray.Length)
                {
                    return new TwoData<int, int>(0, 0);
                }

                return expCoinArray[n];
            }
        }
    }
}
