/*
 * Keeps a character model's look and weapon attribute effects in step with its state and serves
 * its animation callbacks. On the first enable it records each renderer's shared materials, and on
 * each later enable it writes them back. Init stores a controller; the callbacks read its current
 * clip info, zero clip speeds to pause the knocked-up and landing segments, and trigger camera
 * shake or sound for the local player. UpdateAttrEffect picks one of three attribute types from
 * three weights and requests an effect load for each bind point. OnEffectLoaded then attaches a
 * copy under that point and records it.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Loader;
using Assets.Script.Effect;
using Assets.Script.Shared;

namespace Assets.Script.Controllers
{
    public class H2DCharacterModelAnimation : MonoBehaviour
    {
        /// <summary>
        /// Renderers whose shared material arrays are captured on first enable and restored on
        /// every later enable.
        /// </summary>
        public UnityEngine.Renderer[] 模型渲染器;
        public GameObject 武器特效绑点1 = null;
        public GameObject 武器特效绑点2 = null;
        public WeaponAttrBindEffect 武器1属性特效 = null;
        public WeaponAttrBindEffect 武器2属性特效 = null;
        /// <summary>
        /// Maps each renderer to the sharedMaterials array it had the first time OnEnable saw it;
        /// entries are never removed.
        /// </summary>
        private Dictionary<UnityEngine.Renderer, UnityEngine.Material[]> mCacheSharedMaterials = new Dictionary<UnityEngine.Renderer, Material[]>();

        /// <summary>
        /// Pending-load flags, set just before OnLoadEffect and cleared in OnEffectLoaded; they
        /// stop UpdateAttrEffect from sending a second request for the same bind point while one is
        /// outstanding.
        /// </summary>
        private bool mWeapon1EffectLoading = false;
        private bool mWeapon2EffectLoading = false;
        private UnityEngine.Transform mCacheTrans = null;
        /// <summary>
        /// Set by Init; the handlers that check it do nothing while it is null.
        /// </summary>
        private IH2DCAnimation<H2DAnimController> mAnimController = null;
        public Transform CacheTrans
        {
            get
            {
                if (null == mCacheTrans)
                {
                    mCacheTrans = transform;
                }
                return mCacheTrans;
            }
        }

        /// <summary>
        /// A null array returns at once and null entries are skipped, so nothing is cached for
        /// them. A material array swapped in while the object was active is replaced by the
        /// recorded one on the next enable.
        /// </summary>
        void OnEnable()
        {
            if (null == 模型渲染器)
            {
                return;
            }
            for (int i = 0; i < 模型渲染器.Length; ++i)
            {
                if (null == 模型渲染器[i])
                {
                    continue;
                }
                if (mCacheSharedMaterials.ContainsKey(模型渲染器[i]))
                {
                    模型渲染器[i].sharedMaterials = mCacheSharedMaterials[模型渲染器[i]];
                }
                else
                {
                    mCacheSharedMaterials.Add(模型渲染器[i], 模型渲染器[i].sharedMaterials);
                }
            }
        }

        public void Init(IH2DCAnimation<H2DAnimController> anim)
        {
            mAnimController = anim;
        }

        /// <summary>
        /// Only shakes when the controller is the local player. The cast keeps the low 8 bits, so
        /// 256 becomes 0.
        /// </summary>
        private void 震屏(int shakeLv)
        {
            if (null == mAnimController)
            {
                return;
            }
            if (mAnimController is H2DLocalPlayerController)
            {
                H2DLocalPlayerController.LocalPlayerController.OnCameraShake((byte)shakeLv);
            }
        }

        private void 动作开始(string param)
        {
        }

        /// <summary>
        /// 落地动画开始：暂停被击飞动画到落地动画开始之前
        /// </summary>
        private void 暂停动画直到落地()
        {
            if (null == mAnimController)
            {
                return;
            }
            AnimationClipInfo a = mAnimController[mAnimController.NowAnimType];
            // Applies only to a four-clip animation that is currently in segment 2; its speed
            // entry 2 is set to zero, which holds that segment until something resets the speed.
            if (a.clip.Length == 4 && mAnimController.AnimSegment == 2)
            {
                a.aSpeed[2] = 0.0f;
            }
        }

        /// <summary>
        /// 落地动画开始：可在此添加挨着地的特效
        /// </summary>
        private void 落地动画开始()
        {
            // Used only during the PIG_1000KG skill: it plays sound 251 for the controller and,
            // for the local player, a level-2 camera shake.
            if (mAnimController.IsNowSkill_PIG_1000KG)
            {
                SoundController.CreateSound(mAnimController as ControllerBase, new int[] { 251 });

                if (mAnimController is H2DLocalPlayerController)
                {
                    H2DLocalPlayerController.LocalPlayerController.OnCameraShake(2);
                }
            }
        }

        /// <summary>
        /// 落地动画结束
        /// </summary>
        public void 落地动画结束()
        {
        }

        /// <summary>
        /// 被击飞1动画开始时会有这一段，被击飞2直接保持飞状态不会有这一段了
        /// </summary>
        private void 暂停被击飞动画()
        {
            if (null == mAnimController)
            {
                return;
            }
            // Only a 被击2 animation made of a single clip is paused, by zeroing the speed of clip
            // 0. The local player is also flagged InBeClobberPause.
            if (mAnimController.NowAnimType == AnimType.被击2)
            {
                AnimationClipInfo animInfo = mAnimController[mAnimController.NowAnimType];
                //飞行用第0段clip
                if (animInfo.clip.Length == 1)
                {                
                    
                    animInfo.aSpeed[0] = 0.0f;
                    H2DLocalPlayerController localPlayer = mAnimController as H2DLocalPlayerController;
                    if (null != localPlayer)
                    {
                        localPlayer.InBeClobberPause = true;
                    }
                }
            }
        }

        /// <summary>
        /// w, f and t are the three attribute weights. If all of them are at most 0.001, both
        /// weapon effects are destroyed. Otherwise the strictly largest weight picks the type, and
        /// ties are broken at random.
        /// </summary>
        public void UpdateAttrEffect(string prefix, double w, double f, double t)
        {
            if (w <= 0.001 && f <= 0.001 && t <= 0.001)
            {
                if (null != 武器1属性特效)
                {
                    Destroy(武器1属性特效.gameObject);
                }
                if (null != 武器2属性特效)
                {
                    Destroy(武器2属性特效.gameObject);
                }
            }
            else
            {
                武器特效属性 curType = 武器特效属性.max;

                if (w > f && w > t)//水
                {
                    curType = 武器特效属性.水纹;
                }
                else if (f > w && f > t)//火
                {
                    curType = 武器特效属性.火焰;
                }
                else if (t > w && t > f)//电
                {
                    curType = 武器特效属性.闪电;
                }
                else
                {
                    // Random.Range with int bounds excludes the upper bound, so this yields 0 or
                    // 1. For example, w = f = 0.5 and t = 0.2 picks value 0 or 1 with even chance.
                    int colseRandom = Random.Range(0, 2);
                    if (w == f && w > t)
                    {
                        curType = (武器特效属性)(colseRandom == 0 ? 0 : 1);
                    }
                    else if (w == t && w > f)
                    {
                        curType = (武器特效属性)(colseRandom == 0 ? 0 : 2);
                    }
                    else if (f == t && f > w)
                    {
                        curType = (武器特效属性)(colseRandom == 0 ? 1 : 2);
                    }
                    else
                    {
                        // Reached only when all three weights are equal, e.g. 0.3, 0.3, 0.3. Any
                        // other case has either a strict maximum or a pair tied above the third;
                        // here 0, 1 or 2 is drawn.
                        colseRandom = Random.Range(0, 3);
                        if (colseRandom == 0) { curType = 武器特效属性.水纹; }
                        else if (colseRandom == 1) { curType = 武器特效属性.火焰; }
                        else if (colseRandom == 2) { curType = 武器特效属性.闪电; }
                    }
                }

                if (null != 武器特效绑点1)
                {
                    // An existing effect of a different type is destroyed and cleared so a new one
                    // of the chosen type can be requested.
                    if (null != 武器1属性特效 && 武器1属性特效.属性 != curType)
                    {
                        Destroy(武器1属性特效.gameObject);
                        武器1属性特效 = null;
                    }

                    if (null == 武器1属性特效 && !mWeapon1EffectLoading)
                    {
                        // The key joins prefix, bind point name and type name with underscores,
                        // e.g. prefix "w01", bind point "R" and 火焰 give "w01_R_火焰".
                        string effectURL = prefix + "_" + 武器特效绑点1.name + "_" + curType.ToString();
                        mWeapon1EffectLoading = true;
                        // OnEffectLoaded reads this bind transform as ps[0] and the index 1 or 2
                        // as ps[1] to know which slot the result belongs to.
                        EffectResourceManager.OnLoadEffect(effectURL, OnEffectLoaded, 武器特效绑点1.transform, 1);
                    }
                }
                if (null != 武器特效绑点2)
                {
                    if (null != 武器2属性特效 && 武器2属性特效.属性 != curType)
                    {
                        Destroy(武器2属性特效.gameObject);
                        武器2属性特效 = null;
                    }

                    if (null == 武器2属性特效 && !mWeapon2EffectLoading)
                    {
                        string effectURL = prefix + "_" + 武器特效绑点2.name + "_" + curType.ToString();
                        mWeapon2EffectLoading = true;
                        EffectResourceManager.OnLoadEffect(effectURL, OnEffectLoaded, 武器特效绑点2.transform, 2);
                    }
                }
            }
        }

        /// <summary>
        /// The pending flag is cleared before the null check, so a failed load (null result) lets
        /// the next UpdateAttrEffect call request the effect again.
        /// </summary>
        private void OnEffectLoaded(GameObject loaded, params object[] ps)
        {
            int index = (int)ps[1];
            if (index == 1)
            {
                mWeapon1EffectLoading = false;
            }
            else if (index == 2)
            {
                mWeapon2EffectLoading = false;
            }
            if (null == loaded)
            {
                return;
            }

            Transform bindPoint = ps[0] as Transform;
            if (null == bindPoint)
            {
                return;
            }
            Transform efTrans = loaded.transform;
            if (null != efTrans)
            {
                // The loaded object is copied, not used directly. The copy takes the source's name
                // (Instantiate would append "(Clone)"), the bind point's layer, and a zero local
                // offset, unit scale and identity rotation under the bind point.
                GameObject efObj = Instantiate(efTrans.gameObject) as GameObject;
                Transform trans = efObj.transform;
                efObj.name = efTrans.name;
                efObj.layer = bindPoint.gameObject.layer;
                trans.parent = bindPoint;
                trans.localPosition = Vector3.zero;
                trans.localScale = Vector3.one;
                trans.localRotation = SharedGlobalParams.IdentityQuat;
                efObj.SetActive(true);
                if (index == 1)
                {
                    mWeapon1EffectLoading = false;
                    // If the copy has no WeaponAttrBindEffect the slot stays null, so a later
                    // UpdateAttrEffect call requests the effect again.
                    武器1属性特效 = efObj.GetComponent<WeaponAttrBindEffect>();
                }
                else if (index == 2)
                {
                    mWeapon2EffectLoading = false;
                    武器2属性特效 = efObj.GetComponent<WeaponAttrBindEffect>();
                }

                // GetComponentsInChildren includes the root, but without includeInactive it skips
                // inactive children, so those keep their own layer.
                Transform[] allTrans = efObj.GetComponentsInChildren<Transform>();
                for (int i = 0; i < allTrans.Length; ++i)
                {
                    allTrans[i].gameObject.layer = efObj.gameObject.layer;
                }
            }
        }
    }
}
