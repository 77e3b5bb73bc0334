/*
 * Plays background music from a list of music IDs. CreateMusic builds a single shared object with
 * an AudioListener and this component, or reuses it, and hands it the IDs. Each track cycle fades
 * the current clip out, loads the next clip from an asset bundle, fades it in and waits near the
 * end before picking again. Tracks are drawn at random without repeats until the list is
 * exhausted. OnFadeOut stops that cycle and only lowers the volume. Update keeps the listener at
 * the local player's position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Logic.Models;
using Assets.Script.Tools;
using Assets.Script.UIView;
using Assets.Script.UIView.Popup;
using Assets.Script.Logic;
using Assets.Script.LuaSupport;
using Assets.Script.Controllers;
using LuaDataTable = Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.Effect
{
	public class MusicController : MonoBehaviour
	{
		/// <summary>
		/// Static, so every CreateMusic and OnFadeOut call works on the same listener object and
		/// controller.
		/// </summary>
		private static Transform mCustomAudioListener = null;
		public static void CreateMusic(params int[] musicIDs)
		{
			if (null == musicIDs || musicIDs.Length == 0)
			{
				return;
			}
			MusicController mc = null;
			if (null == mCustomAudioListener)
			{
				GameObject listenerObject = new GameObject("AudioListener");
				mCustomAudioListener = listenerObject.transform;
				listenerObject.AddComponent<AudioListener>();
				mc = listenerObject.AddComponent<MusicController>();
			}
			else
			{
				mc = mCustomAudioListener.GetComponent<MusicController>();
			}
			// On a newly added component Start has not run yet, so SetParams only stores the list,
			// and Start begins playback later.
			mc.SetParams(musicIDs);
		}

		public static void OnFadeOut()
		{
			MusicController mc = null;
			if (null != mCustomAudioListener)
			{
				mc = mCustomAudioListener.GetComponent<MusicController>();
				// Stopping the play coroutine first means that after the fade no further track is
				// loaded.
				mc.StopAllCoroutines();
				mc.StartCoroutine(mc.DoFadeOut());
			}
		}

		private AudioSource mSource;
		private bool mInited;

		/// <summary>
		/// mMusicList1 holds IDs not yet played in the current round; mMusicList2 holds the IDs
		/// already played, in play order.
		/// </summary>
		List<int> mMusicList1 = new List<int>();
		List<int> mMusicList2 = new List<int>();
		LuaDataTable.MusicLuaTable.ValDesc mPlayingData;
		int mPlayTimes = 0;

		public bool Playing
		{
			get
			{
				if (null == mSource)
				{
					return false;
				}
				return mSource.isPlaying;
			}
		}

		public void SetParams(int[] ml)
		{
			// With music switched off in user config, playback stops and the new list is ignored.
			if (!(bool)Tools.AutoSingleT<Shared.SharedUserConfig>.Inst[Shared.UserConfigType.music])
			{
				if (null != mSource)
				{
					mSource.Stop();
				}
				base.StopAllCoroutines();
				return;
			}

			mMusicList1.Clear();
			mMusicList2.Clear();
			mMusicList1.AddRange(ml);
			mPlayTimes = 0;
			if (mInited)
			{
				if (null == mSource)
				{
					mSource = base.gameObject.AddComponent<AudioSource>();
					mSource.playOnAwake = false;
				}
				base.StopAllCoroutines();
				OnPlaySound();
			}
		}

		void Start()
		{
			mInited = true;
			mSource = base.gameObject.AddComponent<AudioSource>();
			mSource.playOnAwake = false;
			mPlayTimes = 0;
			OnPlaySound();
		}

		IEnumerator DoFadeOut()
		{
			if (null != mPlayingData && mSource.isPlaying)
			{
				// The whole volume range is covered in FadeTime seconds. With Volume 1,
				// FadeOutVolume 0.2 and FadeTime 2, the volume drops 0.4 per second and reaches
				// 0.2 after 2 s.
				float ratio = (mPlayingData.Volume - mPlayingData.FadeOutVolume) / 1f;
				while (mSource.volume > mPlayingData.FadeOutVolume)
				{
					yield return 0;
					mSource.volume -= ratio * (Time.deltaTime * (1f / mPlayingData.FadeTime));
				}
				mSource.volume = mPlayingData.FadeOutVolume;
			}
		}

		IEnumerator DoFadeIn()
		{
			if (null != mSource && null != mSource.clip)
			{
				float delay = 0;
				// mPlayTimes is already 1 during the first track, so the random delay between
				// Delay1 and Delay2 applies only from the second track on.
				if (mPlayTimes > 1)
				{
					delay = UnityEngine.Random.Range(mPlayingData.Delay1, mPlayingData.Delay2);
				}
				if (delay > 0)
				{
					yield return new WaitForSeconds(delay);
				}
				while (!mSource.clip.isReadyToPlay)
				{
					yield return 0;
				}
				mSource.volume = mPlayingData.FadeOutVolume;
				mSource.Play();
				float ratio = (mPlayingData.Volume - mPlayingData.FadeOutVolume) / 1f;
				while (mSource.volume < mPlayingData.Volume)
				{
					yield return 0;
					mSource.volume += ratio * (Time.deltaTime * (1f / mPlayingData.FadeTime));
				}
				mSource.volume = mPlayingData.Volume;
			}
		}

		private void OnPlaySound()
		{
			int id = 0;
			// Round exhausted: all played IDs except the most recent one are refilled. One is
			// picked, and the most recent is added back afterwards, so it cannot repeat at once.
			// For example, after playing 2, 3, 1, the picks are drawn from [2, 3], then 1 rejoins.
			// With a single ID, list1 stays empty and that ID replays.
			if (mMusicList1.Count <= 0)
			{
				for (int i = 0; i < mMusicList2.Count - 1; ++i)
				{
					mMusicList1.Add(mMusicList2[i]);
				}

				int randomidx = 0;
				if (mMusicList1.Count > 0)
				{
					if (mMusicList1.Count > 1)
					{
						randomidx = UnityEngine.Random.Range(0, mMusicList1.Count);
					}
					id = mMusicList1[randomidx];
					mMusicList1.RemoveAt(randomidx);
					mMusicList1.Add(mMusicList2[mMusicList2.Count - 1]);
					mMusicList2.Clear();
					mMusicList2.Add(id);
				}
				else
				{
					id = mMusicList2[randomidx];
				}
			}
			else if (mMusicList1.Count >= 1)
			{
				int randomidx = 0;
				if (mMusicList1.Count > 1)
				{
					randomidx = UnityEngine.Random.Range(0, mMusicList1.Count);
				}
				id = mMusicList1[randomidx];
				mMusicList1.RemoveAt(randomidx);
				mMusicList2.Add(id);
			}
			// An unknown ID shows an error popup and ends the cycle; no further track is
			// scheduled.
			mPlayingData = LuaDataTable.MusicLuaTable.Inst[id];
			if (null == mPlayingData)
			{
				PopupDialogView.Popup(弹框类型.错误提示, "不存在的音乐数据ID:" + id);
				return;
			}
			base.StartCoroutine(DoPlaySound());
		}

		IEnumerator DoPlaySound()
		{
			mPlayTimes++;
			// The previous track fades out before the next one loads.
			yield return base.StartCoroutine(DoFadeOut());

			var find = LogicModel.GetResFinder(ResourceType.Music);
			if (null != find && find.ContainsKey(mPlayingData.Source))
			{
				string realFile = find[mPlayingData.Source];
				WWW sndFile = StreamAssetHelper.LoadAsset(StreamAssetRoot.MUSIC_ROOT, realFile, -1);
				yield return sndFile;
				if (!string.IsNullOrEmpty(sndFile.error))
				{
					PopupDialogView.Popup(弹框类型.错误提示, sndFile.error);
					Debug.LogError(sndFile.error);
					sndFile.Dispose();
					sndFile = null;
					// After a load error, control still reaches OnPlaySound below, so another
					// track is tried.
					yield return 0;
				}
				else
				{
					AssetBundle ab = sndFile.assetBundle;
					if (null == ab)
					{
						string errno = realFile + ": assetBundle is null";
						PopupDialogView.Popup(弹框类型.错误提示, errno);
						Debug.LogError(errno);
						sndFile.Dispose();
						sndFile = null;
					}
					else
					{
						mSource.clip = ab.mainAsset as AudioClip;
						// Unload(false) releases the bundle but keeps the AudioClip already taken
						// from it.
						ab.Unload(false);
						ab = null;
						sndFile.Dispose();
						sndFile = null;
						mSource.pitch = mPlayingData.Pitch;
						mSource.loop = mPlayingData.Loop;
						mSource.priority = 0;
						yield return base.StartCoroutine(DoFadeIn());

						// A looping track keeps this coroutine waiting indefinitely, so only
						// SetParams or OnFadeOut moves playback on.
						while (mPlayingData.Loop)
						{
							yield return 0;
						}

						// A non-looping track hands over FadeTime seconds before its end, so the
						// next fade-out covers the clip's final seconds.
						while (mSource.time < mSource.clip.length - mPlayingData.FadeTime)
						{
							yield return 0;
						}
					}
				}
			}
			else
			{
				PopupDialogView.Popup(弹框类型.错误提示, "不存在的音乐音源：" + mPlayingData.Source);
				// Destroying the object makes the static transform compare equal to null in Unity,
				// so a later CreateMusic creates a new listener.
				GameObject.DestroyImmediate(base.gameObject);
				yield return 0;
			}

			OnPlaySound();
		}

		void Update()
		{
			H2DLocalPlayerController lc = H2DLocalPlayerController.LocalPlayerController;
			if (null != mCustomAudioListener && null != lc)
			{
				// The listener copies the player's local position, not its world position.
				mCustomAudioListener.localPosition = lc.CacheTrans.localPosition;
			}
		}

		void OnDestroy()
		{
			if (null != mSource && null != mSource.clip)
			{
				Resources.UnloadAsset(mSource.clip);
				mSource.clip = null;
			}
		}
	}
}
