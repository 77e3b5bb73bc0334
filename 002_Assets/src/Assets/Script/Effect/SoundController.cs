/*
 * Plays table-defined sound effects on pooled GameObjects. Clips are loaded from an asset bundle
 * into two parallel static lists matched by name. The CreateSound overloads look up each ID in
 * SoundLuaTable, take a controller from the free pool or build a new one, parent it under a root
 * and hand it its data through SetParams. Playback runs in the DoPlaySound coroutine: it waits out
 * the configured delay and clip readiness, plays, optionally loops, and then returns the
 * controller to the pool through the static Destroy. That method stops the controller, moves it
 * under the freed root and deactivates it; ClearCachedSound destroys the pool and both shared
 * roots.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Controllers;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.UIView.Popup;
using UnityEngine;

namespace Assets.Script.Effect
{
    public class SoundController : MonoBehaviour
    {
        #region 状态信息

        private AudioSource mSource;
        /// <summary>
        /// Real-time stamp of the last SetParams; DoPlaySound subtracts the time elapsed since then
        /// from the configured Delay, so setup frames count toward the delay.
        /// </summary>
        private float mStartTime;
        /// <summary>
        /// Set in Start; before that SetParams only stores data and Start begins playback,
        /// afterwards SetParams restarts the coroutine itself.
        /// </summary>
        private bool mInited;
        private SoundLuaTable.ValDesc mSoundData;
        /// <summary>
        /// The root this controller was created under; CreateSound(ctrl, ...) compares it to
        /// recognise its own old sounds, and DoPlaySound treats null as the owner having gone.
        /// </summary>
        private Transform mParent;
        private Transform mCacheTrans;
        /// <summary>
        /// Ends the play loop; set by the static Destroy, by CreateSound(ctrl, ...) for sounds that
        /// must finish, or by DoPlaySound when mParent is null.
        /// </summary>
        private bool mOvered;

        #endregion

        #region 静态管理

        /// <summary>
        /// Index i here names the clip at index i of SoundClipList; DoPlaySound uses IndexOf, so
        /// with duplicate names the first clip wins.
        /// </summary>
        private static List<string> SoundClipNameList = new List<string>();
        private static List<AudioClip> SoundClipList = new List<AudioClip>();

        private static Transform FreedSoundControllerRoot = null;
        /// <summary>
        /// Pool of stopped, deactivated controllers; CreateSound always takes from the front.
        /// </summary>
        private static List<SoundController> FreedSoundControllerList = new List<SoundController>();

        private static Transform TempSoundControllerRoot = null;

        /// <summary>
        /// Entries are appended, so loading the same bundle twice duplicates them; Unload(false)
        /// releases the bundle but keeps the loaded clips usable.
        /// </summary>
        public static void OnSoundClipListLoaded(AssetBundle bundle)
        {
            Object[] os = bundle.LoadAll(typeof(AudioClip));
            for (int i = 0; i < os.Length; ++i )
            {
                if (os[i] is AudioClip)
                {
                    SoundClipNameList.Add(os[i].name);
                    SoundClipList.Add(os[i] as AudioClip);
                }
            }
            bundle.Unload(false);
        }

        /// <summary>
        /// Replaces the sounds attached to ctrl. Old sounds still under its root that have stopped
        /// or that loop are ended: those flagged WaitPlayEnd get mOvered so they end once their
        /// current play finishes, the others go back to the pool at once. Non-looping sounds still
        /// playing are left to finish.
        /// </summary>
        public static void CreateSound(ControllerBase ctrl, int[] sndIDs)
        {
            if (!AutoSingleT<SharedUserConfig>.Inst.SoundON || null == ctrl)
                return;

            // Lazily builds a per-controller root under ctrl.CacheTrans with an identity local
            // transform.
            if (null == ctrl.AnimSoundRoot)
            {
                GameObject g = new GameObject("AnimSoundRoot");
                ctrl.AnimSoundRoot = g.transform;
                ctrl.AnimSoundRoot.parent = ctrl.CacheTrans;
                ctrl.AnimSoundRoot.localPosition = Vector3.zero;
                ctrl.AnimSoundRoot.localScale = Vector3.one;
                ctrl.AnimSoundRoot.localRotation = SharedGlobalParams.IdentityQuat;
            }

            if (null != ctrl.AnimSoundList)
            {
                for (int i = 0; i < ctrl.AnimSoundList.Length; ++i)
                {
                    var sc = ctrl.AnimSoundList[i];
                    if (null == sc || sc.mParent != ctrl.AnimSoundRoot)
                        continue;

                    if (!sc.Playing || sc.Looping)
                    {
                        if (sc.mSoundData.WaitPlayEnd)
                            sc.mOvered = true;
                        else
                            Destroy(sc);
                    }
                }
            }

            // The new array overwrites the list, so any old sounds left running are no longer
            // referenced by it.
            ctrl.AnimSoundList = CreateSound(ctrl.AnimSoundRoot, sndIDs);
        }

        /// <summary>
        /// The temp root sits at the scene origin with unit scale and no rotation, so setting each
        /// sound's localPosition to pos places it at pos in world space. Returns null when sound is
        /// off or no IDs are given.
        /// </summary>
        public static SoundController[] CreateSound(Vector3 pos, int[] sndIDs)
        {
            if (!AutoSingleT<SharedUserConfig>.Inst.SoundON)
                return null;

            if (null == sndIDs || sndIDs.Length <= 0)
                return null;

            if (null == TempSoundControllerRoot)
            {
                GameObject g = new GameObject("TempSoundControllerRoot");
                TempSoundControllerRoot = g.transform;
                TempSoundControllerRoot.localPosition = Vector3.zero;
                TempSoundControllerRoot.localScale = Vector3.one;
                TempSoundControllerRoot.localRotation = SharedGlobalParams.IdentityQuat;
            }

            var ret = CreateSound(TempSoundControllerRoot, sndIDs);
            for (int i = 0; i < ret.Length; ++i)
            {
                ret[i].mCacheTrans.localPosition = pos;
            }
            return ret;
        }

        /// <summary>
        /// IDs missing from the table or with an empty Source are skipped, so the array may be
        /// shorter than sndIDs or empty.
        /// </summary>
        public static SoundController[] CreateSound(Transform root, int[] sndIDs)
        {
            if (!AutoSingleT<SharedUserConfig>.Inst.SoundON)
                return null;

            if (null == root)
                return null;

            List<SoundController> lst = new List<SoundController>();
            if (null != sndIDs && sndIDs.Length > 0)
            {
                var tbl = SoundLuaTable.Inst;

                for (int i = 0; i < sndIDs.Length; ++i)
                {
                    var data = tbl[sndIDs[i]];
                    if (null != data)
                    {
                        if (string.IsNullOrEmpty(data.Source))
                            continue;

                        SoundController sndCtrl = null;
                        // Pops from the front, discarding entries that compare equal to null, such
                        // as pooled objects Unity has destroyed.
                        while (FreedSoundControllerList.Count > 0)
                        {
                            sndCtrl = FreedSoundControllerList[0];
                            FreedSoundControllerList.RemoveAt(0);

                            if (null != sndCtrl)
                                break;
                        }

                        if (null == sndCtrl)
                        {
                            // A new controller is named after its ID; its mInited is still false,
                            // so SetParams below only stores data and playback starts in its
                            // Start.
                            GameObject g = new GameObject(sndIDs[i].ToString());
                            sndCtrl = g.AddComponent<SoundController>();
                            sndCtrl.mCacheTrans = g.transform;
                            sndCtrl.mCacheTrans.parent = root;
                            sndCtrl.mCacheTrans.localPosition = Vector3.zero;
                            sndCtrl.mCacheTrans.localScale = Vector3.one;
                            sndCtrl.mCacheTrans.localRotation = SharedGlobalParams.IdentityQuat;
                        }
                        else
                        {
                            sndCtrl.mCacheTrans.parent = root;
                            sndCtrl.mCacheTrans.localPosition = Vector3.zero;
                            sndCtrl.mCacheTrans.localScale = Vector3.one;
                            sndCtrl.mCacheTrans.localRotation = SharedGlobalParams.IdentityQuat;
                            // A reused controller already ran Start, so clearing mOvered here and
                            // calling SetParams restarts the play loop immediately.
                            sndCtrl.mOvered = false;
                            sndCtrl.gameObject.SetActive(true);
                        }

                        sndCtrl.mParent = root;
                        sndCtrl.SetParams(data);
                        lst.Add(sndCtrl);
                    }
                }
            }

            return lst.ToArray();
        }

        /// <summary>
        /// Inside this class, Destroy with a SoundController argument resolves to this overload
        /// rather than Object.Destroy, so it pools the controller instead of destroying it. The
        /// Contains check keeps a controller from being pooled twice.
        /// </summary>
        private static void Destroy(SoundController sc)
        {
            if (null == FreedSoundControllerRoot)
            {
                GameObject g = new GameObject("FreedSoundControllerRoot");
                FreedSoundControllerRoot = g.transform;
            }

            if (null == sc)
                return;

            sc.StopAllCoroutines();
            sc.mOvered = true;
            if (null != sc.mSource)
            {
                sc.mSource.Stop();
                sc.mSource.clip = null;
            }

            sc.mCacheTrans.parent = FreedSoundControllerRoot;
            sc.gameObject.SetActive(false);

            if (!FreedSoundControllerList.Contains(sc))
                FreedSoundControllerList.Add(sc);
        }

        /// <summary>
        /// Destroying the temp root also destroys any sounds still parented under it.
        /// </summary>
        public static void ClearCachedSound()
        {
            for (int i = 0; i < FreedSoundControllerList.Count; ++i)
            {
                var g = FreedSoundControllerList[i];
                DestroyImmediate(g.gameObject);
            }
            FreedSoundControllerList.Clear();

            if (null != FreedSoundControllerRoot)
            {
                DestroyImmediate(FreedSoundControllerRoot.gameObject);
                FreedSoundControllerRoot = null;
            }

            if (null != TempSoundControllerRoot)
            {
                DestroyImmediate(TempSoundControllerRoot.gameObject);
                TempSoundControllerRoot = null;
            }
        }

        #endregion

        public bool Playing
        {
            get
            {
                if (null == mSource)
                    return false;

                return mSource.isPlaying;
            }
        }

        public bool Looping
        {
            get
            {
                return mSoundData.Loop;
            }
        }

        /// <summary>
        /// Resets the delay clock; if Start has already run, it stops the current source and
        /// restarts DoPlaySound with the new data.
        /// </summary>
        public void SetParams(SoundLuaTable.ValDesc data)
        {
            mStartTime = Time.realtimeSinceStartup;
            mSoundData = data;
            if (mInited)
            {
                if (null != mSource)
                    mSource.Stop();
                else
                    mSource = gameObject.AddComponent<AudioSource>();

                mSource.playOnAwake = false;

                StopAllCoroutines();
                StartCoroutine(DoPlaySound());
            }
        }

        private void Start()
        {
            mInited = true;
            if (null == mSource)
                mSource = gameObject.AddComponent<AudioSource>();

            mSource.playOnAwake = false;

            StartCoroutine(DoPlaySound());
        }

        /// <summary>
        /// Unity's overloaded null check lets this return when the component has been destroyed. A
        /// null parent on a pooled controller only clears mParent; a null parent otherwise also
        /// detaches it, so the play loop sees no owner and ends after the current play.
        /// </summary>
        public void ChangeParent(Transform parent)
        {
            if (null == this)
                return;

            if (null == parent && mCacheTrans.parent == FreedSoundControllerRoot)
            {
                mParent = null;
            }
            else if (null == parent)
            {
                mParent = null;
                mCacheTrans.parent = null;
            }
            else
            {
                mParent = parent;
                mCacheTrans.parent = mParent;
            }
        }

        private IEnumerator DoPlaySound()
        {
            if (!string.IsNullOrEmpty(mSoundData.Source))
            {
                // An unknown clip name shows an error popup, logs it and returns the controller to
                // the pool.
                int idx = SoundClipNameList.IndexOf(mSoundData.Source);
                if (idx < 0 || idx >= SoundClipList.Count)
                {
                    string errno = "非法的音效索引[" + mSoundData.Source + "]";
                    PopupDialogView.Popup(弹框类型.错误提示, errno);
                    Debug.LogError(errno);
                    Destroy(this);
                    yield break;
                }
                mSource.clip = SoundClipList[idx];

                yield return 0;

                mSource.volume = mSoundData.Volume;
                mSource.pitch = mSoundData.Pitch;

                // Example: with Delay 0.5 and 0.1 s spent since SetParams, it waits 0.4 s; if more
                // than Delay has passed, it does not wait.
                float timer = mSoundData.Delay - (Time.realtimeSinceStartup - mStartTime);
                if (timer > 0)
                {
                    yield return new WaitForSeconds(timer);
                }

                while (!mSource.clip.isReadyToPlay)
                {
                    yield return 0;
                }

                mSource.Play();
                // An mOvered set from outside, as with WaitPlayEnd, lets the current play finish
                // before the loop ends. When the owner is gone, a looping sound is restarted once
                // and then stopped at once by the pool return below.
                while (!mOvered)
                {
                    // 如果发现挂载者死亡，则音效也结束
                    if (null == mParent)
                        mOvered = true;

                    while (mSource.isPlaying)
                    {
                        yield return 0;
                    }

                    // Looping sounds replay after LoopDelay seconds until mOvered is set.
                    if (Looping)
                    {
                        yield return new WaitForSeconds(mSoundData.LoopDelay);
                        mSource.Play();
                    }
                    else
                        break;
                }

                Destroy(this);
            }
            else
            {
                // An empty Source logs an error and returns the controller to the pool without
                // playing.
                string errno = "不存在的音效音源[" + mSoundData.Source + "]";
                Debug.LogError(errno);

                Destroy(this);
                yield break;
            }
        }
    }
}
