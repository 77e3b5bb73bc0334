/*
 * Clamps a requested camera position so an orthographic view stays inside four boundary colliders,
 * centring the view on any axis where it is as wide or tall as the gap between them. Start must
 * run first: it caches the camera, its aspect and view rectangle, and derives the backdrop's
 * parallax scale and reference positions. UpdateBounds then clamps the position and, if a child
 * SpriteRenderer exists, moves that backdrop relative to the clamped position. OnRenderImage hands
 * each finished frame to the optional render target or copies it through unchanged.
 */
using UnityEngine;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.Effects.RenderTargert;

/// <summary>
/// Caller passes the wanted position to UpdateBounds and applies the returned one; the component
/// does not move the camera itself.
/// </summary>
public class H2DCameraBoundsController : MonoBehaviour
{
    /// <summary>
    /// 不为null时,渲染基础背景用(主摄像机进行) 为null时,添加该脚本的摄像机为背摄像机,进行背景的渲染
    /// </summary>
    public RenderTarget 渲染目标;

    public Collider 摄像机锁定左边界;
    public Collider 摄像机锁定右边界;
    public Collider 摄像机锁定上边界;
    public Collider 摄像机锁定下边界;
    /// <summary>
    /// 当前摄像机
    /// </summary>
    [HideInInspector]
    private Camera mCamera;
    [HideInInspector]
    private SpriteRenderer mFarImageRender;

    private float mCameraAspect;

    /// <summary>
    /// 远景边界空白 远景图上下左右各留空的大小 该大小
    /// </summary>
    public Rect 远景边界空白 = new Rect(0, 0, 0, 0);
    /// <summary>
    /// 远景图尺寸
    /// </summary>
    public Vector2 远景图尺寸 = Vector2.zero;
    /// <summary>
    /// 场景尺寸
    /// </summary>
    public Vector2 场景尺寸 = Vector2.zero;
    /// <summary>
    /// 每个单位所对应背景移动尺寸
    /// </summary>
    [HideInInspector]
    private Vector2 mCameraScale = new Vector2(1, 1);

    //相机视野的范围
    [HideInInspector]
    private Rect mCameraBounds = new Rect(0, 0, 0, 0);
    [HideInInspector]
    private Vector2 mSceneSize = Vector2.zero;
    [HideInInspector]
    private Vector2 mImageOriPos = Vector2.zero;
    [HideInInspector]
    private Vector2 mCameraOriPos = Vector2.zero;

    private Vector2 mViewPortToWorldMinPos = Vector2.zero;
    private Vector2 mViewPortToWorldMaxPos = Vector2.zero;

    private Transform mCacheTrans;
    /// <summary>
    /// Transform is fetched once and reused on later reads.
    /// </summary>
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
    /// Static, so every instance shares it; only an instance without a render target writes it in
    /// Start.
    /// </summary>
    public static Vector2 ScreenTo3DSize = Vector2.zero;
    private Transform mCamTrans;
    private Transform mFIRTrans;

    public Camera 摄像机
    {
        get
        {
            return mCamera;
        }
        set
        {
            mCamera = value;
            // Keeps the cached transform in step with the camera; assigning null throws here.
            mCamTrans = mCamera.transform;
        }
    }

    public Vector2 InSceneSize
    {
        get
        {
            return mSceneSize;
        }
    }

