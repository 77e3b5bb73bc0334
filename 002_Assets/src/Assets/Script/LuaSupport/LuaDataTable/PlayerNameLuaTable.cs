/*
 * Builds random player names from fragment lists loaded out of a Lua data table. Each row passed
 * to ValDesc.Init can supply up to nine fragments, one per column, and every non-empty fragment is
 * appended to the matching list on the owning table. RandomName picks a name pattern by weighted
 * chance. It then chooses which prefix, middle and suffix lists that pattern uses and joins one
 * random entry from each. KeyDesc keys rows by an integer id, but the generator never reads keys,
 * only the lists that the rows filled.
 */
using System.Collections.Generic;
using UniLua;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    /// <summary>
    /// Rows are read through the LuaTableReader base with a KeyDesc and a ValDesc per row; ValDesc
    /// pushes its fragments into the lists below instead of holding them itself.
    /// </summary>
    public class PlayerNameLuaTable : LuaTableReader<PlayerNameLuaTable, PlayerNameLuaTable.KeyDesc, PlayerNameLuaTable.ValDesc>
    {
        /// <summary>
        /// Table kind under which the proxy stores this reader; Inst looks up the same value.
        /// </summary>
        public const LuaTableType TableType = LuaTableType.PlayerName;

        /// <summary>
        /// Fragment pools, one per value column. They only grow and duplicates are kept, so a
        /// fragment listed in several rows is drawn more often.
        /// </summary>
        internal readonly List<string> mPreName1List = new List<string>();
        internal readonly List<string> mPreName2List = new List<string>();
        internal readonly List<string> mPreName3List = new List<string>();
        internal readonly List<string> mMidName1List = new List<string>();
        internal readonly List<string> mMidName2List = new List<string>();
        internal readonly List<string> mAftName1List = new List<string>();
        internal readonly List<string> mAftName2List = new List<string>();
        internal readonly List<string> mAftName3List = new List<string>();
        internal readonly List<string> mAftName4List = new List<string>();

        /// <summary>
        /// The 'as' cast yields null if the proxy holds something other than a PlayerNameLuaTable
        /// under PlayerName.
        /// </summary>
        public static PlayerNameLuaTable Inst
        {
            get { return LuaDataTableProxy.Inst[LuaTableType.PlayerName] as PlayerNameLuaTable; }
        }

        /// <summary>
        /// Each read rolls a new name; nothing is cached between reads.
        /// </summary>
        public string RandomName
        {
            get
            {
                // ln sets the roll range: the integer Random.Range excludes its upper bound, so
                // ran ends up in 1..175.
                int ln = 175;
                string ret = string.Empty;

                int ran = UnityEngine.Random.Range(0, ln) + 1;
                int cls = 0;
                // Pattern weights out of 175: 1..49 gives pattern 1 (49 rolls), 50..99 pattern 2
                // (50), 100..149 pattern 3 (50), 150..154 pattern 4 (5), 155..164 pattern 5 (10)
                // and 165..175 pattern 6 (11). For example, ran = 120 selects pattern 3.
                if (ran < 50)
                    cls = 1;
                else if (ran >= 50 && ran < 100)
                    cls = 2;
                else if (ran >= 100 && ran < 150)
                    cls = 3;
                else if (ran >= 150 && ran < 155)
                    cls = 4;
                else if (ran >= 155 && ran < 165)
                    cls = 5;
                else if (ran >= 165)
                    cls = 6;

                // A list left null is skipped when the name is assembled.
                List<string> pList = null;
                List<string> mList = null;
                List<string> aList = null;
                switch (cls)
                {
                    case 1:
                        pList = mPreName1List;
                        mList = mMidName2List;
                        // Range(0, 4) + 1 yields 1..4, one value per suffix list, each equally
                        // likely.
                        ran = UnityEngine.Random.Range(0, 4) + 1;
                        while (ran > 4)
                        {
                            ran = UnityEngine.Random.Range(1, 4);
                        }
                        switch (ran)
                        {
                            case 1:
                                aList = mAftName1List;
                                break;
                            case 2:
                                aList = mAftName2List;
                                break;
                            case 3:
                                aList = mAftName3List;
                                break;
                            case 4:
                                aList = mAftName4List;
                                break;
                        }
                        break;
                    case 2:
                        pList = mPreName2List;
                        mList = mMidName1List;
                        // Yields 1..3, so pattern 2 draws its suffix from the first three suffix
                        // lists only.
                        ran = UnityEngine.Random.Range(0, 3) + 1;
                        while (ran > 3)
                        {
                            ran = UnityEngine.Random.Range(1, 3);
                        }
                        switch (ran)
                        {
                            case 1:
                                aList = mAftName1List;
                                break;
                            case 2:
                                aList = mAftName2List;
                                break;
                            case 3:
                                aList = mAftName3List;
                                break;
                        }
                        break;
                    // Pattern 3 is fixed: third prefix list, first middle list, second suffix
                    // list.
                    case 3:
                        pList = mPreName3List;
                        mList = mMidName1List;
                        aList = mAftName2List;
                        break;
                    // Patterns 4, 5 and 6 leave prefix and middle null and use suffix lists 2, 3
                    // and 4 respectively, so they produce a suffix-only name.
                    case 4:
                        aList = mAftName2List;
                        break;
                    case 5:
                        aList = mAftName3List;
                        break;
                    case 6:
                        aList = mAftName4List;
                        break;
                }

                // Fragments are appended in prefix, middle, suffix order, and an empty list
                // contributes nothing. Range(0, Count) gives an index from 0 to Count - 1.
                if (pList != null && pList.Count > 0)
                {
                    ran = UnityEngine.Random.Range(0, pList.Count);
                    while (ran >= pList.Count)
                    {
                        ran = UnityEngine.Random.Range(0, pList.Count - 1);
                    }
                    ret += pList[ran];
                }
                if (mList != null && mList.Count > 0)
                {
                    ran = UnityEngine.Random.Range(0, mList.Count);
                    while (ran >= mList.Count)
                    {
                        ran = UnityEngine.Random.Range(0, mList.Count - 1);
                    }
                    ret += mList[ran];
                }
                if (aList != null && aList.Count > 0)
                {
                    ran = UnityEngine.Random.Range(0, aList.Count);
                    while (ran >= aList.Count)
                    {
                        ran = UnityEngine.Random.Range(0, aList.Count - 1);
                    }
                    ret += aList[ran];
                }
                // If every chosen list was empty, the getter calls itself for a fresh roll, so
                // only a non-empty name is returned. The while acts as an if because its body
                // returns.
                while (string.IsNullOrEmpty(ret))
                {
                    return RandomName;
                }
                return ret;
            }
        }


        /// <summary>
        /// Row key: one integer id column, which also serves directly as the hash code.
        /// </summary>
        public class KeyDesc : LuaTableKeyValue
        {
            internal int id = -1;
            /// <summary>
            /// Single shared instance that GenKey overwrites and returns. Every call hands back the
            /// same object, so a result must be used before the next call.
            /// </summary>
            static KeyDesc CackeKey = new KeyDesc();
            public override int Count { get { return 1; } }

            /// <summary>
            /// Fails when column 0 cannot be read as an int; on success the hash is set from the
            /// id.
            /// </summary>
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

            /// <summary>
            /// Refills the shared key with id and refreshes its hash, giving a lookup key without
            /// allocating.
            /// </summary>
            internal static KeyDesc GenKey(int id, int animGroupID)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }
        }

        public class ValDesc : LuaTableKeyValue
        {
            /// <summary>
            /// Nine string columns in a fixed order: three prefix, two middle, four suffix.
            /// </summary>
            public override int Count { get { return 9; } }

            public override bool Init(StkId[] ps)
            {
                int index = 0;
                string pre1 = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                string pre2 = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                string pre3 = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                string mid1 = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                string mid2 = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                string aft1 = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                string aft2 = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                string aft3 = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                string aft4 = LuaDataReadHelper.ReadUtf8String(ps[index++].V);


                // Fragments go to the owning table's lists, so Init fails if Holder is not a
                // PlayerNameLuaTable.
                PlayerNameLuaTable holder = Holder as PlayerNameLuaTable;
                if (holder == null)
                {
                    return false;
                }


                // Each column is optional. A null or empty cell adds nothing, so the lists can
                // differ in length and a row may feed any subset of them.
                if (!string.IsNullOrEmpty(pre1))
                {
                    holder.mPreName1List.Add(pre1);
                }

                if (!string.IsNullOrEmpty(pre2))
                {
                    holder.mPreName2List.Add(pre2);
                }

                if (!string.IsNullOrEmpty(pre3))
                {
                    holder.mPreName3List.Add(pre3);
                }

                if (!string.IsNullOrEmpty(mid1))
                {
                    holder.mMidName1List.Add(mid1);
                }

                if (!string.IsNullOrEmpty(mid2))
                {
                    holder.mMidName2List.Add(mid2);
                }
                if (!string.IsNullOrEmpty(aft1))
                {
                    holder.mAftName1List.Add(aft1);
                }

                if (!string.IsNullOrEmpty(aft2))
                {
                    holder.mAftName2List.Add(aft2);
                }

                if (!string.IsNullOrEmpty(aft3))
                {
                    holder.mAftName3List.Add(aft3);
                }

                if (!string.IsNullOrEmpty(aft4))
                {
                    holder.mAftName4List.Add(aft4);
                }
                // Succeeds even when every cell in the row was empty.
                return true;
            }
        }
    }
}
