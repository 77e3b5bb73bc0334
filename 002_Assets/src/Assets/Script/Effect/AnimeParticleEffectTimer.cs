/*
 * Raises OnTimeOver and destroys its own object 倒计时 seconds after OnPlay. Calling OnPlay again
 * cancels the pending call and restarts the wait.
 */
using System;
using UnityEngine;

namespace Assets.Script.Effect
{
    public class AnimeParticleEffectTimer : MonoBehaviour
    {
        public float 倒计时 = 2f;

        public delegate void EventHandler();
        public event EventHandler OnTimeOver;

        public void OnPlay()
        {
            CancelInvoke("OnTimer");
            InvokeRepeating("OnTimer", 倒计时, 倒计时);
        }

        private void OnTimer()
        {
            if (OnTimeOver != null)
            {
                OnTimeOver();
            }

            Destroy(gameObject);
        }
    }
}
