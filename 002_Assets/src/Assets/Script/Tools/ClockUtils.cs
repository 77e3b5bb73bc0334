/*
 * Counts down 总长 seconds of frame time, raising OnSteped about every 间隔 seconds with the time
 * left, and OnOvered once the total runs out. Start and Reset load both counters.
 */
using UnityEngine;

namespace Assets.Script.Tools
{
    /// <summary>
    /// 简易的的计时器
    /// </summary>
    public class ClockUtils : MonoBehaviour
    {
        public float 总长;
        public float 间隔;
        public bool 结束后自动销毁 = true;

        private float mTimer;   //总体计时
        private float mStepTimer;   //每一步计时
        private bool mOvered;   //结束事件已触发

        /// <summary> 每一步事件 </summary>
        public event StepEventHandler OnSteped;
        /// <summary> 结束事件 </summary>
        public event TimerEventHandler OnOvered;
        /// <summary> 计时器的计时 </summary>
        public float Timer { get { return mTimer; } }

        void Start()
        {
            mTimer = 总长;
            mStepTimer = 间隔;
        }

        /// <summary>
        /// Restarts both counters, so a component kept alive after finishing can run again.
        /// </summary>
        public void Reset()
        {
            mOvered = false;
            mTimer = 总长;
            mStepTimer = 间隔;
        }

        void Update()
        {
            float deltaTime = Time.deltaTime;
            // If 结束后自动销毁 is false, this branch fires OnOvered once and then idles until Reset is
            // called.
            if (mTimer <= 0)
            {
                //时间到
                if (!mOvered)
                {
                    mOvered = true;
                    if (OnOvered != null)
                    {
                        OnOvered();
                    }
                }

                if (结束后自动销毁)
                {
                    // Removes only this component, not its GameObject.
                    Destroy(this);                    
                }
                return;
            }

            mTimer -= deltaTime;

            if (mStepTimer <= 0)
            {
                //一阶段结束
                if (OnSteped != null)
                {
                    OnSteped(mTimer);
                }
                // mStepTimer is zero or negative here, so the overshoot is taken from the next step:
                // with 间隔 1 and mStepTimer -0.1 the next step starts at 0.9.
                mStepTimer = 间隔 + mStepTimer;
            }
            else
            {
                mStepTimer -= deltaTime;
            }
        }

        public delegate void StepEventHandler(float overplus);
        public delegate void TimerEventHandler();
    }
}
