/*
 * Holds the daily-vitality rows read from a Lua table, each keyed by an integer id and parsed from
 * five columns into level, go-to flag, name, trigger condition and vitality value. The shared
 * instance is fetched from LuaDataTableProxy by the Vitality type. The indexer builds a key from
 * the id and checks the inherited mTableDatas dictionary, returning null for an unknown id.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{

    #region 活力表

    public class VitalityLuaTable : LuaTableReader<VitalityLuaTable, VitalityLuaTable.KeyDesc, VitalityLuaTable.ValDesc>
    {
        #region 变量

        public const LuaTableType TableType = LuaTableType.Vitality;

        #endregion 变量

        #region 属性

        public static VitalityLuaTable Inst { get { return LuaDataTableProxy.Inst[LuaTableType.Vitality] as VitalityLuaTable; } }

        /// <summary>
        /// The row count is cast to byte, so it only holds up to 255; 256 rows would read as 0.
        /// </summary>
        public byte Count { get { return (byte)mTableDatas.Count; } }

        public ValDesc this[int id]
        {
            get
            {
                // GenKey refills one shared static key instead of allocating a new one, so this
                // key is good only for this lookup and must not be stored or used across another
                // GenKey call.
                var key = KeyDesc.GenKey(id);
                if (!mTableDatas.ContainsKey(key))
                {
                    return null;
                }
                var val = mTableDatas[key];
                return val;
            }
        }

        #endregion 属性

        #region key值表

        public class KeyDesc : LuaTableKeyValue
        {
            private int id;

            #region 注册

            private static KeyDesc CackeKey = new KeyDesc();

            #endregion 注册

            public override int Count { get { return 1; } }

            public override bool Init(UniLua.StkId[] ps)
            {
                // Column 0 is the id; a non-numeric value makes Init return false before the hash
                // is set.
                if (!LuaDataReadHelper.ReadNumber(ps[0].V, out id))
                {
                    return false;
                }

                GenHashCode();
                return true;
            }

            #region 辅助方法

            private void GenHashCode()
            {
                // The hash code is the id itself, so id 7 hashes to 7.
                mHashCode = id;
            }

            #endregion 辅助方法

            #region 外部方法

            internal static KeyDesc GenKey(int id)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }

            #endregion 外部方法

            #region 属性

            public int ID { get { return id; } }

            #endregion 属性
        }

        #endregion key值表

        #region value值表

        public class ValDesc : LuaTableKeyValue
        {
            private byte lv;                                                    //条件等级
            private bool canGoto;                                               //可否去往
            private string name = string.Empty;                                 //日常名字
            private Tools.TwoData<事件类型, object[]> condit;                   //触发条件
            private int condMaxTimes;                                           //最大可完成数
            private int vitValue;

            /// <summary>
            /// Init reads five columns in this order: level, go-to flag, name, event strings,
            /// vitality value.
            /// </summary>
            public override int Count { get { return 5; } }

            public override bool Init(UniLua.StkId[] ps)
            {
                int index = 0;
                int flag = 0;

                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out lv))
                {
                    return false;
                }

                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out flag))
                {
                    return false;
                }
                // Only a flag of exactly 1 allows going there; 0, 2 or any other number gives
                // false.
                canGoto = flag == 1;

                // The name is read without a failure check, unlike the numeric columns.
                name = LuaDataReadHelper.ReadUtf8String(ps[index++].V);

                var events = LuaDataReadHelper.ReadStringArray(ps[index++].V);
                // Only the first event string is used; when it is empty, Condition stays null and
                // CondMaxTimes stays 0. GetEventParams fills the event type and the maximum times
                // by ref, and a null parameter list also leaves Condition null.
                if (!string.IsNullOrEmpty(events[0]))
                {
                    事件类型 type = 事件类型.max;
                    var pms = EventLuaTable.GetEventParams(events[0], ref  type, ref condMaxTimes);
                    if (pms != null)
                    {
                        condit = new Tools.TwoData<事件类型, object[]>(type, pms);
                    }
                }

                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out vitValue))
                {
                    return false;
                }

                return true;
            }

            #region 属性

            public byte Lv { get { return lv; } }

            public bool CanGoto { get { return canGoto; } }

            public string Name { get { return name; } }

            public Tools.TwoData<事件类型, object[]> Condition { get { return condit; } }

            public int CondMaxTimes { get { return condMaxTimes; } }

            public int VitValue { get { return vitValue; } }

            #endregion 属性
        }

        #endregion value值表
    }

    #endregion 活力表
}
