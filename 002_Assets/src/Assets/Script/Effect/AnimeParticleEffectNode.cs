/*
 * Starts or stops the particle effect inherited from ParticleEffectBase when the animation of the
 * model's ControllerBase changes. Update retries OnStart until a controller is found in 模型对象's
 * parents and subscribed to. Each change then stops the effect unless the new name matches 监听动作名;
 * on a match it either starts the effect or arms the start delay.
 */
using System;
using Assets.Script.Controllers;
using UnityEngine;

namespace Assets.Script.Effect
{
    public class AnimeParticleEffectNode : ParticleEffectBase
    {
        public GameObject 模型对象;
        public string 监听动作名 = string.Empty;
        public bool 忽略动作段 = true;

        /// <summary>
        /// Set only after the OnAnimChanged subscription succeeds. It keeps later calls from
        /// subscribing twice.
        /// </summary>
        private bool mStarted = false;

        protected virtual void OnStart()
        {
            if (mStarted)
            {
                return;
            }

            ControllerBase ctrl = 模型对象.GetComponentInParent<ControllerBase>();
            if (null == ctrl)
            {
                return;
            }

            ctrl.OnAnimChanged += OnCtrlAnimChanged;
            mStarted = true;
        }

        protected virtual void OnCtrlAnimChanged(string name)
        {
            if (!mStarted)
            {
                return;
            }

            // mEnded is cleared on every change, before deciding whether to start or stop.
            mEnded = false;

            if (string.IsNullOrEmpty(特效名))
            {
                OnStopParticle();
                return;
            }

            if (监听动作名 != name)
            {
                // With 忽略动作段, a name of the same length that matches up to the new name's last '_'
                // also counts, e.g. "atk_2" arriving while listening for "atk_1" cuts both to
                // "atk".
                if (!忽略动作段 ||
                    name.Length != 监听动作名.Length)
                {
                    OnStopParticle();
                    return;
                }

                int index = name.LastIndexOf('_');
                if (index < 0)
                {
                    OnStopParticle();
                    return;
                }

                string cuttedSrcName = 监听动作名.Substring(0, index);
                string cuttedName = name.Substring(0, index);
                if (cuttedSrcName != cuttedName)
                {
                    OnStopParticle();
                    return;
                }
            }

            // 开始时间 of 0 or less starts at once. Otherwise the delay goes into mStartTimer and
            // mWaitStart is set.
            if (开始时间 <= 0f)
            {
                OnStartParticle();
            }
            else
            {
                mStartTimer = 开始时间;
                mWaitStart = true;
            }
        }

        protected override void Update()
        {
            if (!mStarted)
            {
                OnStart();
                base.Update();
                return;
            }

            base.Update();
        }
    }
}
