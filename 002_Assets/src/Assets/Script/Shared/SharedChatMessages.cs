/*
 * Stores received chat messages and formats them for display. ChatMessage is parsed field by field
 * by ReadChatMsg and builds its channel label, colours, VIP icon, sender link and body text as
 * markup strings. SharedChatMessages keeps every message in one list and, per channel filter, a
 * list of indices into it. AddChatMessage appends a message, trims an overflowing channel by half
 * its limit, corrects the other channels' indices, then raises OnChatOutput. Recent private-chat
 * partners are tracked in two parallel static lists.
 */
using Assets.Script.LuaSupport;
using Assets.Script.Objects.Characters;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIView;
using Assets.Script.UIView.CopyScene;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.PVP;
using System;
using System.Collections.Generic;
using System.IO;

namespace Assets.Script.Shared
{
    public class ChatItem : IWriteField
    {
        private byte type = 0;
        private short index = -1;
        private short pos = -1;

        public ChatItem(byte t, short idx, short p)
        {
            type = t;
            index = idx;
            pos = p;
        }

        /// <summary>
        /// Writes type, index and pos in that order, as byte, short, short.
        /// </summary>
        public void Write(Stream s)
        {
            StreamUtils.Write(s, type);
            StreamUtils.Write(s, index);
            StreamUtils.Write(s, pos);
        }
    }

    public class ChatMessage
    {
        public byte channel = 0;
        public string actorId = null;
        public string name = null;
        public string targetName = null;
        public byte job = 0;
        public byte vip = 0;
        public string msg = null;
        public string faceString = null;
        public ItemBaseData[] items = null;

        public ChatMessage() { }

        public ChatMessage(string m)
        {
            msg = m;
            channel = (byte)聊天频道.当前;
        }

        /// <summary>
        /// Maps the raw channel byte to the matching filter; any value outside the five listed
        /// gives 频道筛选.max.
        /// </summary>
        public 频道筛选 Channel
        {
            get
            {
                switch ((聊天频道)channel)
                {
                    case 聊天频道.世界: 
                        return 频道筛选.世界;
                    case 聊天频道.帮派:
                        return 频道筛选.帮派;
                    case 聊天频道.当前:
                        return 频道筛选.当前;
                    case 聊天频道.私聊:
                        return 频道筛选.私聊;
                    case 聊天频道.系统:
                        return 频道筛选.系统;
                }
                return 频道筛选.max;
            }
        }
        public string ChannelFormat
        {
            get 
            {
                // For the 当前 channel the label depends on which view is open, checked in the order
                // room, fighting, ring. With none open, it falls through to the enum name.
                if (channel == (byte)聊天频道.当前)
                {
                    if (null != CopySceneRoomView.Inst) { return "[" + SharedShowStrings.房间 + "]"; }
                    if (null != FightingMainView.Inst) { return "[" + SharedShowStrings.副本 + "]"; }
                    if (null != RingRoomView.Inst) { return "[" + SharedShowStrings.擂台 + "]"; }
                }
                return "[" + ((聊天频道)channel).ToString() + "]"; 
            }
        }
        /// <summary>
        /// Colours are hex RGB strings; 帮派 and unmapped channels use the white default.
        /// </summary>
        public string ChannelColorStr
        {
            get
            {
                switch (Channel)
                {
                    case 频道筛选.世界: return "f8ff06";
                    case 频道筛选.私聊: return "d600cc";
                    case 频道筛选.系统: return "ff061e";
                    case 频道筛选.当前: return "ffffff";
                }
                return "ffffff";
            }
        }
        /// <summary>
        /// Omitted on private messages sent by the local player. Otherwise a VIP level above 0
        /// gives an image tag, e.g. vip 3 names the image vipdengji/v3.
        /// </summary>
        public string VipFormat
        {
            get
            {
                if (Channel == 频道筛选.私聊) 
                {
                    if (actorId == LocalPlayer.Inst.ActorID)
                    {
                        return string.Empty;
                    }
                }
                if (vip > 0)
                {
                    return "<image id=\"vipdengji/v" + vip.ToString() + "\">";
                }
                return string.Empty;
            }
        }
        public string WhoColorStr
        {
            get
            {
                if (actorId == LocalPlayer.Inst.ActorID) { return "06ff1e"; }
                return "ffffff";
            }
        }
        /// <summary>
        /// System messages have no sender part, and neither do the local player's own private
        /// messages. Other own messages show a plain name with a colon. Other players' names become
        /// ACTOR links, with a trailing colon except in private chat.
        /// </summary>
        public string WhoFormat
        {
            get
            {
                if (Channel == 频道筛选.系统) { return string.Empty; }
                if (actorId == LocalPlayer.Inst.ActorID)
                {
                    if (Channel == 频道筛选.私聊)
                    {
                        if (actorId == LocalPlayer.Inst.ActorID)
                        {
                            return string.Empty;
                        }
                        return "<a href=\"" + 超链接类型.ACTOR + "=" + actorId + ":" + name + "\">" + name + "</a></aend>";
                    }
                    return name + ":";
                }
                else if(Channel == 频道筛选.私聊)
                {
                    return "<a href=\"" + 超链接类型.ACTOR + "=" + actorId + ":" + name + "\">" + name + "</a></aend>";
                }
                return "<a href=\"" + 超链接类型.ACTOR + "=" + actorId + ":" + name + "\">" + name + "</a></aend>:";
            }
        }
        public string Msg
        {
            get
            {
                // Private messages are worded from the local player's side: outgoing ones name
                // targetName, incoming ones use the SharedShowStrings.对你说 text.
                if (Channel == 频道筛选.私聊)
                {
                    if (actorId == LocalPlayer.Inst.ActorID)
                    {
                        return "<font color=\"06ff1e\">" + SharedShowStrings.你对 + "<font color=\"ffffff\">" + targetName + "</font>" + SharedShowStrings.说 + ":</font><font color=\"ffffff\">" + msg + "</font>";
                    }
                    else
                    {
                        return "<font color=\"06ff1e\">" + SharedShowStrings.对你说 + ":</font><font color=\"ffffff\">" + msg + "</font>";
                    }
                }
                if (Channel == 频道筛选.系统)
                {
                    return "<font color=\"ff061e\">" + msg + "</font>";
                }
                return "<font color=\"ffffff\">" + msg + "</font>";
            }
        }
        /// <summary>
        /// Field order must match the sender: channel, actor id, name, target name, job, vip, text,
        /// face string, then the item data from SharedItemBag.ReadItemsData. Always returns true.
        /// </summary>
        public bool ReadChatMsg(Stream s)
        {
            StreamUtils.Read(s, out channel);
            StreamUtils.Read(s, out actorId);
            StreamUtils.Read(s, out name);
            StreamUtils.Read(s, out targetName);
            StreamUtils.Read(s, out job);
            StreamUtils.Read(s, out vip);
            StreamUtils.Read(s, out msg);
            StreamUtils.Read(s, out faceString);
            items = SharedItemBag.ReadItemsData(s);
            return true;
        }
    }

