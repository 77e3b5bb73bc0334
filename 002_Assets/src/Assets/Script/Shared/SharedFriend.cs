/*
 * Keeps the friend, blacklist and recent-contact lists received from the server, plus a
 * nearby-players list built on demand. FriendInfo decodes one entry from the stream or copies it
 * from a visible Player. SharedFriendInfo fills the lists with ReadFirendList, updates single
 * entries with UpdateFirendInfo and re-sorts a list after each change. The friend list and the
 * blacklist are kept apart: adding an id to one removes it from the other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Script.Tools;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Objects.Characters;

namespace Assets.Script.Shared
{
    /// <summary>
    /// One contact as shown to the player; its fields are set only through the two Read overloads.
    /// </summary>
    public class FriendInfo
    {
        private string actorId;

        private string actorName;

        private int level;

        private 职业类型 job;

        private int fv;

        /// <summary>
        /// Online state before the latest Read(id, s). Comparing it with online shows whether the
        /// contact's status changed between two updates.
        /// </summary>
        private byte oldOnline;

        private byte online;
        
        private byte vipLv;


        public string ID
        {
            get { return actorId; }
        }

        public string Name
        {
            get { return actorName; }
        }

        public int Lv
        {
            get { return level; }
        }

        public 职业类型 Job
        {
            get { return job; }
        }

        public int FightVal
        {
            get { return fv; }
        }

        public bool OldOnline
        {
            get { return oldOnline == 1; }
        }

        public bool Online
        {
            get { return online == 1; }
        }
        public byte VipLv
        {
            get { return vipLv; }
        }

        /// <summary>
        /// Fields are read in stream order: name, level, job byte, fight value, online byte, VIP
        /// level. online is copied to oldOnline before the new byte is read. For example, a
        /// previous online of 1 and a new 0 give OldOnline true and Online false.
        /// </summary>
        public void Read(string id, Stream s)
        {
            actorId = id;
            byte t;
            StreamUtils.Read(s, out actorName);
            StreamUtils.Read(s, out level);
            StreamUtils.Read(s, out t); job = (职业类型)t;
            StreamUtils.Read(s, out fv);
            oldOnline = online;
            StreamUtils.Read(s, out online);
            StreamUtils.Read(s, out vipLv);
        }

        /// <summary>
        /// Builds an entry from a visible Player. The entry is always online with VIP level 0, and
        /// oldOnline is left unchanged.
        /// </summary>
        public void Read(Assets.Script.Objects.Characters.Player p)
        {
            actorId = p.ActorID;
            actorName = p.ActorName;
            level = p.Lvl;
            job = (职业类型)p.Job;
            fv = p.BaseInfo.FightValue;
            online = 1;
            vipLv = 0;
        }
    }

    public class SharedFriendInfo : AutoSingleT<SharedFriendInfo>
    {
        private List<FriendInfo> mFirendList = new List<FriendInfo>();

        private List<FriendInfo> mBlackList = new List<FriendInfo>();

        private List<FriendInfo> mRecentList = new List<FriendInfo>();

        /// <summary>
        /// Returns the live stored list for 好友, 黑名单 and 最近联系, so changes made to it persist. 附近
        /// builds a fresh list from PlayerManager on every access, so changes to that list are
        /// lost. Other values return null.
        /// </summary>
        public List<FriendInfo> this[好友类型 t]
        {
            get
            {
                switch (t)
                {
                    case 好友类型.好友:
                        return mFirendList;

                    case 好友类型.黑名单:
                        return mBlackList;

                    case 好友类型.最近联系:
                        return mRecentList;

                    case 好友类型.附近:
                        List<FriendInfo> nearFriendList = new List<FriendInfo>();
                        Objects.Characters.Player[] otherPlayers = PlayerManager.Inst.AllObjs;
                        for (int i = 0; i < otherPlayers.Length; i++)
                        {
                            FriendInfo fi = new FriendInfo();
                            fi.Read(otherPlayers[i]);
                            nearFriendList.Add(fi);
                        }
                        return nearFriendList;

                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Finds one entry by id in the chosen list. For 附近 it builds a new entry from the matching
        /// Player. Returns null when nothing matches or the type is not handled.
        /// </summary>
        public FriendInfo this[好友类型 t, string id]
        {
            get
            {
                switch (t)
                {
                    case 好友类型.好友:
                        return FindWithID(id, mFirendList);

                    case 好友类型.黑名单:
                        return FindWithID(id, mBlackList);

                    case 好友类型.最近联系:
                        return FindWithID(id, mRecentList);

                    case 好友类型.附近:
                        Objects.Characters.Player player = PlayerManager.Inst.FindPlayer(id);
                        if (player != null)
                        {
                            FriendInfo fi = new FriendInfo();
                            fi.Read(player);
                            return fi;
                        }
                        break;
                }
                return null;
            }
        }

        /// <summary>
        /// Linear search that returns the first entry with that id, or null.
        /// </summary>
        static public FriendInfo FindWithID(string id, List<FriendInfo> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].ID == id)
                {
                    return list[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Removes only the first entry with that id and reports whether one was removed.
        /// </summary>
        static public bool RemoveWithID(string id, List<FriendInfo> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].ID == id)
                {
                    list.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Searches only the friend list by name. Returns the first match's id, or an empty string
        /// when there is no match.
        /// </summary>
        public string FindFriendID(string name)
        {
            for (int i = 0; i < mFirendList.Count; i++)
            {
                if (mFirendList[i].Name == name)
                {
                    return mFirendList[i].ID;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Full refresh: all three lists are cleared before the count is read, so a count of 0
        /// leaves them all empty.
        /// </summary>
        public void ReadFirendList(Stream s)
        {
            mFirendList.Clear();
            mBlackList.Clear();
            mRecentList.Clear();

            int count = 0;
            StreamUtils.Read(s, out count);
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    byte t = 0;
                    string id = string.Empty;
                    // Each record is a type byte, an id string, then the FriendInfo fields. The
                    // entry is read before the switch, so a record with an unknown type still
                    // consumes its bytes and the next record starts in the right place.
                    StreamUtils.Read(s, out t);
                    StreamUtils.Read(s, out id);
                    FriendInfo vi = new FriendInfo();
                    vi.Read(id, s);
                    switch ((好友类型)t)
                    {
                        case 好友类型.好友:
                            // When an id repeats within one list, the first record is kept and
                            // later ones are dropped.
                            if (FindWithID(vi.ID, mFirendList) == null)
                            {
                                mFirendList.Add(vi);
                            }
                            break;

                        case 好友类型.黑名单:
                            if (FindWithID(vi.ID, mBlackList) == null)
                            {
                                mBlackList.Add(vi);
                            }
                            break;

                        case 好友类型.最近联系:
                            if (FindWithID(vi.ID, mRecentList) == null)
                            {
                                mRecentList.Add(vi);
                            }
                            break;

                        default:
                            break;
                    }
                }
                mFirendList = SortList(mFirendList);
                mBlackList = SortList(mBlackList);
                mRecentList = SortList(mRecentList);
            }
        }

        /// <summary>
        /// Sorts in place and returns the same list. Online entries come first, then level
        /// descending, then VIP level descending. For example, an online level 30 entry comes
        /// before an offline level 50 entry, and of two online level 40 entries with VIP 2 and VIP
        /// 5, VIP 5 comes first.
        /// </summary>
        List<FriendInfo> SortList(List<FriendInfo> list)
        {
            if (list.Count <= 0)
            {
                return list;
            }
            list.Sort((FriendInfo v1, FriendInfo v2) =>
            {
                if (v1.Online == v2.Online)
                {
                    if (v1.Lv == v2.Lv)
                    {
                        if (v1.VipLv == v2.VipLv)
                        {
                            return 0;
                        }
                        else if (v1.VipLv > v2.VipLv)
                        {
                            return -1;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else if (v1.Lv > v2.Lv)
                    {
                        return -1;
                    }
                    else
                    {
                        return 1;
                    }
                }
                else if (v1.Online && !v2.Online)
                {
                    return -1;
                }
                else if (v2.Online && !v1.Online)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            });
            return list;
        }

        /// <summary>
        /// Updates or inserts one contact and returns it. A new entry is added to its list before
        /// Read fills it in place. Storing an id under 好友 removes it from 黑名单, and the reverse;
        /// 最近联系 leaves the other lists alone. Any other type reads nothing from the stream and
        /// returns null.
        /// </summary>
        public FriendInfo UpdateFirendInfo(好友类型 type, string id, Stream s)
        {
            FriendInfo fi = null;
            switch (type)
            {
                case 好友类型.好友:
                    fi = FindWithID(id, mFirendList);
                    if (fi == null)
                    {
                        fi = new FriendInfo();
                        mFirendList.Add(fi);
                    }
                    fi.Read(id, s);
                    if (RemoveWithID(id, mBlackList))
                    {
                        mBlackList = SortList(mBlackList);
                    }
                    mFirendList = SortList(mFirendList);
                    break;

                case 好友类型.黑名单:
                    fi = FindWithID(id, mBlackList);
                    if (fi == null)
                    {
                        fi = new FriendInfo();
                        mBlackList.Add(fi);
                    }
                    fi.Read(id, s);
                    if (RemoveWithID(id, mFirendList))
                    {
                        mFirendList = SortList(mFirendList);
                    }
                    mBlackList = SortList(mBlackList);
                    break;
                case 好友类型.最近联系:
                    fi = FindWithID(id, mRecentList);
                    if (fi == null)
                    {
                        fi = new FriendInfo();
                        mRecentList.Add(fi);
                    }
                    fi.Read(id, s);
                    mRecentList = SortList(mRecentList);
                    break;
            }
            return fi;
        }
    }
}
