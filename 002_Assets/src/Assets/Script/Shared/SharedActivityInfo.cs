/*
 * Keeps the client's copy of the event list and of the detail, leaderboard rows and arena results
 * the server sends, each parsed field by field from a Stream in a fixed order that must match the
 * message. SharedActivityInfo stores every ActivityInfo in a dictionary by id and keeps two id
 * lists, one for 活动类型.每日 and one for 活动类型.限时, which its indexers walk to return events by type or
 * by bound function. ReadActivityList rebuilds the whole list with names and dates, and
 * ReadActivityInfo then fills in one event's detail, creating the event if it is missing.
 * ActivityForeverInfo, ActivityGoldGodInfo and ArenaHonourInfo are read-only rows filled straight
 * from the stream when constructed.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Text;
using Assets.Script.Tools;

namespace Assets.Script.Shared
{
	/// <summary>
	/// One event: id, name and type come from the constructor, dates and the reward flag from
	/// ReadDate, and level, state, counts, reward groups, image and bound function from Read.
	/// </summary>
	public class ActivityInfo
	{
		private int actId;
		private string name;
		private 活动类型 div;
		private int level;
		private string std;
		private string edd;
		private string st;
		private string ed;
		/// <summary>
		/// Started is true only when the server sent 1 here.
		/// </summary>
		private byte state;
		private byte times;
		private byte times1;
		private byte canReward;
		private string desc = string.Empty;
		private bool dataOvered = false;
		/// <summary>
		/// Each entry is one '#'-separated group from ParseAddItems; the exchange lists get a group
		/// only when that group produced exchange items, so their indices need not line up with
		/// addItemIDs.
		/// </summary>
		private List<TwoData<int, short>[]> addItemIDs = new List<TwoData<int, short>[]>();
		private List<TwoData<int, short>[]> exchangeItemIDs1 = new List<TwoData<int, short>[]>();
        private List<TwoData<int, short>[]> exchangeItemIDs2 = new List<TwoData<int, short>[]>();
		private string image = string.Empty;
		private 活动绑定功能类型 funcType = 活动绑定功能类型.max;

		public ActivityInfo(int id, string n, byte d)
		{
			actId = id;
			name = n;
            div = (活动类型)d;
		}

		public int ID
		{
			get { return actId; }
		}

		public string Name
		{
			get { return name; }
		}

		public string Desc
		{
			get { return desc; }
		}

		public 活动类型 Div
		{
			get { return div; }
		}

		public int Lv
		{
			get { return level; }
		}

		public string StartDate
		{
			get { return std; }
		}

		public string EndedDate
		{
			get { return edd; }
		}

		public string StartTimer
		{
			get { return st; }
		}

		public string EndedTimer
		{
			get { return ed; }
		}

		public bool Started
		{
			get { return state == 1; }
		}

		public byte Times
		{
			get { return times; }
		}

		public byte MaxTimes
		{
			get { return times1; }
		}

		/// <summary>
		/// The setter stores only 1 or 0 and the getter is true only for 1, so any other byte read
		/// from the server reads as false.
		/// </summary>
		public bool CanRewrad
		{
			set { if (value) { canReward = 1; } else { canReward = 0; } }
			get { return canReward == 1; }
		}

		/// <summary>
		/// Returns null instead of throwing when idx is outside the parsed groups; ExchangeItem1
		/// and ExchangeItem2 follow the same rule.
		/// </summary>
		public TwoData<int, short>[] this[int idx]
		{
			get
			{
				if (idx < 0 || idx >= addItemIDs.Count) { return null; }
				return addItemIDs[idx];
			}
		}

		public string Image
		{
			get { return image; }
		}

		public 活动绑定功能类型 FuncType
		{
			get { return funcType; }
		}

		public bool DataOvered
		{
			set { dataOvered = value; }
			get { return dataOvered; }
		}

		public TwoData<int, short>[] ExchangeItem1(int idx)
		{
			if (idx < 0 || idx >= exchangeItemIDs1.Count) { return null; }
			return exchangeItemIDs1[idx];
		}

		public TwoData<int, short>[] ExchangeItem2(int idx)
		{
			if (idx < 0 || idx >= exchangeItemIDs2.Count) { return null; }
			return exchangeItemIDs2[idx];
		}

		/// <summary>
		/// Reads start date, end date, start time, end time and the reward flag in that order. A
		/// date of five or more characters loses its first five, then each '/' becomes
		/// SharedShowStrings.月 text and each space SharedShowStrings.日 text, so 'xxxxxab/cd ' ends
		/// as 'ab', 月, 'cd', 日.
		/// </summary>
		public void ReadDate(Stream s)
		{
			StreamUtils.Read(s, out std);
			StreamUtils.Read(s, out edd);
			if (std.Length >= 5) { std = std.Substring(5); }
			std = std.Replace("/", SharedShowStrings.月.ToString());
			std = std.Replace(" ", SharedShowStrings.日.ToString());
			if (edd.Length >= 5) { edd = edd.Substring(5); }
			edd = edd.Replace("/", SharedShowStrings.月.ToString());
			edd = edd.Replace(" ", SharedShowStrings.日.ToString());
			StreamUtils.Read(s, out st);
			StreamUtils.Read(s, out ed);
			StreamUtils.Read(s, out canReward);
		}

		/// <summary>
		/// Reads level, state, times, max times, the reward string, image and the bound function
		/// byte, then sets dataOvered so callers can tell the detail has arrived.
		/// </summary>
		public void Read(string d, Stream s)
		{
			// Each closing anchor tag gets an extra </aend> tag right after it.
			desc = d.Replace("</a>", "</a></aend>");
			StreamUtils.Read(s, out level);
			StreamUtils.Read(s, out state);
			StreamUtils.Read(s, out times);
			StreamUtils.Read(s, out times1);
			string addItemStr = string.Empty;
			StreamUtils.Read(s, out addItemStr);
			addItemIDs.Clear();
			exchangeItemIDs1.Clear();
			exchangeItemIDs2.Clear();
			ParseAddItems(addItemStr);
			StreamUtils.Read(s, out image);
			byte bindFunc = 0;
			StreamUtils.Read(s, out bindFunc);
			funcType = (活动绑定功能类型)bindFunc;
			dataOvered = true;
		}

		/// <summary>
		/// Splits into groups on '#' and each group into entries on ':', handing every entry to
		/// ItemLuaTable.ParseAddItemScript and keeping only those it accepts; 'a:b#c' gives two
		/// groups, one from a and b and one from c.
		/// </summary>
		private void ParseAddItems(string str)
		{
			string[] itemArr = str.Split("#".ToCharArray());
			// When the first group is empty, as with the leading '#' in '#a', nothing at all is
			// parsed.
			if (itemArr.Length > 0 && !string.IsNullOrEmpty(itemArr[0]))
			{
				for (int i = 0; i < itemArr.Length; i++)
				{
					if (string.IsNullOrEmpty(itemArr[i])) { continue; }
					List<TwoData<int, short>> addItemList = null;
					List<TwoData<int, short>> exchangeItemList1 = new List<TwoData<int, short>>();
					List<TwoData<int, short>> exchangeItemList2 = new List<TwoData<int, short>>();
					string[] items = itemArr[i].Split(":".ToCharArray());
					// A group whose first entry is empty leaves addItemList null and adds no
					// reward group, while empty entries after the first are only skipped.
					if (items.Length > 0 && !string.IsNullOrEmpty(items[0]))
					{
						addItemList = new List<TwoData<int, short>>();
						for (int j = 0; j < items.Length; j++)
						{
							if (string.IsNullOrEmpty(items[j])) { continue; }
							int id = 0;
							short num = 0;
							List<TwoData<int, short>> eitemList1 = new List<TwoData<int, short>>();
							List<TwoData<int, short>> eitemList2 = new List<TwoData<int, short>>();
							if (ItemLuaTable.ParseAddItemScript(items[j], ref id, ref num, eitemList1, eitemList2))
							{
								addItemList.Add(new TwoData<int, short>(id, num));
								if (eitemList1.Count > 0) { exchangeItemList1.AddRange(eitemList1.ToArray()); }
								if (eitemList2.Count > 0) { exchangeItemList2.AddRange(eitemList2.ToArray()); }
							}
						}
					}
					// A group whose entries were all rejected still adds an empty array here.
					if (addItemList != null) { addItemIDs.Add(addItemList.ToArray()); }
					if (exchangeItemList1.Count > 0) { exchangeItemIDs1.Add(exchangeItemList1.ToArray()); }
					if (exchangeItemList2.Count > 0) { exchangeItemIDs2.Add(exchangeItemList2.ToArray()); }
				}
			}
		}
	}

	/// <summary>
	/// One leaderboard row, read as name, kill count, exp and damage in that order.
	/// </summary>
	public class ActivityForeverInfo
	{
		private string name;
		private int kill;
		private int exp;
		private long damage;

		public ActivityForeverInfo(Stream s)
		{
			Read(s);
		}

		public string Name
		{
			get { return name; }
		}

		public int Killed
		{
			get { return kill; }
		}

		public int Exp
		{
			get { return exp; }
		}

		public long Damage
		{
			get { return damage; }
		}

		public void Read(Stream s)
		{
			StreamUtils.Read(s, out name);
			StreamUtils.Read(s, out kill);
			StreamUtils.Read(s, out exp);
			StreamUtils.Read(s, out damage);
		}
	}

	public class ActivityGoldGodInfo
	{
		private string name;
		private int gold;
		private int silver;
		private int time;
		private TwoData<int, int>[] items;
		/// <summary>
		/// Drop values keyed by the byte form of the type sent in the message.
		/// </summary>
		private Dictionary<byte, int> item = new Dictionary<byte, int>();

		public ActivityGoldGodInfo(Stream s)
		{
			Read(s);
		}

		public string Name
		{
			get { return name; }
		}

		public int Gold
		{
			get { return gold; }
		}

		public int Money
		{
			get { return silver; }
		}

		public float Time
		{
			get { return time; }
		}

		/// <summary>
		/// Types the message did not carry read as 0.
		/// </summary>
		public int this[GoldGodDropItemType t]
		{
			get { return item.ContainsKey((byte)t) ? item[(byte)t] : 0; }
		}

		/// <summary>
		/// Clears the dictionary first so a repeated Read replaces entries instead of merging them;
		/// after name, gold, silver and time it reads a count byte and that many pairs of ints.
		/// </summary>
		public void Read(Stream s)
		{
			item.Clear();
			StreamUtils.Read(s, out name);
			StreamUtils.Read(s, out gold);
			StreamUtils.Read(s, out silver);
			StreamUtils.Read(s, out time);
			byte c = 0;
			StreamUtils.Read(s, out c);
			if (c > 0)
			{
				for (int i = 0; i < c; i++)
				{
					int it = 0, id = 0;
					StreamUtils.Read(s, out it);
					StreamUtils.Read(s, out id);
					// The key is cast to byte, so 300 lands on key 44, and a later pair with the
					// same key overwrites the earlier value.
					if (item.ContainsKey((byte)it)) { item[(byte)it] = id; }
					else { item.Add((byte)it, id); }
				}
			}
		}
	}

	public class SharedActivityInfo : AutoSingleT<SharedActivityInfo>
	{
		public static bool RecvListOpenView = false;
		/// <summary>
		/// Holds every event by id; the two lists below hold only ids that point into it.
		/// </summary>
		private Dictionary<int, ActivityInfo> mActivityList = new Dictionary<int, ActivityInfo>();
		private List<int> mDay2DayList = new List<int>();
		private List<int> mTimerList = new List<int>();
		private ActivityForeverInfo[] mForeverList;
		private ActivityGoldGodInfo[] mGoldGodList;
		private int mForeverWave;

		public SharedActivityInfo()
		{
			
		}

		public ActivityInfo this[int id]
		{
			get { return mActivityList.ContainsKey(id) ? mActivityList[id] : null; }
		}

		/// <summary>
		/// Builds a new list on each call, walking the id list for that type in order and skipping
		/// ids the dictionary lacks.
		/// </summary>
		public List<ActivityInfo> this[活动类型 t]
		{
			get
			{
				List<int> list = null;
				switch (t)
				{
					case 活动类型.每日: { list = mDay2DayList; } break;
                    case 活动类型.限时: { list = mTimerList; } break;
				}
				List<ActivityInfo> acts = new List<ActivityInfo>();
				for (int i = 0; i < list.Count; i++)
				{
					if (!mActivityList.ContainsKey(list[i])) { continue; }
					acts.Add(mActivityList[list[i]]);
				}
				return acts;
			}
		}

		/// <summary>
		/// Returns the first event of that type, in list order, whose FuncType equals bt, or null
		/// when none matches.
		/// </summary>
		public ActivityInfo this[活动类型 t, 活动绑定功能类型 bt]
		{
			get
			{
				List<int> list = null;
				switch (t)
				{
                    case 活动类型.每日: { list = mDay2DayList; } break;
                    case 活动类型.限时: { list = mTimerList; } break;
				}
				for (int i = 0; i < list.Count; i++)
				{
					if (!mActivityList.ContainsKey(list[i])) { continue; }
					if (mActivityList[list[i]].FuncType == bt) { return mActivityList[list[i]]; }
				}
				return null;
			}
		}

		public int ForeverWave
		{
			get { return mForeverWave; }
		}

		public ActivityForeverInfo[] ForeverList
		{
			get { return mForeverList; }
		}

		public ActivityGoldGodInfo[] GoldGodList
		{
			get { return mGoldGodList; }
		}

		public void ClearActivityInfo()
		{
			mActivityList.Clear();
			mDay2DayList.Clear();
			mTimerList.Clear();
		}

		/// <summary>
		/// Marks every 每日 event as lacking detail so its DataOvered reads false until
		/// ReadActivityInfo fills it again.
		/// </summary>
		public void ResetD2DData()
		{
			for (int i = 0; i < mDay2DayList.Count; i++)
			{
				ActivityInfo ai = mActivityList[mDay2DayList[i]];
				ai.DataOvered = false;
			}
		}

		/// <summary>
		/// Replaces the whole event list: reads a count, then for each event its id, name, type
		/// byte and the date block that ReadDate takes. Detail is not in this message, so
		/// DataOvered stays false until ReadActivityInfo runs.
		/// </summary>
		public void ReadActivityList(Stream s)
		{
			mActivityList.Clear();
			mDay2DayList.Clear();
			mTimerList.Clear();
			int c = 0;
			StreamUtils.Read(s, out c);
			if (c > 0)
			{
				List<int> list = null;
				for (int i = 0; i < c; i++)
				{
					int id = 0;
					StreamUtils.Read(s, out id);
					string n = null;
					StreamUtils.Read(s, out n);
					byte dt = 0;
					StreamUtils.Read(s, out dt);
					switch ((活动类型)dt)
					{
                        case 活动类型.每日: { list = mDay2DayList; } break;
                        case 活动类型.限时: { list = mTimerList; } break;
					}
					ActivityInfo ai = new ActivityInfo(id, n, dt);
					ai.ReadDate(s);
					// Dictionary.Add throws if the message repeats an id.
					mActivityList.Add(id, ai);
					if (!list.Contains(id)) { list.Add(id); }
				}
				// Both lists end in ascending id order, which decides what the type indexers
				// return first.
				mDay2DayList.Sort(delegate(int a1, int a2)
				{
					ActivityInfo ai1 = mActivityList[a1];
					ActivityInfo ai2 = mActivityList[a2];
					if (ai1.ID < ai2.ID) { return -1; }
					if (ai1.ID > ai2.ID) { return 1; }
					return 0;
				});
				mTimerList.Sort(delegate(int a1, int a2)
				{
					ActivityInfo ai1 = mActivityList[a1];
					ActivityInfo ai2 = mActivityList[a2];
					if (ai1.ID < ai2.ID) { return -1; }
					if (ai1.ID > ai2.ID) { return 1; }
					return 0;
				});
			}
		}

		/// <summary>
		/// Reads an id, name, description string and type byte, then the fields ActivityInfo.Read
		/// takes. An unknown id is created and appended to the end of its type list without
		/// re-sorting; a known id keeps its name and type and is updated in place. Returns the id
		/// so the caller can look the event up.
		/// </summary>
		public int ReadActivityInfo(Stream s)
		{
			int actId = 0;
			StreamUtils.Read(s, out actId);
			string actName = null;
			StreamUtils.Read(s, out actName);
			string str = null;
			StreamUtils.Read(s, out str);
			byte dt = 0;
			StreamUtils.Read(s, out dt);
			ActivityInfo ai = null;
			if (!mActivityList.ContainsKey(actId))
			{
				List<int> list = null;
				switch ((活动类型)dt)
				{
					case 活动类型.每日: { list = mDay2DayList; } break;
					case 活动类型.限时: { list = mTimerList; } break;
				}
				ai = new ActivityInfo(actId, actName, dt);
				mActivityList.Add(actId, ai);
				if (!list.Contains(actId)) { list.Add(actId); }
			}
			else { ai = mActivityList[actId]; }
			ai.Read(str, s);
			return actId;
		}

		public int ReadForeverWaveInfo(Stream s)
		{
			StreamUtils.Read(s, out mForeverWave);
			return mForeverWave;
		}

		/// <summary>
		/// A count of 0 leaves ForeverList null rather than empty, and the byte count limits it to
		/// 255 rows.
		/// </summary>
		public void ReadForeverAssigned(Stream s)
		{
			mForeverList = null;
			byte t = 0;
			StreamUtils.Read(s, out t);
			if (t > 0)
			{
				mForeverList = new ActivityForeverInfo[t];
				for (int i = 0; i < t; i++) { mForeverList[i] = new ActivityForeverInfo(s); }
			}
		}

		public void ReadGoldGodAssigned(Stream s)
		{
			// As with ForeverList, a count of 0 leaves GoldGodList null.
			mGoldGodList = null;
			byte t = 0;
			StreamUtils.Read(s, out t);
			if (t > 0)
			{
				mGoldGodList = new ActivityGoldGodInfo[t];
				for (int i = 0; i < t; i++) { mGoldGodList[i] = new ActivityGoldGodInfo(s); }
			}
		}
	}

	/// <summary>
	/// One arena honour result, read in the constructor as name, a state int cast to HonourState,
	/// damage, then con, cwin and killed.
	/// </summary>
	public class ArenaHonourInfo
	{
		private string name;
		private HonourState state;
		private long dam;
		private int con;
		private int cwin;
		private int killed;

		public ArenaHonourInfo(Stream s)
		{
			StreamUtils.Read(s, out name);
			int st = 0;
			StreamUtils.Read(s, out st);
			state = (HonourState)st;
			StreamUtils.Read(s, out dam);
			StreamUtils.Read(s, out con);
			StreamUtils.Read(s, out cwin);
			StreamUtils.Read(s, out killed);
		}

		public string Name
		{
			get { return name; }
		}

		public HonourState State
		{
			get { return state; }
		}

		public long Damage
		{
			get { return dam; }
		}

		public int Honour
		{
			get { return con; }
		}

		public int Winner
		{
			get { return cwin; }
		}

		public int Killed
		{
			get { return killed; }
		}
	}
}