    class SharedChatMessages : AutoSingleT<SharedChatMessages>
    {
        public delegate void EventHandler(ChatMessage msg, bool limited);
        public event EventHandler OnChatOutput;

        /// <summary>
        /// Caps both the saved private-partner lists and the 私聊 channel's message limit.
        /// </summary>
        public const int SavedPrivateActorLimit = 30;

        /// <summary>
        /// Every stored message in arrival order. mChannelMsgs maps a 频道筛选 value to positions in
        /// this list, so the two must be changed together.
        /// </summary>
        private List<ChatMessage> mChatMessages = null;

        private Dictionary<byte, byte> mChannelLimits = null;
        private Dictionary<byte, List<int>> mChannelMsgs = null;
        public static int SendMsgCharLimit = 100;

        public SharedChatMessages()
        {
            mChatMessages = new List<ChatMessage>();
            Dictionary<byte, byte> limits = new Dictionary<byte, byte>();
            // Limits are keyed by the raw 聊天频道 byte. AddChatMessage looks up msg.channel here, so
            // a channel without an entry makes that lookup throw KeyNotFoundException.
            limits.Add((byte)聊天频道.当前, 40);
            limits.Add((byte)聊天频道.系统, 50);
            limits.Add((byte)聊天频道.世界, 40);
            limits.Add((byte)聊天频道.私聊, SavedPrivateActorLimit);
            limits.Add((byte)聊天频道.帮派, 50);
            mChannelLimits = limits;
            mChannelMsgs = new Dictionary<byte, List<int>>();
        }

        /// <summary>
        /// Parallel lists: index i of the id list and of the name list describe the same partner,
        /// most recent first.
        /// </summary>
        public static List<string> mSavedPravityActorList = new List<string>();
        public static List<string> mSavedPravityNameList = new List<string>();
        public static bool HasNewPravityChat = false;

        public sbyte this[string name]
        {
            get
            {
                if (!mSavedPravityNameList.Contains(name)) { return -1; }
                // RecordPrivateChat never grows the lists past 30, which keeps the index within
                // sbyte range.
                return (sbyte)mSavedPravityNameList.IndexOf(name);
            }
        }
        public TwoData<string, string> this[int index]
        {
            get
            {
                if (index < 0 || index >= mSavedPravityNameList.Count) { return null; }
                return new TwoData<string, string>(mSavedPravityActorList[index], mSavedPravityNameList[index]); 
            }
        }
        public List<string> PravityIDList { get { return mSavedPravityActorList; } }
        public List<string> PravityNameList { get { return mSavedPravityNameList; } }

