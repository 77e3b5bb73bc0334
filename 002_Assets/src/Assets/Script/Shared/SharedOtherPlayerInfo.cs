/*
 * Keeps a detailed snapshot of one other player, decoded from a view response. RequestPlayerInfo
 * remembers the requested actor id and sends the request. ReadPlayerInfo then decodes the reply
 * into a reused OtherPlayerInfo, tags it with that id and clears the id. A static helper gathers
 * the attribute pairs contributed by items inlaid in a piece of equipment.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Text;
using Assets.Script.Tools;
using System.Collections.Generic;
using System.IO;

namespace Assets.Script.Shared
{
    public class OtherPlayerInfo
    {
        string id;
        string name;
        int lv;
        职业类型 job;
        long exp;
        int skillExp;
        int ringWinNum;
        string guideName;
        PlayerCombatInfo combatInfo;
        Dictionary<byte, EquipItemData> equips = new Dictionary<byte, EquipItemData>();

        public OtherPlayerInfo() { }

        /// <summary>
        /// The actor id is not part of the stream; the caller supplies it. The remaining reads must
        /// keep the sender's order.
        /// </summary>
        public void Read(string actorID, Stream s)
        {
            this.id = actorID;
            StreamUtils.Read(s, out name);
            StreamUtils.Read(s, out lv);
            byte tmp = 0;
            StreamUtils.Read(s, out tmp);
            job = (职业类型)tmp;
            StreamUtils.Read(s, out exp);
            StreamUtils.Read(s, out skillExp);
            StreamUtils.Read(s, out ringWinNum);
            StreamUtils.Read(s, out guideName);
            // PlayerCombatInfo consumes its own part of the stream, so it has to come before the
            // equipment pack.
            this.combatInfo = new PlayerCombatInfo(s);
            // The out parameter replaces the dictionary created at construction with the one
            // decoded from the stream.
            SharedItemBag.ReadEquipPackDatas(s, out equips);
        }

        public string ID { get { return id; } }
        public string Name { get { return name; } }
        public int Lv { get { return lv; } }
        public 职业类型 Job { get { return job; } }
        public long Exp { get { return exp; } }
        public int SkillExp { get { return skillExp; } }
        public int RingWinNum { get { return ringWinNum; } }
        public string GuideName { get { return guideName; } }
        public PlayerCombatInfo CombatInfo { get { return combatInfo; } }
        /// <summary>
        /// An empty slot returns null.
        /// </summary>
        public EquipItemData this[装备物品类型 t]
        {
            get
            {
                return equips.ContainsKey((byte)t) ? equips[(byte)t] : null;
            }
        }
    }
    class SharedPlayerInfo : AutoSingleT<SharedPlayerInfo>
    {
        // 消费类的,请直接从玩家的LocalPlayer或其它玩家的LastPlayerInfo中拿

        private OtherPlayerInfo mLastViewPlayerInfo = null;
        private string mLastRequestPlayerID = string.Empty;

        public OtherPlayerInfo LastPlayerInfo { get { return mLastViewPlayerInfo; } }
        /// <summary>
        /// Gathers inlay attributes from the weapon of the last viewed player. It depends on
        /// LastPlayerInfo having been filled by ReadPlayerInfo, and yields null when that player
        /// has no weapon.
        /// </summary>
        public TwoData<byte, double>[] OtherPlayerEquipEffectAttr
        {
            get
            {
                return GetWeaponInlayAttr(LastPlayerInfo[装备物品类型.武器]);
            }
        }

        /// <summary>
        /// The id is stored before sending so that ReadPlayerInfo can attach it to the reply.
        /// </summary>
        public void RequestPlayerInfo(string id)
        {
            mLastRequestPlayerID = id;
            TcpIPNetwork.Inst.SendMessage(
                C2S_Msg_LockScreen<C2S_ViewPlayerInfo>.Create(mLastRequestPlayerID));
        }
        /// <summary>
        /// Returns null for a null equipment item. Otherwise it returns one flat array of the
        /// attribute pairs of every inlaid item. Each inlay is looked up with the weapon slot, and
        /// inlays missing from InlayItemLuaTable are skipped.
        /// </summary>
        public static TwoData<byte, double>[] GetWeaponInlayAttr(EquipItemData e)
        {
            if (e == null) return null;
            List<TwoData<byte, double>> d = new List<TwoData<byte, double>>();
            foreach (byte t in e.slotAttrs.Keys)
            {
                EquipItemData.SlotedAttr sd = e.slotAttrs[t];
                InlayItemLuaTable.ValDesc desc = InlayItemLuaTable.Inst[sd.itemId];
                if (desc == null) continue;
                d.AddRange(desc[装备物品类型.武器]);
            }
            return d.ToArray();
        }
        public void ClearLastPlayerInfo()
        {
            mLastViewPlayerInfo = null;
        }
        /// <summary>
        /// Reuses the existing OtherPlayerInfo when there is one. The stored request id is then
        /// reset to empty, so a second reply without a new request is tagged with an empty id.
        /// Always returns true.
        /// </summary>
        public bool ReadPlayerInfo(Stream s)
        {
            if (mLastViewPlayerInfo == null)
            {
                mLastViewPlayerInfo = new OtherPlayerInfo();
            }
            mLastViewPlayerInfo.Read(mLastRequestPlayerID, s);
            mLastRequestPlayerID = string.Empty;
            return true;
        }
    }
}
