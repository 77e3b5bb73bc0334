/*
 * Decodes the player's skill list into active skills grouped by slot and a list of passive skills.
 * Each group is sorted by ascending skill ID. A slot can hold a base skill together with its
 * advanced form, and when only one of the pair is received the missing base is synthesized from
 * the skill table. CheckCanIntensifySkill compares the table's costs with the local player's
 * resources and sets two static flags.
 */
using Assets.Script.Network.Messages;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.Objects.Characters;
using System.Collections.Generic;
using System.IO;
using System.Collections;

namespace Assets.Script.Shared
{
    /// <summary>
    /// Orders skills by ascending numeric ID. The case-insensitive comparer falls back to the ints'
    /// default comparison, and equal IDs give 0.
    /// </summary>
    class SkillIDComparer : IComparer<PlayerSkillInfo>
    {
        private CaseInsensitiveComparer ObjectCompare;

        public SkillIDComparer()
        {
            ObjectCompare = new CaseInsensitiveComparer();
        }

        public int Compare(PlayerSkillInfo x, PlayerSkillInfo y)
        {
            if (x.ID != y.ID) return ObjectCompare.Compare(x.ID, y.ID);
            else return 0;
        }
    }
    
    /// <summary>
    /// Levels are stored as bytes, so values received as int are truncated, for example 260 becomes
    /// 4.
    /// </summary>
    public class PlayerSkillInfo
    {
        private int skillId;
        private byte lv;
        private byte totallv;
        private int dealy;
        public PlayerSkillInfo(int id, int lvl) { skillId = id; lv = (byte)lvl; }

        /// <summary>
        /// Reads the skill id, base level, total level and delay in that order.
        /// </summary>
        public PlayerSkillInfo(Stream s)
        {
            StreamUtils.Read(s, out skillId);
            int lvl = 0;
            StreamUtils.Read(s, out lvl);
            lv = (byte)lvl;
            StreamUtils.Read(s, out lvl);
            totallv = (byte)lvl;
            StreamUtils.Read(s, out dealy);
        }

        public int ID { get { return skillId; } set { skillId = value; } }
        public byte Lv { get { return lv; } set { lv = value; } }
        public byte TotalLv { get { return totallv; } }
        /// <summary>
        /// The level bonus beyond the base level, for example TotalLv 7 and Lv 5 give 2.
        /// </summary>
        public byte AddLv { get { return (byte)(totallv - lv); } }
        public int CD { get { return dealy; } }
    }
    /// <summary>
    /// Describes a timed skill with a remaining lifetime.
    /// </summary>
    public class TempSkillInfo
    {
        private int skillId;
        private int lv;
        private float lostTime;
        public TempSkillInfo(Stream s)
        {
            StreamUtils.Read(s, out skillId);
            StreamUtils.Read(s, out lv);
            int time = 0;
            StreamUtils.Read(s, out time);
            // The lifetime arrives in milliseconds and is kept in seconds, for example 1500
            // becomes 1.5.
            lostTime = time * 0.001f;
        }

        public int ID { get { return skillId; } set { skillId = value; } }
        public int Lv { get { return lv; } set { lv = value; } }
        public float LostTime { get { return lostTime; } }
    }
    class SharedPlayerSkillList : AutoSingleT<SharedPlayerSkillList>
    {
        public static TwoData<技能槽位, int> LastSelectedActiveGridIndex = new TwoData<技能槽位, int>(技能槽位.普攻, 0);
        public static int LastSelectedPassiveGridIndex = 0;
        public static bool CanIntensifyActiveSkill = false;
        public static bool CanIntensifyPassiveSkill = false;

        private Dictionary<byte, List<PlayerSkillInfo>> mActiveSkillList = new Dictionary<byte, List<PlayerSkillInfo>>();
        private List<PlayerSkillInfo> mPassiveSkillList = new List<PlayerSkillInfo>();

