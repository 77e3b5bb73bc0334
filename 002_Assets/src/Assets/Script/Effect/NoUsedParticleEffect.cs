/*
 * Lets a detached effect die out and then removes it. Awake stops each looping particle system and
 * zeroes the remaining lifetime of its live particles; non-looping systems run on untouched.
 * Update destroys the whole object on the first frame in which every child system reports zero
 * particles.
 */
using UnityEngine;

namespace Assets.Script.Effect
{
	public class NoUsedParticleEffect : MonoBehaviour
	{
		protected ParticleSystem[] mNowParticleSystems;

		void Awake()
		{
			mNowParticleSystems = GetComponentsInChildren<ParticleSystem>();
			if (mNowParticleSystems != null)
			{
				for (int i = 0; i < mNowParticleSystems.Length; ++i)
				{
					if (mNowParticleSystems[i].loop)
					{
						mNowParticleSystems[i].Stop();
						if (mNowParticleSystems[i].particleCount > 0)
						{
							ParticleSystem.Particle[] newPs = new ParticleSystem.Particle[mNowParticleSystems[i].particleCount];
							mNowParticleSystems[i].GetParticles(newPs);
							for (int k = 0; k < newPs.Length; ++k)
							{
								// Zero remaining lifetime makes these particles expire on the next
								// simulation step instead of lingering.
								newPs[k].lifetime = 0;
							}
							mNowParticleSystems[i].SetParticles(newPs, newPs.Length);
						}
					}
				}
			}
		}

		void Update()
		{
			if (mNowParticleSystems != null)
			{
				bool isAllCleared = true;
				for (int i = 0; i < mNowParticleSystems.Length; ++i)
				{
					if (mNowParticleSystems[i].particleCount > 0)
					{
						isAllCleared = false;
						break;
					}
				}

				// With no particle systems at all, this is true on the first Update and the object
				// is removed at once.
				if (isAllCleared)
				{
					GameObject.Destroy(this.gameObject);
				}
			}
		}
	}

}
