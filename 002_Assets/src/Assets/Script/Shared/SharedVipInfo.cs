/*
 * Holds the player's VIP level, VIP experience and total recharge amount as a shared instance. The
 * values are filled only by reading them from a stream and are exposed read-only.
 */
using System.IO;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Tools;
using UnityEngine;

namespace Assets.Script.Shared
{
    public class SharedVipInfo : AutoSingleT<SharedVipInfo>
    {
        public static bool FisrtRecvVipInfo = true;

        #region 属性
        private byte mVIPLv;
        /// <summary> vip 等级</summary>
        public byte VipLv
        {
            get { return mVIPLv; }
        }
        private int mVIPExp;
        /// <summary> vip 经验 </summary>
        public int VipExp
        {
            get { return mVIPExp; }
        }
        private int mRechargedNum;
        /// <summary> 总充值数 </summary>
        public int RechargedNum
        {
            get { return mRechargedNum; }
        }
        /// <summary> vip　黄字 </summary>
        public static string VIP0Yellow
        {
            get { return "v0a"; }
        }

        /// <summary>
        /// Looks up the table row for the level and returns its image name, or an empty string when
        /// no row exists.
        /// </summary>
        public static string GetVipImageName(byte vipLv)
        {
            var data = VIPLuaTable.Inst[vipLv];
            if (data != null)
            {
                return data.Image;
            }
            return string.Empty;
        }
        #endregion

        public void ReadVIPInfo(Stream s)
        {
            // Field order and sizes must match the sender: one byte for the level, then two ints
            // for experience and recharge total.
            StreamUtils.Read<byte>(s, out mVIPLv);
            StreamUtils.Read<int>(s, out mVIPExp);
            StreamUtils.Read<int>(s, out mRechargedNum);
        }
    }
}
