/*
 * A player controller for a render-target preview scene that keeps replaying a demonstration of
 * one skill or jump. The first UpdateImpl with a collider controller calls ResetPreview, which
 * clears state and restarts UpdatePreview. UpdatePreview waits for the current skill or jump to
 * end and for the replay interval, moves the character back to its start and waits for it to land.
 * It then runs DoPreviewSkill, an attack after a pre-delay plus HideWeapon releases, or
 * DoWaitJump, chosen by slot, index and segment. A successful OnAttackOvered, or landing from a
 * jump in the jump slot, calls ResetPreview again. It also feeds camera lock timing and collider
 * bounds to the camera.
 */
using System.Collections;
using Assets.Script.Controllers;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Objects.Movables;
using Assets.Script.Shared;
using Assets.Script.Tools;
using UnityEngine;

namespace Assets.Script.Effects.RenderTargert
{
    public class SkillPreviewRTController : H2DPlayerController, IOtherScceneColliderController, IH2DCCamera
    {
        /// <summary>
        /// Seconds DoPreviewSkill and DoWaitJump wait before attacking or jumping.
        /// </summary>
        public float 前置等待时间 = 1;
        public float 重播间隔 = 1;
        /// <summary>
        /// Local position the character is moved back to at the start of each cycle.
        /// </summary>
        public Vector3 初始位置 = Vector3.zero;
        public H2DCameraController mCameraCtrl;
        public RenderTargetScene mInScene;
        /// <summary>
        /// The default max matches no case in UpdatePreview or UpdateJumpTopper, so nothing is
        /// demonstrated until a slot is set.
        /// </summary>
        public 技能槽位 槽 = 技能槽位.max;
        public byte 槽索引;

        /// <summary>
        /// Set when an attack starts successfully and cleared in ResetPreview; UpdatePreview waits
        /// while it is set, and OnJumpToTopper does nothing while it is set.
        /// </summary>
        private bool mInSkill;

        public int 演示技能ID;
        public byte 演示技能等级;
        /// <summary>
        /// Read and flipped by UpdatePreview for the three skill slots; ResetPreview sets it back
        /// to 0.
        /// </summary>
        private int mSegment;

        private bool mJumping;

        /// <summary>
        /// Defaults to true, so the first UpdateImpl that has a ColliderController starts the
        /// preview.
        /// </summary>
        public bool 重新开始 = true;

        /// <summary>
        /// HideWeapon keys are this value plus a running count, so the first key is 1000000, then
        /// 1000001; DoDestroy deletes every key in that range.
        /// </summary>
        private int mHideWeaponStartID = 1000000;
        private int mHideWeaponCount;

        /// <summary>
        /// Shared by the explicit IH2DCCamera property and the public LockCameraTimer property.
        /// </summary>
        private float mLockCameraTimer;

        #region 相机

        float IH2DCCamera.LockCameraTimer
        {
            get { return mLockCameraTimer; }
        }

        Bounds IH2DCCamera.Bounds
        {
            get { return ((Collider) GetComponent<CharacterController>()).bounds; }
        }

        public override Rect InSceneRect
        {
            get
            {
                // An empty rect and a null ground list mean the controller is not placed in a
                // preview scene.
                if (null == mInScene)
                    return new Rect(0, 0, 0, 0);

                return mInScene.SceneEdge;
            }
        }

        public override Rect[] GroundList
        {
            get
            {
                if (null == mInScene)
                    return null;

                return mInScene.地面阻挡层;
            }
        }

        public float LockCameraTimer
        {
            get { return mLockCameraTimer; }
        }

        public bool FaceRight
        {
            get { return FaceDirection.x > 0; }
        }

        /// <summary>
        /// Write-only; it finds the camera controller lazily, and x becomes the horizontal offset
        /// while y becomes the height.
        /// </summary>
        public Vector2 CameraOffset
        {
            set
            {
                if (null == mCameraCtrl)
                    mCameraCtrl = GetComponent<H2DCameraController>();

                if (null != mCameraCtrl)
                {
                    mCameraCtrl.水平偏移 = value.x;
                    mCameraCtrl.mHeight = value.y;
                }
            }
        }

        #endregion

        #region IN101801非跳跃技能终结

        /// <summary>
        /// Any positive value is consumed on the next UpdateImpl, which continues the PIG_1000KG
        /// skill if it is active, ends the attack and zeroes the timer.
        /// </summary>
        protected float mDropedWaitSkillTimer;

        public float DropedWaitSkillTimer
        {
            get { return mDropedWaitSkillTimer; }
            set { mDropedWaitSkillTimer = value; }
        }

        #endregion

        #region 技能清零

        protected override bool StartImpl()
        {
            // The collider controller is set up at the current local position before the base
            // start logic runs.
            ColliderController.InitOtherScene(transform.localPosition);

            return base.StartImpl();
        }

