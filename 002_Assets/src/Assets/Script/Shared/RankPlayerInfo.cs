/*
 * Holds one ranking entry decoded from a binary stream. Read fills every field in a fixed order
 * and ends with the equipment pack. The getters then expose the values as read, and the indexer
 * looks up a piece of equipment by slot.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Text;
using Assets.Script.Tools;
using System.Collections.Generic;
using System.IO;

namespace Assets.Script.Shared
{
    public class RankPlayerInfo
    {
        string actorId;
        string name;
        职业类型 job;
        int lv;
        int fv;
        long value;
        string gName;
        Dictionary<byte, EquipItemData> equips;
        
        public RankPlayerInfo() { }

        public string ID { get { return actorId; } }
        public string Name { get { return name; } }
        public string GuideName { get { return gName; } }
        public int Lv { get { return lv; } }
        public 职业类型 Job { get { return job; } }
        public int FightValue { get { return fv; } }
        public long Value { get { return value; } }
        /// <summary>
        /// Looks up the slot by the equipment enum cast to byte, since the pack is keyed by byte;
        /// an empty slot yields null instead of throwing.
        /// </summary>
        public EquipItemData this[装备物品类型 t]
        {
            get
            {
                if (equips.ContainsKey((byte)t)) return equips[(byte)t];
                else return null;
            }
        }

        /// <summary>
        /// The field order here must match the sender's layout exactly, because each read advances
        /// the stream; reordering any two reads shifts every later value.
        /// </summary>
        public void Read(Stream s)
        {
            StreamUtils.Read(s, out actorId);
            StreamUtils.Read(s, out name);
            byte tmp = 0;
            // The job arrives as a single byte and is cast to the enum afterwards.
            StreamUtils.Read(s, out tmp);
            job = (职业类型)tmp;
            StreamUtils.Read(s, out lv);
            StreamUtils.Read(s, out fv);
            StreamUtils.Read(s, out value);
            StreamUtils.Read(s, out gName);
            SharedItemBag.ReadEquipPackDatas(s, out equips);
        }
    }
}
