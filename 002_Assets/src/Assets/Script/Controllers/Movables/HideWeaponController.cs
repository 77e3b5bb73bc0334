/*
 * Drives one HideWeaponObject through a delayed start, a timed flight and an ending. Init copies
 * speeds, gravity and box size from the logic object, subscribes to the owner's destroy event and
 * plays the start sounds. Then UpdateBefore, called by MovableController.Update each frame, counts
 * down the delay and calls Begining once to place and orient the visuals. After that it counts the
 * flight time down to MoveEnding, which zeroes the speeds. UpdateImpl then steers a return flight
 * or checks scene bounds. OnEnded waits for the effect to finish and asks HideWeaponManager to
 * delete the object by DynamicID, and OnDestroy releases the subscription, radar sprite and
 * outline material.
 */
using UnityEngine;
using System.Collections;
using Assets.Script.Objects.Movables;
using Assets.Script.Tools;
using Assets.Script.Logic.Models;
using Assets.Script.U3DGUI;
using Assets.Script.Objects.Characters;
using Assets.Script.LuaSupport.LuaDataTable;
using System.Collections.Generic;
using Assets.Script.UIHlp;
using Assets.Script.Effect;
using Assets.Script.Effects.RenderTargert;
using Assets.Script.Shared;

namespace Assets.Script.Controllers.Movables
{
    public class HideWeaponController : MovableController
    {
        // 宿主对象逻辑层句柄
        public Assets.Script.Objects.ISceneObject mOwner;
        // 表现状态
        public override Rect InSceneRect
        {
            // Spans from -100000 with width and height 100000. MovableController's movement update
            // narrows this by the collider diameter before ground tests.
            get { return new Rect(-100000f, -100000f, 100000f, 100000f); }
        }
        public override bool InGrounded
        {
            // Always reports being in the air.
            get { return false; }
        }

        #region 属性

        /// <summary>
        /// Visual child whose rotation, activation and outline materials Begining sets up.
        /// </summary>
        public GameObject mWeaponObject;
        private HideWeaponObject mObject;
        private HideWeaponResLuaTable.ValDesc mEffectData;
        /// <summary>
        /// Seconds left before Begining runs.
        /// </summary>
        private float mDelayTimer;
        /// <summary>
        /// Set by Begining; until then UpdateBefore keeps returning false.
        /// </summary>
        private bool mBegining;
        /// <summary>
        /// Flight seconds left before MoveEnding is called.
        /// </summary>
        private float mMoveTimer;
        /// <summary>
        /// Init leaves this true only when some speed or gravity exceeds 0.001. Only then does the
        /// flight timer run.
        /// </summary>
        private bool mMoveEndOvered = true;
        /// <summary>
        /// Set once by MoveEnding. It blocks a second call and enables the return steering in
        /// UpdateImpl.
        /// </summary>
        private bool mMoveEnding;
        /// <summary>
        /// Created in Begining and destroyed in OnDestroy.
        /// </summary>
        private Material mOutlineMat;
        #endregion
        // 生成表现
        public void Init(HideWeaponResLuaTable.ValDesc res, float delay)
        {
            // SceneObject must already hold a HideWeaponObject before Init, because every later
            // step reads mObject.
            mObject = SceneObject as HideWeaponObject;
            mEffectData = res;
            mDelayTimer = delay;

            mStartPos = mObject.StartPos;
            // Stored unsigned; the sign of Speed.x becomes MovableDir in Begining.
            水平速度 = Mathf.Abs(mObject.Speed.x);
            垂直速度 = mObject.Speed.y;
            垂直初速度 = mObject.StartSpeedY;
            重力 = mObject.MetaData.Grivaty;

            Gravity = 重力;

            // The flight time is MoveDist over the larger speed. For example, MoveDist 10, 水平速度 5
            // and 垂直速度 -8 give 10 / max(5, 8) = 1.25 seconds.
            mMoveEndOvered = Mathf.Abs(水平速度) > 0.001f || Mathf.Abs(垂直速度) > 0.001f ||
                Mathf.Abs(垂直初速度) > 0.001f || Mathf.Abs(重力) > 0.001f;

            // 最大生存时间
            mMoveTimer = mObject.MetaData.MoveDist / Mathf.Max(水平速度, Mathf.Abs(垂直速度));

            mController = GetComponent<CharacterController>();
            // Radius is half the box width, height is half the box height, and the centre is
            // raised by HelfSizeY.
            mController.radius = mObject.MetaData.BoxSize.x / 2;
            mController.height = mObject.MetaData.BoxSize.y / 2;
            mController.center = new Vector3(0, mObject.HelfSizeY, 0);
            // Layer 13 is used only when KeepCollider is set. Begining then also skips
            // re-initialising the ground collider.
            if (mObject.MetaData.KeepCollider)
                gameObject.layer = 13;

            if (null != mOwner)
            {
                // The owner exists but its controller is gone, so the object is deleted at once.
                // mInited stays false and no update logic runs.
                if (null == mOwner.Controller)
                {
                    AutoSingleT<HideWeaponManager>.Inst.Delete(mObject.DynamicID);
                    return;
                }

                ControllerBase con = mOwner.Controller.GetComponent<ControllerBase>();
                // Removed again in OnDestroy while the owner's controller still exists.
                con.OnControllerDestroy += OnOwnerDestroyed;
            }
            SoundController.CreateSound(this, mEffectData.StartSounds);
            // Gates both UpdateBefore and UpdateImpl; nothing moves before Init completes.
            mInited = true;
        }