        public static 频道筛选 选中筛选频道 = 频道筛选.综合;

        public static 聊天频道 选中发言频道 = 聊天频道.当前;
        public static string 选中私聊对象ID = string.Empty;
        public static string 选中私聊对象名 = string.Empty;

        public static int 选中私聊对象 = -1;

        /// <summary>
        /// A new partner goes to the front, dropping the oldest when 30 are stored. A known partner
        /// keeps its place, yet HasNewPravityChat is set in both cases.
        /// </summary>
        public void RecordPrivateChat(string id, string name)
        {
            if (!mSavedPravityActorList.Contains(id))
            {
                if (mSavedPravityActorList.Count >= SavedPrivateActorLimit)
                {
                    mSavedPravityActorList.RemoveAt(mSavedPravityActorList.Count - 1);
                    mSavedPravityNameList.RemoveAt(mSavedPravityNameList.Count - 1);
                }
                mSavedPravityActorList.Insert(0, id);
                mSavedPravityNameList.Insert(0, name);
            }
            HasNewPravityChat = true;
        }

        public void AddChatMessage(ChatMessage msg)
        {
            // Only incoming private messages register a partner; the local player's own messages
            // do not.
            if (msg.channel == (byte)聊天频道.私聊 && msg.actorId != LocalPlayer.Inst.ActorID)
            {
                RecordPrivateChat(msg.actorId, msg.name);
            }

            List<int> msgs = null;
            if (!mChannelMsgs.ContainsKey((byte)msg.Channel))
            {
                mChannelMsgs.Add((byte)msg.Channel, new List<int>());
            }
            msgs = mChannelMsgs[(byte)msg.Channel];
            // The index is taken before the append, so it equals the new message's position.
            msgs.Add(mChatMessages.Count);
            mChatMessages.Add(msg);

            int limit = mChannelLimits[msg.channel];
            int uplimit = limit / 2;
            bool limmited = false;
            // Once a channel holds more than its limit, its oldest half is dropped: with limit 40,
            // the 41st message removes 20 and leaves 21.
            if (msgs.Count > limit)
            {
                List<int> removed = msgs.GetRange(0, uplimit);
                // Removes from the highest recorded index down, so positions not yet removed are
                // not shifted before their turn.
                for (int i = uplimit - 1; i >= 0; i--) { mChatMessages.RemoveAt(removed[i]); }
                msgs.RemoveRange(0, uplimit);
                for (int i = 0; i < msgs.Count; i++)
                {
                    msgs[i] -= uplimit;
                }
                // Walks every filter value from 世界 up to max, skipping the trimmed channel and any
                // channel with no index list. Each remaining index is lowered by the number of
                // removed positions below it.
                for (频道筛选 c = 频道筛选.世界; c < 频道筛选.max; c++)
                {
                    if (c == msg.Channel) { continue; }
                    if (!mChannelMsgs.ContainsKey((byte)c)) { continue; }
                    List<int> cmsgs = mChannelMsgs[(byte)c];
                    for (int i = 0; i < cmsgs.Count; i++)
                    {
                        int idx = cmsgs[i];
                        cmsgs[i] -= removed.FindAll(r => r < idx).Count;
                    }
                }

                limmited = true;
            }
            mChannelMsgs[(byte)msg.Channel] = msgs;

            // limmited tells listeners whether older messages were dropped in this call.
            if (OnChatOutput != null) { OnChatOutput(msg, limmited); }
        }

        /// <summary>
        /// Goes through AddChatMessage, so system lines are trimmed and announced like any other
        /// message.
        /// </summary>
        public void AddSystemMessage(string s)
        {
            ChatMessage m = new ChatMessage();
            m.channel = (byte)聊天频道.系统;
            m.msg = s;
            AddChatMessage(m);
        }

        public ChatMessage[] this[频道筛选 type]
        {
            get
            {
                // 综合 returns a copy of every message. A channel with no list yet gives null rather
                // than an empty array, and indices outside the list are skipped.
                if (type == 频道筛选.综合) { return mChatMessages.ToArray(); }
                if (!mChannelMsgs.ContainsKey((byte)type)) { return null; }
                List<ChatMessage> ms = new List<ChatMessage>();
                List<int> idxs = mChannelMsgs[(byte)type];
                for (int i = 0; i < idxs.Count; i++)
                {
                    int idx = idxs[i];
                    if (idx < 0 || idx >= mChatMessages.Count) { continue; }
                    ms.Add(mChatMessages[idx]);
                }
                return ms.ToArray();
            }
        }
    }
}
