/*
 * Implements event progress parameters: an event type (事件类型), a current count and a required count
 * of generic type T, plus display text built from that type's format string in EventLuaTable.
 * EventTimesParam formats only the required count. EventIDNeedTimes adds one id and resolves it to
 * an item, instance, enemy or NPC name depending on the type. EventCSNeedTimes adds an instance id
 * plus an extra parameter. Each Text getter first looks up the format by Type and returns an empty
 * string when none exists. Types a subclass does not handle produce an error message that is both
 * logged and returned as the text.
 */
using System;
using Assets.Script.Text;
using UnityEngine;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class EventTimesParam<T> : IEventParam
    {
        事件类型 mType = 事件类型.max;
        /// <summary>
        /// Counts stay as T and are converted with Convert.ToInt32 on every read, so T has to be
        /// convertible to int. default(T) is zero for numeric T.
        /// </summary>
        T mTimes = default(T);
        T mMaxTimes = default(T);

        /// <summary>
        /// With this constructor mTimes keeps default(T), so progress starts at zero for numeric T.
        /// </summary>
        public EventTimesParam(事件类型 t, T maxTimes)
        {
            mType = t;
            mMaxTimes = maxTimes;
        }

        public EventTimesParam(事件类型 t, T times, T maxTimes)
        {
            mType = t;
            mTimes = times;
            mMaxTimes = maxTimes;
        }

        public 事件类型 Type
        {
            get { return mType; }
        }

        public int Times
        {
            get { return Convert.ToInt32(mTimes); }
        }

        public int MaxTimes
        {
            get { return Convert.ToInt32(mMaxTimes); }
        }

        public virtual string Text 
        {
            get
            {
                EventLuaTable.ValDesc desc = EventLuaTable.Inst[mType];
                if (desc == null) { return string.Empty; }
                // Only MaxTimes is supplied, so the format string can refer to {0} alone.
                string format = string.Format(desc.Format, MaxTimes);
                return format;
            }
        }

        public bool Completed
        {
            // Completion means the converted counts are exactly equal. For example, 5 of 5 is
            // complete but 6 of 5 is not.
            get { return Times.Equals(MaxTimes); }
        }

        /// <summary>
        /// Base values of -1 stand for no id and no parameter; the subclasses override them.
        /// </summary>
        public virtual int ID
        {
            get
            {
                return -1;
            }
        }

        public virtual int Param
        {
            get
            {
                return -1;
            }
        }
    }
    /// <summary>
    /// Resolves its id against a different table for each event type to name the target in Text.
    /// </summary>
    public class EventIDNeedTimes<T> : EventTimesParam<T>
    {
        /// <summary>
        /// 物品ID，副本条目ID，怪物条目ID，道具条目ID，NPC条目ID，副本系列条目ID
        /// </summary>
        int mID = -1;
        public EventIDNeedTimes(事件类型 t, int id, T maxTimes) : base(t, maxTimes) 
        {
            mID = id;
        }

        public EventIDNeedTimes(事件类型 t, int id, T times, T maxTimes)
            : base(t, times, maxTimes) 
        {
            mID = id;
        }

        public override int ID
        {
            get { return mID; }
        }

        public override string Text
        {
            get
            {
                EventLuaTable.ValDesc desc = EventLuaTable.Inst[Type];
                if (desc == null) { return string.Empty; }

                string ret = string.Empty;
                // Argument order follows each format string. Most cases pass MaxTimes and then a
                // name. The 对话NPC case puts the NPC name first, and the 指定副本内杀死狂暴BOSS case passes
                // only the instance name. A lookup that finds no row leaves ret empty.
                switch (Type)
                {
                    case 事件类型.收集道具:
                    case 事件类型.交付道具:
                        ItemLuaTable.ValDesc itemVal = ItemLuaTable.Inst[ID];
                        if (itemVal != null) { ret = string.Format(desc.Format, MaxTimes, itemVal.Name); }
                        break;
                    case 事件类型.通关副本:
                        InstanceLuaTable.ValDesc insVal = InstanceLuaTable.Inst[ID];
                        if (insVal != null) { ret = string.Format(desc.Format, MaxTimes, insVal.HorName); }
                        break;
                    case 事件类型.击杀怪物:
                        EnemyLuaTable.ValDesc enemyVal = EnemyLuaTable.Inst[ID];
                        if (enemyVal != null) { ret = string.Format(desc.Format, MaxTimes, enemyVal.Name); }
                        break;
                    case 事件类型.对话NPC:
                        NpcLuaTable.ValDesc npcVal = NpcLuaTable.Inst[ID];
                        if (npcVal != null) { ret = string.Format(desc.Format, npcVal.Name, MaxTimes); }
                        break;
                    case 事件类型.挑战指定系列的副本:
                        InstanceLuaTable.ValDesc seriesVal = InstanceLuaTable.Inst[ID];
                        // Same instance table as 通关副本, but the text uses SeriesName instead of
                        // HorName.
                        if (seriesVal != null) { ret = string.Format(desc.Format, MaxTimes, seriesVal.SeriesName); }
                        break;
                    case 事件类型.参与指定副本:
                        InstanceLuaTable.ValDesc parInsVal = InstanceLuaTable.Inst[ID];
                        if (parInsVal != null) { ret = string.Format(desc.Format, MaxTimes, parInsVal.HorName); }
                        break;
                    case 事件类型.指定副本内杀死狂暴BOSS:
                        InstanceLuaTable.ValDesc killMadInsVal = InstanceLuaTable.Inst[ID];
                        if (killMadInsVal != null) { ret = string.Format(desc.Format, killMadInsVal.HorName); }
                        break;
                    case 事件类型.分解指定品质装备:
                        // ID is cast to 物品品质 and formatted by its member name; an ID with no
                        // matching member formats as its number.
                        ret = string.Format(desc.Format, ((物品品质)ID).ToString(), MaxTimes);
                        break;
                    default:
                        {
                            // Reached for types handled by another parameter class; the message is
                            // logged and also returned as the text.
                            ret = string.Format("事件类型{0}不应该是EventIDNeedTimes的实例！", Type.ToString());
                            Debug.LogError(ret);
                        }
                        break;
                }
                return ret;
            }
        }
    }

    /// <summary>
    /// 副本条目ID，参数，数量
    /// </summary>
    public class EventCSNeedTimes<T> : EventTimesParam<T>
    {
        /// <summary>
        /// mCSID is an instance id in every handled case. mParam is either an enemy id or a number
        /// placed directly into the text.
        /// </summary>
        int mCSID = -1;
        int mParam = -1;
        public EventCSNeedTimes(事件类型 t, int id, int p, T maxTimes)
            : base(t, maxTimes) 
        {
            mCSID = id;
            mParam = p;
        }
        public EventCSNeedTimes(事件类型 t, int id, int p, T times, T maxTimes)
            : base(t, times, maxTimes) 
        {
            mCSID = id;
            mParam = p;
        }

        public override int ID
        {
            get { return mCSID; }
        }

        public override int Param
        {
            get { return mParam; }
        }

        public override string Text
        {
            get
            {
                EventLuaTable.ValDesc desc = EventLuaTable.Inst[Type];
                if (desc == null) { return string.Empty; }

                string ret = string.Empty;
                switch (Type)
                {
                    case 事件类型.指定副本内连续击飞:
                    case 事件类型.指定副本内受伤小于:
                    case 事件类型.指定副本内连击次数:
                    case 事件类型.指定副本内被击飞小于:
                    case 事件类型.指定副本内累计击飞:
                        InstanceLuaTable.ValDesc insVal = InstanceLuaTable.Inst[ID];
                        // Unlike EventIDNeedTimes, a missing instance does not empty the text;
                        // "[unknow]" is shown in its place.
                        string insName = "[unknow]";
                        if (insVal != null) { insName = insVal.HorName; }
                        // Arguments are the instance name, Param and MaxTimes, in that order.
                        ret = string.Format(desc.Format, insName, Param, MaxTimes);
                        break;
                    case 事件类型.指定副本内杀指定怪次数:
                        InstanceLuaTable.ValDesc insVal1 = InstanceLuaTable.Inst[ID];
                        // In this case Param is treated as an enemy id and resolved through
                        // EnemyLuaTable.
                        EnemyLuaTable.ValDesc enemyVal = EnemyLuaTable.Inst[Param];
                        string insName1 = "[unknow]";
                        string enemyName = "[unknow]";
                        if (insVal1 != null) { insName1 = insVal1.HorName; }
                        if (enemyVal != null) { enemyName = enemyVal.Name; }
                        ret = string.Format(desc.Format, insName1, MaxTimes, enemyName);
                        break;
                    case 事件类型.指定时间内副本胜利:
                        InstanceLuaTable.ValDesc insVal2 = InstanceLuaTable.Inst[ID];
                        string insName2 = "[unknow]";
                        if (insVal2 != null) { insName2 = insVal2.HorName; }
                        // This case puts Param first, ahead of the instance name and MaxTimes.
                        ret = string.Format(desc.Format, Param, insName2, MaxTimes);
                        break;
                    default:
                        {
                            ret = string.Format("事件类型{0}不应该是EventCSNeedTimes的实例！", Type.ToString());
                            Debug.LogError(ret);
                        }
                        break;
                }
                return ret;
            }
        }
    }
}
