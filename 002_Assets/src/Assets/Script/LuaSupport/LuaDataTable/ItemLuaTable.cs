/*
 * Loads the item table from Lua rows and serves item definitions by integer ID. Each row's key is
 * read first and records its item ID in mLastReadItemID. The value's script column is then parsed
 * into static per-item lookups: drop rule, fixed gifts, currency, exchange recipes and buffs.
 * Static helpers answer gift and exchange queries from those lookups. The drop rule and drop list
 * tables fill in a gift's random drops. Because the lookups are static, OnDestroy clears them so a
 * later load starts empty.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UniLua;
    using Assets.Script.Text;
	using Assets.Script.Tools;
	using Assets.Script.Shared;
    public class ItemLuaTable : LuaTableReader<ItemLuaTable, ItemLuaTable.KeyDesc, ItemLuaTable.ValDesc>
    {
		public const LuaTableType TableType = LuaTableType.Item;
		/// <summary>
		/// ID from the most recent KeyDesc.Init. ParseScripts files every parsed script under this
		/// ID, so a row's key must be read before its value.
		/// </summary>
		private int mLastReadItemID;
		/// <summary>
		/// Item ID to the drop rule ID from a "drop(n)" script. Only the first drop script per item
		/// is kept.
		/// </summary>
		private static Dictionary<int, int> mDropItemList = new Dictionary<int, int>();
		/// <summary>
		/// Item ID to the fixed (item ID, count) pairs from "ai(id,count)" scripts, in script
		/// order.
		/// </summary>
		private static Dictionary<int, List<TwoData<int, short>>> mGivedItemList = new Dictionary<int, List<TwoData<int, short>>>();
		/// <summary>
		/// Item ID to the currency type and amount from "addMoney(type,amount)". A later script for
		/// the same item overwrites an earlier one.
		/// </summary>
		private static Dictionary<int, TwoData<货币类型, long>> mGivedCoinList = new Dictionary<int, TwoData<货币类型, long>>();
		/// <summary>
		/// Key is (owning item ID, tool item ID, tool count) and the value is the item received,
		/// from "exchangeItem(tool,num,dst)".
		/// </summary>
		private static Dictionary<ThreeData<int, int, byte>, int> mExchangeList = new Dictionary<ThreeData<int, int, byte>, int>();
		/// <summary>
		/// Item ID to (buffId, stacked, lastTime) from "addBuffD(...)". Only the first such script
		/// per item is stored.
		/// </summary>
		public static Dictionary<int, ThreeData<int, byte,int>> mAddBuffList = new Dictionary<int,ThreeData<int,byte,int>>();
        public static ItemLuaTable Inst { get{ return LuaDataTableProxy.Inst[LuaTableType.Item] as ItemLuaTable; } }

		public override void OnDestroy ()
		{
			// The lookups are static and outlive this instance, so without this a reload would hit
			// duplicate-key logs and keep stale entries.
			mDropItemList.Clear();
			mGivedItemList.Clear();
			mGivedCoinList.Clear();
			mExchangeList.Clear();
			mAddBuffList.Clear();
		}

        /// <summary>
        /// Returns null when the ID has no row. The lookup key is the shared cached KeyDesc, so it
        /// is only valid during this call.
        /// </summary>
        public ValDesc this[int id] { 
            get {
                KeyDesc key = KeyDesc.GenKey(id);
                if (!mTableDatas.ContainsKey(key))
                    return null;
                var val = mTableDatas[key] as ValDesc;
                return val;
            } 
        }

		/// <summary>
		/// Parses one call-style script and returns false if it is not recognised or a number fails
		/// to parse. The arguments are the text from the prefix length up to the first ')', split
		/// on commas with spaces removed. For example, "ai(1001, 5)" gives start 3 and end 10, so
		/// the text is "1001, 5", id is 1001 and count is 5. "g11" needs itemList1, and "g12" needs
		/// both lists. Otherwise those branches are skipped and false is returned.
		/// </summary>
		public static bool ParseAddItemScript(string script, ref int id, ref short count, List<TwoData<int, short>> itemList1 = null, List<TwoData<int, short>> itemList2 = null)
		{
			if (script.Contains("ai("))
			{
				int start = "ai(".Length;
				int end = script.IndexOf(")");
				if (start > 0 && end > 0)
				{
					string val = script.Substring(start, end - start);
					var temps = val.Split(",".ToCharArray());
					// Exactly two arguments are required. id and count are written only on
					// success.
					if (temps.Length == 2)
					{
						temps[0] = temps[0].Replace(" ", string.Empty);
						temps[1] = temps[1].Replace(" ", string.Empty);
						int itemID = 0;
						short itemCount = 0;
						if (!int.TryParse(temps[0], out itemID))
							return false;
						if (!short.TryParse(temps[1], out itemCount))
							return false;
						id = itemID;
						count = itemCount;
						return true;
					}
				}
			}
			else if (itemList1 != null && script.Contains("g11("))
			{
				int start = "g11(".Length;
				int end = script.IndexOf(")");
				if (start > 0 && end > 0)
				{
					string val = script.Substring(start, end - start);
					var temps = val.Split(",".ToCharArray());
					// The layout is param1, param2, itemNum, then itemNum (id,count) pairs. The
					// first two values are parsed but not used. For example,
					// "g11(0,0,2,10,1,11,3)" has 7 tokens and adds (10,1) and (11,3).
					if (temps.Length > 4)
					{
						int index = 0;
						int param1 = 0;
						int param2 = 0;
						int itemNum = 0;
						temps[index] = temps[index].Replace(" ", string.Empty);
						if (!int.TryParse(temps[index++], out param1))
							return false;
						temps[index] = temps[index].Replace(" ", string.Empty);
						if (!int.TryParse(temps[index++], out param2))
							return false;
						temps[index] = temps[index].Replace(" ", string.Empty);
						if (!int.TryParse(temps[index++], out itemNum))
							return false;
						for (int n = 0; n < itemNum; ++n)
						{
							int pos = index + n * 2;
							// A pair that would run past the end of the tokens is skipped silently
							// instead of failing.
							if (pos < temps.Length - 1)
							{
								int itemID = 0;
								short itemCount = 0;
								temps[pos] = temps[pos].Replace(" ", string.Empty);
								if (!int.TryParse(temps[pos], out itemID))
									return false;
								if (!short.TryParse(temps[pos + 1], out itemCount))
									return false;
								itemList1.Add(new TwoData<int, short>(itemID, itemCount));
							}
						}
						return true;
					}
				}
			}
			else if (itemList1 != null && itemList2 != null && script.Contains("g12("))
			{
				int start = "g12(".Length;
				int end = script.IndexOf(")");
				if (start > 0 && end > 0)
				{
					string val = script.Substring(start, end - start);
					var temps = val.Split(",".ToCharArray());
					// The layout is a count, that many (id,count) pairs into itemList1, then a
					// second count and its pairs into itemList2.
					if (temps.Length > 2)
					{
						int index = 0;
						int firstNum = 0;
						int secondNum = 0;
						temps[index] = temps[index].Replace(" ", string.Empty);
						if (!int.TryParse(temps[index++], out firstNum))
							return false;
						for (int n = 0; n < firstNum; ++n)
						{
							int itemID = 0;
							short itemCount = 0;
							// If the tokens run out, the pair is still added with whatever id or
							// count could be read, defaulting to 0.
							if (index < temps.Length)
							{
								temps[index] = temps[index].Replace(" ", string.Empty);
								if (!int.TryParse(temps[index++], out itemID))
									return false;
							}
							if (index < temps.Length)
							{
								temps[index] = temps[index].Replace(" ", string.Empty);
								if (!short.TryParse(temps[index++], out itemCount))
									return false;
							}
							itemList1.Add(new TwoData<int, short>(itemID, itemCount));
						}
						temps[index] = temps[index].Replace(" ", string.Empty);
						if (!int.TryParse(temps[index++], out secondNum))
							return false;
						for (int n = 0; n < secondNum; ++n)
						{
							int itemID = 0;
							short itemCount = 0;
							if (index < temps.Length)
							{
								temps[index] = temps[index].Replace(" ", string.Empty);
								if (!int.TryParse(temps[index++], out itemID))
									return false;
							}
							if (index < temps.Length)
							{
								temps[index] = temps[index].Replace(" ", string.Empty);
								if (!short.TryParse(temps[index++], out itemCount))
									return false;
							}
							itemList2.Add(new TwoData<int, short>(itemID, itemCount));
						}
						return true;
					}
				}
			}
			return false;
		}

		public static bool GiftIsCoins(int itemID)
		{
			return mGivedCoinList.ContainsKey(itemID);
		}

		public static bool GiftIsItems(int itemID)
		{
			return mDropItemList.ContainsKey(itemID);
		}

		/// <summary>
		/// Reports the currency an item grants. On a miss it returns false with ct set to max and
		/// cn set to 0.
		/// </summary>
		public static bool GetGiftGivedCoins(int itemID, ref 货币类型 ct, ref long cn)
		{
			ct = 货币类型.max;
			cn = 0;
			if (!mGivedCoinList.ContainsKey(itemID))
				return false;
			ct = mGivedCoinList[itemID].First;
			cn = mGivedCoinList[itemID].Second;
			return true;
		}

		/// <summary>
		/// Builds a gift's contents into caller-owned lists, which are cleared first. Fixed gifts
		/// and drop-all groups go into list. Groups drawn at random go into randomList. Both lists
		/// are sorted by quality and level. It returns false if the item has neither, or if its
		/// drop rule row is missing; in that case list may already hold the fixed gifts.
		/// </summary>
		public static bool GetGiftDropedItems(int itemID, ref List<TwoData<int, short>> list, ref int minNum, ref int maxNum, ref List<TwoData<int, short>> randomList)
		{
			list.Clear();
			minNum = 0;
			maxNum = 0;
			randomList.Clear();
			if (!mGivedItemList.ContainsKey(itemID) && !mDropItemList.ContainsKey(itemID))
				return false;
			if (mGivedItemList.ContainsKey(itemID))
				list.AddRange(mGivedItemList[itemID]);
			if (mDropItemList.ContainsKey(itemID))
			{
				var rule = DropRuleLuaTable.Inst[mDropItemList[itemID]];
				if (rule == null)
					return false;
				var minNums = new List<int>();
				var maxNums = new List<int>();
				for (int i = 0; i < rule.DropGroupIDList.Length; ++i)
				{
					var group = DropListLuaTable.Inst[rule.DropGroupIDList[i]];
					if (group == null)
						continue;
					// A group is added to the guaranteed list only when both the rule and the
					// group are marked drop-all. It adds 0 to both count lists so it does not
					// raise the random totals.
					if (rule.DropAll && group.DropAll)
					{
						for (int j = 0; j < group.ItemList.Length; ++j)
							list.Add(new TwoData<int, short>(group.ItemList[j], 1));
						minNums.Add(0);
						maxNums.Add(0);
					}
					else
					{
						for (int j = 0; j < group.ItemList.Length; ++j)
							randomList.Add(new TwoData<int, short>(group.ItemList[j], 1));
						minNums.Add((int)group.MinNum);
						maxNums.Add((int)group.MaxNum);
					}
				}
				// minNum sums the rule.MinNum smallest group minimums, and maxNum sums the
				// rule.MaxNum largest group maximums. For example, minimums [2,0,1] with MinNum 2
				// sort to [0,1,2] and give 1. Maximums [3,0,5] with MaxNum 2 become [5,3,0] and
				// give 8.
				minNums.Sort();
				maxNums.Sort();
				maxNums.Reverse();
				for (int i = 0; i < rule.MinNum && i < minNums.Count; ++i)
					minNum += minNums[i];
				for (int i = 0; i < rule.MaxNum && i < maxNums.Count; ++i)
					maxNum += maxNums[i];
			}
			var comparer = new ItemQualityAndLvComparer();
			list.Sort(comparer);
			randomList.Sort(comparer);
			return true;
		}

		/// <summary>
		/// Finds the first exchange entry, in dictionary enumeration order, whose tool item is
		/// srcID. It sets dstItemID and returns the tool count. With no match it returns 0 and
		/// leaves dstItemID unchanged.
		/// </summary>
		public static int ExchangeNeedCount(int srcID, ref int dstItemID)
		{
			if (mExchangeList.Count > 0)
			{
				foreach (var key in mExchangeList.Keys)
				{
					if (key.Middle == srcID)
					{
						dstItemID = mExchangeList[key];
						return key.End;
					}
				}
			}
			return 0;
		}

		public class KeyDesc : LuaTableKeyValue
        {
			private int id = -1;
            public KeyDesc() { }

            static KeyDesc CackeKey = new KeyDesc();
			public override int Count{ get{ return 1;}}
			/// <summary>
			/// Besides building the key, it publishes the ID through mLastReadItemID for the value
			/// parse of the same row.
			/// </summary>
			public override bool Init (StkId[] ps)
			{
				if (!LuaDataReadHelper.ReadNumber<int>(ps[0].V, out id))
					return false;
				Inst.mLastReadItemID = id;
				GenHashCode();
				return true;
			}

			private void GenHashCode ()
			{
				// The hash is the item ID itself.
				mHashCode = id;
			}

			/// <summary>
			/// Reuses one static instance on every call, so each call overwrites the key returned
			/// by the previous one.
			/// </summary>
			internal static KeyDesc GenKey(int id)
			{
				CackeKey.id = id;
				CackeKey.GenHashCode();
				return CackeKey;
			}
        }

        public class ValDesc : LuaTableKeyValue
        {
            private string name = string.Empty;
            private string desc = string.Empty;
			private 物品类型 type = 物品类型.max;
            private short subType = -1;
            private string image = string.Empty;
            private int imageIdx = -1;
            private 物品品质 quality = 物品品质.max;
            private int limitLv;
            private 职业类型 limitJob = 职业类型.max;
            private float cdTime;
            private int[] prefixIDs;
            private int sellPrice;
            private int stackLimit;
            private bool canSell = true;
            private bool canUse = true;
            private bool canDrop = true;
            private string shortName = string.Empty;
			
            public ValDesc() { }

            public override int Count { get { return 17; } }

            /// <summary>
            /// Reads the 17 columns in fixed order. Any numeric column that fails to read, or a
            /// script column that fails to parse, aborts the row with false. Text columns are read
            /// without a failure check.
            /// </summary>
            public override bool Init(StkId[] ps)
            {
                int i = 0;
                name = LuaDataReadHelper.ReadUtf8String(ps[i++].V);
                desc = LuaDataReadHelper.ReadUtf8String(ps[i++].V);
                int val = -1;
                if (!LuaDataReadHelper.ReadNumber(ps[i++].V, out val))
                    return false;
                type = (物品类型)val;
                if (!LuaDataReadHelper.ReadNumber(ps[i++].V, out subType))
                    return false;
                image = LuaDataReadHelper.ReadUtf8String(ps[i++].V);
				// Resolves the icon name to an atlas index once at load time, instead of on every
				// lookup.
				imageIdx = SharedAtlasMapper.GenItemIconAtlasKey(image);
                if (!LuaDataReadHelper.ReadNumber(ps[i++].V, out val))
                    return false;
                quality = (物品品质)val;
                string[] scripts = null;
                if (!LuaDataReadHelper.ReadNumber(ps[i++].V, out limitLv))
                    return false;
                if (!LuaDataReadHelper.ReadNumber(ps[i++].V, out val))
                    return false;
                limitJob = (职业类型)val;
                scripts = LuaDataReadHelper.ReadStringArray(ps[i++].V);
                // The script column is parsed here, mid-row, so its side tables are filled even if
                // a later column then fails.
                if (!ParseScripts(scripts)) return false;
                if (!LuaDataReadHelper.ReadNumber(ps[i++].V, out cdTime))
                    return false;
                int[] temps = null;
                prefixIDs = LuaDataReadHelper.ReadNumberArray(ps[i++].V, out temps);
                if (!LuaDataReadHelper.ReadNumber(ps[i++].V, out sellPrice))
                    return false;
                if (!LuaDataReadHelper.ReadNumber(ps[i++].V, out stackLimit))
                    return false;
                if (!LuaDataReadHelper.ReadNumber(ps[i++].V, out val))
                    return false;
                // The three flag columns are stored as numbers, and any non-zero value means true.
                canSell = val != 0;
                if (!LuaDataReadHelper.ReadNumber(ps[i++].V, out val))
                    return false;
                canUse = val != 0;
                if (!LuaDataReadHelper.ReadNumber(ps[i++].V, out val))
                    return false;
                canDrop = val != 0;
                shortName = LuaDataReadHelper.ReadUtf8String(ps[i++].V);
                return true;
            }

            /// <summary>
            /// Tries each entry against the script forms in order: drop, ai, addMoney,
            /// exchangeItem, addBuffD. Entries matching none of them are ignored. A number that
            /// fails to parse in a recognised form fails the whole row.
            /// </summary>
            private bool ParseScripts(string[] sps)
            {
				if (sps == null || sps.Length <= 0)
					return true;
				for (int i = 0; i < sps.Length; ++i)
				{
					int itemID = 0;
					short itemCount = 0;
					if (sps[i].Contains("drop("))
					{
						int start = "drop(".Length;
						int end = sps[i].IndexOf(")");
						if (start > 0 && end > 0)
						{
							string val = sps[i].Substring(start, end - start);
							int dropID = 0;
							// For example, "drop(7)" gives start 5 and end 6, so the text is "7".
							if (!Int32.TryParse(val, out dropID))
								return false;
							if (!mDropItemList.ContainsKey(Inst.mLastReadItemID))
								mDropItemList.Add(Inst.mLastReadItemID, dropID);
							else
								Debug.LogError(string.Format("物品[{0}]出现多个掉落组[{1}]!", Inst.mLastReadItemID, dropID));
							
						}
					}
					else if (ParseAddItemScript(sps[i], ref itemID, ref itemCount))
					{
						if (!mGivedItemList.ContainsKey(Inst.mLastReadItemID))
							mGivedItemList.Add(Inst.mLastReadItemID, new List<TwoData<int, short>>(){new TwoData<int,short>(itemID, itemCount)});
						else
							mGivedItemList[Inst.mLastReadItemID].Add(new TwoData<int,short>(itemID, itemCount));
					}
					else if (sps[i].Contains("addMoney("))
					{
						int start = "addMoney(".Length;
						int end = sps[i].IndexOf(")");
						if (start > 0 && end > 0)
						{
							string val = sps[i].Substring(start, end - start);
							var temps = val.Split(",".ToCharArray());
							if (temps.Length == 2)
							{
								temps[0] = temps[0].Replace(" ", string.Empty);
								temps[1] = temps[1].Replace(" ", string.Empty);
								int coinType = 0;
								long coinVal = 0;
								if (!int.TryParse(temps[0], out coinType))
									return false;
								if (!long.TryParse(temps[1], out coinVal))
									return false;
								mGivedCoinList[Inst.mLastReadItemID] =
										new TwoData<货币类型, long>((货币类型)coinType, coinVal);
							}
						}
					}
					else if (sps[i].Contains("exchangeItem("))
					{
						int start = "exchangeItem(".Length;
						int end = sps[i].IndexOf(")");
						if (start > 0 && end > 0)
						{
							string val = sps[i].Substring(start, end - start);
							var temps = val.Split(",".ToCharArray());
							if (temps.Length == 3)
							{
								temps[0] = temps[0].Replace(" ", string.Empty);
								temps[1] = temps[1].Replace(" ", string.Empty);
								temps[2] = temps[2].Replace(" ", string.Empty);
								int toolID = 0;
								byte toolNum = 0;
								int dstID = 0;
								if (!int.TryParse(temps[0], out toolID))
									return false;
								if (!byte.TryParse(temps[1], out toolNum))
									return false;
								if (!int.TryParse(temps[2], out dstID))
									return false;
								var key = new ThreeData<int, int, byte>(Inst.mLastReadItemID, toolID, toolNum);
								// An identical (item, tool, count) key is only logged, and the
								// first destination is kept.
								if (mExchangeList.ContainsKey(key))
									Debug.Log(string.Format("exchangeItem({0},{1},{2})脚本中出现完全相同的两个兑换物[{3}]", toolID, toolNum, dstID, Inst.mLastReadItemID));
								else
									mExchangeList.Add(key, dstID);
							}
						}
					}
					else if (sps[i].Contains("addBuffD("))
					{
						int start = "addBuffD(".Length;
						int end = sps[i].IndexOf(")");
						if (start > 0 && end > 0)
						{
							string val = sps[i].Substring(start, end - start);
							var temps = val.Split(",".ToCharArray());
							if (temps.Length == 3)
							{
								temps[0] = temps[0].Replace(" ", string.Empty);
								temps[1] = temps[1].Replace(" ", string.Empty);
								temps[2] = temps[2].Replace(" ", string.Empty);
								int buffId = 0;
								byte stacked = 0;
								int lastTime = 0;
								if (!int.TryParse(temps[0], out buffId))
									return false;
								if (!byte.TryParse(temps[1], out stacked))
									return false;
								if (!int.TryParse(temps[2], out lastTime))
									return false;
								if (!mAddBuffList.ContainsKey(Inst.mLastReadItemID))
									mAddBuffList.Add(Inst.mLastReadItemID, new ThreeData<int, byte, int>(buffId, stacked, lastTime));
							}
						}
					}
				}
				return true;
            }

			public string Name{ get { return name; } }
			public string Desc{ get { return desc; } }
			public bool IsEquip{ get { return type == 物品类型.装备; } }
			public 物品类型 ItemType { get { return type; } }
			/// <summary>
			/// Each of these casts the same stored subType to a different enum. None of them checks
			/// ItemType.
			/// </summary>
			public 装备物品类型 EquipType { get { return (装备物品类型)subType; } }
			public 恢复物品类型 RestoreType { get { return (恢复物品类型)subType; } }
			public 材料物品类型 MaterialType { get { return (材料物品类型)subType; } }
			public 礼包物品类型 GiftsType { get { return (礼包物品类型)subType; } }
			public 咒文物品类型 PaterType { get { return (咒文物品类型)subType; } }
			public 宝石物品类型 GemsType { get { return (宝石物品类型)subType; } }
			public 前后缀物品类型 SuffixType { get { return (前后缀物品类型)subType; } }
			public int SubType { get { return subType; } }
			public string ImageName{ get { return image; } }
			public int ImageIndex { get { return imageIdx; } }
			public int QualityValue{ get { return (int)quality; } }
			/// <summary>
			/// Qualities without a frame case, including 白色, return an empty name.
			/// </summary>
			public string QualityImageName
			{ get {
				switch (quality)
				{
				case 物品品质.灰色:
					return "灰色品质边框";
				case 物品品质.绿色:
					return "绿色品质边框";
				case 物品品质.蓝色:
					return "蓝色品质边框";
				case 物品品质.紫色:
					return "紫色品质边框";
				case 物品品质.红色:
					return "红色品质边框";
				case 物品品质.金色:
					return "金色品质边框";
				}
				return string.Empty;
				} 
			}
			/// <summary>
			/// Qualities without a case fall back to the gray frame.
			/// </summary>
			public int QualityImageIndex {
				get {
					switch (quality)
					{
						case 物品品质.灰色:
							return (int)公共图集名.物品边框_灰色;
						case 物品品质.绿色:
							return (int)公共图集名.物品边框_绿色;
						case 物品品质.蓝色:
							return (int)公共图集名.物品边框_蓝色;
						case 物品品质.紫色:
							return (int)公共图集名.物品边框_紫色;
						case 物品品质.红色:
							return (int)公共图集名.物品边框_红色;
						case 物品品质.金色:
							return (int)公共图集名.物品边框_金色;
					}
					return (int)公共图集名.物品边框_灰色;		
				}
			}
			/// <summary>
			/// Hex RGB with no '#', kept in step with QualityColor. For example, 1e is 30/255,
			/// about 0.12, and 86 is 134/255, about 0.52. Qualities without a case, including 灰色,
			/// give white.
			/// </summary>
			public string QualityColorHTTPStr
			{
				get {
					switch (quality)
					{
					case 物品品质.白色:
						return "ffffff";
					case 物品品质.绿色:
						return "00ff1e";
					case 物品品质.蓝色:
						return "0086ff";
					case 物品品质.紫色:
						return "ff00ff";
					case 物品品质.红色:
						return "ff0000";
					case 物品品质.金色:
						return "ffd700";
					}
					return "ffffff";
				}
			}
			public Color QualityColor {
				get {
					switch (quality)
					{
					case 物品品质.白色:
						return new Color(1, 1, 1);
					case 物品品质.绿色:
						return new Color(0, 1, 0.12f);
					case 物品品质.蓝色:
						return new Color(0, 0.52f, 1);
					case 物品品质.紫色:
						return new Color(1, 0, 1);
					case 物品品质.红色:
						return new Color(1, 0, 0);
					case 物品品质.金色:
						return new Color(1, 0.84f, 0);
					}
					return new Color(1, 1, 1);					
				}
			}
			public bool CanSelled{ get { return canSell; } }
			public bool CanUsed { get{ return canUse; } }
			public bool CanDroped { get { return canDrop; } }
			public int SellPrice{ get { return sellPrice; } }
			public int LimitLV{ get { return limitLv; } }
			public 职业类型 LimitJob{ get { return limitJob; } }
			public string ShortName{ get { return shortName; } }
			public float CDSecs { get { return cdTime; } }
			public int StackLimit { get { return stackLimit; } }
			/// <summary>
			/// Returns the highest ResetPrice among this item's prefix rows, or 0 if there are
			/// none. Each row's PartMask is ORed into mask without clearing it first, so it adds to
			/// the caller's bits. Prefix IDs with no row are skipped.
			/// </summary>
			public int GetRePrefixInfo(ref uint mask)
			{
				if (prefixIDs == null || prefixIDs.Length <= 0)
					return 0;
				var price = 0;
				var prefix = PrefixLuaTable.Inst;
				for (int i = 0; i < prefixIDs.Length; ++i)
				{
					var val = prefix[prefixIDs[i]];
					if (val == null)
						continue;
					if (price < val.ResetPrice)
						price = val.ResetPrice;
					mask |= val.PartMask;
				}
				return price;
			}
			/// <summary>
			/// True for prefix/suffix items and for the two disassembly material subtypes.
			/// Everything else gives false.
			/// </summary>
			public bool ResolveCanGetItemType
			{
				get {
					if(ItemType == 物品类型.前后缀)
						return true;
					else if(ItemType == 物品类型.材料)
					{
						if(MaterialType == 材料物品类型.装备分解材料)
							return true;
						else if(MaterialType == 材料物品类型.饰品分解材料)
							return true;
					}
					return false;
				}
			}
        }
    }
}
