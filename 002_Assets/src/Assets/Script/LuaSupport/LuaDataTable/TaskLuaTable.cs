/*
 * Reads task rows keyed by an integer id and parses their completion conditions, dialog lines and
 * rewards into ValDesc. Tasks that need a talk with an NPC are registered on that NPC's entry.
 * Conditions are decoded through EventLuaTable.GetEventParams, and item rewards come from
 * "id:count" strings stored per job. A list of labelled non-zero reward amounts is built once
 * during Init. The id indexer reuses one static lookup key, so its lookups must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Script.Text;
using Assets.Script.Tools;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class TaskLuaTable : LuaTableReader<TaskLuaTable, TaskLuaTable.KeyDesc, TaskLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.Task;
        public TaskLuaTable() { }

        public static TaskLuaTable Inst { get { return LuaDataTableProxy.Inst[LuaTableType.Task] as TaskLuaTable; } }

        /// <summary>
        /// For each condition of type 事件类型.对话NPC with exactly one parameter, that parameter is
        /// unboxed as the NPC id and the task id is added to the NPC with a value of 1. The (int)
        /// unboxing throws InvalidCastException if the parameter is not a boxed int, and NPCs
        /// missing from NpcLuaTable are skipped.
        /// </summary>
        protected override void OnDataLoaded(KeyDesc k, ValDesc d)
        {
            if (d.Conditions.Count > 0)
            {
                for (int i = 0; i < d.Conditions.Count; i++)
                {
                    if (d.Conditions[i].First == 事件类型.对话NPC && d.Conditions[i].Second != null && d.Conditions[i].Second.Length == 1)
                    {
                        var npc = NpcLuaTable.Inst[(int)d.Conditions[i].Second[0]];
                        if (npc != null) npc.AddTask(k.ID, 1);
                    }
                }
            }
        }

        public class KeyDesc : LuaTableKeyValue
        {
            int id = -1;
            public KeyDesc() { }

            static KeyDesc CackeKey = new KeyDesc();
            public override int Count { get { return 1; } }
            public override bool Init(UniLua.StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber<int>(ps[0].V, out id)) return false;
                GenHashCode();
                return true;
            }
            void GenHashCode()
            {
                mHashCode = id;
            }
            /// <summary>
            /// Returns the shared static key, which the next call overwrites, so it must not be
            /// kept.
            /// </summary>
            internal static KeyDesc GenKey(int id)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }

            public int ID { get { return id; } }
        }
        public class ValDesc : LuaTableKeyValue
        {
            任务类型 type;
            string name = string.Empty;
            string desc = string.Empty;
            List<TwoData<事件类型, object[]>> condits = new List<TwoData<事件类型, object[]>>();

            bool canGoto;

            string[] dialogs;

            int awardCoin;
            int awardGold;
            int awardSkillPt;
            int awardSkillExp;

            TwoData<int, short>[] awardJob0Items;
            TwoData<int, short>[] awardJob1Items;
            TwoData<int, short>[] awardJob2Items;
            
            int awardExp;
            int awardVIPExp;
            TwoData<string, int>[] awardNums;

            public ValDesc() { }

            /// <summary>
            /// Type, name, desc, conditions, canGoto, dialogs, four award amounts, three job item
            /// lists, exp and VIP exp make 15 columns.
            /// </summary>
            public override int Count { get { return 15; } }
            public override bool Init(UniLua.StkId[] ps)
            {
                int idx = 0;
                int n = -1;
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out n)) return false;
                type = (任务类型)n;
                name = LuaDataReadHelper.ReadUtf8String(ps[idx++].V);
                desc = LuaDataReadHelper.ReadUtf8String(ps[idx++].V);
                var condits = LuaDataReadHelper.ReadStringArray(ps[idx++].V);
                for (int i = 0; i < condits.Length; i++)
                {
                    if (string.IsNullOrEmpty(condits[i])) continue;
                    // This local shadows the type field inside the loop, so the field keeps the
                    // task type read above.
                    事件类型 type = 事件类型.max;
                    int taskID = 0;
                    var param = EventLuaTable.GetEventParams(condits[i], ref type, ref taskID);
                    // A condition whose parameters come back null is dropped, so positions in
                    // Conditions may not match positions in the source column.
                    if (param != null) this.condits.Add(new TwoData<事件类型, object[]> (type, param));
                }
                n = 0;
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out n)) return false;
                // Only 1 enables CanGoto; 0, 2 or any other value disables it.
                canGoto = (n == 1);
                dialogs = LuaDataReadHelper.ReadStringArray(ps[idx++].V);
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out awardCoin)) return false;
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out awardGold)) return false;
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out awardSkillPt)) return false;
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out awardSkillExp)) return false;

                // The three item columns map, in order, to 孙悟空, 猪八戒 and 嫦娥.
                var items = LuaDataReadHelper.ReadStringArray(ps[idx++].V);
                BuildAwordItem(职业类型.孙悟空, items);
                items = LuaDataReadHelper.ReadStringArray(ps[idx++].V);
                BuildAwordItem(职业类型.猪八戒, items);
                items = LuaDataReadHelper.ReadStringArray(ps[idx++].V);
                BuildAwordItem(职业类型.嫦娥, items);

                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out awardExp)) return false;
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out awardVIPExp)) return false;

                // Only non-zero amounts get an entry, in the order VIP exp, gold, skill point,
                // skill exp, exp, coin, whatever the column order. For example, gold 50 with all
                // else 0 gives one entry, labelled by joining 奖励 and 元宝, with value 50.
                var awns = new List<TwoData<string, int>>();
                if (awardVIPExp != 0) awns.Add(new TwoData<string, int>(SharedShowStrings.VIP.ToString() + SharedShowStrings.经验, awardVIPExp));
                if (awardGold != 0) awns.Add(new TwoData<string, int>(SharedShowStrings.奖励.ToString() + SharedShowStrings.元宝, awardGold));
                if (awardSkillPt != 0) awns.Add(new TwoData<string, int>(SharedShowStrings.被动.ToString() + SharedShowStrings.点数, awardSkillPt));
                if (awardSkillExp != 0) awns.Add(new TwoData<string, int>(SharedShowStrings.技能.ToString() + SharedShowStrings.经验, awardSkillExp));
                if (awardExp != 0) awns.Add(new TwoData<string, int>(SharedShowStrings.奖励.ToString() + SharedShowStrings.经验, awardExp));
                if (awardCoin != 0) awns.Add(new TwoData<string, int>(SharedShowStrings.奖励.ToString() + SharedShowStrings.铜钱, awardCoin));
                awardNums = awns.ToArray();

                return true;
            }
            /// <summary>
            /// Keeps only entries of the form "id:count" where id parses as int and count as short.
            /// For example, "1001:5" becomes (1001, 5), while "1001", "a:5" and "1001:40000" (over
            /// short's maximum of 32767) are skipped. If no entry survives, the job's field stays
            /// null.
            /// </summary>
            void BuildAwordItem(职业类型 job, string[] aItems)
            {
                if (aItems.Length > 0)
                {
                    List<string[]> szitems = new List<string[]>();
                    for (int i = 0; i < aItems.Length; i++)
                    {
                        if (string.IsNullOrEmpty(aItems[i])) continue;
                        var temp = aItems[i].Split(":".ToCharArray());
                        if (temp.Length != 2) continue;
                        int id = 0;
                        short num = 0;
                        if (!int.TryParse(temp[0], out id)) continue;
                        if (!short.TryParse(temp[1], out num)) continue;
                        szitems.Add(temp);
                    }
                    if (szitems.Count > 0)
                    {
                        switch (job)
                        {
                            case 职业类型.孙悟空:
                                awardJob0Items = new TwoData<int, short>[szitems.Count];
                                // Parse cannot fail here, because TryParse accepted the same text
                                // above.
                                for (int i = 0; i < szitems.Count; i++) awardJob0Items[i] = new TwoData<int, short>(int.Parse(szitems[i][0]), short.Parse(szitems[i][1]));
                                break;
                            case 职业类型.猪八戒:
                                awardJob1Items = new TwoData<int, short>[szitems.Count];
                                for (int i = 0; i < szitems.Count; i++) awardJob1Items[i] = new TwoData<int, short>(int.Parse(szitems[i][0]), short.Parse(szitems[i][1]));
                                break;
                            case 职业类型.嫦娥:
                                awardJob2Items = new TwoData<int, short>[szitems.Count];
                                for (int i = 0; i < szitems.Count; i++) awardJob2Items[i] = new TwoData<int, short>(int.Parse(szitems[i][0]), short.Parse(szitems[i][1]));
                                break;
                        }
                    }
                }
            }

            public 任务类型 Type { get { return type; } }
            public string TypeImageName
            {
                get
                {
                    switch (type)
                    {
                        case 任务类型.主线任务: return "主线";
                        case 任务类型.支线任务: return "支线";
                        case 任务类型.日常任务: return "日常";
                        case 任务类型.周常任务: return "周常";
                        case 任务类型.挑战任务: return "挑战";
                        default: return string.Empty;
                    }
                }
            }
            public string Name { get { return name; } }
            public string Desc { get { return desc; } }
            public List<TwoData<事件类型, object[]>> Conditions { get { return condits; } }
            public bool CanGoto { get { return canGoto; } }
            public string[] Dialogs { get { return dialogs; } }
            public TwoData<string, int>[] AwardNums { get { return awardNums; } }
            /// <summary>
            /// Null for any other job, or for a job with no valid items.
            /// </summary>
            public TwoData<int, short>[] this[职业类型 job]
            {
                get
                {
                    switch (job)
                    {
                        case 职业类型.孙悟空: return awardJob0Items;
                        case 职业类型.猪八戒: return awardJob1Items;
                        case 职业类型.嫦娥: return awardJob2Items;
                        default: return null;
                    }
                }
            }

            /// <summary>
            /// Returns null when idx is past the end of Conditions.
            /// </summary>
            public TwoData<事件类型, object[]> this[byte idx]
            {
                get
                {
                    if (idx < 0 || idx >= condits.Count) return null;
                    return condits[idx];
                }
            }
        }

        /// <summary>
        /// Null when no task has this id.
        /// </summary>
        public ValDesc this[int id]
        {
            get
            {
                KeyDesc key = KeyDesc.GenKey(id);
                if (!mTableDatas.ContainsKey(key)) return null;
                ValDesc r = mTableDatas[key];
                return r;
            }
        }
    }
}
