/*
 * Keeps the player's copy-scene progress as three chapter tables (normal, elite, train) keyed by
 * chapter id. It also holds per-scene entry and buy counters and a train reset countdown. Read
 * replaces all of it from one stream in a fixed order. After the first load, Read reports elite
 * and train chapter ids not seen before, through the caller's lists and two SharedCopyScenesInfo
 * flags. The id arrays, counters and indexer only query what the last Read stored, returning 0 or
 * null for unknown ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Assets.Script.Tools;
using UnityEngine;
using Assets.Script.Logic.Models;
using Assets.Script.LuaSupport;
using Assets.Script.Text;

namespace Assets.Script.Shared
{
    public class CopySceneChaps
    {
        public class Chapter
        {
            /// <summary>
            /// Progress value, read as the second field of each chapter record in Read.
            /// </summary>
            internal int step = 0;
        }

        /// <summary>
        /// Countdown length, read last in Read. TrainResetTimer subtracts the seconds elapsed since
        /// mTrainResetStartTime, which Read stamps at the same moment.
        /// </summary>
        private int mTrainResetTimer = 0;
        private float mTrainResetStartTime = 0;

        public int TrainResetTimer
        {
            get
            {
                // Elapsed time is rounded up before subtracting: 3600 from the server and 10.2
                // seconds passed gives 3600 - 11 = 3589. The result is not clamped, so it goes
                // negative once the countdown has run out.
                int s = mTrainResetTimer - Mathf.CeilToInt(Time.realtimeSinceStartup - mTrainResetStartTime);
                return s;
            }
        }

        private Dictionary<int, Chapter> mNormalChaps = new Dictionary<int, Chapter>();
        private Dictionary<int, Chapter> mEliteChaps = new Dictionary<int, Chapter>();
        private Dictionary<int, Chapter> mTrainChaps = new Dictionary<int, Chapter>();

        /// <summary>
        /// Per-scene counters from the fourth and fifth blocks of Read; GetTimes and GetABTimes
        /// return 0 for ids not listed.
        /// </summary>
        private Dictionary<int, int> mCopySceneTimes = new Dictionary<int, int>();
        private Dictionary<int, int> mBuyTimes = new Dictionary<int, int>();

        /// <summary>
        /// Each of the three id properties builds a fresh array of keys on every call, so the
        /// caller can change the array without touching the table.
        /// </summary>
        public int[] NormalChapIDs
        {
            get
            {
                List<int> ids = new List<int>();
                foreach (int i in mNormalChaps.Keys)
                {
                    ids.Add(i);
                }
                return ids.ToArray();
            }
        }
        public int[] EliteChapIDs
        {
            get
            {
                List<int> ids = new List<int>();
                foreach (int i in mEliteChaps.Keys)
                {
                    ids.Add(i);
                }
                return ids.ToArray();
            }
        }
        public int[] TrainChapIDs
        {
            get
            {
                List<int> ids = new List<int>();
                foreach (int i in mTrainChaps.Keys)
                {
                    ids.Add(i);
                }
                return ids.ToArray();
            }
        }

        public int GetTimes(int csID)
        {
            if (mCopySceneTimes.ContainsKey(csID)) { return mCopySceneTimes[csID]; }
            return 0;
        }
        public int GetABTimes(int csID)
        {
            if (mBuyTimes.ContainsKey(csID)) { return mBuyTimes[csID]; }
            return 0;
        }

        public Chapter this[int id]
        {
            get
            {
                // Normal chapters are searched first, then elite, then train, so an id present in
                // more than one table resolves to the normal one; an unknown id gives null.
                Chapter c = null;
                if (mNormalChaps.ContainsKey(id)) { c = mNormalChaps[id]; }
                else if (mEliteChaps.ContainsKey(id)) { c = mEliteChaps[id]; }
                else if (mTrainChaps.ContainsKey(id)) { c = mTrainChaps[id]; }
                return c;
            }
        }

        /// <summary>
        /// Stream layout: three chapter blocks (normal, elite, train), each a short count followed
        /// by that many (int id, step) pairs. Then come two blocks of (int id, int times) pairs,
        /// for scene times and buy times, then the int reset timer. addElites and addTrains must be
        /// non-null; they are appended to and never cleared here.
        /// </summary>
        public void Read(Stream s, List<int> addElites, List<int> addTrains)
        {
            bool isFirstRead = false;
            // All three tables being empty means no earlier Read stored chapters, so nothing read
            // this time is reported as new.
            if (mNormalChaps.Count <= 0 && mEliteChaps.Count <= 0 && mTrainChaps.Count <= 0) 
            { 
                isFirstRead = true; 
            }

            List<TwoData<int, Chapter>> chaps = new List<TwoData<int, Chapter>>();
            short count = 0;
            StreamUtils.Read(s, out count);
            // A count of 0 or less leaves this block empty, and the table below is still cleared.
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    int id = 0;
                    Chapter c = new Chapter();
                    StreamUtils.Read(s, out id);
                    StreamUtils.Read(s, out c.step);
                    chaps.Add(new TwoData<int, Chapter>(id, c));
                }
            }
            // Sorts ascending by id so each table is filled in id order. A duplicated id within
            // one block makes Dictionary.Add throw.
            chaps.Sort(delegate(TwoData<int, Chapter> v1, TwoData<int, Chapter> v2) 
            {
                if (v1.First < v2.First)
                { return -1; }
                else if (v1.First > v2.First)
                { return 1; }
                return 0;
            });
            mNormalChaps.Clear();
            for (int i = 0; i < chaps.Count; i++)
            {
                mNormalChaps.Add(chaps[i].First, chaps[i].Second);
            }

            chaps.Clear();
            count = 0;
            StreamUtils.Read(s, out count);
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    int id = 0;
                    Chapter c = new Chapter();
                    StreamUtils.Read(s, out id);
                    StreamUtils.Read(s, out c.step);
                    chaps.Add(new TwoData<int, Chapter>(id, c));
                }
            }
            chaps.Sort(delegate(TwoData<int, Chapter> v1, TwoData<int, Chapter> v2) 
            {
                if (v1.First < v2.First)
                { return -1; }
                else if (v1.First > v2.First)
                { return 1; }
                return 0;
            });
            // New-id detection compares against the previous elite table, so it must run before
            // the Clear below. For example, previous ids {1,2} and read ids {1,2,3} add 3 to
            // addElites unless it is already listed.
            for (int i = 0; i < chaps.Count; i++)
            {
                if (!mEliteChaps.ContainsKey(chaps[i].First) && !isFirstRead &&!addElites.Contains(chaps[i].First))
                {
                    addElites.Add(chaps[i].First);
                }
            }
            mEliteChaps.Clear();
            for (int i = 0; i < chaps.Count; i++)
            {
                mEliteChaps.Add(chaps[i].First, chaps[i].Second);
            }

            chaps.Clear();
            count = 0;
            StreamUtils.Read(s, out count);
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    int id = 0;
                    Chapter c = new Chapter();
                    StreamUtils.Read(s, out id);
                    StreamUtils.Read(s, out c.step);
                    chaps.Add(new TwoData<int, Chapter>(id, c));
                }
            }
            chaps.Sort(delegate(TwoData<int, Chapter> v1, TwoData<int, Chapter> v2) 
            {
                if (v1.First < v2.First)
                { return -1; }
                else if (v1.First > v2.First)
                { return 1; }
                return 0;
            });
            for (int i = 0; i < chaps.Count; i++)
            {
                if (!mTrainChaps.ContainsKey(chaps[i].First) && !isFirstRead && !addTrains.Contains(chaps[i].First))
                {
                    addTrains.Add(chaps[i].First);
                }
            }
            mTrainChaps.Clear();
            for (int i = 0; i < chaps.Count; i++)
            {
                mTrainChaps.Add(chaps[i].First, chaps[i].Second);
            }

            mCopySceneTimes.Clear();
            count = 0;
            StreamUtils.Read(s, out count);
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    int id = 0;
                    int times = 0;
                    StreamUtils.Read(s, out id);
                    StreamUtils.Read(s, out times);
                    // A repeated id overwrites the earlier value, so the last record for an id
                    // wins.
                    if (!mCopySceneTimes.ContainsKey(id))
                    {
                        mCopySceneTimes.Add(id, times);
                    }
                    else
                    {
                        mCopySceneTimes[id] = times;
                    }
                }
            }

            mBuyTimes.Clear();
            count = 0;
            StreamUtils.Read(s, out count);
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    int id = 0;
                    int times = 0;
                    StreamUtils.Read(s, out id);
                    StreamUtils.Read(s, out times);
                    if (!mBuyTimes.ContainsKey(id))
                    {
                        mBuyTimes.Add(id, times);
                    }
                    else
                    {
                        mBuyTimes[id] = times;
                    }
                }
            }

            // Reading the timer and stamping the start time together makes TrainResetTimer count
            // from this moment.
            StreamUtils.Read(s, out mTrainResetTimer);
            mTrainResetStartTime = Time.realtimeSinceStartup;

            // The flags follow the whole lists, including entries the caller passed in, so they
            // stay true while the caller keeps old entries.
            SharedCopyScenesInfo.AddNewElites = addElites.Count > 0;
            SharedCopyScenesInfo.AddNewTrains = addTrains.Count > 0;
        }
    }
}
