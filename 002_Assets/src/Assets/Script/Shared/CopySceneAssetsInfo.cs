/*
 * Decodes item assignment data for a copy scene into a singleton. Each of the two read methods on
 * SharedCopyScenesAssetsInfo first calls ClearInfos. It then reads a shared header (two timers,
 * the victory byte, the leader ID and a player list), the item list through
 * SharedItemBag.ReadItemsData, and a short-counted list of per-item entries. Those entries are
 * LeaderAssignItem for 分配模式.队长分配 and CastDictAssignItem for 分配模式.掷点分配. AssignType is set only
 * after the whole read finishes, so it tells callers which of LeaderItems or CastDictItems was
 * filled; the other stays null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Tools;
using Assets.Script.Text;

namespace Assets.Script.Shared
{
    public class AssignPlayer
    {
        public String ActorID = String.Empty;
        public String Name = String.Empty;
    }

    /// <summary>
    /// Only ReadLeaderAssign creates this type, but the Players array is typed as AssignPlayer, so
    /// callers must cast to reach Damage.
    /// </summary>
    public class AssignPlayerDamage : AssignPlayer
    {
        public Int64 Damage = 0;
    }

    public class CastDictAssignItem
    {
        /// <summary>
        /// One entry of an item's CastValues list, read as a string then a single byte, so Point
        /// ranges from 0 to 255.
        /// </summary>
        public class CastValue
        {
            public String Name = String.Empty;
            public byte Point = 0;
        }

        private short idx = 0;
        private byte geted = 0;
        private String ownerName;
        private String[] castPlayerIDs = null;
        private CastValue[] castValues = null;

        public short ItemIndex { get { return this.idx; } }
        /// <summary>
        /// True only when the raw byte is exactly 1; any other value, including 2, reads as not
        /// assigned.
        /// </summary>
        public bool IsAssigned { get { return this.geted == 1; } }
        public String OwnerName { get { return this.ownerName; } }
        public String[] CanCastPlayerIDs { get { return this.castPlayerIDs; } }
        public CastValue[] CastValues { get { return this.castValues; } }

        /// <summary>
        /// Field order must match the stream exactly: short index, byte flag, owner string, a byte
        /// count of player IDs followed by the IDs, then a byte count of cast values, each read as
        /// name then point. Both counts are single bytes, so each list holds at most 255 entries,
        /// and a count of 0 yields an empty array rather than null.
        /// </summary>
        public void Read(Stream s)
        {
            StreamUtils.Read(s, out this.idx);
            StreamUtils.Read(s, out this.geted);
            StreamUtils.Read(s, out this.ownerName);
            byte count = 0;
            StreamUtils.Read(s, out count);
            List<String> playerIDs = new List<string>();
            for (int i = 0; i < count; i++)
            {
                string playerID = String.Empty;
                StreamUtils.Read(s, out playerID);
                playerIDs.Add(playerID);
            }
            this.castPlayerIDs = playerIDs.ToArray();
            StreamUtils.Read(s, out count);
            List<CastValue> values = new List<CastValue>();
            for (int i = 0; i < count; i++)
            {
                CastValue data = new CastValue();
                StreamUtils.Read(s, out data.Name);
                StreamUtils.Read(s, out data.Point);
                values.Add(data);
            }
            this.castValues = values.ToArray();
        }
    }

    public class LeaderAssignItem
    {
        private short idx = 0;
        private byte geted = 0;
        private String ownerName;

        public short ItemIndex { get { return this.idx; } }
        public bool IsAssigned { get { return this.geted == 1; } }
        public String OwnerName { get { return this.ownerName; } }

        /// <summary>
        /// Reads the same first three fields as CastDictAssignItem.Read, with no player or cast
        /// value lists after them.
        /// </summary>
        public void Read(Stream s)
        {
            StreamUtils.Read(s, out this.idx);
            StreamUtils.Read(s, out this.geted);
            StreamUtils.Read(s, out this.ownerName);
        }
    }

    public class SharedCopyScenesAssetsInfo : AutoSingleT<SharedCopyScenesAssetsInfo>
    {
        private int mAsasignTimer = 0;
        private int mKickoutTimer = 0;
        private byte mVictory = 0;
        private String mLeaderID;
        private AssignPlayer[] mPlayers = null;
        private ItemBaseData[] mItems = null;
        private 分配模式 mAssignType = 分配模式.max;

        //队长分配所需的数据
        private LeaderAssignItem[] mLeaderAssignItem = null;

        //掷点分配所需的数据
        private CastDictAssignItem[] mCastDictAssignItem = null;

        public bool LastIsVictory { get { return this.mVictory == 1; } }
        public String LeaderID { get { return this.mLeaderID; } }
        public AssignPlayer[] Players { get { return this.mPlayers; } }
        public ItemBaseData[] Items { get { return this.mItems; } }
        public 分配模式 AssignType { get { return this.mAssignType; } }
        /// <summary>
        /// Raw timer values are scaled by 0.001, so a stored 15000 is returned as 15.0.
        /// </summary>
        public float AsasignTimer { get { return this.mAsasignTimer * 0.001f; } }
        public float KickoutTimer { get { return this.mKickoutTimer * 0.001f; } }
        public CastDictAssignItem[] CastDictItems{ get { return this.mCastDictAssignItem; } }
        public LeaderAssignItem[] LeaderItems { get { return this.mLeaderAssignItem; } }

        /// <summary>
        /// Resets everything except the two timers and the victory byte; each read method
        /// overwrites those three right after calling this.
        /// </summary>
        public void ClearInfos()
        {
            this.mLeaderID = String.Empty;
            this.mPlayers = null;
            this.mItems = null;
            this.mLeaderAssignItem = null;
            this.mCastDictAssignItem = null;
            this.mAssignType = 分配模式.max;
        }

        /// <summary>
        /// Always returns true. Because ClearInfos runs first and the mode is set last, an
        /// exception thrown partway leaves AssignType at max, with the arrays not yet read still
        /// null.
        /// </summary>
        public bool ReadLeaderAssign(Stream s)
        {
            this.ClearInfos();
            StreamUtils.Read(s, out this.mAsasignTimer);
            StreamUtils.Read(s, out this.mKickoutTimer);
            StreamUtils.Read(s, out this.mVictory);
            StreamUtils.Read(s, out this.mLeaderID);
            byte count = 0;
            StreamUtils.Read(s, out count);
            List<AssignPlayer> players = new List<AssignPlayer>();
            for (int i=0; i<count; ++i)
            {
                // Players in this mode carry an Int64 damage value after the name, which the 掷点分配
                // stream does not have.
                AssignPlayerDamage player = new AssignPlayerDamage();
                StreamUtils.Read(s, out player.ActorID);
                StreamUtils.Read(s, out player.Name);
                StreamUtils.Read(s, out player.Damage);
                players.Add(player);
            }
            this.mPlayers = players.ToArray();
            // Item data sits between the player list and the assignment list; the assignment count
            // that follows is a short, unlike the byte player count.
            this.mItems = SharedItemBag.ReadItemsData(s);
            short leaderItemCount = 0;
            StreamUtils.Read(s, out leaderItemCount);
            List<LeaderAssignItem> leaderAssignItems = new List<LeaderAssignItem>();
            for (int i=0; i<leaderItemCount; ++i)
            {
                LeaderAssignItem item = new LeaderAssignItem();
                item.Read(s);
                leaderAssignItems.Add(item);
            }
            this.mLeaderAssignItem = leaderAssignItems.ToArray();
            this.mAssignType = 分配模式.队长分配;
            return true;
        }

        /// <summary>
        /// Mirrors ReadLeaderAssign, except that players carry no damage field and the trailing
        /// entries are CastDictAssignItem records; it also always returns true.
        /// </summary>
        public bool ReadCastDictAssign(Stream s)
        {
            this.ClearInfos();
            StreamUtils.Read(s, out this.mAsasignTimer);
            StreamUtils.Read(s, out this.mKickoutTimer);
            StreamUtils.Read(s, out this.mVictory);
            StreamUtils.Read(s, out this.mLeaderID);
            byte count = 0;
            StreamUtils.Read(s, out count);
            List<AssignPlayer> players = new List<AssignPlayer>();
            for (int i = 0; i < count; ++i)
            {
                AssignPlayer player = new AssignPlayer();
                StreamUtils.Read(s, out player.ActorID);
                StreamUtils.Read(s, out player.Name);
                players.Add(player);
            }
            this.mPlayers = players.ToArray();
            this.mItems = SharedItemBag.ReadItemsData(s);
            short castItemCount = 0;
            StreamUtils.Read(s, out castItemCount);
            List<CastDictAssignItem> castAssignItems = new List<CastDictAssignItem>();
            for (int i = 0; i < castItemCount; ++i)
            {
                CastDictAssignItem item = new CastDictAssignItem();
                item.Read(s);
                castAssignItems.Add(item);
            }
            this.mCastDictAssignItem = castAssignItems.ToArray();
            this.mAssignType = 分配模式.掷点分配;
            return true;
        }
    }
}