        public override bool OnStartAttack(int skillID, int skillLv, ref float time, ref float smoothDelayTime, ref float smoothTime, ref bool isDropingMode)
        {
            var ret = base.OnStartAttack(skillID, skillLv, ref time, ref smoothDelayTime, ref smoothTime, ref isDropingMode);
            if (ret)
                mInSkill = true;

            return ret;
        }

        /// <summary>
        /// A successful end of attack restarts the preview cycle; ResetPreview also calls this
        /// after it has cleared mInSkill and mSegment.
        /// </summary>
        public override bool OnAttackOvered(bool timeOver, float overplusTime)
        {
            var ret = base.OnAttackOvered(timeOver, overplusTime);
            if (ret)
                ResetPreview();
            return ret;
        }

        #endregion

        #region IN101801入口
        public void DoDestroy()
        {
            for (int i = 0; i < mHideWeaponCount; ++i )
            {
                string key = (mHideWeaponStartID + i).ToString();
                var hw = AutoSingleT<HideWeaponManager>.Inst.Find(key);
                if (null != hw)
                    AutoSingleT<HideWeaponManager>.Inst.Delete(key);
            }

            gameObject.SetActive(false);   // 预览场景已清除：帧末销毁之前不再Update
            Destroy(gameObject);
        }

        /// <summary>
        /// All four coroutines are started through the string overload, so stopping them by name
        /// here works; UpdatePreview is then restarted fresh.
        /// </summary>
        public void ResetPreview()
        {
            mInSkill = false;
            mSegment = 0;
            OnAttackOvered(true, 0);
            mJumping = false;

            StopCoroutine("UpdatePreview");
            StopCoroutine("DoReleaseHideWeapon");
            StopCoroutine("DoWaitJump");
            StopCoroutine("DoPreviewSkill");
            StartCoroutine("UpdatePreview");
        }

        /// <summary>
        /// The HideWeapon index i is passed along so DoReleaseHideWeapon can read the ID again from
        /// the skill data.
        /// </summary>
        IEnumerator DoPreviewSkill()
        {
            yield return new WaitForSeconds(前置等待时间);
            OperationsController.DoAttack(演示技能ID, 演示技能等级);

            var data = SkillLuaTable.Inst[演示技能ID];
            if (null != data)
            {
                if (data.IsHideWeapon)
                {
                    for (int i = 0; i < data.HideWeaponIDs.Length; ++i )
                    {
                        var hwData = HideWeaponLuaTable.Inst[data.HideWeaponIDs[i], 演示技能等级];
                        if (null != hwData)
                            StartCoroutine("DoReleaseHideWeapon", new TwoData<int, HideWeaponLuaTable.ValDesc>(i, hwData));
                    }
                }
            }
        }

        /// <summary>
        /// Each release waits its own Delay, then takes the next key; the post-increment gives the
        /// first weapon key 1000000 and leaves the count at 1.
        /// </summary>
        private IEnumerator DoReleaseHideWeapon(object param)
        {
            var skillData = SkillLuaTable.Inst[演示技能ID];
            var ps = param as TwoData<int, HideWeaponLuaTable.ValDesc>;
            int index = ps.First;
            var hwData = ps.Second;

            yield return new WaitForSeconds(hwData.Delay);

            HideWeaponObject hwObj = AutoSingleT<HideWeaponManager>.Inst.New(
                (mHideWeaponStartID + mHideWeaponCount++).ToString(),
                skillData.HideWeaponIDs[index],
                演示技能等级);

            // Speeds come from the table's move-speed attribute converted from pixel units,
            // applied on x, y or both depending on the move mode.
            switch (hwData.MoveMode)
            {
                case 暗器运动模式.水平:
                    hwObj.Speed = new Vector3(
                        SharedGlobalParams.PixelUnit2U3D(hwData[属性项类型.移动速度]),
                        0);
                    break;

                case 暗器运动模式.射线:
                    hwObj.Speed = new Vector3(
                        SharedGlobalParams.PixelUnit2U3D(hwData[属性项类型.移动速度]),
                        SharedGlobalParams.PixelUnit2U3D(hwData[属性项类型.移动速度]));
                    break;

                case 暗器运动模式.抛物线:
                    hwObj.Speed = new Vector3(
                        SharedGlobalParams.PixelUnit2U3D(hwData[属性项类型.移动速度]),
                        SharedGlobalParams.PixelUnit2U3D(hwData[属性项类型.移动速度]));
                    hwObj.StartSpeedY = hwObj.Speed.x;
                    break;

                case 暗器运动模式.垂直向上:
                case 暗器运动模式.垂直向下:
                    hwObj.Speed = new Vector3(
                        0,
                        SharedGlobalParams.PixelUnit2U3D(hwData[属性项类型.移动速度]));
                    hwObj.StartSpeedY = hwObj.Speed.x;
                    break;

                case 暗器运动模式.静止射线:
                    hwObj.Speed = new Vector3(99999, 99999);
                    break;
            }

            // The start position is the character's local position plus the table offset, and the
            // weapon is clipped to the preview scene's edge when one is set.
            hwObj.StartPos = transform.localPosition + hwData.OffPos;
            hwObj.CharaModelCtrl = Controller.GetComponentInChildren<H2DCharacterModelAnimation>();
            if (mInScene)
                hwObj.InSceneRect = mInScene.SceneEdge;

            AutoSingleT<HideWeaponManager>.Inst.AttachNoActiveObjects();
        }

