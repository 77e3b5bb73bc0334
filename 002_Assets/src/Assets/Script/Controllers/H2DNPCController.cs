/*
 * Drives the animation of a non-player scene object through the IH2DCAnimation interface, and
 * hands that work to an H2DAnimController. The controller is only created in OnModelLoadOvered,
 * after the loaded model has been attached, so ChangeAnim and Update return false until then. Clip
 * data is built on demand by the indexer and kept in mAnimClipInfos for reuse. The Unity Update
 * callback advances playback only while the NPC reports InScreen.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Objects.Characters;
using Assets.Script.UIView;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Popup;

namespace Assets.Script.Controllers
{
    public class H2DNPCController : ControllerBase, IH2DCAnimation<H2DAnimController>
    {
        Assets.Script.Objects.ISceneObject mSOInst = null;
        public H2DAnimController mAnimController = null;
        Animation mAnimations = null;
        /// <summary>
        /// Per-type cache filled by the indexer; it holds at most one entry per AnimType because a
        /// lookup hit returns before any build.
        /// </summary>
        List<AnimationClipInfo> mAnimClipInfos = new List<AnimationClipInfo>();

        #region IH2DCAnimation
        Animation IH2DCAnimation<H2DAnimController>.AnimationInst
        {
            get
            {
                // The lookup is cached only once it finds something, so an Animation added to the
                // children later is still found on a later call.
                if (null == mAnimations)
                {
                    mAnimations = GetComponentInChildren<Animation>();
                }
                return mAnimations;
            }
        }

        /// <summary>
        /// These interface flags are fixed: the character always counts as grounded and never as
        /// dropping.
        /// </summary>
        bool IH2DCAnimation<H2DAnimController>.Grounded
        {
            get { return true; }
        }

        bool IH2DCAnimation<H2DAnimController>.Droping
        {
            get { return false; }
        }

        AnimationClipInfo IH2DCAnimation<H2DAnimController>.this[AnimType t]
        {
            get
            {
                // Without a scene object there is nothing to build from, so null is returned and
                // nothing is cached.
                if (null == SceneObject)
                {
                    return null;
                }
                for (int i = 0; i < mAnimClipInfos.Count; i++)
                {
                    if (mAnimClipInfos[i].type == t)
                    {
                        return mAnimClipInfos[i];
                    }
                }
                // Builds the clip data from the NPC's model and animation group IDs, using the
                // lazily found Animation component.
                AnimationClipInfo rn = null;
                if (NPC != null)
                {
                    rn = AnimationClipInfo.Builder(t, gameObject, NPC.ModelID, NPC.AnimGroupID, NPC.ModelName, ThisAnim.AnimationInst);
                }
                else
                {
                    Assets.Script.Objects.Characters.Npc ply = SceneObject as Assets.Script.Objects.Characters.Npc;
                    if (ply != null)
                    {
                        rn = AnimationClipInfo.Builder(t, gameObject, ply.ModelID, ply.AnimGroupID, ply.ModelName, ThisAnim.AnimationInst);
                    }
                }
                // A failed build is not cached, so the next request for the same type tries the
                // build again.
                if (rn != null)
                {
                    mAnimClipInfos.Add(rn);
                }
                return rn;
            }
        }

        bool IH2DCAnimation<H2DAnimController>.Init()
        {
            return true;
        }

        bool IH2DCAnimation<H2DAnimController>.ChangeAnim(AnimType animType, bool stop)
        {
            if (mAnimController == null)
            {
                return false;
            }
            var aic = ThisAnim[animType];
            // Refuses types whose clip data or clip is missing, which leaves the current animation
            // unchanged.
            if (aic == null || aic.clip == null)
            {
                return false;
            }
            // When stop is true, the playing animation is stopped before the new type is set.
            if (stop)
            {
                mAnimController.FocusStopNowAnim();
            }
            mAnimController.NowAnimType = animType;
            return true;
        }
        bool IH2DCAnimation<H2DAnimController>.ChangeAnim(AnimType animType, int segNum)
        {
            if (mAnimController == null)
            {
                return false;
            }
            var aic = ThisAnim[animType];
            if (mAnimController == null || aic == null || aic.clip == null)
            {
                return false;
            }
            mAnimController.NowAnimType = animType;
            // Stores segNum minus one, so a segNum of 1 sets Segment 0.
            mAnimController.Segment = segNum - 1;
            return true;
        }

        bool IH2DCAnimation<H2DAnimController>.Update()
        {
            if (mAnimController == null)
            {
                return false;
            }
            mAnimController.Update();
            return true;
        }
        #endregion

        public override Objects.ISceneObject SceneObject
        {
            get { return mSOInst; }

            set { mSOInst = value; }
        }

        public Assets.Script.Objects.Characters.Npc NPC
        {
            get { return mSOInst as Assets.Script.Objects.Characters.Npc; }
        }

        public bool IsPlayer { get { return false; } }

        void Start()
        {
            ThisAnim.Init();
        }

        void Update()
        {
            // Skips all playback while the NPC is absent or off screen, so hidden characters do
            // not advance their animations.
            if (NPC == null || !NPC.InScreen)
                return;

            ThisAnim.Update();
        }

        public override bool InGrounded
        {
            get { return true; }
        }

        public AnimType NowAnimType
        {
            // AnimType.max and -1 stand for "no controller yet", before any model has loaded.
            get { return mAnimController != null ? mAnimController.NowAnimType : AnimType.max; }
        }
        public int AnimSegment { get { return mAnimController == null ? -1 : mAnimController.Segment; } }
        public IH2DCAnimation<H2DAnimController> ThisAnim { get { return this; } }

        public override H2DAnimController AnimController
        {
            get
            {
                return mAnimController;
            }
        }
        public override void OnModelLoadOvered(GameObject obj, float scale)
        {
            // Loads that are not for an NPC fall back to the base class handling.
            if (NPC == null || null == this)
            {
                base.OnModelLoadOvered(obj, scale);
                return;
            }
            Transform nowT = obj.transform;
            // Parents the model under CacheTrans with zero offset and uniform scale; for example,
            // scale 2 gives a localScale of (2,2,2).
            nowT.parent = CacheTrans;
            nowT.localPosition = Vector3.zero;
            nowT.localScale = new Vector3(scale, scale, scale);
            模型对象 = obj;
            // The facing comes from the NPC table's RoatY for this NpcID, and identity is used
            // when the table has no row.
            NpcLuaTable.ValDesc nld = NpcLuaTable.Inst[NPC.NpcID];
            if (nld != null)
            {
                nowT.localRotation = Quaternion.Euler(0, nld.RoatY, 0);
            }
            else
            {
                nowT.localRotation = Script.Shared.SharedGlobalParams.IdentityQuat;
            }
            // Created last, so ChangeAnim and Update only start working once the model is placed.
            mAnimController = new H2DAnimController(ThisAnim);
        }
        public bool IsNowSkill_PIG_1000KG
        {
            get { return false; }
        }
        public bool Is_PIG_1000KG_DropInGround
        {
            get { return false; }
        }
        public bool IsCanBreakClobberedSatae
        {
            get { return false; }
        }
        public bool Moving { get { return false; } }

        /// <summary>
        /// A tap on the NPC's collider opens the scene object list at the NPC; choosing him there
        /// opens his function list.
        /// </summary>
        void OnClick()
        {
            if (NPC != null && null != UISingleViewFadePanel<NoFightMainView>.Inst)
            {
                PopupDialogView.Popup(弹框类型.场景对象列表, UISingleViewFadePanel<NoFightMainView>.Inst.gameObject,
                    CacheTrans.position, new List<Npc> { NPC }, new List<Player>());
            }
        }
    }
}
