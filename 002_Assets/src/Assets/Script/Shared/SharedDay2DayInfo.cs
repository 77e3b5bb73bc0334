/*
 * Singleton store for the vitality record and the day-to-day login state, filled from server
 * streams and read through its properties.
 */
using System.Collections.Generic;
using System.IO;
using Assets.Script.Tools;

namespace Assets.Script.Shared
{
    public class SharedDay2DayInfo : AutoSingleT<SharedDay2DayInfo>
    {
        private VitalityInfo mVitalityInfo;

        private int mD2DLoginDays;
        private int[] mD2DLoginNotRewardDays;

        public VitalityInfo Vitalitys
        {
            get { return mVitalityInfo; }
        }

        public int AlreadyLoginDays
        {
            get { return mD2DLoginDays; }
        }

        public int[] D2DNotRewardDays
        {
            get { return mD2DLoginNotRewardDays; }
        }

        public void ReadVitalityInfo(Stream s)
        {
            mVitalityInfo = new VitalityInfo();
            mVitalityInfo.Read(s);
        }

        /// <summary>
        /// Reads the login-day count, then an int n, then n ints of unrewarded days. The array is
        /// reset to null first, so an n of 0 or less leaves D2DNotRewardDays null rather than
        /// empty. For example, n=2 followed by 3 and 5 gives {3,5}.
        /// </summary>
        public void ReadD2DLoginInfo(Stream s)
        {
            mD2DLoginNotRewardDays = null;

            StreamUtils.Read(s, out mD2DLoginDays);
            int dayCount = 0;
            StreamUtils.Read(s, out dayCount);
            if (dayCount > 0)
            {
                List<int> rewardDays = new List<int>();
                for (int i = 0; i < dayCount; i++)
                {
                    int rewardDay = 0;
                    StreamUtils.Read(s, out rewardDay);
                    rewardDays.Add(rewardDay);
                }
                mD2DLoginNotRewardDays = rewardDays.ToArray();
            }
        }
    }

}