    void Start()
    {
        if (null == mCamera)
        {
            mCamera = GetComponent<Camera>();            
        }
        mCamTrans = mCamera.transform;
        mCameraAspect = (float)mCamera.pixelWidth / mCamera.pixelHeight;
        //目前最大比例
        if (mCameraAspect > 1.7558f)
        {
            // Caps wider screens at this aspect so the half-width orthographicSize * aspect used
            // in clamping stays bounded.
            mCamera.aspect = 1.7558f;//写死
            mCameraAspect = mCamera.aspect;
        }
        mViewPortToWorldMinPos = mCamera.ViewportToWorldPoint(Vector3.zero);
        mViewPortToWorldMaxPos = (Vector2)mCamera.ViewportToWorldPoint(Vector3.one);
        if (null == 渲染目标)
        {
            ScreenTo3DSize.x = mViewPortToWorldMaxPos.x - mViewPortToWorldMinPos.x;
            ScreenTo3DSize.y = mViewPortToWorldMaxPos.y - mViewPortToWorldMinPos.y;
        }
        mSceneSize = new Vector2(SharedGlobalParams.PixelUnit2U3D(场景尺寸.x),
                            SharedGlobalParams.PixelUnit2U3D(场景尺寸.y));
        // View rectangle at start: x is the left edge, y the top edge, width and height from the
        // half extents.
        mCameraBounds.x = mCamTrans.localPosition.x - mCamera.orthographicSize * mCameraAspect;
        mCameraBounds.y = mCamTrans.localPosition.y + mCamera.orthographicSize;

        float bottom = mCamTrans.localPosition.y - mCamera.orthographicSize;
        float right = mCamTrans.localPosition.x + mCamera.orthographicSize * mCameraAspect;
        mCameraBounds.width = right - mCameraBounds.x;
        mCameraBounds.height = mCameraBounds.y - bottom;

        mFarImageRender = GetComponentInChildren<SpriteRenderer>();
        if (null != mFarImageRender)
        {
            mFIRTrans = mFarImageRender.transform;
            //远景边界空白
            Rect imageEmptyBounds = new Rect(SharedGlobalParams.PixelUnit2U3D(远景边界空白.x),
                SharedGlobalParams.PixelUnit2U3D(远景边界空白.y),
                SharedGlobalParams.PixelUnit2U3D(远景边界空白.width),
                SharedGlobalParams.PixelUnit2U3D(远景边界空白.height));
            Vector2 imageSize = new Vector2(SharedGlobalParams.PixelUnit2U3D(远景图尺寸.x),
                    SharedGlobalParams.PixelUnit2U3D(远景图尺寸.y));//远景图尺寸
            // Share of camera travel the backdrop follows: spare backdrop room over spare camera
            // room. Scene 40, image 20, no blanks, view 16 gives (40 - 20) / (40 - 16) ≈ 0.83.
            mCameraScale.x = (mSceneSize.x - (imageEmptyBounds.x + imageSize.x + imageEmptyBounds.width)) / (mSceneSize.x - mCameraBounds.width);
            mCameraScale.y = (mSceneSize.y - (imageEmptyBounds.y + imageSize.y + imageEmptyBounds.height)) / (mSceneSize.y - mCameraBounds.height);

            // Backdrop offset that centres the image on the view when the camera sits at
            // mCameraOriPos.
            mImageOriPos = new Vector2((imageSize.x - mCameraBounds.width) / 2, (imageSize.y - mCameraBounds.height) / 2);
            mImageOriPos.x += imageEmptyBounds.x;
        }
        // Reference camera position for parallax: half a view in from the left and half a view
        // above the scene's bottom at -sceneHeight.
        mCameraOriPos = new Vector2(mCameraBounds.width / 2, -(mSceneSize.y - mCameraBounds.height / 2));
    }