        /// <summary>
        /// Runs once, on the first frame the delay has run out. It sets direction and launch speed,
        /// then places and decorates the visuals, with different handling for PartName "0" and for
        /// all other effects.
        /// </summary>
        private void Begining()
        {
            Vector3 speed = mObject.Speed;

            // A Speed.x of exactly 0 counts as leftward (-1).
            if (speed.x > 0)
                MovableDir = 1;
            else
                MovableDir = -1;

            // MovableController's movement update turns this into vertical speed on the next
            // movement frame and then clears it.
            VerticalStartSpeed = 垂直初速度;
            // 小特效不用特殊处理方向
            if (mEffectData.PartName == "0")
            {
                // This branch places the object at the start position without the HelfSizeY lift
                // used in the other branch.
                CacheTrans.localPosition = new Vector3(mStartPos.x, mStartPos.y);

                if (!mObject.MetaData.KeepCollider)
                {
                    // Collider Init builds a new collider controller from the current local
                    // position, so it runs after the position above is set.
                    生物移动碰撞宽度 = mObject.MetaData.BoxSize.x / 2;
                    ThisCollider.Init();
                }

                Vector3 dir = new Vector3(mObject.Speed.x, mObject.Speed.y);
                dir.Normalize();

                if (mOwner != null)
                {
                    if (null == mOwner.Controller)
                    {
                        AutoSingleT<HideWeaponManager>.Inst.Delete(mObject.DynamicID);
                        return;
                    }

                    // Copies the owner's scale so the weapon shares the owner's facing and
                    // mirroring.
                    CacheTrans.localScale = mOwner.CtrlTrans.localScale;

                    H2DCharacterModelAnimation motion =
                        mOwner.Controller.GetComponentInChildren<H2DCharacterModelAnimation>();
                    if (null != motion)
                    {
                        // The weapon's Animation is disabled before its rotation is set from the
                        // owner model's rotation.
                        Animation anim = mWeaponObject.GetComponent<Animation>();
                        if (null != anim)
                            anim.enabled = false;

                        Transform tag = mWeaponObject.transform;
                        tag.localRotation = motion.CacheTrans.localRotation;
                        // The child named 虚节点容器, if present, is removed from the weapon.
                        Transform dummy = tag.FindChild("虚节点容器");
                        if (null != dummy)
                            Destroy(dummy.gameObject);
                        // One outline material is shared by all child renderers and kept in
                        // mOutlineMat so OnDestroy can free it.
                        Shader shad = Shader.Find("Custom/Model/Plane2DXYModelOutline");
                        Material outlineMat = new Material(shad);
                        mOutlineMat = outlineMat;
                        for (int iChild = 0; iChild < tag.childCount; iChild++)
                        {
                            GameObject weaponRenderGo = tag.GetChild(iChild).gameObject;
                            // MeshRenderers get the outline appended after their existing
                            // materials.
                            foreach (MeshRenderer render in weaponRenderGo.GetComponents<MeshRenderer>())
                            {
                                List<Material> materials = new List<Material>();
                                materials.AddRange(render.sharedMaterials);
                                materials.Add(outlineMat);
                                render.sharedMaterials = materials.ToArray();
                            }
                            // SkinnedMeshRenderers get the outline placed first, ahead of their
                            // existing materials.
                            foreach (SkinnedMeshRenderer render in weaponRenderGo.GetComponents<SkinnedMeshRenderer>())
                            {
                                List<Material> materials = new List<Material>();
                                materials.Add(outlineMat);
                                materials.AddRange(render.sharedMaterials);
                                render.sharedMaterials = materials.ToArray();
                            }
                        }
                    }
                }
            }
            // 大特效需要处理方向
            else
            {
                Transform weaponObject = mWeaponObject.transform;
                // Other effects are raised by HelfSizeY so the box is centred on the start point.
                CacheTrans.localPosition = new Vector3(mStartPos.x, mStartPos.y + mObject.HelfSizeY);

                if (!mObject.MetaData.KeepCollider)
                {
                    生物移动碰撞宽度 = mObject.MetaData.BoxSize.x / 2;
                    ThisCollider.Init();
                }

                Vector3 dir = new Vector3(mObject.Speed.x, mObject.Speed.y);
                dir.Normalize();

                // The weapon child is reset to this object's origin and shown.
                weaponObject.localPosition = Vector3.zero;
                mWeaponObject.SetActive(true);

                if (mOwner != null)
                {
                    if (null == mOwner.Controller)
                    {
                        AutoSingleT<HideWeaponManager>.Inst.Delete(mObject.DynamicID);
                        return;
                    }

                    CacheTrans.localScale = mOwner.CtrlTrans.localScale;

                    H2DCharacterModelAnimation motion =
                        mOwner.Controller.GetComponentInChildren<H2DCharacterModelAnimation>();
                    if (null != motion)
                    {
                        Vector3 nowScale = CacheTrans.localScale;
                        // A mirrored object (negative Z scale) uses the inverse of the owner
                        // model's rotation.
                        if (0 <= nowScale.z)
                            CacheTrans.localRotation = motion.CacheTrans.localRotation;
                        else
                            CacheTrans.localRotation = Quaternion.Inverse(motion.CacheTrans.localRotation);
                    }
                }

                SceneFrameAnim ani = GetComponentInChildren<SceneFrameAnim>();
                if (null != ani)
                {
                    // Under a negative Z scale, the frame animation's X scale is negated.
                    Vector3 nowScale = CacheTrans.localScale;
                    if (0 > nowScale.z)
                    {
                        Vector3 loca = ani.CacheTrans.localScale;
                        loca.x *= -1;
                        ani.CacheTrans.localScale = loca;
                    }
                }

                // Only 静止射线 needs extra setup here; every other mode falls through.
                switch (mObject.MetaData.MoveMode)
                {
                    case 暗器运动模式.静止射线:
                        {
                            LaserLineEffect ray = GetComponentInChildren<LaserLineEffect>();
                            if (null != ray)
                            {
                                Vector3 startPos = CacheTrans.localPosition;
                                // Both ray endpoints are moved 2 units toward negative Z.
                                startPos.z -= 2;
                                ray.StartPos = startPos;

                                Vector3 endPos = mObject.EndPos;
                                endPos.z -= 2;
                                ray.EndPos = endPos;
                            }
                        }
                        break;
                }

            }

            // This line runs only when none of the early deletions above returned.
            mBegining = true;
        }