        private IEnumerator DoWaitJump()
        {
            yield return new WaitForSeconds(前置等待时间);
            // mJumping stays set until ResetPreview, which keeps the next UpdatePreview waiting
            // until then.
            OnJumping(false);
            mJumping = true;
        }

        private IEnumerator UpdatePreview()
        {
            while (mInSkill || mJumping)
            {
                yield return 0;
            }

            float timer = 重播间隔;
            yield return new WaitForSeconds(timer);

            // Position and collider test are reset together, and Grounded is cleared so the loop
            // below waits for a fresh landing.
            CacheTrans.localPosition = 初始位置;
            ColliderController.ResetTest(CacheTrans.localPosition);
            Grounded = false;

            // Faces the camera's right direction so every replay starts facing the same way.
            FaceDirection = Camera.main.transform.TransformDirection(Vector3.right);

            while (!Grounded)
            {
                yield return 0;
            }

            // Normal attack at index 3 and the jump slot demonstrate a jump; skill slots attack
            // when mSegment is 0 and set it to 1, otherwise jump and set it to 0.
            switch (槽)
            {
                case 技能槽位.普攻:
                    if (槽索引 == 3)
                        yield return StartCoroutine("DoWaitJump");
                    else
                        yield return StartCoroutine("DoPreviewSkill");
                    break;

                case 技能槽位.技能1:
                case 技能槽位.技能2:
                case 技能槽位.技能3:
                    if (mSegment == 0)
                    {
                        yield return StartCoroutine("DoPreviewSkill");
                        mSegment = 1;
                    }
                    else
                    {
                        yield return StartCoroutine("DoWaitJump");
                        mSegment = 0;
                    }
                    break;

                case 技能槽位.跳:
                    yield return StartCoroutine("DoWaitJump");
                    break;
            }
        }
        #endregion

        #region 跳跃可中断技能模拟

        /// <summary>
        /// Runs at the jump apex: slot 普攻 at index 3 and the three skill slots attack in mid-air,
        /// and the jump slot at index 1 calls OnJumping(false) again, but only on the first drop of
        /// a combo.
        /// </summary>
        private void UpdateJumpTopper()
        {
            switch (槽)
            {
                case 技能槽位.普攻:
                    if (槽索引 == 3)
                        OperationsController.DoAttack(演示技能ID, 演示技能等级);
                    break;

                case 技能槽位.技能1:
                case 技能槽位.技能2:
                case 技能槽位.技能3:
                    OperationsController.DoAttack(演示技能ID, 演示技能等级);
                    break;

                case 技能槽位.跳:
                    if (槽索引 == 1 && mComboWithJumpCount == 1)
                    {
                        OnJumping(false);
                    }
                    break;
            }
        }

        #endregion

        protected override bool UpdateImpl()
        {
            // The reset waits until ColliderController exists, and the frame that performs it
            // reports false.
            if (重新开始 && null != ColliderController)
            {
                ResetPreview();
                重新开始 = false;
                return false;
            }

            if (mDropedWaitSkillTimer > 0)
            {
                if (IsNowSkill_PIG_1000KG)
                {
                    ContinueSkill_PIG_1000KG();
                }

                OnAttackOvered(false, 0);

                mDropedWaitSkillTimer = 0;
            }

            return true;
        }

        protected override void OnBeginDrop()
        {
            base.OnBeginDrop();

            // Marks the first drop of a combo so UpdateJumpTopper can react to it; OnDropEnded
            // clears the count when the character lands.
            if (mComboWithJumpCount == 0)
                mComboWithJumpCount = 1;
        }

        public override void OnJumpToTopper()
        {
            if (mInSkill)
                return;

            UpdateJumpTopper();
        }

        protected override void OnDropEnded()
        {
            base.OnDropEnded();

            mComboWithJumpCount = 0;

            // Only the jump slot restarts on landing; the other slots restart through
            // OnAttackOvered.
            if (mJumping)
            {
                if (槽 == 技能槽位.跳)
                {
                    ResetPreview();
                }
            }
        }

        /// <summary>
        /// While grounded, the timer grows each frame and drops to 0 whenever moving starts or
        /// stops; for example, 0.5 s of standing gives 0.5, and starting to walk resets it. In the
        /// air, jumping keeps it at 0.
        /// </summary>
        protected override bool UpdateMovementImpl(bool wasMoving)
        {
            if (ThisGrivaty.Grounded)
            {
                mLockCameraTimer += Time.deltaTime;

                if (ThisMovable.Moving != wasMoving)
                {
                    mLockCameraTimer = 0;
                }
            }
            else if (ThisMovable.Jumping)
            {
                mLockCameraTimer = 0;
            }

            return true;
        }
    }
}