        /// <summary>
        /// Returns null when the slot has no skills or the index is out of range.
        /// </summary>
        public PlayerSkillInfo this[技能槽位 s, int index]
        {
            get
            {
                if (!mActiveSkillList.ContainsKey((byte)s)) return null;
                List<PlayerSkillInfo> c = mActiveSkillList[(byte)s];
                return index < 0 || index >= c.Count ? null : c[index];
            }
        }
        /// <summary>
        /// Returns a copy, so changes to the array do not affect the stored list.
        /// </summary>
        public PlayerSkillInfo[] this[技能槽位 s]
        {
            get
            {
                if (!mActiveSkillList.ContainsKey((byte)s)) return null;
                return mActiveSkillList[(byte)s].ToArray();
            }
        }
        public PlayerSkillInfo this[int index]
        {
            get
            {
                return index < 0 || index >= mPassiveSkillList.Count ? null : mPassiveSkillList[index];
            }
        }
        /// <summary>
        /// Returns a copy of the passive list.
        /// </summary>
        public PlayerSkillInfo[] PassiveSkillList { get { return mPassiveSkillList.ToArray(); } }
        /// <summary>
        /// For slots 技能1 up to but not including 总数, takes the second entry of any slot holding
        /// exactly two skills, which after the ID sort is the one with the larger ID.
        /// </summary>
        public List<PlayerSkillInfo> AlreadyAvdSkills
        {
            get
            {
                List<PlayerSkillInfo> ret = new List<PlayerSkillInfo>();
                for (技能槽位 s = 技能槽位.技能1; s < 技能槽位.总数; s++)
                {
                    if (mActiveSkillList.ContainsKey((byte)s))
                    {
                        List<PlayerSkillInfo> l = mActiveSkillList[(byte)s];
                        if (l.Count == 2) ret.Add(l[1]);
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Rebuilds both collections from scratch. The stream holds an int count followed by that
        /// many PlayerSkillInfo records.
        /// </summary>
        public bool ReadSkillList(Stream s)
        {
            mActiveSkillList.Clear();
            mPassiveSkillList.Clear();
            int c = 0;
            StreamUtils.Read(s, out c);
            if (c > 0)
            {
                for (int i = 0; i < c; i++)
                {
                    PlayerSkillInfo info = new PlayerSkillInfo(s);
                    SkillLuaTable.ValDesc d = SkillLuaTable.Inst[info.ID];
                    // Records whose ID is not in the skill table are dropped; their bytes were
                    // already consumed by the constructor.
                    if (d == null) continue;
                    if (d.Slot != 技能槽位.被动)
                    {
                        if (!mActiveSkillList.ContainsKey((byte)d.Slot))
                        {
                            // When the skill has a next advanced form, it starts the slot's list
                            // by itself.
                            if (d.AdvNextSkillID > 0) 
                                mActiveSkillList.Add((byte)d.Slot, new List<PlayerSkillInfo>() { info });
                            else
                            {
                                // Otherwise the table is asked for the skill it advances from. If
                                // one exists, a synthesized entry with that ID and the same level
                                // goes first, so the slot holds both forms.
                                SkillLuaTable.ValDesc d0 = SkillLuaTable.Inst.GetAdvPreSkillData(info.ID);
                                if (d0 != null)
                                {
                                    PlayerSkillInfo info0 = new PlayerSkillInfo(d0.ID, info.Lv);
                                    mActiveSkillList.Add((byte)d.Slot, new List<PlayerSkillInfo>() { info0, info});
                                }
                                else
                                    mActiveSkillList.Add((byte)d.Slot, new List<PlayerSkillInfo>() { info});
                            }
                        } else
                            mActiveSkillList[(byte)d.Slot].Add(info);
                    }
                    else
                        mPassiveSkillList.Add(info);
                }
            }
            // Sorting by ID keeps lookups by index consistent whatever order the server sent.
            SkillIDComparer comp = new SkillIDComparer();
            foreach (List<PlayerSkillInfo> l in mActiveSkillList.Values)
            {
                l.Sort(comp);
            }
            mPassiveSkillList.Sort(comp);
            return true;
        }

        /// <summary>
        /// Both flags are cleared first and stay false when the local player or its consume info is
        /// missing.
        /// </summary>
        public void CheckCanIntensifySkill()
        {
            CanIntensifyActiveSkill = CanIntensifyPassiveSkill = false;
            SkillLuaTable st = SkillLuaTable.Inst;
            LocalPlayer l = LocalPlayer.Inst;
            if (l == null || l.ConsumeInfo == null) return;
            for (技能槽位 i = 技能槽位.普攻; i < 技能槽位.总数; i++)
            {
                PlayerSkillInfo[] base_infos = this[i];
                if (base_infos != null)
                {
                    for (int j = 0; j < base_infos.Length; j++)
                    {
                        SkillLuaTable.ValDesc d = st[base_infos[j].ID];
                        if (d != null)
                        {
                            if (d.CanLevelUp)
                            {
                                // The cost table is indexed by TotalLv minus AddLv minus one. For
                                // Lv 3 and TotalLv 5, AddLv is 2, so the index is 5 - 2 - 1 = 2.
                                // The pair's First is compared with SkillExp and its Second with
                                // Money.
                                int index = base_infos[j].TotalLv - base_infos[j].AddLv - 1;
                                TwoData<int, int> t = d[index];
                                if (t != null && l.ConsumeInfo.SkillExp >= t.First && l.ConsumeInfo.Money >= t.Second)
                                {
                                    CanIntensifyActiveSkill = true;
                                    // The break leaves only this slot's loop; the outer loop keeps
                                    // running but can only set the flag to true again.
                                    break;
                                }
                            }
                            // Reached when the skill cannot level up or its cost is not
                            // affordable. Advancing needs at least one active skill point plus the
                            // fixed exp and coin cost from SkillLuaTable.AdvNeedExpCoin.
                            if (d.AdvNextSkillID > 0)
                            {
                                TwoData<int, int> t = SkillLuaTable.AdvNeedExpCoin;
                                if (l.ConsumeInfo.ActiveSkillPt > 0 && l.ConsumeInfo.SkillExp >= t.First && l.ConsumeInfo.Money >= t.Second)
                                {

                                    CanIntensifyActiveSkill = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            for (int i = 0; i < mPassiveSkillList.Count; i++)
            {
                PlayerSkillInfo info = mPassiveSkillList[i];
                SkillLuaTable.ValDesc d = st[info.ID];
                if (d != null && d.CanLevelUp)
                {
                    // Passives index the cost table without the minus one, so Lv 3 and TotalLv 5
                    // use index 3. They also need at least one passive skill point.
                    TwoData<int, int> t = d[info.TotalLv - info.AddLv];
                    if (t != null && l.ConsumeInfo.SkillExp >= t.First && l.ConsumeInfo.Money >= t.Second &&
                        l.ConsumeInfo.PassiveSkillPt > 0)
                    {
                        CanIntensifyPassiveSkill = true;
                        break;
                    }
                }
            }
        }
    }
}
