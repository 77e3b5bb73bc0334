/*
 * Keeps the player's mail in three dictionaries keyed by mail id, one per category. MailInfo
 * decodes a single mail body and derives flags and a countdown from it. ReadMailList takes a batch
 * from the stream and, depending on the update mode, resets the store, merges into it or removes
 * from it. The indexers and the unread count read from the same three dictionaries.
 */
using Assets.Script.Text;
using Assets.Script.Tools;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace Assets.Script.Shared
{
    public class MailInfo
    {
        private string title;
        private string msg;
        private byte readFlag;
        private string senderName;
        private long date;
        private int attachGold;
        private long attachSilver;
        private int rentGold;
        private long rentSilver;
        private long mailDelay;
        private ItemBaseData[] items;
        private float realTime;

        public string Title { get { return title; } }
        public string Message { get { return msg; } }
        /// <summary>
        /// Only a flag value of exactly 1 counts as read.
        /// </summary>
        public bool Readed { get { return readFlag == 1; } }
        public string Sender { get { return senderName; } }
        public long RecvDate { get { return date; } }
        public int Gold { get { return attachGold; } }
        public long Money { get { return attachSilver; } }
        public int NeedGold { get { return rentGold; } }
        public long NeedMoney { get { return rentSilver; } }
        public int ItemCount { get { return items != null ? items.Length : 0; } }
        /// <summary>
        /// Indexes past the item count return null; an empty or missing item array gives a count of
        /// 0.
        /// </summary>
        public ItemBaseData this[int idx] { get { return idx < ItemCount ? items[idx] : null; } }
        /// <summary>
        /// A delay of -1 marks a mail with no timer.
        /// </summary>
        public bool NoTimer { get { return mailDelay == -1; } }
        /// <summary>
        /// Converts the delay from milliseconds to seconds, for example 90000 becomes 90.
        /// </summary>
        private float Delay { get { return (float)(mailDelay * 0.001); } }
        /// <summary>
        /// The setter stores a start point on the realtimeSinceStartup clock. The getter returns
        /// the seconds remaining, clamped at 0. Example: Delay 90, start 10, now 40 gives 90 - 30 =
        /// 60.
        /// </summary>
        public float RealTime
        {
            get
            {
                float t = Time.realtimeSinceStartup - realTime;
                if (Delay - t < 0f) return 0f;
                return Delay - t;
            }
            set
            {
                realTime = value; 
            }
        }
        /// <summary>
        /// True when gold or silver is attached; otherwise it falls back to whether any items are
        /// attached.
        /// </summary>
        public bool HasAttach { get { return attachGold > 0 || attachSilver > 0 ? true : HasAttachItem; } }
        public bool HasAttachItem { get { return items != null && items.Length > 0 ? true : false; } }
        /// <summary>
        /// A mail counts as charged when either rent amount is above zero.
        /// </summary>
        public bool IsChargeAttach { get { return rentGold > 0 || rentSilver > 0 ? true : false; } }

        /// <summary>
        /// The fields are read in wire order, with the item list decoded last by SharedItemBag.
        /// </summary>
        public void Read(Stream s)
        {
            StreamUtils.Read(s, out title);
            StreamUtils.Read(s, out msg);
            StreamUtils.Read(s, out readFlag);
            StreamUtils.Read(s, out senderName);
            StreamUtils.Read(s, out date);
            StreamUtils.Read(s, out attachGold);
            StreamUtils.Read(s, out attachSilver);
            StreamUtils.Read(s, out rentGold);
            StreamUtils.Read(s, out rentSilver);
            StreamUtils.Read(s, out mailDelay);
            items = SharedItemBag.ReadItemsData(s);
        }
    }
    public class SharedMailInfo : AutoSingleT<SharedMailInfo>
    {
        public static 邮件分类 RestoreMailType = 邮件分类.max;
        public static int RestoreMailID = -1;
        private Dictionary<int, MailInfo> mSystemMailList = new Dictionary<int, MailInfo>();
        private Dictionary<int, MailInfo> mPlayerMailList = new Dictionary<int, MailInfo>();
        private Dictionary<int, MailInfo> mAuctionMailList = new Dictionary<int, MailInfo>();

        /// <summary>
        /// Searches the system, player and auction dictionaries in that order. An id present in
        /// more than one returns the first match, and an unknown id returns null.
        /// </summary>
        public MailInfo this[int id]
        {
            get
            {
                if (mSystemMailList.ContainsKey(id)) return mSystemMailList[id];
                if (mPlayerMailList.ContainsKey(id)) return mPlayerMailList[id];
                if (mAuctionMailList.ContainsKey(id)) return mAuctionMailList[id];
                return null;
            }
        }
        /// <summary>
        /// Returns the live dictionary, so callers can change the store directly. Categories
        /// without a case here return null.
        /// </summary>
        public Dictionary<int, MailInfo> this[邮件分类 t]
        {
            get
            {
                switch (t)
                {
                    case 邮件分类.系统: return mSystemMailList;
                    case 邮件分类.玩家: return mPlayerMailList;
                    case 邮件分类.拍卖行: return mAuctionMailList;
                }
                return null;
            }
        }
        public MailInfo this[邮件分类 t, int id]
        {
            get
            {
                Dictionary<int, MailInfo> d = null;
                switch (t)
                {
                    case 邮件分类.系统: d = mSystemMailList; break;
                    case 邮件分类.玩家: d = mPlayerMailList; break;
                    case 邮件分类.拍卖行: d = mAuctionMailList; break;
                }
                if (d != null && d.ContainsKey(id)) return d[id];
                return null;
            }
        }
        /// <summary>
        /// Counts mail not marked as read across all three categories on each call.
        /// </summary>
        public int NoReadableCount
        {
            get
            {
                int c = 0;
                foreach (MailInfo i in mSystemMailList.Values)
                {
                    if (!i.Readed) c++;
                }
                foreach (MailInfo i in mPlayerMailList.Values)
                {
                    if (!i.Readed) c++;
                }
                foreach (MailInfo i in mAuctionMailList.Values)
                {
                    if (!i.Readed) c++;
                }
                return c;
            }
        }

        /// <summary>
        /// The stream holds an int count, then for each mail an int id, a category byte and a full
        /// mail body. The 初始化 mode empties all three dictionaries first. A count of zero or less
        /// returns an empty array. The returned ids follow stream order.
        /// </summary>
        public int[] ReadMailList(邮件更新模式 t, Stream s)
        {
            if (t == 邮件更新模式.初始化)
            {
                mSystemMailList.Clear();
                mPlayerMailList.Clear();
                mAuctionMailList.Clear();
            }
            List<int> idlist = new List<int>();
            int c = 0;
            StreamUtils.Read(s, out c);
            if (c > 0)
            {
                for (int i = 0; i < c; i++)
                {
                    int id = -1;
                    StreamUtils.Read(s, out id);
                    byte mt = 0;
                    StreamUtils.Read(s, out mt);
                    Dictionary<int, MailInfo> tmp = null;
                    switch((邮件分类)mt)
                    {
                        case 邮件分类.系统: tmp = mSystemMailList; break;
                        case 邮件分类.玩家: tmp = mPlayerMailList; break;
                        case 邮件分类.拍卖行: tmp = mAuctionMailList; break;
                    }
                    // In delete mode the entry is removed, but the body is still decoded into a
                    // throwaway MailInfo. Without that, the next record would start in the middle
                    // of this one.
                    if(t == 邮件更新模式.删除)
                    {
                        if (tmp.ContainsKey(id))
                        {
                            tmp.Remove(id);
                        }
                        MailInfo info = new MailInfo();
                        info.Read(s);
                        idlist.Add(id);
                    }
                    else
                    {
                        // An existing entry is re-read in place, so references already held to
                        // that MailInfo see the new values.
                        if (tmp.ContainsKey(id))
                        {
                            tmp[id].Read(s);
                        }
                        else
                        {
                            MailInfo info = new MailInfo();
                            info.Read(s);
                            tmp.Add(id, info);
                        }
                        idlist.Add(id);
                    }
                }
            }
            return idlist.ToArray();
        }
    }
}