    public Vector3 UpdateBounds(Vector3 cameraPosition)
    {
        // Before Start has found a camera the position passes through untouched.
        if (null == mCamera)
        {
            return cameraPosition;
        }
        Vector3 ret = Vector3.zero;
        // Missing limits are found by the names held in SharedGlobalParams and stored, so later
        // calls skip the search.
        if (null == 摄像机锁定左边界)
        {
            摄像机锁定左边界 = FindBoundsCollider(AutoSingleT<SharedGlobalParams>.Inst.Map2DBoundsLeftName);
        }
        if (null == 摄像机锁定右边界)
        {
            摄像机锁定右边界 = FindBoundsCollider(AutoSingleT<SharedGlobalParams>.Inst.Map2DBoundsRightName);
        }
        if (null == 摄像机锁定上边界)
        {
            摄像机锁定上边界 = FindBoundsCollider(AutoSingleT<SharedGlobalParams>.Inst.Map2DBoundsTopName);
        }
        if (null == 摄像机锁定下边界)
        {
            摄像机锁定下边界 = FindBoundsCollider(AutoSingleT<SharedGlobalParams>.Inst.Map2DBoundsBottomName);
        }

        // All four limits are needed; otherwise the position is returned unclamped, though the
        // backdrop still follows it.
        if ((null != 摄像机锁定左边界)
            && (null != 摄像机锁定右边界)
            && (null != 摄像机锁定上边界)
            && (null != 摄像机锁定下边界))
        {
            float boundsLeftX = 摄像机锁定左边界.bounds.max.x;//使用边界内侧,避免直角边边界时,漏边线
            float boundsRightX = 摄像机锁定右边界.bounds.min.x;//使用边界内侧,避免直角边边界时,漏边线
            float boundsTopY = 摄像机锁定上边界.bounds.min.y;//使用边界内侧,其原因和上相同
            float boundsBottomY = 摄像机锁定下边界.bounds.max.y;//使用边界内侧,其原因和上相同

            float cameraLeftX = cameraPosition.x - mCamera.orthographicSize * mCameraAspect;
            float cameraRightX = cameraPosition.x + mCamera.orthographicSize * mCameraAspect;
            float cameraTopY = cameraPosition.y + mCamera.orthographicSize;
            float cameraBottomY = cameraPosition.y - mCamera.orthographicSize;

            float cameraWidth3D = mViewPortToWorldMaxPos.x - mViewPortToWorldMinPos.x;
            // Too narrow a gap cannot be clamped from both sides, so the view is centred instead:
            // left 0, right 10 puts x at 5.
            if (cameraWidth3D >= (boundsRightX - boundsLeftX))
            {
                //视野宽度 >= 边界宽度 视野中心置于边界中心
                cameraPosition.x = boundsLeftX + (boundsRightX - boundsLeftX) / 2;
            }
            else
            {
                // The half width is orthographicSize * aspect; with size 5 and aspect 1.6 it is 8,
                // so a left edge past the limit at 0 moves x to 8. Only one side is corrected per
                // call.
                if (cameraLeftX < boundsLeftX)
                {
                    cameraPosition.x = boundsLeftX + mCamera.orthographicSize * mCameraAspect;
                }
                else if (cameraRightX > boundsRightX)
                {
                    cameraPosition.x = boundsRightX - mCamera.orthographicSize * mCameraAspect;
                }
            }

            float cameraHeight3D = mViewPortToWorldMaxPos.y - mViewPortToWorldMinPos.y;
            if (cameraHeight3D >= (boundsTopY - boundsBottomY))
            {
                //视野高度 >= 边界高度 视野中心置于边界中心
                cameraPosition.y = boundsBottomY + (boundsTopY - boundsBottomY) / 2;
            }
            else
            {
                // Same rule vertically with orthographicSize as the half height.
                if (cameraBottomY < boundsBottomY)
                {
                    cameraPosition.y = boundsBottomY + mCamera.orthographicSize;
                }
                else if (cameraTopY > boundsTopY)
                {
                    cameraPosition.y = boundsTopY - mCamera.orthographicSize;
                }
            }
            ret = cameraPosition;
        }
        else
        {
            ret = cameraPosition;
        }
        if (null != mFIRTrans)
		{
            Vector3 imagePos = Vector3.zero;
            // Camera travel from the reference position; the local offset below shrinks by (1 -
            // scale) per unit, so the backdrop lags the camera.
            Vector2 vec = new Vector2(ret.x - mCameraOriPos.x, ret.y - mCameraOriPos.y);
            imagePos.x = mImageOriPos.x - vec.x + vec.x * mCameraScale.x;
            imagePos.y = mImageOriPos.y - vec.y + vec.y * mCameraScale.y;
            // The backdrop's lower blank, in the same units as the image, raises it by that
            // amount.
            imagePos.y += SharedGlobalParams.PixelUnit2U3D(远景边界空白.height);
            // One unit inside the far clip plane keeps the backdrop behind everything else and
            // still drawn.
            imagePos.z = mCamera.farClipPlane - 1;
            mFIRTrans.localPosition = imagePos;
        }
        return ret;
    }

    private static Collider FindBoundsCollider(string name)
    {
        GameObject go = GameObject.Find(name);
        return null != go ? go.collider as Collider : null;
    }

    /// <summary>
    /// Unity calls this after the camera renders; with no render target the frame is copied to the
    /// destination unaltered.
    /// </summary>
    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        if (渲染目标 != null)
        {
            渲染目标.OnRenderImage(src, dest);
        }
        else
        {
            Graphics.Blit(src, dest);
        }
    }
}
