/*
 * Plays a particle prefab each time the controller above 模型对象 reports a change to the animation
 * named 监听动作名, and winds it down after a set time. Start subscribes to OnAnimChanged. Each match
 * replaces any current instance with a fresh one from Resources, parented here with an identity
 * local transform and sped up by 速度系数. Update counts down 持续时间 / 速度系数. When time is up, it turns
 * off looping and stops the animations once, then destroys the instance when no particles remain.
 */
using System;
using UnityEngine;
using Assets.Script.Controllers;
namespace Assets.Script.Effect
{
    public class ParticleEffectNode : MonoBehaviour
    {
        public GameObject 模型对象;
        public string 监听动作名 = string.Empty;
        public string 粒子效果名 = string.Empty;

        GameObject mParticleObject;
        Transform mParticleTrans;
        ParticleSystem[] mNowParticleSystems;
        Animation[] mNowParticleAnims;
        public float 速度系数 = 1;
        public float 持续时间 =  1;
        float mTimer;
        bool mPaused=false;
        void Start()
        {
            // A ControllerBase must exist in 模型对象's parents, or subscribing fails.
            ControllerBase ctrl =  模型对象.GetComponentInParent<ControllerBase>();
            ctrl.OnAnimChanged += OnCtrlAnimChanged;
        }

        void OnCtrlAnimChanged(string name)
        {
            // Other animation names, or an empty 粒子效果名, are ignored.
            if (监听动作名 != name || string.IsNullOrEmpty(粒子效果名))
            {
                return;
            }
            
			if(null != mParticleObject)
			{
				// Retriggering destroys the running instance at once, so the effect restarts
				// instead of overlapping.
				UnityEngine.Object.Destroy(mParticleObject);
			}
			
            // Loaded by name from this Resources folder.
            string particlePath = "Development/Effect/Particle/" + 粒子效果名;
            GameObject particleRes = Resources.Load(particlePath) as GameObject;
            mParticleObject = GameObject.Instantiate(particleRes) as GameObject;
            mParticleTrans = mParticleObject.transform;
            mParticleTrans.parent = this.transform;
            mParticleTrans.localPosition = Vector3.zero;
            mParticleTrans.localRotation = Quaternion.identity;
            mParticleTrans.localScale = Vector3.one;
            mNowParticleSystems = mParticleObject.GetComponentsInChildren<ParticleSystem>();
            mNowParticleAnims = mParticleObject.GetComponentsInChildren<Animation>();

			// With 持续时间 1 and 速度系数 2, the effect runs 0.5 s before winding down.
			mTimer = 持续时间 / 速度系数;
			mPaused = false;

            if (mNowParticleSystems != null)
            {
                for (int k = 0; k < mNowParticleSystems.Length; ++k)
                {
                    mNowParticleSystems[k].emissionRate *= 速度系数;
                    // Unlike ParticleEffectBase, playbackSpeed is scaled here as well.
                    mNowParticleSystems[k].playbackSpeed *= 速度系数;
                    mNowParticleSystems[k].startDelay *= 1 / 速度系数;
                    mNowParticleSystems[k].startLifetime *= 1 / 速度系数;
                    mNowParticleSystems[k].startSpeed *= 速度系数;
                    mNowParticleSystems[k].time *= 速度系数;
                }
            }
        }

        void Update()
        {
            if (null == mParticleObject)
            {
                return;
            }

            if (mTimer <= 0)
            {
				// mPaused makes the loop and animation shutdown run only once. Turning looping off
				// lets live particles finish instead of being cut off.
				if (!mPaused) 
				{
					if(null != mNowParticleSystems)
					{
						for (int k = 0; k < mNowParticleSystems.Length; ++k)
						{
							mNowParticleSystems[k].loop=false;
						}
					}
					if(null != mNowParticleAnims)
					{
						for (int k = 0; k < mNowParticleAnims.Length; ++k)
						{
							mNowParticleAnims[k].Stop();
						}
					}
					mPaused = true;
				}
				
                // The instance is destroyed on the first frame in which every system reports zero
                // particles; with no systems, that is right away.
                bool isAllCleared = true;
				if (mNowParticleSystems != null) 
				{
					for (int i = 0; i < mNowParticleSystems.Length; ++i) 
					{
						if (mNowParticleSystems [i].particleCount > 0) {
							isAllCleared = false;
							break;
						}
					}
				}
				
                if (isAllCleared)
                {
                    GameObject.DestroyObject(mParticleObject);
                    mParticleObject = null;
                    mParticleTrans = null;
                    mNowParticleSystems = null;
                    mNowParticleAnims = null;
                    return;
                }
            }

            // The timer keeps falling below zero while particles drain, which has no further
            // effect.
            mTimer -= Time.deltaTime;
        }
    }
}
