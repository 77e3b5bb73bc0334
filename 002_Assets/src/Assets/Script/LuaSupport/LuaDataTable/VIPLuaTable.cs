/*
 * Reads VIP level rows keyed by a byte level. Each row holds a name, an image, the experience
 * needed, per-job gift ids, offline-experience settings, an auto-fight flag and six purchase-limit
 * tables. ReadFreedom turns "key:count" strings into one dictionary per VIP特权购买类型. The indexers
 * expose gifts by job and limits by purchase type, and MaxLv is the row count of the shared
 * instance.
 */
using System;
using System.Collections.Generic;
using Assets.Script.Tools;
using Assets.Script.Text;
using UnityEngine;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class VIPLuaTable : LuaTableReader<VIPLuaTable, VIPLuaTable.KeyDesc, VIPLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.VIP;
        public VIPLuaTable() { }

        public static VIPLuaTable Inst { get { return LuaDataTableProxy.Inst[LuaTableType.VIP] as VIPLuaTable; } }

        /// <summary>
        /// Row count cast to byte, so it wraps above 255 rows; for example, 256 rows give 0.
        /// </summary>
        public byte Count { get { return (byte)mTableDatas.Count; } }
        /// <summary>
        /// Equals the number of rows, not the highest level key.
        /// </summary>
        public static byte MaxLv { get { return Inst.Count; } }
        public class KeyDesc : LuaTableKeyValue
        {
            byte lv;
            public KeyDesc() { }

            static KeyDesc CackeKey = new KeyDesc();
            public override int Count { get { return 1; } }
            public override bool Init(UniLua.StkId[] ps)
            {
                // The level is read as a byte, so only 0–255 can be keys.
                if (!LuaDataReadHelper.ReadNumber<byte>(ps[0].V, out lv)) return false;
                GenHashCode();
                return true;
            }
            void GenHashCode()
            {
                mHashCode = lv;
            }
            internal static KeyDesc GenKey(byte lv)
            {
                CackeKey.lv = lv;
                CackeKey.GenHashCode();
                return CackeKey;
            }
        }
        public class ValDesc : LuaTableKeyValue
        {
            string name = string.Empty;
            string image = string.Empty;

            int needVipExp;
            int[] gifts;

            float offlineExpRate;
            byte offlineExpNeedGold;
            bool canAutoFight;
            Dictionary<byte, Dictionary<byte, short>> freedom = new Dictionary<byte, Dictionary<byte, short>>();
            string freedomStr = string.Empty;
            public ValDesc() { }

            /// <summary>
            /// Name, image, needed exp, gifts, offline rate, offline gold, auto-fight, six purchase
            /// columns and the text make 14.
            /// </summary>
            public override int Count { get { return 14; } }
            public override bool Init(UniLua.StkId[] ps)
            {
                int idx = 0;

                name = LuaDataReadHelper.ReadUtf8String(ps[idx++].V);
                image = LuaDataReadHelper.ReadUtf8String(ps[idx++].V);
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out needVipExp)) return false;
                // Failure is not checked here, so gifts may be null; the job indexer then returns
                // -1.
                gifts = LuaDataReadHelper.ReadNumberArray<int>(ps[idx++].V, out gifts);

                if (!LuaDataReadHelper.ReadNumber<float>(ps[idx++].V, out offlineExpRate)) return false;
                if (!LuaDataReadHelper.ReadNumber<byte>(ps[idx++].V, out offlineExpNeedGold)) return false;
                int n = 0;
                if (!LuaDataReadHelper.ReadNumber<int>(ps[idx++].V, out n)) return false;
                // Only 1 enables auto fight.
                canAutoFight = (n == 1);

                string[] strs = null;
                // Each of the six columns is stored under its own purchase type, so after a
                // successful Init all six have an entry, possibly empty.
                strs = LuaDataReadHelper.ReadStringArray(ps[idx++].V); ReadFreedom(VIP特权购买类型.精英副本, strs);
                strs = LuaDataReadHelper.ReadStringArray(ps[idx++].V); ReadFreedom(VIP特权购买类型.试炼副本, strs);
                strs = LuaDataReadHelper.ReadStringArray(ps[idx++].V); ReadFreedom(VIP特权购买类型.赌博商店, strs);
                strs = LuaDataReadHelper.ReadStringArray(ps[idx++].V); ReadFreedom(VIP特权购买类型.竞技场报名, strs);
                strs = LuaDataReadHelper.ReadStringArray(ps[idx++].V); ReadFreedom(VIP特权购买类型.天降财神, strs);
                strs = LuaDataReadHelper.ReadStringArray(ps[idx++].V); ReadFreedom(VIP特权购买类型.无尽挑战, strs);

                freedomStr = LuaDataReadHelper.ReadUtf8String(ps[idx++].V);
                return true;
            }

            /// <summary>
            /// Replaces any entry for t with a map from the number before ':' to the number after,
            /// e.g. "1:20" gives buys[1] = 20. Malformed strings, or values outside byte and short,
            /// are skipped. A repeated first number makes Dictionary.Add throw ArgumentException.
            /// </summary>
            void ReadFreedom(VIP特权购买类型 t, string[] strs)
            {
                if (freedom.ContainsKey((byte)t)) freedom.Remove((byte)t);
                Dictionary<byte, short> buys = new Dictionary<byte, short>();
                for (int i = 0; i < strs.Length; i++)
                {
                    if (string.IsNullOrEmpty(strs[i])) continue;
                    var temp = strs[i].Split(":".ToCharArray());
                    if (temp.Length != 2) continue;
                    byte t0 = 0;
                    short t1 = 0;
                    if (!byte.TryParse(temp[0], out t0)) continue;
                    if (!short.TryParse(temp[1], out t1)) continue;
                    buys.Add(t0, t1);
                }
                freedom.Add((byte)t, buys);
            }

            public string Name { get { return name; } }
            public string Image { get { return image; } }

            public int NextNeedExp { get { return needVipExp; } }
            /// <summary>
            /// Only job values 0 to 2 are looked up; other values, or an empty gift list, give -1.
            /// An in-range job past the end of the array, e.g. job 2 with two gifts, logs an error
            /// and also gives -1.
            /// </summary>
            public int this[职业类型 t]
            {
                get
                {
                    if (gifts == null || gifts.Length <= 0) return -1;
                    int idx = (int)t;
                    if (idx >= 0 && idx <= 2)
                    {
                        if (idx >= gifts.Length)
                        {
                            Debug.LogError("职业[" + t.ToString() + "]所对应的VIP等级[" + name + "]礼包不存在！");
                            return -1;
                        }
                        return gifts[idx];
                    }
                    return -1;
                }
            }
            public bool CanAutoFight { get { return canAutoFight; } }
            /// <summary>
            /// Null when Init stopped before this type's column was read.
            /// </summary>
            public Dictionary<byte, short> this[VIP特权购买类型 t]
            {
                get
                {
                    if (freedom.ContainsKey((byte)t)) return freedom[(byte)t];
                    return null;
                }
            }

            public string FreedomStr { get { return freedomStr; } }

            public float OfflineExpRate { get { return offlineExpRate; } }
            public byte OfflineExpNeedGold { get { return offlineExpNeedGold; } }

        }
        public ValDesc this[byte lv]
        {
            get
            {
                KeyDesc key = KeyDesc.GenKey(lv);
                if (!mTableDatas.ContainsKey(key)) return null;
                ValDesc r = mTableDatas[key];
                return r;
            }
        }
    }
}
