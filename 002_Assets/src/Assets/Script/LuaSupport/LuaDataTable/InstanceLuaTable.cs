/*
 * Holds dungeon instance rows read from Lua, keyed by one integer id. Each row has names, type,
 * settlement type, level limit, daily count, series id, scene and map lists, achievements and
 * display strings. OnDataLoaded groups instance ids by series as rows load, so GetSeriesInInsts
 * can return every instance of a series. The int indexer looks a row up through a shared probe
 * key. Static helpers map each 副本类型 to a label outline colour, a Color and a matching hex colour
 * string.
 */
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.LuaSupport.LuaDataTable 
{
    public class InstanceLuaTable : LuaTableReader<InstanceLuaTable, InstanceLuaTable.KeyDesc, InstanceLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.Instance;
        
        public static InstanceLuaTable Inst { get { return LuaDataTableProxy.Inst[LuaTableType.Instance] as InstanceLuaTable; } }
        

        /// <summary>
        /// A live view of the loaded keys, so it reflects later changes to the table; each
        /// element's ID gives the instance id.
        /// </summary>
        public Dictionary<KeyDesc, ValDesc>.KeyCollection KeyList
        {
            get 
            {
                return mTableDatas.Keys;
            }
        }

        /// <summary>
        /// Maps a series id to its instance ids; the 10 is only an initial capacity.
        /// </summary>
        private Dictionary<byte/*seriesid*/, List<int>/*instids*/> mSeries2InstMapper =
            new Dictionary<byte, List<int>>(10);

        protected override void OnDataLoaded(KeyDesc k, ValDesc d)
        {
            // A SeriesID of 0 means the row is in no series, so it is not mapped. The first row of
            // a series creates its list, and later rows append their id unless it is already
            // there.
            if (d.SeriesID > 0)
            {
                if (!mSeries2InstMapper.ContainsKey(d.SeriesID))
                    mSeries2InstMapper.Add(d.SeriesID, new List<int> { k.ID });
                else if (!mSeries2InstMapper[d.SeriesID].Contains(k.ID))
                    mSeries2InstMapper[d.SeriesID].Add(k.ID);
            }
        }

        public InstanceLuaTable.ValDesc this[int id]
        {
            get
            {
                var key = InstanceLuaTable.KeyDesc.GenKey(id);
                // Unknown ids return null instead of throwing.
                if (!mTableDatas.ContainsKey(key))
                    return null;
                var val = mTableDatas[key];
                return val;
            }
        }

        /// <summary>
        /// 根据副本系列id查找他所有的副本id
        /// </summary>
        /// <param name="seriesID"></param>
        /// <returns>副本id数组，null则找不到</returns>
        public List<int> GetSeriesInInsts(byte seriesID)
        {
            if (!mSeries2InstMapper.ContainsKey(seriesID))
                return null;
            // Returns the stored list itself, so any change a caller makes to it alters the
            // mapping.
            return mSeries2InstMapper[seriesID];
        }

        public class KeyDesc : LuaTableKeyValue
        {
            private int id = -1;

            /// <summary>
            /// A shared probe that every GenKey call overwrites, so a returned key must not be
            /// stored.
            /// </summary>
            private static KeyDesc CackeKey = new KeyDesc();
            public override int Count { get { return 1; } }

            public override bool Init(UniLua.StkId[] ps)
            {
                // Column 0 must be numeric; otherwise the row is rejected before a hash is set.
                if (!ps[0].V.ReadNumber(out id)) return false;
                GenHashCode();
                return true;
            }

            private void GenHashCode()
            {
                mHashCode = id;
            }

            internal static KeyDesc GenKey(int id)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }

            public int ID
            {
                get { return id; }
            }
        }

        public static Color InstTypeOutlineColor(副本类型 t)
        {
            // 普通副本, 精英副本 and 试炼副本 share UILabelEffect.公用文字描边, the two event types use
            // UILabelEffect.活动副本名描边, and any other value gets black.
            switch(t)
            {
                case 副本类型.普通副本:
                case 副本类型.精英副本:
                case 副本类型.试炼副本:
                    return UILabelEffect.公用文字描边.color;
                case 副本类型.天降财神:
                case 副本类型.无尽挑战:
                    return UILabelEffect.活动副本名描边.color;
                default:
                    return Color.black;
            }
        }

        public static Color InstTypeColor(副本类型 t)
        {
            // Channels are written as 0 to 255 values divided by 255. For example, 153f/255 = 0.6,
            // so 精英副本 becomes (0, 0.6, 1, 1).
            switch (t)
            {
                case 副本类型.普通副本:
                    return new Color(255f/255, 255f/255, 255f/255, 255f/255);
                case 副本类型.精英副本:
                    return new Color(0f/255, 153f/255, 255f/255, 255f/255);
                case 副本类型.试炼副本:
                   return new Color(204f / 255, 0f/255, 255f/255, 255f/255);
                case global::Assets.Script.Text.副本类型.无尽挑战:
                    // 0.02 and 0.12 are about 5/255 and 30/255, which matches the 05ff1e string
                    // that InstTypeHTTPColor returns for these two types.
                    return new Color(0.02f, 1f, 0.12f, 1f);
                case global::Assets.Script.Text.副本类型.天降财神:
                    return new Color(0.02f, 1f, 0.12f, 1f);
                default:
                    return new Color(255f / 255, 255f / 255, 255f / 255, 255f / 255);
            }
        }

        public static string InstTypeHTTPColor(副本类型 t)
        {
            // Returns a six-digit RRGGBB hex string with no leading #, and each case mirrors
            // InstTypeColor. For example, 0099ff is (0, 153, 255), and unknown types give white.
            switch (t)
            {
                case 副本类型.普通副本:
                    return "ffffff";
                case 副本类型.精英副本:
                    return "0099ff";
                case 副本类型.试炼副本:
                    return "cc00ff";
                case global::Assets.Script.Text.副本类型.无尽挑战:
                    return "05ff1e";
                case global::Assets.Script.Text.副本类型.天降财神:
                    return "05ff1e";
                default:
                    return "ffffff";
            }
        }

		public class ValDesc : LuaTableKeyValue
		{
            private string name = string.Empty;
            public string Name 
            {
                get { return name; }
            }

            private string horName = string.Empty;
            public string HorName
            {
                get { return horName; }
            }

            private string seriesName = string.Empty;
            public string SeriesName
            {
                get { return seriesName; }
            }

            private string desc = string.Empty;
            public string Desc
            {
                get { return desc; }
            }

            private string output = string.Empty;
            public string Output
            {
                get { return output; }
            }

            private 副本类型 type = 副本类型.max;
            public string TypeStr
            {
                get { return type.ToString(); }
            }
            public string ShortTypeStr
            {
                get 
                {
                    // Keeps the first half of the enum name, rounding down. A four-character name
                    // such as 普通副本 gives 普通, and a five-character name keeps two characters.
                    var s = type.ToString();
                    return s.Substring(0, s.Length / 2);
                }
            }
            public 副本类型 InsType
            {
                get { return type; }
            }

            private 副本结算类型 intoType = 副本结算类型.max;
            public 副本结算类型 IntoType
            {
                get { return intoType; }
            }

            private byte limitLv;
            /// <summary>
            /// Stored as a byte (0 to 255) but widened to int for callers.
            /// </summary>
            public int LimitLv
            {
                get { return limitLv; }
            }

            private byte dayMaxCount;
            public byte DayMaxCount
            {
                get { return dayMaxCount; }
            }

            private byte seriesID;
            public byte SeriesID
            {
                get { return seriesID; }
            }

            private int[] sceneIDs;
            public int[] SceneIDs
            {
                get { return sceneIDs; }
            }

            private byte[] mapCons;
            public byte[] MapCons
            {
                get { return mapCons; }
            }

            public bool IsElite
            {
                get 
                {
                    return type == 副本类型.精英副本;
                }
            }

            public bool IsTrain
            {
                get { return type == 副本类型.试炼副本; }
            }

            private int[] achieves;
            public int[] Achieves
            {
                get { return achieves; }
            }

            private string image = string.Empty;
            public string Image
            {
                get { return image; }
            }

            private string preview = string.Empty;
            public string Rreview
            {
                get { return preview; }
            }

            /// <summary>
            /// Fifteen columns, which Init reads in order at indexes 0 through 14.
            /// </summary>
            public override int Count { get { return 15; } }

            public override bool Init(UniLua.StkId[] ps)
            {
                int index = 0;
                // The string columns are not checked, so only the numeric columns 3 to 7 can make
                // Init fail.
                name = ps[index++].V.ReadUtf8String();
                horName = ps[index++].V.ReadUtf8String();
                seriesName = ps[index++].V.ReadUtf8String();
                sbyte t = -1;
                // Type and settlement type are read as sbyte and cast without a range check, so
                // any value from -128 to 127 is stored as is.
                if (!ps[index++].V.ReadNumber<sbyte>(out t))
                    return false;
                type = (副本类型)t;
                if (!ps[index++].V.ReadNumber<sbyte>(out t))
                    return false;
                intoType = (副本结算类型)t;
                // Level limit, daily count and series id must each fit in a byte. A failed read
                // stops Init with false, and fields read before it stay set.
                if (!ps[index++].V.ReadNumber(out limitLv))
                    return false;
                if (!ps[index++].V.ReadNumber(out dayMaxCount))
                    return false;
                if (!ps[index++].V.ReadNumber(out seriesID))
                    return false;
                // Columns 8 to 10 are the scene id, map and achievement lists.
                sceneIDs = ps[index++].V.ReadNumberArray(out sceneIDs);
                mapCons = ps[index++].V.ReadNumberArray(out mapCons);
                achieves = ps[index++].V.ReadNumberArray(out achieves);
                // Image is read before desc, output and preview, so the Lua row must follow this
                // order.
                image = ps[index++].V.ReadUtf8String();
                desc = ps[index++].V.ReadUtf8String();
                output = ps[index++].V.ReadUtf8String();
                preview = ps[index++].V.ReadUtf8String();
                return true;
            }
        }
	}
}
