/*
 * Parses quest and event completion conditions and reads the event text table. GetEventParams
 * splits a colon-separated condition string into an event type, a parameter array and a required
 * count. CreateEventInst then turns that type and parameter array into an IEventParam, choosing a
 * class by the same four groups of 事件类型 values, so the two switches must list identical groups.
 * EventTypeNeedTimes builds its display text from the Format string of the matching EventLuaTable
 * row, and rows are keyed by 事件类型 alone.
 */
using System;
using UnityEngine;
using Assets.Script.Events;
using Assets.Script.Tools;
using Assets.Script.Text;
using UniLua;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    /// <summary>
    /// A condition whose single parameter is a small type value stored as a byte. CreateEventInst
    /// builds it only for the three cases of its third group, and Text handles only those three.
    /// </summary>
    public class EventTypeNeedTimes<T> : EventTimesParam<T>
    {
        byte mTypeID;
        public EventTypeNeedTimes(事件类型 t, byte tp, T maxTimes)
            : base(t, maxTimes)
        {
            mTypeID = tp;
        }

        public EventTypeNeedTimes(事件类型 t, byte tp, T times, T maxTimes)
            : base(t, times, maxTimes)
        {
            mTypeID = tp;
        }

        /// <summary>
        /// Widens the stored byte to int; Text formats this value into the row's Format.
        /// </summary>
        public override int ID
        {
            get { return mTypeID; }
        }

        public override string Text
        {
            get
            {
                // Looks up the row for the inherited Type; when no row exists the text is empty
                // rather than an error.
                var vd = EventLuaTable.Inst[Type];
                if (vd == null)
                {
                    return string.Empty;
                }
                string text = string.Empty;
                switch (Type)
                {
                    case 事件类型.等级达成:
                        // Format receives only the ID, as {0}.
                        text = string.Format(vd.Format, ID.ToString());
                        break;
                    case 事件类型.装备强化到指定等级:
                        // Here {0} is MaxTimes and {1} is the ID, so the row's Format must use
                        // that placeholder order.
                        text = string.Format(vd.Format,MaxTimes, ID.ToString());
                        break;
                    case 事件类型.挑战指定类型的副本:
                        // ID is cast to 副本类型 and formatted by enum name, so a value with no named
                        // member prints as its number; {1} is MaxTimes.
                        text = string.Format(vd.Format,((副本类型)ID).ToString(), MaxTimes);
                        break;
                    default:
                        // Any other type that reaches here is logged as an error, and that error
                        // message is returned as the text.
                        text = string.Format("事件类型{0}不应该是EventTypeNeedTimes的实例！", Type.ToString());
                        Debug.LogError(text);
                        break;
                }
                return text;
            }
        }
    }

    public class EventLuaTable : LuaTableReader<EventLuaTable, EventLuaTable.KeyDesc, EventLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.Event;

        public EventLuaTable()
        {
        }

        /// <summary>
        /// Fetches the shared instance from LuaDataTableProxy; the as cast yields null if the
        /// registered entry is of another type.
        /// </summary>
        public static EventLuaTable Inst
        {
            get
            {
                return LuaDataTableProxy.Inst[LuaTableType.Event] as EventLuaTable;
            }
        }

        /// <summary>
        /// Returns null when no row exists for t. The key is GenKey's shared instance, so it serves
        /// only these two lookups.
        /// </summary>
        public ValDesc this[事件类型 t]
        {
            get
            {
                KeyDesc k = KeyDesc.GenKey(t);
                if (!mTableDatas.ContainsKey(k))
                {
                    return null;
                }
                ValDesc val = mTableDatas[k];
                return val;
            }
        }

        /// <summary>
        /// Builds the runtime condition object for type t from parameters produced by
        /// GetEventParams; tm and mtm are the current and target counts. Returns null for an
        /// unknown type, and also in the first three groups when cps is null or holds the wrong
        /// number of parameters; that second case is not logged.
        /// </summary>
        public static IEventParam CreateEventInst<T>(事件类型 t, TwoData<事件类型, object[]> cps, T tm, T mtm)
        {
            IEventParam ep = null;
            switch (t)
            {
                case 事件类型.收集道具:
                case 事件类型.通关副本:
                case 事件类型.击杀怪物:
                case 事件类型.对话NPC:
                case 事件类型.交付道具:
                case 事件类型.挑战指定系列的副本:
                case 事件类型.参与指定副本:
                case 事件类型.分解指定品质装备:
                case 事件类型.指定副本内杀死狂暴BOSS:
                    if (cps != null && cps.Second.Length == 1)
                    {
                        // Unboxes the parameter with (int), which works because GetEventParams
                        // boxed an int for this group. A boxed value of any other type would throw
                        // InvalidCastException.
                        ep = new EventIDNeedTimes<T>(t, (int)(cps.Second[0]), tm, mtm);
                    }
                    break;
                case 事件类型.指定副本内连续击飞:
                case 事件类型.指定副本内受伤小于:
                case 事件类型.指定时间内副本胜利:
                case 事件类型.指定副本内连击次数:
                case 事件类型.指定副本内被击飞小于:
                case 事件类型.指定副本内累计击飞:
                case 事件类型.指定副本内杀指定怪次数:
                    if (cps != null && cps.Second.Length == 2)
                    {
                        // Both parameters are unboxed as int, in the order GetEventParams returned
                        // them.
                        ep = new EventCSNeedTimes<T>(t, (int)cps.Second[0], (int)cps.Second[1],tm, mtm);
                    }
                    break;
                case 事件类型.等级达成:
                case 事件类型.装备强化到指定等级:
                case 事件类型.挑战指定类型的副本:
                    if (cps != null && cps.Second.Length == 1)
                    {
                        // GetEventParams boxes a byte for this group, which matches the (byte)
                        // unbox here.
                        ep = new EventTypeNeedTimes<T>(t, (byte)(cps.Second[0]), tm, mtm);
                    }
                    break;
                case 事件类型.强化装备:
                case 事件类型.穿戴任意装备:
                case 事件类型.升级被动技能:
                case 事件类型.镶嵌宝石:
                case 事件类型.合成宝石:
                case 事件类型.添加好友:
                case 事件类型.技能进阶:
                case 事件类型.装备打孔:
                case 事件类型.获得一个咒语:
                case 事件类型.洗练:
                case 事件类型.赌博:
                case 事件类型.组队战斗:
                case 事件类型.击杀任意怪物:
                case 事件类型.参与竞技场:
                case 事件类型.分享:
                case 事件类型.累计击飞:
                case 事件类型.升级主动技能:
                case 事件类型.参与切磋:
                case 事件类型.参与擂台比武:
                case 事件类型.世界频道喊话:
                case 事件类型.通关任意副本:
                case 事件类型.完成主线任务:
                case 事件类型.完成支线任务:
                case 事件类型.完成日常任务:
                case 事件类型.购买商城道具:
                case 事件类型.购买额外副本次数:
                case 事件类型.使用托管功能:
                case 事件类型.前往无尽挑战:
                case 事件类型.前往天降财神:
                    // Count-only conditions never read cps, so it may be null.
                    ep = new EventTimesParam<T>(t, tm, mtm);
                    break;
                default:
                    Debug.LogWarning("未知的事件条件：" + t.ToString());
                    return null;
            }
            return ep;
        }

        /// <summary>
        /// Parses a string of the form "type:params...:count". The first field sets et even when
        /// later parsing fails. For a first-group type T, "T:1001:3" sets et to T, returns [1001]
        /// and sets maxTimes to 3. Returns null on a bad type field, an unknown type, too few
        /// fields or a non-numeric later field; every case is logged except the last.
        /// </summary>
        public static object[] GetEventParams(string format, ref 事件类型 et, ref int maxTimes)
        {
            string[] tes;
            // For a non-null string, Split always returns at least one element, so the Length
            // check passes; a string with no colon gives a single field.
            tes = format.Split(":".ToCharArray());
            if (tes!=null&& tes.Length>0)
            {
                int it;
                int st;
                if (!int.TryParse(tes[0], out it))
                {
                    Debug.LogError("错误的事件完成条件类型：" + tes[0]);
                    return null;
                }
                et = (事件类型)it;
                switch (et)
                {
                    case 事件类型.收集道具:
                    case 事件类型.通关副本:
                    case 事件类型.击杀怪物:
                    case 事件类型.对话NPC:
                    case 事件类型.交付道具:
                    case 事件类型.挑战指定系列的副本:
                    case 事件类型.参与指定副本:
                    case 事件类型.分解指定品质装备:
                    case 事件类型.指定副本内杀死狂暴BOSS:
                        {
                            if (tes.Length>=3)
                            {
                                // A failed parse of the count field leaves maxTimes at 0, and any
                                // fields after the third are ignored.
                                if (int.TryParse(tes[1], out it) && int.TryParse(tes[2], out maxTimes))
                                {
                                    return new object[] { it };
                                }
                            }
                            else
                            {
                                Debug.LogError(string.Format("事件类型[{0}]至少需要3个参数", (int)et));
                            }
                        }
                        break;
                    case 事件类型.指定副本内连续击飞:
                    case 事件类型.指定副本内受伤小于:
                    case 事件类型.指定时间内副本胜利:
                    case 事件类型.指定副本内连击次数:
                    case 事件类型.指定副本内被击飞小于:
                    case 事件类型.指定副本内累计击飞:
                    case 事件类型.指定副本内杀指定怪次数:
                        {
                            if (tes.Length >= 4)
                            {
                                if (int.TryParse(tes[1], out it) && int.TryParse(tes[2], out st) && int.TryParse(tes[3], out maxTimes))
                                {
                                    // Returns the two values in field order; the fourth field is
                                    // the count.
                                    return new object[] { it, st };
                                }
                            }
                            else
                            {
                                Debug.LogError(string.Format("事件类型[{0}]至少需要4个参数", (int)et));
                            }
                        }
                        break;
                    case 事件类型.等级达成:
                    case 事件类型.装备强化到指定等级:
                    case 事件类型.挑战指定类型的副本:
                        {
                            if (tes.Length >= 3)
                            {
                                if (int.TryParse(tes[1], out it)&& int.TryParse(tes[2], out maxTimes))
                                {
                                    // Boxed as byte so that CreateEventInst can unbox it with
                                    // (byte). The cast keeps only the low 8 bits, so 300 becomes
                                    // 44.
                                    return new object[] { (byte)it };
                                }
                            }
                            else
                            {
                                Debug.LogError(string.Format("事件类型[{0}]至少需要3个参数", (int)et));
                            }
                        }
                        break;
                    case 事件类型.强化装备:
                    case 事件类型.穿戴任意装备:
                    case 事件类型.升级被动技能:
                    case 事件类型.镶嵌宝石:
                    case 事件类型.合成宝石:
                    case 事件类型.添加好友:
                    case 事件类型.技能进阶:
                    case 事件类型.装备打孔:
                    case 事件类型.获得一个咒语:
                    case 事件类型.洗练:
                    case 事件类型.赌博:
                    case 事件类型.组队战斗:
                    case 事件类型.击杀任意怪物:
                    case 事件类型.参与竞技场:
                    case 事件类型.分享:
                    case 事件类型.累计击飞:
                    case 事件类型.升级主动技能:
                    case 事件类型.参与切磋:
                    case 事件类型.参与擂台比武:
                    case 事件类型.世界频道喊话:
                    case 事件类型.通关任意副本:
                    case 事件类型.完成主线任务:
                    case 事件类型.完成支线任务:
                    case 事件类型.完成日常任务:
                    case 事件类型.购买商城道具:
                    case 事件类型.购买额外副本次数:
                    case 事件类型.使用托管功能:
                    case 事件类型.前往无尽挑战:
                    case 事件类型.前往天降财神:
                        {
                            if (tes.Length >= 2)
                            {
                                // Success returns an empty array; a non-numeric count falls
                                // through to the final null.
                                if(int.TryParse(tes[1],out maxTimes))
                                return new object[] { };
                            }
                            else
                            {
                                Debug.LogError(string.Format("事件类型[{0}]至少需要2个参数", (int)et));
                            }
                        }
                        break;
                    default:
                        Debug.LogError("未知的事件完成条件：" + ((int)et).ToString());
                        break;
                }
            }
            return null;            
        }

        /// <summary>
        /// The row key: one Lua value read as 事件类型, whose hash is its integer value.
        /// </summary>
        public class KeyDesc : LuaTableKeyValue
        {
            事件类型 et = 事件类型.max;

            public KeyDesc()
            {
            }

            /// <summary>
            /// One key instance that GenKey reuses for every lookup, so lookups allocate nothing;
            /// each GenKey call overwrites it.
            /// </summary>
            static KeyDesc CackeKey = new KeyDesc();
            public override int Count
            {
                get { return 1; }
            }

            /// <summary>
            /// Reads ps[0] as a number. If the value is not numeric it returns false, and et stays
            /// max.
            /// </summary>
            public override bool Init(StkId[] ps)
            {
                int v=0;
                if (!LuaDataReadHelper.ReadNumber(ps[0].V, out v))
                {
                    return false;
                }
                et = (事件类型)v;
                GenHashCode();
                return true;
            }

            void GenHashCode()
            {
                mHashCode =(int)et;
            }

            /// <summary>
            /// Returns the shared instance rather than a new key. It must not be kept or used as a
            /// stored table key, because the next call changes it.
            /// </summary>
            internal static KeyDesc GenKey(事件类型 et)
            {
                CackeKey.et = et;
                CackeKey.GenHashCode();
                return CackeKey;
            }

            public 事件类型 EventID
            {
                get { return et; }
            }
        }

        /// <summary>
        /// The row value: two strings read in column order. EventTypeNeedTimes.Text uses Format as
        /// a string.Format pattern.
        /// </summary>
        public class ValDesc : LuaTableKeyValue
        {
            string format = string.Empty;
            string shortText = string.Empty;

            public ValDesc()
            {
            }

            public override int Count
            {
                get { return 2; }
            }

            public override bool Init(StkId[] ps)
            {
                int index = 0;
                format = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                shortText = LuaDataReadHelper.ReadUtf8String(ps[index++].V);
                return true;
            }

            public string Format
            {
                get { return format; }
            }

            public string ShortText
            {
                get { return shortText; }
            }
        }
        
    }
}
