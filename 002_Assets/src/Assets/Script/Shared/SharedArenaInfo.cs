/*
 * Holds arena state read from the server: whether it is open, the ranked honour results with end
 * mode and end delay, the record holder's figures, and client-side countdowns. Each Read method
 * consumes its own fields from a stream and overwrites what was stored before. StayTimer,
 * ReadyDelay and EndDelayTime compute remaining seconds from Time.realtimeSinceStartup. They
 * measure against start times set by BeginTimer and by the EndDelayTime setter.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Tools;
using Assets.Script.Logic;
using Assets.Script.Text;
using Assets.Script.Logic.Models;

namespace Assets.Script.Shared
{
    class SharedArenaInfo : AutoSingleT<SharedArenaInfo>
    {
        public const byte OnePagePlayerCount = 7;

        public static float LastSignedWaitDelayTime;
        public static float LastSignedCDTime;
        public static float LastSignedCDStartTime;
        public static bool LastSignedInQueue = false;

        private bool mIsOpened = false;

        /// <summary>
        /// Stays ArenaEndType.max until ReadHonourInfo stores the mode read from the stream.
        /// </summary>
        private ArenaEndType mEndMode = ArenaEndType.max;
        private List<ArenaHonourInfo> mHonourInfo = new List<ArenaHonourInfo>();

        private int mHistoryWinner = 0;
        private int mLastHonour = 0;
        private int mWinnerCombat = 0;

        /// <summary>
        /// End delay in milliseconds as read from the stream; EndDelay converts it to seconds, so
        /// 5000 becomes 5.0.
        /// </summary>
        private int mEndDelay = 0;

        private float mEndDelayBeginTime = 0f;
        private int mClearCDTimes = 0;

        public bool Opened
        {
            get { return mIsOpened; }
        }

        public int ClearCDTimes
        {
            get { return mClearCDTimes; }
            set { mClearCDTimes = value; }

        }

        /// <summary>
        /// 停留时间倒计时
        /// </summary>
        private float mStayTime = 0;
        private float mReadyDelay = 0;
        private float mTimerBenginTime = 0;
        /// <summary>
        /// Remaining seconds of mStayTime since BeginTimer, clamped at 0. ReadyDelay below works
        /// the same way for mReadyDelay, from the same start time.
        /// </summary>
        public float StayTimer
        {
            get
            {
                float past = Time.realtimeSinceStartup - mTimerBenginTime;
                if (mStayTime - past < 0) { return 0; }
                return mStayTime - past;
            }
        }
        public float ReadyDelay
        {
            get
            {
                float past = Time.realtimeSinceStartup - mTimerBenginTime;
                if (mReadyDelay - past < 0) { return 0; }
                return mReadyDelay - past;
            }
        }
        /// <summary>
        /// The setter stores a start timestamp, not a duration, and expects a
        /// Time.realtimeSinceStartup value. With mEndDelay 5000 and 1.5 seconds since that stamp,
        /// the getter returns 3.5, and 0 once 5 seconds have passed.
        /// </summary>
        public float EndDelayTime
        {
            get
            {
                float past = Time.realtimeSinceStartup - mEndDelayBeginTime;
                if (EndDelay - past < 0) { return 0; }
                return EndDelay - past;
            }
            set { mEndDelayBeginTime = value; }
        }
        public int HistoryWinner
        {
            get { return mHistoryWinner; }
        }
        public int LastHonour
        {
            get { return mLastHonour; }
        }
        public int WinnerCombat
        {
            get { return mWinnerCombat; }
        }

        public float EndDelay
        {
            get { return mEndDelay * 0.001f; }
        }
        public ArenaEndType EndMode
        {
            get { return mEndMode; }
        }
        /// <summary>
        /// Returns the live list, which ReadHonourInfo clears and refills in place, so held
        /// references see later reads.
        /// </summary>
        public List<ArenaHonourInfo> ResultList
        {
            get { return mHonourInfo; }
        }

        public void ReadArenaOpened(Stream s)
        {
            int isOpened = 0;
            StreamUtils.Read(s, out isOpened);
            // A value of 0 marks the arena open; any other value marks it closed.
            mIsOpened = isOpened == 0 ? true : false;
        }
        /// <summary>
        /// Stream order: int end delay, int end mode, int count, then count records, each parsed by
        /// the ArenaHonourInfo constructor.
        /// </summary>
        public void ReadHonourInfo(Stream s)
        {
            mHonourInfo.Clear();
            StreamUtils.Read(s, out mEndDelay);
            int e = 0;
            StreamUtils.Read(s, out e);
            mEndMode = (ArenaEndType)e;
            int count = 0;
            StreamUtils.Read(s, out count);
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    ArenaHonourInfo ahi = new ArenaHonourInfo(s);
                    mHonourInfo.Add(ahi);
                }
                // Ranks by honour descending, then by damage descending, then by state in the
                // order 胜利, 战斗中, 淘汰, 中途退出. For example, two entries with honour 10 and damages 300
                // and 200 put the 300 entry first.
                mHonourInfo.Sort(delegate(ArenaHonourInfo info1, ArenaHonourInfo info2) 
                {
                    if (info1.Honour == info2.Honour)
                    {
                        if (info1.Damage == info2.Damage)
                        {
                            if (info1.State == info2.State)
                            {
                                return 0;
                            }
                            else 
                            {
                                int w1 = 0;
                                int w2 = 0;
                                switch (info1.State)
                                {
                                    case HonourState.胜利: w1 = 0; break;
                                    case HonourState.战斗中: w1 = 1; break;
                                    case HonourState.淘汰: w1 = 2; break;
                                    case HonourState.中途退出: w1 = 3;break;
                                }
                                switch (info2.State)
                                {
                                    case HonourState.胜利: w2 = 0; break;
                                    case HonourState.战斗中: w2 = 1; break;
                                    case HonourState.淘汰: w2 = 2; break;
                                    case HonourState.中途退出: w2 = 3;break;
                                }
                                if (w1 < w2) { return -1; }
                                else { return 1; }
                            }
                        }
                        else if (info1.Damage > info2.Damage) { return -1; }
                        else { return 1; }
                    }
                    else if (info1.Honour > info2.Honour) { return -1; }
                    else { return 1; }
                });
            }
        }

        /// <summary>
        /// Reads three ints in this order: history winner, last honour, winner combat.
        /// </summary>
        public void ReadRecordInfo(Stream s)
        {
            StreamUtils.Read(s, out mHistoryWinner);
            StreamUtils.Read(s, out mLastHonour);
            StreamUtils.Read(s, out mWinnerCombat);
        }

        public void BeginTimer(float stayTime, float readyDelay)
        {
            mStayTime = stayTime;
            mReadyDelay = readyDelay;
            // Backdating the start by LogicModel.LOADSCENE_TIME counts that loading time as
            // already elapsed. Right after this call, StayTimer reads stayTime minus that amount,
            // clamped at 0.
            mTimerBenginTime = Time.realtimeSinceStartup - LogicModel.LOADSCENE_TIME;
        }
    }
}
