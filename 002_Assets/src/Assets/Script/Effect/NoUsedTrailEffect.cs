/*
 * Fades out and removes leftover WeaponTrail children. Update lowers each trail's tint alpha and
 * destroys the object after about one second. Meanwhile LateUpdate keeps stepping the trails: it
 * splits each frame's time into mAnimationIncrement slices, calls Itterate at interpolated times,
 * then calls UpdateTrail.
 */
using UnityEngine;

namespace Assets.Script.Effect
{
	public class NoUsedTrailEffect : MonoBehaviour
	{
		private WeaponTrail[] mTrails;

		void Awake()
		{
			mTrails = this.gameObject.GetComponentsInChildren<WeaponTrail>();

			// About one second of fading before the object is destroyed.
			mTimer = 1;
		}

		public bool mGatherDeltaTimeAutomatically = true;
		private float mLastLateT = 0.0f;
		public float mTimeScale = 1;
		public float mAnimationIncrement = 0.003f;

		private float mLateT = 0.033f;

		void LateUpdate()
		{
			if (null == mTrails || mTrails.Length <= 0)
				return;

			if (mGatherDeltaTimeAutomatically)
			{
				// Capping the step at 0.066 s bounds the number of sub-steps after a long frame.
				mLateT = Mathf.Clamp(Time.deltaTime, 0.0f, 0.066f);
			}

			if (mLateT > 0)
			{
				// With a 0.033 s frame and 0.003 increments, about 11 Itterate calls are made at
				// times spread across that frame. The overshoot is carried into the next frame
				// through mLastLateT.
				while (mLastLateT < mLateT)
				{
					mLastLateT += mAnimationIncrement;
					for (int i = 0; i < mTrails.Length; ++i)
					{
						if (mTrails[i].time > 0.0f)
						{
							mTrails[i].Itterate(Time.time - mLateT + mLastLateT);
						}
						else
						{
							mTrails[i].ClearTrail();
						}
					}
				}
				mLastLateT -= mLateT;
				for (int i = 0; i < mTrails.Length; ++i)
				{
					if (mTrails[i].time > 0.0f)
					{
						mTrails[i].UpdateTrail(Time.time, mLateT);
					}
				}
			}
		}

		private float mTimer;
		void Update()
		{

			if (!mGatherDeltaTimeAutomatically)
			{
				// Update runs before LateUpdate, so this scaled step is used in the same frame.
				mLateT = Mathf.Clamp(Time.deltaTime * mTimeScale, 0.0f, 0.066f);
			}


			for (int i = 0; i < mTrails.Length; ++i)
			{
				Color c = mTrails[i].trailMaterial.GetColor("_TintColor");
				// Alpha falls 5 per second, so a fully opaque tint reaches zero in about 0.2 s,
				// well before the timer ends.
				c.a -= Time.deltaTime * 5f;

				mTrails[i].SetTrailColor(c);
			}

			if (mTimer <= 0)
			{
				GameObject.DestroyObject(this.gameObject);
				return;
			}

			mTimer -= Time.deltaTime;
		}
	}
}
