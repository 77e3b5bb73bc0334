/*
 * Holds the client's view of copy scene rooms and the checks run before asking the server to enter
 * one. CopySceneRoom.ReadData decodes the shared room layout and delegates the middle header to a
 * subclass: PlayerCopySceneRoom for entries of a room list, LocalPlayerCopySceneRoom for the local
 * player's room. SharedCopyScenesInfo keeps one room list for a single selected instance, replaced
 * wholesale by ReadSceneRooms, plus the local room, which ReadCopySceneRoom reuses across updates
 * until ClearCopySceneRoom drops it. ForceEnterRoom validates level, prerequisites and daily
 * counts against the Lua tables before sending the enter request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Objects.Characters;
using Assets.Script.Tools;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Text;
using Popup = Assets.Script.UIView.Popup;

namespace Assets.Script.Shared
{
    public abstract class CopySceneRoom
    {
        protected string mRoomID;
        protected int mRoomIndex;
        protected int mWaveNum;
        protected byte mMode; //0:掷点分配, 1:队长分配
        protected List<CopySceneRoomPlayer> mPlayers = new List<CopySceneRoomPlayer>();

        public string RoomID { get { return mRoomID; } }
        public int RoomIndex { get { return mRoomIndex; } }
        public int WaveNum { get { return mWaveNum; } }
        public 分配模式 Mode { get { return (分配模式)mMode; } }
        /// <summary>
        /// List.ToArray builds a new array on every access, so loops that read Players repeatedly,
        /// such as IsMyRoom, copy the list each time.
        /// </summary>
        public CopySceneRoomPlayer[] Players { get { return mPlayers.ToArray(); } }
        /// <summary>
        /// Falls back to a fixed placeholder string for any mode byte that is neither 掷点分配 nor
        /// 队长分配.
        /// </summary>
        public String ModeStr { get { return Mode == 分配模式.掷点分配 ? SharedShowStrings.掷点分配.ToString() : (Mode == 分配模式.队长分配 ? SharedShowStrings.队长分配.ToString() : "？？分配"); } }

        /// <summary>
        /// Called by ReadData after the index and wave number and before the player count; an
        /// override must consume exactly its own header fields, or every later read is misaligned.
        /// </summary>
        protected abstract void ReadDataBegin(Stream buffer, string roomID);

        /// <summary>
        /// Stream layout is: int room index, int wave number, the subclass header, a byte player
        /// count, then per player the position, name, level, job byte, VIP level, fv and ready
        /// flag. Weapon attributes, a byte count of byte type and double value pairs, are present
        /// only when inRoom is true, so the flag must match the message being decoded. Players are
        /// cleared first, so a reused instance never keeps old entries.
        /// </summary>
        public void ReadData(Stream buffer, string roomID, bool inRoom)
        {
            this.mPlayers.Clear();
            StreamUtils.Read(buffer, out this.mRoomIndex);
            StreamUtils.Read(buffer, out this.mWaveNum);
            this.ReadDataBegin(buffer, roomID);

            byte count = 0;
            StreamUtils.Read(buffer, out count);
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    CopySceneRoomPlayer player = new CopySceneRoomPlayer();
                    StreamUtils.Read(buffer, out player.mPos);
                    StreamUtils.Read(buffer, out player.mName);
                    StreamUtils.Read(buffer, out player.mLv);
                    byte job = 0;
                    StreamUtils.Read(buffer, out job);
                    player.mJob = (职业类型)job;
                    StreamUtils.Read(buffer, out player.mVipLv);
                    StreamUtils.Read(buffer, out player.mFv);
                    StreamUtils.Read(buffer, out player.mReady);

                    if (inRoom)
                    {
                        byte attrCount = 0;
                        StreamUtils.Read(buffer, out attrCount);
                        for (int j = 0; j < attrCount; j++)
                        {
                            byte attrType = 0;
                            double attrVal = 0;
                            StreamUtils.Read(buffer, out attrType);
                            StreamUtils.Read(buffer, out attrVal);
                            player.mWeaponAttrs.Add(new TwoData<byte, double>(attrType, attrVal));
                        }
                    }

                    this.mPlayers.Add(player);
                }

                // Sorting runs only when at least one player was read; the order is defined by
                // RoomPlayerPosComp.
                this.mPlayers.Sort(new RoomPlayerPosComp());
            }
        }
    }

    public class PlayerCopySceneRoom : CopySceneRoom
    {
        private byte mLock; //0:开放，1:上锁

        public bool Locked {get {return mLock == 1;}}

        /// <summary>
        /// List rooms take the room ID as passed, then read a lock byte followed by the mode byte.
        /// </summary>
        protected override void ReadDataBegin(Stream buffer, string roomID)
        {
            this.mRoomID = roomID;
            StreamUtils.Read(buffer, out this.mLock);
            StreamUtils.Read(buffer, out this.mMode);
        }
    }

    public class LocalPlayerCopySceneRoom : CopySceneRoom
    {
        private int mInstID;
        private string mPassword;
        private bool mUpdateOnly;
        private bool mCreating;

        public int InstID { get { return mInstID; } }
        public string Password { get { return mPassword; } }
        public bool UpdateOnly { get { return mUpdateOnly; } }
        public bool Creating { get { return mCreating; } set { this.mCreating = value; } }
        /// <summary>
        /// True when a player at position 0 has the local player's actor name.
        /// </summary>
        public bool IsMyRoom
        {
            get
            {
                for (int i=0; i<Players.Length; ++i)
                {
                    if (Players[i].mPos == 0 && Players[i].mName == LocalPlayer.Inst.ActorName)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The local room header is an int instance ID, a password string and a mode byte. The old
        /// room and instance IDs are compared before being overwritten, so UpdateOnly is true only
        /// when this read repeats the same room in the same instance. For example, a second read
        /// with the same room ID and instance ID as the first gives true; a change in either gives
        /// false.
        /// </summary>
        protected override void ReadDataBegin(Stream buffer, string roomID)
        {
            int insID = -1;
            StreamUtils.Read(buffer, out insID);
            StreamUtils.Read(buffer, out this.mPassword);
            StreamUtils.Read(buffer, out this.mMode);

            this.mUpdateOnly = this.mRoomID == roomID && this.mInstID == insID;
            this.mRoomID = roomID;
            this.mInstID = insID;
        }
    }

    public class SharedCopyScenesInfo : AutoSingleT<SharedCopyScenesInfo>
    {
        public static 副本结算类型 结算类型 = 副本结算类型.max;
        public static 分配模式 分配 = 分配模式.max;
        public static bool 死亡状态退出副本 = false;

        public static bool AddNewElites = false;
        public static bool AddNewTrains = false;

        public static 分配模式 LastRoomAssignMode;

        #region SharedCopyScenesInfo

        private LocalPlayerCopySceneRoom mLocalPlayerCopySceneRoom = null;

        private int mSelectedInsID;
        private CopySceneChaps mCopySceneChaps = new CopySceneChaps();
        /// <summary>
        /// Room list for the single instance named by mSelectedInsID; each ReadSceneRooms call
        /// replaces both.
        /// </summary>
        private Dictionary<string, CopySceneRoom> mSelInsRoomList = new Dictionary<string, CopySceneRoom>();

        private int mLastSelChaptID;
        private bool mLastInTrain = false;

        public LocalPlayerCopySceneRoom MyRoomData { get { return this.mLocalPlayerCopySceneRoom; } }
        public CopySceneChaps SceneChaps { get { return mCopySceneChaps; } set { mCopySceneChaps = value; } }
        public int LaseSelChaptID { get { return mLastSelChaptID; } set { mLastSelChaptID = value; } }
        public bool LastInTrain { get { return mLastInTrain; } set { mLastInTrain = value; } }
        /// <summary>
        /// Returns null when insId is not the currently selected instance or when the room ID is
        /// absent.
        /// </summary>
        public CopySceneRoom this[int insId, string roomID]
        {
            get
            {
                var dict = this[insId];
                if (null == dict) return null;
                if (dict.ContainsKey(roomID))
                {
                    return dict[roomID];
                }
                return null;
            }
        }

        /// <summary>
        /// Only the last instance loaded by ReadSceneRooms is kept; asking for any other ID returns
        /// null rather than an empty dictionary.
        /// </summary>
        public Dictionary<string, CopySceneRoom> this[int insId]
        {
            get
            {
                if (this.mSelectedInsID == insId)
                    return this.mSelInsRoomList;
                return null;
            }
        }

        /// <summary>
        /// Builds a fresh list of completed clip IDs from chapter progress. For a normal chapter
        /// whose step is 3, ClipList entries 0, 1 and 2 are added; elite and train chapters add
        /// only ClipList[0], and only when step is above 0. Chapters missing from progress or from
        /// ChapterLuaTable are skipped.
        /// </summary>
        public List<int> CompleteCopySceneID
        {
            get
            {
                List<int> result = new List<int>();
                if (mCopySceneChaps.NormalChapIDs != null)
                {
                    for (int i = 0; i < mCopySceneChaps.NormalChapIDs.Length; ++i)
                    {
                        int id = mCopySceneChaps.NormalChapIDs[i];
                        var ch = mCopySceneChaps[id];
                        if (null == ch) continue;
                        ChapterLuaTable.ValDesc desc = ChapterLuaTable.Inst[id];
                        if (null == desc) continue;
                        for (int j = 0; j < ch.step; ++j)
                        {
                            result.Add(desc.ClipList[j]);
                        }
                    }
                }
                if (mCopySceneChaps.EliteChapIDs != null)
                {
                    for (int i = 0; i < mCopySceneChaps.EliteChapIDs.Length; ++i)
                    {
                        int id = mCopySceneChaps.EliteChapIDs[i];
                        var ch = mCopySceneChaps[id];
                        if (null == ch || ch.step == 0) continue;
                        ChapterLuaTable.ValDesc desc = ChapterLuaTable.Inst[id];
                        if (null == desc) continue;
                        result.Add(desc.ClipList[0]);
                    }
                }
                if (mCopySceneChaps.TrainChapIDs != null)
                {
                    for (int i = 0; i < mCopySceneChaps.TrainChapIDs.Length; ++i)
                    {
                        int id = mCopySceneChaps.TrainChapIDs[i];
                        var ch = mCopySceneChaps[id];
                        if (null == ch || ch.step == 0) continue;
                        ChapterLuaTable.ValDesc desc = ChapterLuaTable.Inst[id];
                        if (null == desc) continue;
                        result.Add(desc.ClipList[0]);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Runs the checks in order and returns false at the first failure after showing a popup:
        /// chapter and instance table entries, chapter unlock level, prerequisite completion, then
        /// daily count and VIP rules. True is returned only after the enter request is sent.
        /// </summary>
        public static bool ForceEnterRoom(int insID, string roomID)
        {
            ChapterLuaTable.ValDesc cdesc = ChapterLuaTable.Inst.GetWithInstID(insID);
            if (null == cdesc)
            {
                Popup.PopupDialogView.Popup(Popup.弹框类型.错误提示, SharedShowStrings.找不到指定副本.ToString() + "[" + insID.ToString() + "]" + SharedShowStrings.的章节数据.ToString() + "，" + SharedShowStrings.无法进入房间.ToString());
                return false;
            }
            InstanceLuaTable.ValDesc idesc = InstanceLuaTable.Inst[insID];
            if (null == idesc)
            {
                Popup.PopupDialogView.Popup(Popup.弹框类型.错误提示, SharedShowStrings.找不到指定副本.ToString() + "[" + insID.ToString() + "]，" + SharedShowStrings.无法进入房间.ToString());
                return false;
            }
            if (LocalPlayer.Inst.Lvl < cdesc.UnlockLv)
            {
                int fightID = ConstLuaTable.Inst.IntValue(ConstName.FOREVER_FIGHT_INSTANCE_ID);
                int goldID = ConstLuaTable.Inst.IntValue(ConstName.GOLD_GOD_INSTANCE_ID);
                // The two instance IDs read from ConstLuaTable get a different message than other
                // instances for the same level failure.
                if (insID == fightID || insID == goldID)
                {
                    Popup.PopupDialogView.Popup(Popup.弹框类型.错误提示, SharedShowStrings.未达到参加该活动的最低等级.ToString() + "，" + SharedShowStrings.无法进入房间.ToString());
                }
                else
                {
                    Popup.PopupDialogView.Popup(Popup.弹框类型.错误提示, SharedShowStrings.该副本尚未解锁.ToString() + "，" + SharedShowStrings.无法进入房间.ToString());
                }
                return false;
            }

            SharedCopyScenesInfo ssi = SharedCopyScenesInfo.Inst;

            if (cdesc.NeedInsIDs.Length > 0)
            {
                var completeIds = ssi.CompleteCopySceneID;
                int needId = 0;
                // A single prerequisite applies to every player; with several, the player's Job
                // value selects the entry, so the array is indexed by job.
                if (cdesc.NeedInsIDs.Length == 1)
                {
                    needId = cdesc.NeedInsIDs[0];
                }
                else
                {
                    needId = cdesc.NeedInsIDs[LocalPlayer.Inst.Job];
                }
                if (!completeIds.Contains(needId))
                {
                    Popup.PopupDialogView.Popup(Popup.弹框类型.错误提示, SharedShowStrings.该副本尚未解锁.ToString() + "，" + SharedShowStrings.无法进入房间.ToString());
                    return false;
                }
            }

            byte vipLv = SharedVipInfo.Inst.VipLv;
            int times = ssi.SceneChaps.GetTimes(insID);
            int abTimes = 0;
            VIPLuaTable.ValDesc vdesc = VIPLuaTable.Inst[vipLv];
            // The extra count from GetABTimes is read only when the VIP level has a table row.
            // dayMax is the table's daily limit plus that count, so a limit of 3 with 2 extra
            // gives 5.
            if (null != vdesc) abTimes = ssi.SceneChaps.GetABTimes(insID);
            int dayMax = idesc.DayMaxCount + abTimes;

            // Reaching dayMax either fails outright at VIP level 0 or leads to the VIP table
            // checks below.
            if (times >= dayMax)
            {
                if (vipLv <= 0)
                {
                    Popup.PopupDialogView.Popup(Popup.弹框类型.错误提示, SharedShowStrings.今日副本可完成次数为0.ToString() + "！" + SharedShowStrings.提升VIP等级可购买额外的每日完成次数.ToString());
                    return false;
                }
                else
                {
                    if (null != vdesc)
                    {
                        Dictionary<byte, short> td = null;
                        bool type = false;
                        // Elite and train instances set type to true for the popup. The two
                        // ConstLuaTable instance IDs pick their own VIP rows with type left false,
                        // and any other instance leaves td null, which shows the error further
                        // down.
                        if (idesc.InsType == 副本类型.精英副本)
                        {
                            type = true;
                            td = vdesc[VIP特权购买类型.精英副本];
                        }
                        else if (idesc.InsType == 副本类型.试炼副本)
                        {
                            type = true;
                            td = vdesc[VIP特权购买类型.试炼副本];
                        }
                        else
                        {
                            int fightID = ConstLuaTable.Inst.IntValue(ConstName.FOREVER_FIGHT_INSTANCE_ID);
                            int goldID = ConstLuaTable.Inst.IntValue(ConstName.GOLD_GOD_INSTANCE_ID);
                            if (insID == fightID)
                            {
                                td = vdesc[VIP特权购买类型.无尽挑战];
                            }
                            else if (insID == goldID)
                            {
                                td = vdesc[VIP特权购买类型.天降财神];
                            }
                        }

                        if (null != td)
                        {
                            // Once abTimes reaches the number of entries in td no further price is
                            // looked up; VIP level below 10 selects a different message from level
                            // 10 and above.
                            if (abTimes >= td.Count)
                            {
                                if (vipLv < 10)
                                {
                                    Popup.PopupDialogView.Popup(Popup.弹框类型.错误提示, SharedShowStrings.今日可购买次数已经耗尽.ToString() + "，" + SharedShowStrings.提升VIP等级可增加每日额外购买的完成次数.ToString());
                                }
                                else
                                {
                                    Popup.PopupDialogView.Popup(Popup.弹框类型.错误提示, SharedShowStrings.今日可购买次数已经耗尽.ToString() + "。");
                                }
                                return false;
                            }
                            else
                            {
                                // Prices are keyed from 1, so the next extra time uses abTimes
                                // plus 1; after 2 extra times, for example, the key is 3. The
                                // popup is shown and false is returned without sending the enter
                                // request.
                                int price = td[(byte)(abTimes + 1)];
                                Popup.PopupDialogView.Popup(Popup.弹框类型.购买副本次数, type, insID, price, roomID);
                                return false;
                            }
                        }
                        else
                        {
                            Popup.PopupDialogView.Popup(Popup.弹框类型.错误提示, SharedShowStrings.错误的VIP购买副本特权数据.ToString() + "[" + insID.ToString() + "]，" + SharedShowStrings.无法进入房间.ToString());
                            return false;
                        }
                    }
                }
            }

            TcpIPNetwork.Inst.SendMessage(C2S_Msg_LockScreen<C2S_EnterCopySceneRoom>.Create(insID, roomID, string.Empty));
            return true;
        }

        #endregion

        public void ReadSceneChaps(Stream buffer, List<int> addElites, List<int> addTrains)
        {
            mCopySceneChaps.Read(buffer, addElites, addTrains);
        }

        /// <summary>
        /// Stream layout is an int instance ID, a short room count, then per room its ID string and
        /// a PlayerCopySceneRoom body read with inRoom false. Rooms are sorted by RoomIndex
        /// ascending before insertion, and a repeated room ID would make Dictionary.Add throw.
        /// </summary>
        public void ReadSceneRooms(Stream buffer)
        {
            this.mSelInsRoomList.Clear();
            StreamUtils.Read(buffer, out this.mSelectedInsID);

            short count = 0;
            StreamUtils.Read(buffer, out count);

            List<CopySceneRoom> rooms = new List<CopySceneRoom>();
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    string roomID = string.Empty;
                    StreamUtils.Read(buffer, out roomID);

                    PlayerCopySceneRoom roomData = new PlayerCopySceneRoom();
                    roomData.ReadData(buffer, roomID, false);

                    rooms.Add(roomData);
                }
            }

            rooms.Sort(delegate(CopySceneRoom v1, CopySceneRoom v2)
            {
                if (v1.RoomIndex < v2.RoomIndex) return -1;
                if (v1.RoomIndex > v2.RoomIndex) return 1;
                return 0;
            });

            for (int i=0; i<rooms.Count; ++i)
            {
                this.mSelInsRoomList.Add(rooms[i].RoomID, rooms[i]);
            }
        }

        /// <summary>
        /// The room object is reused across updates, so LocalPlayerCopySceneRoom can compare old
        /// and new IDs for UpdateOnly. Creating is true only when no room existed before this read,
        /// and it is set after ReadData so that it reflects that earlier state.
        /// </summary>
        public void ReadCopySceneRoom(Stream buffer)
        {
            bool isCreating = null == this.mLocalPlayerCopySceneRoom;

            if (this.mLocalPlayerCopySceneRoom == null)
                this.mLocalPlayerCopySceneRoom = new LocalPlayerCopySceneRoom();

            string roomID = string.Empty;
            StreamUtils.Read(buffer, out roomID);
            this.mLocalPlayerCopySceneRoom.ReadData(buffer, roomID, true);

            this.mLocalPlayerCopySceneRoom.Creating = isCreating;
        }

        /// <summary>
        /// Dropping the instance makes the next ReadCopySceneRoom build a fresh room with Creating
        /// set to true.
        /// </summary>
        public void ClearCopySceneRoom()
        {
            this.mLocalPlayerCopySceneRoom = null;
        }
    }
}
