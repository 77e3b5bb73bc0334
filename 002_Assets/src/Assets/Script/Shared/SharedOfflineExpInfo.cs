/*
 * Stores the offline and VIP offline times sent by the server, together with the moment each one
 * arrived. The public properties add the real time elapsed since arrival. Listeners are notified
 * only when a stored value actually changes.
 */
using Assets.Script.Tools;
using UnityEngine;
using System.IO;

namespace Assets.Script.Shared
{
    class SharedOfflineExpInfo : AutoSingleT<SharedOfflineExpInfo>
    {
        private int mOfflineTime;
        private int mVIPOfflineTime;
        private float mOfflineGetTime;
        private float mVIPOfflineGetTime;

        private bool mUpdateed = false;

        public delegate void TimeEventHandler(int t, int vt);
        
        public event TimeEventHandler OnTimeChanged;

        /// <summary>
        /// Received value plus the elapsed seconds rounded up. For example, 100 received 2.3 s ago
        /// gives 100 + 3 = 103.
        /// </summary>
        public int Time { get { return mOfflineTime + Mathf.CeilToInt(UnityEngine.Time.realtimeSinceStartup - mOfflineGetTime); } }
        public int VIPTime { get { return mVIPOfflineTime + Mathf.CeilToInt(UnityEngine.Time.realtimeSinceStartup - mVIPOfflineGetTime); } }
        
        public void Clear()
        {
            mUpdateed = false;
            SetTime(0, 0);
        }
        /// <summary>
        /// Fires OnTimeChanged with the extrapolated times only when at least one stored value
        /// differs, so repeating the same values is silent.
        /// </summary>
        private void SetTime(int t, int vt)
        {
            if (mOfflineTime != t || mVIPOfflineTime != vt)
            {
                mOfflineTime = t;
                mVIPOfflineTime = vt;
                if (null != OnTimeChanged) OnTimeChanged(Time, VIPTime);
            }
        }

        public void OnReadInfo(Stream s)
        {
            int offline = 0, offlinevip = 0;
            StreamUtils.Read(s, out offline);
            // The arrival time is captured right after each value is read, so the extrapolation
            // starts from receipt.
            mOfflineGetTime = UnityEngine.Time.realtimeSinceStartup;
            StreamUtils.Read(s, out offlinevip);
            mVIPOfflineGetTime = UnityEngine.Time.realtimeSinceStartup;
            SetTime(offline, offlinevip);
            mUpdateed = true;
        }
    }
}
