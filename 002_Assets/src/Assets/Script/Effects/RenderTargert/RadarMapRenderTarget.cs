/*
 * Renders an overview of the scene into a temporary render texture, using a second camera that
 * copies the main camera's settings. SetParams allocates the texture and then builds the camera,
 * which must come second because the camera targets that texture. CreateCamera also measures the
 * scene and sets the orthographic size so the view covers either the scene or the fixed content
 * area. Each frame, Update follows the main camera's local position but clamps it so the view
 * stays inside the scene rectangle, which spans x from 0 to the scene width and y from minus the
 * scene height to 0.
 */
using UnityEngine;

namespace Assets.Script.Effects.RenderTargert
{
    public class RadarMapRenderTarget : RenderTarget
    {
        /// <summary>
        /// Fixed content size in pixels. CreateCamera converts it to world units and compares it
        /// with the scene size to choose the zoom.
        /// </summary>
        public const short ContentPixelWidth = 3000;
        public const short ContentPixelHeight = 1800;

        /// <summary>
        /// Only CreateCamera sets these two transforms, so Already stays false and Update does
        /// nothing until SetParams has run.
        /// </summary>
        private Transform mCacheTrans;
        private Transform mCacheMainTrans;

        /// <summary>
        /// Scene size and this camera's visible size, in world units. CreateCamera fills both once,
        /// and Update uses them for clamping.
        /// </summary>
        private Vector2 mSceneSize = Vector2.zero;
        private Vector2 mCameraViewSize = Vector2.zero;

        public static Transform RadarMapRoot = null;

        public override RTClientType RTType
        {
            get { return RTClientType.radar_map; }
        }

        public override bool Already
        {
            get { return mCacheTrans != null&& mCacheMainTrans != null; }
        }
        public override Camera SourceCamera
        {
            get { return Camera.main; }
        }
        public override Material CustomMaterial
        {
            get
            {
                return null;
            }

        }

        /// <summary>
        /// ps[0] and ps[1] must be boxed ints for the width and height, or the casts throw. The
        /// texture starts not ready, and the method always returns true.
        /// </summary>
        public override bool SetParams(params object[] ps)
        {
            int ip = 0;
            int _pixelWidth = (int)ps[ip++];
            int _pixelHeight = (int)ps[ip++];

            mTexture = RenderTargetTexture.GetTemporary(_pixelWidth, _pixelHeight, 24);
            mTexture.Ready = false;

            InitVP();
            CreateCamera();

            return true;
        }

        /// <summary>
        /// Changing parameters is not supported, so this always reports false.
        /// </summary>
        public override bool ChangeParams(params object[] ps)
        {
            return false;
        }

        private void CreateCamera()
        {

            if (null == mCamera)
            {
                GameObject obj = new GameObject("RadarMapRTCamera");
                Camera objcam = obj.AddComponent<Camera>();
                mCamera = obj.AddComponent<H2DCameraBoundsController>();
                mCamera.渲染目标 = this;
                mCamera.摄像机 = objcam;
                mCamera.摄像机.CopyFrom(SourceCamera);
                mCamera.摄像机.targetTexture = Texture.Texture;
                // Renders only layer 30, onto a fully transparent background, so areas with no
                // layer-30 objects stay clear.
                mCamera.摄像机.cullingMask = 1 << 30;
                mCamera.摄像机.clearFlags = CameraClearFlags.SolidColor;
                mCamera.摄像机.backgroundColor = new Color(0, 0, 0, 0);
                mCacheTrans = obj.transform;
                mCacheMainTrans = SourceCamera.transform;

                Vector3 tLefttop = SourceCamera.ViewportToWorldPoint(Vector3.zero);
                Vector3 tRightbtm = SourceCamera.ViewportToWorldPoint(Vector3.one);
                Vector2 tVieSize = new Vector2(tRightbtm.x - tLefttop.x, tRightbtm.y - tLefttop.y);
                mSceneSize = new Vector2(Mathf.Abs(Logic.Models.InSceneLogicModel.Inst.SceneEdge.width), Mathf.Abs(Logic.Models.InSceneLogicModel.Inst.SceneEdge.height));

                Vector2 tMapSize = new Vector2(Shared.SharedGlobalParams.PixelUnit2U3D(ContentPixelWidth), Shared.SharedGlobalParams.PixelUnit2U3D(ContentPixelHeight));
                // A ratio above 1 means the content area is larger than the scene along that axis.
                // Take content of 30x18 world units and a scene of 20x40: the ratios are 1.5 and
                // 0.45. Only x exceeds 1, so the main camera's size is scaled by scene width over
                // main view width. With a main size of 5 and a view width of 17.8, the result is
                // about 5.62.
                Vector2 tMapRatio = new Vector2(tMapSize.x / mSceneSize.x, tMapSize.y / mSceneSize.y);
                if (tMapRatio.x > 1 && tMapRatio.y > 1)
                {
                    if (tMapRatio.x > tMapRatio.y)
                    {
                        objcam.orthographicSize = SourceCamera.orthographicSize * (mSceneSize.x / tVieSize.x);
                    }
                    else
                    {
                        objcam.orthographicSize = SourceCamera.orthographicSize * (mSceneSize.y / tVieSize.y);
                    }
                }
                else if (tMapRatio.x > 1)
                {
                    objcam.orthographicSize = SourceCamera.orthographicSize * (mSceneSize.x / tVieSize.x);
                }
                else if (tMapRatio.y > 1)
                {
                    objcam.orthographicSize = SourceCamera.orthographicSize * (mSceneSize.y / tVieSize.y);
                }
                else
                {   
                    // When neither ratio exceeds 1, the scene is larger than the content area, so
                    // the size is scaled to the content height instead.
                    objcam.orthographicSize = SourceCamera.orthographicSize * (tMapSize.y / tVieSize.y);
                }
                // Measures this camera's own view after resizing, because Update needs it to keep
                // the view inside the scene.
                tLefttop = objcam.ViewportToWorldPoint(Vector3.zero);
                tRightbtm = objcam.ViewportToWorldPoint(Vector3.one);
                mCameraViewSize = new Vector2(tRightbtm.x - tLefttop.x, tRightbtm.y - tLefttop.y);
            }
        }

        public override void Update()
        {
            if(Already)
            {
                Vector3 _mainpos = mCacheMainTrans.localPosition;


                // The right and top checks run after the left and bottom ones, so they win when
                // the view is larger than the scene. Example: with a view of 10x6, a scene of
                // 40x20 and the main camera at (2, -1), x becomes 5, and because -1 + 3 > 0, y
                // becomes -3.
                if (_mainpos.x - mCameraViewSize.x * 0.5f < 0)
                {
                    _mainpos.x = mCameraViewSize.x * 0.5f;
                }
                if (_mainpos.x + mCameraViewSize.x * 0.5f > mSceneSize.x)
                {
                    _mainpos.x = mSceneSize.x - mCameraViewSize.x * 0.5f;
                }
                if (_mainpos.y - mCameraViewSize.y * 0.5f < -mSceneSize.y)
                {
                    _mainpos.y = -mSceneSize.y + mCameraViewSize.y * 0.5f;
                }
                if (_mainpos.y + mCameraViewSize.y * 0.5f > 0)
                {
                    _mainpos.y = -mCameraViewSize.y * 0.5f;
                }
                mCacheTrans.localPosition = _mainpos;
            }
        }
    }
}