        /// <summary>
        /// Stops the flight by clearing the field speeds, the current vertical speed and the
        /// direction. Objects without MoveEndStoped stay alive, and in back mode UpdateImpl then
        /// steers them home.
        /// </summary>
        private void MoveEnding()
        {
            if (mMoveEnding)
                return;

            水平速度 = 0;
            垂直速度 = 0;
            重力 = 0;
            mGravityController.VerticalSpeed = 0f;
            MovableDir = 0;

            mMoveEnding = true;

            if (mObject.MoveEndStoped)
                StartCoroutine(OnEnded());
        }

        /// <summary>
        /// Waits one frame at a time until the logic object reports its effect finished, then
        /// removes it through the manager.
        /// </summary>
        private IEnumerator OnEnded()
        {
            if (null != mObject)
            {
                while (!mObject.IsEffectOvered)
                    yield return 0;

                AutoSingleT<HideWeaponManager>.Inst.Delete(mObject.DynamicID);
            }
        }

        Vector2 mStartPos = Vector2.zero;
        Vector3 mBackToPos = Vector3.zero;
        bool mInited = false;
        /// <summary>
        /// Returns false, which skips all movement, until Init has run and the delay has passed.
        /// For example, with a delay of 0.5 s Begining runs on the first frame where the remaining
        /// time is 0 or less, and that frame still skips movement.
        /// </summary>
        protected override bool UpdateBefore()
        {
            if (null == mObject || !mInited)
                return false;

            if (!mBegining)
            {
                if (mDelayTimer <= 0)
                    Begining();
                mDelayTimer -= Time.deltaTime;
                return false;
            }

            // MoveEnding fires on the first frame the flight timer reaches 0 or less. After that
            // mMoveEnding stops this block.
            if (mMoveEndOvered && !mMoveEnding)
            {
                if (mMoveTimer <= 0)
                {
                    MoveEnding();
                }
                mMoveTimer -= Time.deltaTime;
                return true;
            }

            // After the ending, movement keeps running so the speeds set by UpdateImpl take
            // effect.
            return true;
        }

