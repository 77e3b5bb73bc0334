/*
 * Spawns a named effect as a child of this object after a start delay and tracks it until it is
 * stopped or times out. When mWaitStart is set, Update counts mStartTimer down and calls
 * OnStartParticle. That call asks EffectResourceManager for the effect and, in the callback,
 * instantiates it, hooks its AnimeParticleEffectTimer and configures it in SettingEffect.
 * OnStopParticle either destroys the instance or detaches it and hands it to NoUsedParticleEffect
 * to fade out. mEnded stops a late-loading effect from being shown after a stop.
 */
using System;
using UnityEngine;
using Assets.Script.Controllers;
using Assets.Script.Loader;
using Assets.Script.Shared;

namespace Assets.Script.Effect
{
	public class ParticleEffectBase : MonoBehaviour
	{
		public string 特效名 = string.Empty;

		protected GameObject mParticleObject;
		protected Transform mParticleTrans;
		protected ParticleSystem[] mNowParticleSystems;
		protected Animation[] mNowParticleAnims;
		protected Animator[] mNowParticleAnimators;

		public float 开始时间 = 0;
		public bool 结束后立即销毁 = false;

		protected float mStartTimer = 0;

		protected bool mWaitStart = false;

		/// <summary>
		/// Looked up lazily in the parents on the first start; it is used only for facing when 同步旋转
		/// is set.
		/// </summary>
		H2DCharacterController mCtrl = null;

		public float 速度系数 = 1;

		AnimeParticleEffectTimer mTimer = null;
		public bool 同步旋转 = false;

		protected bool mEnded = false;
		protected virtual void OnStartParticle()
		{

			if (null == mCtrl)
			{
				mCtrl = GetComponentInParent<H2DCharacterController>();
			}

			// Cleared so that the load callback accepts the result of this start.
			mEnded = false;

			if (null != mParticleObject)
			{
				// Removes a previous instance, so restarting does not stack effects.
				UnityEngine.Object.Destroy(mParticleObject);
			}

			EffectResourceManager.OnLoadEffect(特效名, (loaded, ps) =>
			{
				// If a stop or time-over has set mEnded before the load callback runs, the loaded
				// effect is ignored.
				if (!mEnded && null != loaded)
				{
					mParticleObject = GameObject.Instantiate(loaded) as GameObject;
					mTimer = mParticleObject.GetComponent<AnimeParticleEffectTimer>();
					if (null != mTimer)
					{
						// On time-over the references are dropped and mEnded is set, so Update
						// does not start the effect again.
						mTimer.OnTimeOver += OnTimeOver;
						mTimer.OnPlay();
					}

					SettingEffect();
				}
			});
		}

		void OnTimeOver()
		{
			mParticleObject = null;
			mParticleTrans = null;
			mNowParticleSystems = null;
			mNowParticleAnims = null;

			mEnded = true;
		}

		void SettingEffect()
		{
			mParticleObject.name = 特效名;
			mParticleTrans = mParticleObject.transform;
			mParticleTrans.parent = this.transform;
			mParticleTrans.localPosition = Vector3.zero;
			mParticleTrans.localRotation = SharedGlobalParams.IdentityQuat;
			mParticleTrans.localScale = Vector3.one;

			if (同步旋转 && null != mCtrl)
			{
				// A facing x below 1, such as (-1,0,0), turns the effect 180° about Y to match the
				// character.
				if (mCtrl.FaceDirection.x < 1)
				{
					mParticleTrans.localRotation = Quaternion.Euler(0, 180, 0);
				}
			}

			mParticleObject.SetActive(true);
			mNowParticleSystems = mParticleObject.GetComponentsInChildren<ParticleSystem>();
			mNowParticleAnims = mParticleObject.GetComponentsInChildren<Animation>();
			mNowParticleAnimators = mParticleObject.GetComponentsInChildren<Animator>();
			if (mNowParticleSystems != null)
			{
				for (int k = 0; k < mNowParticleSystems.Length; ++k)
				{
					// With 速度系数 2, emission and start speed double and start delay and lifetime
					// halve; 速度系数 must be non-zero for the divisions.
					mNowParticleSystems[k].emissionRate *= 速度系数;
					mNowParticleSystems[k].startDelay *= 1 / 速度系数;
					mNowParticleSystems[k].startLifetime *= 1 / 速度系数;
					mNowParticleSystems[k].startSpeed *= 速度系数;
					mNowParticleSystems[k].time *= 速度系数;
				}
			}
			if (mNowParticleAnims != null)
			{
				for (int k = 0; k < mNowParticleAnims.Length; ++k)
				{
					// Only the state of each Animation's default clip is sped up.
					AnimationState aniState = mNowParticleAnims[k][mNowParticleAnims[k].clip.name];
					aniState.speed *= 速度系数;
				}
			}
			if (mNowParticleAnimators != null)
			{
				for (int k = 0; k < mNowParticleAnimators.Length; ++k)
				{
					mNowParticleAnimators[k].speed *= 速度系数;
				}
			}
			mWaitStart = false;
		}
		protected virtual void Update()
		{
			if (mWaitStart && !mEnded)
			{
				// With mStartTimer 0.5, the effect starts on the first frame after the countdown
				// reaches zero or below.
				if (mStartTimer <= 0)
				{
					OnStartParticle();
					mWaitStart = false;
					return;
				}
				mStartTimer -= Time.deltaTime;
			}
		}

		protected void OnStopParticle()
		{
			if (null != mParticleObject)
			{
				if (结束后立即销毁)
				{
					UnityEngine.Object.Destroy(mParticleObject);
				}
				else
				{
					// Detaching lets the effect stay where it is as this object moves or dies,
					// while NoUsedParticleEffect lets it finish.
					mParticleTrans.parent = null;
					mParticleObject.AddComponent<NoUsedParticleEffect>();
				}
			}
			// The references are cleared in both branches, so a later OnStartParticle cannot
			// destroy the detached instance.
			mParticleObject = null;
			mParticleTrans = null;
			mNowParticleSystems = null;
			mNowParticleAnims = null;
			mEnded = true;
		}
	}
}
