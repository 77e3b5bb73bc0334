/*
 * Animates a dropped item as an icon sprite, then credits it to the player. Start runs four stages
 * in order: a random bounce back to the start height, a one-second bob, then either homing on 跟随目标
 * or a two-second wait, and finally delivery to FightingMainView followed by self-destruction. The
 * stages only set the shared speed and direction fields, and Update turns those into movement. If
 * the followed controller is destroyed, the item heads for its last position instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Controllers;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Main;
using UnityEngine;

namespace Assets.Script.Effect
{
    public class DropedItemFollow : MonoBehaviour
    {
        public GameObject 物品图标;
        public GameObject 跟随目标;
        public Vector3 跟随位置 = Vector3.zero;
        public bool 是否跟随 = true;
        public int 物品ID;
        public int 物品数量;
        /// <summary>
        /// The y part is vertical gravity during the bounce. The x part is how fast the homing
        /// speed grows. Stages reset it between uses.
        /// </summary>
        public Vector3 加速度 = Vector3.zero;

        private H2DPlayerController mController;
        /// <summary>
        /// Update moves by mMoveDir.x times mHorSpeed horizontally and mMoveDir.y times
        /// (mNowVerSpeed + mVerSpeed) vertically, per second. The direction signs come from
        /// mMoveDir.
        /// </summary>
        private float mHorSpeed = 0f;
        private float mVerSpeed = 0f;
        private float mNowVerSpeed = 0f;
        /// <summary>
        /// Homing speed in units per second. It starts at 5, grows each frame of DoFollowCheck and
        /// is not reset.
        /// </summary>
        private float mStartSpeed = 5f;
        private Vector3 mMoveDir = Vector3.zero;
        private Transform mCacheTrans;

        IEnumerator Start()
        {
            mCacheTrans = transform;
            ItemLuaTable.ValDesc itemData = ItemLuaTable.Inst[物品ID];
            UISprite sprite = SharedUIViewData.AddUISprite(
                gameObject, 
                UI图包类型.物品图标图包1, 
                itemData.ImageIndex,
                null,
                UIBasicSprite.Type.Sliced,
                40,
                40);
            float scale = 0.0115625f;
            sprite.transform.localScale = new Vector3(scale, scale, scale);
            if (null != 跟随目标)
            {
                mController = 跟随目标.GetComponent<H2DPlayerController>();
            }

            if (null != mController)
            {
                // Subscribed so losing the target can be handled. OnEnded unsubscribes.
                mController.OnControllerDestroy += OnCtrlDestroyed;
            }

            // Each yield waits for that stage to finish before the next begins.
            yield return StartCoroutine(DoFirstMove());
            yield return StartCoroutine(DoUpDownShake());

            if (是否跟随)
            {
                yield return StartCoroutine(DoFollowMove());
            }
            else
            {
                yield return StartCoroutine(DoTransPort());
            }

            yield return StartCoroutine(OnEnded());
        }

        /// <summary>
        /// 第一阶段，先滚下来
        /// </summary>
        IEnumerator DoFirstMove()
        {
            // The bounce ends once y drops back to or below this starting height.
            float stopPosY = mCacheTrans.localPosition.y;
            mHorSpeed = UnityEngine.Random.Range(0f, 2f);
            mVerSpeed = UnityEngine.Random.Range(0f, 0.5f);
            mMoveDir.x = UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1;
            mMoveDir.y = 1f;
            加速度.y = UnityEngine.Random.Range(15, 25);
            float verHeight = UnityEngine.Random.Range(0.3f, 1f);
            // Starting vertical speed comes from a random height of 0.3 to 1 and a gravity of 15
            // to 24; the integer Range excludes 25.
            mNowVerSpeed = H2DMovableController.CalculateJumpVerticalSpeed(verHeight, 加速度.y);
            // Waiting one frame lets Update lift the item first. Otherwise y would still equal
            // stopPosY and the loop would end at once.
            yield return 0;
            while (mCacheTrans.localPosition.y > stopPosY)
            {
                // Gravity lowers only mNowVerSpeed. mVerSpeed stays as a constant lift, so the
                // item sinks only after mNowVerSpeed goes below -mVerSpeed.
                mNowVerSpeed -= 加速度.y * Time.deltaTime;
                yield return 0;
            }

            // All motion stops here, so the bob starts from rest.
            mNowVerSpeed = 0f;
            mHorSpeed = 0f;
            mVerSpeed = 0f;
            mMoveDir = Vector3.zero;
            加速度 = Vector3.zero;
        }

        /// <summary>
        /// 第二阶段，上下抖动
        /// </summary>
        IEnumerator DoUpDownShake()
        {
            // Runs one second of Time.time. The speed ramps at 2 per second between -0.5 and 0.5,
            // and mMoveDir.y flips at each end.
            float time = Time.time;
            mNowVerSpeed = 0f;
            mMoveDir.y = 1f;
            bool isUp = false;
            while ((Time.time - time) < 1f)
            {
                if (isUp)
                {
                    if (mNowVerSpeed <= -0.5f)
                    {
                        mMoveDir.y = 1f;
                        isUp = false;
                    }
                    else
                    {
                        mNowVerSpeed -= Time.deltaTime * 2f;
                    }
                }
                else
                {
                    if (mNowVerSpeed >= 0.5f)
                    {
                        mMoveDir.y = -1f;
                        isUp = true;
                    }
                    else
                    {
                        mNowVerSpeed += Time.deltaTime * 2f;
                    }
                }

                yield return 0;
            }
        }

        /// <summary>
        /// 第三阶段，飞到跟随位置上
        /// </summary>
        IEnumerator DoFollowMove()
        {
            if (null != 跟随目标)
            {
                // This position only sets the direction and acceleration. DoFollowCheck retargets
                // each frame with a 1.7 offset.
                跟随位置 = 跟随目标.transform.localPosition + Vector3.up * 0.7f;
            }
            Vector3 dir = 跟随位置 - mCacheTrans.localPosition;
            dir.z = 0f;
            // verVal picks whether the arc starts upward or downward. mMoveDir.y and the sign of
            // 加速度.y are both set from it.
            int verVal = UnityEngine.Random.Range(0, 2);
            // Speed growth scales with distance: 3 units away gives 6 per second squared.
            加速度.x = dir.magnitude * 2f;
            加速度.y = UnityEngine.Random.Range(5f, 10f);
            float verHeight = UnityEngine.Random.Range(0f, 1f);
            mMoveDir.x = dir.x >= 0f ? 1 : -1;
            mMoveDir.y = verVal == 0 ? 1 : -1;
            加速度.y *= (verVal == 0 ? 1 : -1);
            mVerSpeed = UnityEngine.Random.Range(0f, 2f);
            // Horizontal speed during the arc is 2.5, which is half of the initial mStartSpeed of
            // 5.
            mHorSpeed = mStartSpeed * 0.5f;
            mNowVerSpeed = H2DMovableController.CalculateJumpVerticalSpeed(verHeight, 加速度.y);
            yield return StartCoroutine(DoStartVer());
            yield return StartCoroutine(DoFollowCheck());
        }

        IEnumerator DoStartVer()
        {
            // The arc stage ends when mNowVerSpeed crosses zero. Gravity and mNowVerSpeed are then
            // zeroed.
            if (mMoveDir.y >= 1f)
            {
                while (mNowVerSpeed > 0f)
                {
                    mNowVerSpeed -= 加速度.y * Time.deltaTime;
                    yield return 0;
                }
            }
            else
            {
                while (mNowVerSpeed < 0f)
                {
                    mNowVerSpeed += 加速度.y * Time.deltaTime;
                    yield return 0;
                }
            }
            加速度.y = 0f;
            mNowVerSpeed = 0f;
        }

        IEnumerator DoFollowCheck()
        {
            Transform targetTrans = null;
            if (null != 跟随目标)
            {
                targetTrans = 跟随目标.transform;
            }

            // Each frame it steers toward the target's current position until within 0.1 on both
            // axes or within one frame's step, then snaps there.
            while (true)
            {
                if (null != targetTrans)
                {
                    跟随位置 = targetTrans.localPosition + Vector3.up * 1.7f;
                }
                float x = 跟随位置.x - mCacheTrans.localPosition.x;
                float y = 跟随位置.y - mCacheTrans.localPosition.y;
                // At speed 5 and 60 fps one step is about 0.083, so any point closer than that
                // snaps.
                if ((Mathf.Abs(x) <= 0.1f &&
                    Mathf.Abs(y) <= 0.1f) ||
                    Mathf.Sqrt(x * x + y * y) <= mStartSpeed * Time.deltaTime)
                {
                    mCacheTrans.localPosition = new Vector3(跟随位置.x, 跟随位置.y, mCacheTrans.localPosition.z);
                    break;
                }

                // Atan2 gives the angle of the offset, and cos and sin split mStartSpeed along it.
                // Magnitudes go to the speeds and signs to mMoveDir: an offset of (3, 4) at speed
                // 5 gives 3 and 4.
                float pi = Mathf.Atan2(y, x);
                float hSpeed = Mathf.Cos(pi) * mStartSpeed;
                float vSpeed = Mathf.Sin(pi) * mStartSpeed;
                mHorSpeed = Mathf.Abs(hSpeed);
                mVerSpeed = Mathf.Abs(vSpeed);
                if (hSpeed > 0f)
                {
                    mMoveDir.x = 1f;
                }
                else
                {
                    mMoveDir.x = -1f;
                }

                if (vSpeed > 0f)
                {
                    mMoveDir.y = 1f;
                }
                else
                {
                    mMoveDir.y = -1f;
                }

                // The speed grows every frame, so the longer the chase lasts the faster the item
                // moves.
                mStartSpeed += 加速度.x * Time.deltaTime;
                yield return 0;
            }

            mHorSpeed = 0f;
            mVerSpeed = 0f;
            mMoveDir = Vector3.zero;
        }

        /// <summary>
        /// 第三阶段，对传送式的掉落物品动画
        /// </summary>
        IEnumerator DoTransPort()
        {
            // The item does not move during this stage; it only waits 2 seconds.
            yield return new WaitForSeconds(2f);
        }

        /// <summary>
        /// 第四阶段，获得物品
        /// </summary>
        IEnumerator OnEnded()
        {
            if (null != mController)
            {
                mController.OnControllerDestroy -= OnCtrlDestroyed;
            }

            // Without a FightingMainView instance, nothing here receives the item.
            if (null != UISingleViewFadePanel<FightingMainView>.Inst)
            {
                UISingleViewFadePanel<FightingMainView>.Inst.AddDropedItem(物品ID, 物品数量);
            }

            // Destroy takes effect at the end of the frame. StopAllCoroutines ends Start's chain
            // so nothing runs after this stage.
            Destroy(gameObject);
            StopAllCoroutines();
            yield return 0;
        }

        void OnCtrlDestroyed(ControllerBase sender)
        {
            // Fixes the destination at the target's last position plus 0.7 up and drops both
            // references, so the item still lands where the target was.
            跟随位置 = 跟随目标.transform.localPosition + Vector3.up * 0.7f;
            跟随目标 = null;
            mController = null;
        }

        void Update()
        {
            // When every speed is zero, the item stays where it is.
            Vector3 from = Vector3.zero;
            from.x = mMoveDir.x * mHorSpeed;
            from.y = mMoveDir.y * (mNowVerSpeed + mVerSpeed);
            mCacheTrans.localPosition += from * Time.deltaTime;
        }
    }
}
