/*
 * Keeps a camera on the creature whose IH2DCCamera component sits on the same object. Start takes
 * Camera.main when none is set, looks up the bounds controller on the camera and snaps the camera
 * onto the target. Each LateUpdate lerps x toward the target's center, offset to the side it
 * faces, and moves y only while the target's LockCameraTimer is positive. The bounds controller
 * then clamps the result, and any shake that OnCameraShake requested adds random jitter.
 */
using UnityEngine;

namespace Assets.Script.Controllers
{
    /// <summary>
    /// 摄像机跟随：挂在被跟随的生物上，每帧把摄像机移向生物（面向一侧偏移水平偏移，高出mHeight），
    /// 生物跳起时不跟随垂直移动，位置由摄像机上的H2DCameraBoundsController限制在场景边界内；可震屏
    /// </summary>
    public class H2DCameraController : MonoBehaviour
    {
        /// <summary>
        /// 跟随的摄像机，未设置时为主摄像机
        /// </summary>
        public Camera 摄像机;
        public H2DCameraBoundsController mBoundsController;
        /// <summary>
        /// 面向一侧的水平偏移
        /// </summary>
        public float 水平偏移 = 1.5f;
        /// <summary>
        /// 高出生物的高度
        /// </summary>
        public float mHeight = 1f;
        /// <summary>
        /// 跟随平滑（每秒）
        /// </summary>
        public float 跟随速度 = 5f;

        /// <summary>
        /// Found once in Start; without it LateUpdate leaves the camera alone.
        /// </summary>
        private IH2DCCamera mTarget;
        private Transform mCamTrans;
        private float mShakeTimer;
        private float mShakeRange;

        void Start()
        {
            mTarget = GetComponent(typeof(IH2DCCamera)) as IH2DCCamera;
            if (null == 摄像机)
            {
                摄像机 = Camera.main;
            }
            if (null != 摄像机)
            {
                mCamTrans = 摄像机.transform;
                if (null == mBoundsController)
                {
                    mBoundsController = 摄像机.GetComponent<H2DCameraBoundsController>();
                }
                // A factor of 1 moves both x and y fully, so the camera starts on the target.
                mCamTrans.position = Follow(mCamTrans.position, 1f);
            }
        }

        void LateUpdate()
        {
            if (null == mCamTrans || null == mTarget)
            {
                return;
            }
            // The factor is the share of the remaining gap closed this frame: speed 5 at dt 0.02
            // gives 0.1. A dt of 0.2 s or more snaps the camera.
            Vector3 pos = Follow(mCamTrans.position, Mathf.Min(1f, 跟随速度 * Time.deltaTime));
            if (mShakeTimer > 0f)
            {
                mShakeTimer -= Time.deltaTime;
                // Jitter is added after the bounds clamp, and the next frame's follow starts from
                // the jittered position.
                pos.x += Random.Range(-mShakeRange, mShakeRange);
                pos.y += Random.Range(-mShakeRange, mShakeRange);
            }
            mCamTrans.position = pos;
        }

        private Vector3 Follow(Vector3 camPos, float t)
        {
            if (null == mTarget)
            {
                return camPos;
            }
            Vector3 center = mTarget.Bounds.center;
            Vector3 dst = camPos;
            dst.x = Mathf.Lerp(camPos.x, center.x + (mTarget.FaceRight ? 水平偏移 : -水平偏移), t);
            // Otherwise y stays where it is, apart from shake.
            if (mTarget.LockCameraTimer > 0f || t >= 1f)
            {
                dst.y = Mathf.Lerp(camPos.y, center.y + mHeight, t);
            }
            if (null != mBoundsController)
            {
                dst = mBoundsController.UpdateBounds(dst);
            }
            return dst;
        }

        /// <summary>
        /// 震屏，等级越高幅度越大
        /// </summary>
        public void OnCameraShake(byte lv)
        {
            // Level 2 gives 0.3 s at a range of 0.1; level 0 gives 0.1 s with zero range, so
            // nothing moves.
            mShakeTimer = 0.1f + 0.1f * lv;
            mShakeRange = 0.05f * lv;
        }
    }
}
