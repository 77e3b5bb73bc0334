/*
 * Reads the shop table, keyed by a single id, where each row describes one offer. An offer has a
 * sort priority, a tab, a shop type, a currency, an item and count, a price, whether it can be
 * received and after how many seconds, and a free item id. Init turns the ten columns into typed
 * fields and casts the enum columns. The id indexer returns null for unknown ids.
 */
using System;
using System.IO.Compression;
using System.Net.Sockets;
using UnityEngine;
using UniLua;
using ISoldier = UnityEngine.Object;
using ICSharpCode.SharpZipLib.Zip;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Shared;
namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class ShopLuaTable : LuaTableReader<ShopLuaTable, ShopLuaTable.KeyDesc, ShopLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.Shop;
        public ShopLuaTable()
        {
        }

        public static ShopLuaTable Inst
        {
            get
            {
                return LuaDataTableProxy.Inst[LuaTableType.Shop] as ShopLuaTable;
            }
        }

        public ValDesc this[int id]
        {
            get
            {
                // GenKey returns a shared static key, so it is used for the lookup straight away.
                var k = KeyDesc.GenKey(id);
                if (!mTableDatas.ContainsKey(k))
                    return null;
                var ret = mTableDatas[k];
                return ret;
            }
        }

        public class KeyDesc : LuaTableKeyValue
        {
            int id = -1;
            public KeyDesc()
            {
            }

            void GenHashCode()
            {
                mHashCode = id;
            }
            static KeyDesc CackeKey = new KeyDesc();
            internal static KeyDesc GenKey(int id)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }
            public override int Count
            {
                get { return 1; }
            }

            public override bool Init(UniLua.StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber(ps[0].V, out id))
                    return false;
                GenHashCode();
                return true;
            }
        }
        public class ValDesc : LuaTableKeyValue
        {
            int priority;
            byte inTab;
            /// <summary>
            /// Both enum fields hold max until Init reads their columns.
            /// </summary>
            商店类型 sType = 商店类型.max;
            货币类型 cType = 货币类型.max;
            int itemID;
            short count;
            int coin;
            bool canReceive;
            int receiveSecTime;
            int freeItemID;
            public ValDesc()
            {
            }

            public override int Count
            {
                get { return 10; }
            }

            public override bool Init(UniLua.StkId[] ps)
            {
                // tempValue carries the shop type, the currency and the receive-flag columns in
                // turn.
                int index = 0, tempValue = -1;
                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out priority))
                    return false;
                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out inTab))
                    return false;

                //商店类型
                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out tempValue))
                    return false;
                // The int is cast without a range check, so any number becomes a 商店类型 value.
                sType = (商店类型)tempValue;

                //货币类型
                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out tempValue))
                    return false;

                // The currency column is still held in tempValue while item id and count are read
                // into their own fields.
                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out itemID))
                    return false;
                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out count))
                    return false;

                // The cast has to happen here, before tempValue is reused for the receive flag.
                // Moving it later would store the receive flag as the currency.
                cType = (货币类型)tempValue;
                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out coin))
                    return false;

                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out tempValue))
                    return false;
                // Only the value 1 makes the offer receivable.
                canReceive = tempValue == 1;

                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out receiveSecTime))
                    return false;
                if (!LuaDataReadHelper.ReadNumber(ps[index++].V, out freeItemID))
                    return false;
                return true;
            }
            public int Priority { get { return priority; } }
            /// <summary>
            /// Stored as a byte and widened to int for callers.
            /// </summary>
            public int InTab { get { return inTab; } }
            public 商店类型 ShopType { get { return sType; } }
            public int ItemID { get { return itemID; } }
            public short ItemCount { get { return count; } }
            public 货币类型 CoinType { get { return cType; } }
            public int Coins { get { return coin; } }
            public bool CanReceive { get { return canReceive; } }
            public int ReceiveSecTime { get { return receiveSecTime; } }
            public int FreeItemID { get { return freeItemID; } }
        }
    }
}
