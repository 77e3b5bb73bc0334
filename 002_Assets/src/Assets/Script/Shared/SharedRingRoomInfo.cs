/*
 * Describes a player in a copy-scene room and provides a comparer that orders such players by seat
 * position.
 */
using System;
using System.Collections.Generic;
using Assets.Script.Tools;
using System.Runtime.CompilerServices;
using UnityEngine;
using Assets.Script.Text;
using Assets.Script.Logic.Models;

namespace Assets.Script.Shared
{
    public class CopySceneRoomPlayer
    {
        internal byte mPos = 0;
        internal string mName = null;
        internal Int16 mLv = 0;
        internal LuaSupport.LuaDataTable.职业类型 mJob;
        internal byte mVipLv = 0;
        internal int mFv = 0;
        internal byte mReady = 0;

        public List<TwoData<byte, double>> mWeaponAttrs = new List<TwoData<byte, double>>();

        public bool Ready
        {
            // Only a stored value of exactly 1 counts as ready; any other value reads as not
            // ready.
            get { return mReady == 1; }
        }
    }
    class RoomPlayerPosComp : IComparer<CopySceneRoomPlayer>
    {
        #region IComparer<CopySceneRoomPlayer> 成员

        System.Collections.CaseInsensitiveComparer ObjectCompare;
        public RoomPlayerPosComp()
        {
        	ObjectCompare = new System.Collections.CaseInsensitiveComparer();
        }

        /// <summary>
        /// Compares mPos through CaseInsensitiveComparer, which orders non-string values normally,
        /// so position 2 sorts before 5; equal positions give 0.
        /// </summary>
        public int Compare(CopySceneRoomPlayer x, CopySceneRoomPlayer y)
        {
            if (x.mPos != y.mPos) { return ObjectCompare.Compare(x.mPos, y.mPos); }
            return 0;
        }

        #endregion
    }
}