        protected override bool UpdateImpl()
        {
            if (!mInited)
                return true;

            // Back mode steers the object home after MoveEnding, but only while the owner's
            // controller still exists.
            if (mObject.MetaData.IsBackMode)
            {
                if (mMoveEnding && mOwner != null && null != mOwner.Controller)
                {
                    if (mObject.MetaData.IsFollowBackMode)
                    {
                        // Follow mode aims at the owner's current position, raised by OffsetY plus
                        // HelfSizeY; otherwise the target is the original start point.
                        mBackToPos = mOwner.CtrlTrans.localPosition;
                        mBackToPos.y += mObject.MetaData.OffsetY + mObject.HelfSizeY;                        
                    }
                    else
                    {
                        mBackToPos = mStartPos;
                    }

                    float xLap = mBackToPos.x - CacheTrans.localPosition.x;
                    float yLap = mBackToPos.y - CacheTrans.localPosition.y;

                    // Being within 0.1 on both axes counts as arrived.
                    if (Mathf.Abs(xLap) <= 0.1f && Mathf.Abs(yLap) <= 0.1f)
                    {
                        StartCoroutine(OnEnded());
                        return true;
                    }

                    // Splits the horizontal speed along the direction to the target. For example,
                    // xLap 3, yLap 4 and Speed.x 5 give cos 0.6 and sin 0.8, so 水平速度 is 3 and 垂直速度
                    // is 4.
                    float angle = Mathf.Atan2(yLap, xLap);
                    float xSpeed = Mathf.Cos(angle) * mObject.Speed.x;
                    float ySpeed = Mathf.Sin(angle) * Mathf.Abs(mObject.Speed.x);
                    水平速度 = Mathf.Abs(xSpeed);
                    垂直速度 = ySpeed;

                    // 水平速度 is unsigned, so the direction toward the target comes only from
                    // MovableDir.
                    if (xLap > 0)
                        MovableDir = 1;
                    else
                        MovableDir = -1;
                }
            }
            else if (mObject.OutBoundsStoped)
            {
                // rect.x and rect.width are used as left and right X limits, and rect.y and
                // rect.height as upper and lower Y limits. A collider bounds fully past any one of
                // them ends the object.
                Rect rect = mObject.InSceneRect;
                if (Controller.bounds.min.x > rect.width ||
                    Controller.bounds.max.x < rect.x ||
                    Controller.bounds.min.y > rect.y ||
                    Controller.bounds.max.y < rect.height)
                {
                    StartCoroutine(OnEnded());
                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// Unity reports a destroyed component as equal to null. In that case no coroutine can
        /// start, so deletion is requested directly.
        /// </summary>
        private void OnOwnerDestroyed(Assets.Script.Controllers.ControllerBase sender)
        {
            if (null != this)
                StartCoroutine(OnEnded());
            else
                AutoSingleT<HideWeaponManager>.Inst.Delete(mObject.DynamicID);
        }

        #region 处理雷达
        private U3DSprite mRadarFlag;
        private Transform mRadarFlagTrans;
        /// <summary>
        /// Replaces any earlier radar marker, waiting frame by frame until RadarMapRoot exists.
        /// </summary>
        public IEnumerator UpdateRadarFlag(IActor actor)
        {
            mRadarFlagTrans = null;
            if (null != mRadarFlag)
                U3DSprite.DestroySprite(mRadarFlag);

            while (null == RadarMapRenderTarget.RadarMapRoot)
                yield return 0;

            string image = "暗器敌";
            int imgIdx = 6;
            // The alternate image and index 5 are used only for a Player actor outside the three
            // listed scene types; every other case keeps the first image and index 6.
            if (null != actor && actor is Player && InSceneLogicModel.Inst.SceneType != 场景类型.竞技场 &&
                InSceneLogicModel.Inst.SceneType != 场景类型.切磋 && InSceneLogicModel.Inst.SceneType != 场景类型.擂台)
            {
                image = "暗器友";
                imgIdx = 5;
            }
            // The sprite is parented under this object's transform, so it moves with the weapon.
            mRadarFlag = U3DSprite.CreateSprite(
                UI图包类型.UI_主界面通用, image, imgIdx, CacheTrans, 0, 0, 30);

            mRadarFlagTrans = mRadarFlag.CacheTrans;
            mRadarFlagTrans.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            mRadarFlagTrans.localRotation = SharedGlobalParams.QuayRoatY90;

            mRadarFlag.Pivot = U3DSprite.Pivot_Center;
            mRadarFlag.gameObject.isStatic = true;
        }
        #endregion

        /// <summary>
        /// Unsubscribes only while the owner's controller still exists, then frees the radar sprite
        /// and the outline material before the base cleanup.
        /// </summary>
        protected override void OnDestroy()
        {
            if (null != mOwner && null != mOwner.Controller)
            {
                ControllerBase con = mOwner.Controller.GetComponent<ControllerBase>();
                con.OnControllerDestroy -= OnOwnerDestroyed;
            }

            mRadarFlagTrans = null;
            if (null != mRadarFlag)
                U3DSprite.DestroySprite(mRadarFlag);
            mRadarFlag = null;

            if (null != mOutlineMat)
                Destroy(mOutlineMat);
            mOutlineMat = null;

            base.OnDestroy();
        }
    }
}
