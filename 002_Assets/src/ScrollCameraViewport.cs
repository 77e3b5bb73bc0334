using UnityEngine;
using System.Collections.Generic;

public class ScrollCameraViewport : MonoBehaviour
{
    /// <summary>
    /// Event delegate triggered when the scroll view starts moving, such as the user starting to drag or it getting impulse from the scroll wheel.
    /// </summary>
    public delegate void EventHanler();
    /// <summary>
    /// Event callback triggered when the scroll view starts moving, such as the user starting to drag or it getting impulse from the scroll wheel.
    /// </summary>
    public event EventHanler OnDragStarted;
    /// <summary>
    /// Event callback triggered when the user stops dragging and the scroll view decelerates.
    /// </summary>
    public event EventHanler OnDragFinished;

    /// <summary>
    /// Event callback triggered when the scroll view stops after being pushed by either momentum or a spring.
    /// </summary>
    public event EventHanler OnStoppedMoving;

    public static int ScrollLayer = 27;
    /// <summary>
    /// 滚动用相机事件类型
    /// </summary>
    public UICamera.EventType 滚动相机事件类型 = UICamera.EventType.UI_3D;

    /// <summary>
    /// 源相机
    /// </summary>
    public Camera 源相机;
    /// <summary>
    /// 滚动用相机。
    /// 若无设置此参数，将自动移动源相机来实现滚动。
    /// 若有设置此参数，将仅移动滚动相机的位置来实现视口滚动。
    /// </summary>
    public Camera 滚动相机;

    public Transform 左上;
    public Transform 右下;
    public float 视口尺寸 = 1;
    
    public ScrollTableContainer 滚动容器;
    public UIRoot UI系统;

    public Transform CacheTrans { get { return mCacheTrans; } }
    public Vector2 ViewScreenSize { get { return mViewScreenSize; } }
    public Vector3 起始位置;
    public Vector3 结束位置;
    public Vector2 滚动速度 = Vector2.one;

    public UIProgressBar 滚动条_水平;
    public UIProgressBar 滚动条_垂直;
    /// <summary>
    /// Direction in which the momentum is currently carrying the scroll view (in points).
    /// </summary>

    public Vector2 CurrentMomentum
    {
        get { return mMomentum; }
        set { mMomentum = value; mShouldMove = true; }
    }
    public UIDragObject.DragEffect 滚动效果 = UIDragObject.DragEffect.MomentumAndSpring;
    /// <summary>
    /// Amount of impulse applied when dragging the scroll view.
    /// </summary>

    public float 惯性速度 = 35f;
    public float 回弹力度 = 10f;

    public float 滚轮速度;
    public bool 模拟IOS拖拽 = true;
    public UIScrollView.ShowCondition 滚动条_显示方式 = UIScrollView.ShowCondition.OnlyIfNeeded;

    /// <summary>
    /// If set to 'false', the scroll view will be draggable no matter how much the content fits.
    /// If set to 'true', dragging will be disabled if the content fits and both are same size.
    /// </summary>
    public bool disableDragIfFits = false;

    public bool smoothDragStart = true;
    /// <summary>
    /// Whether the horizontal scrollbar should be visible if the content is smaller than the scroll view.
    /// </summary>
    public virtual bool ShouldMoveHorizontally
    {
        get
        {
            float size = mBounds.size.x;
            return size - mViewWorldSize.x > 0f;
        }
    }

    /// <summary>
    /// Whether the vertical scrollbar should be visible if the content is smaller than the scroll view.
    /// </summary>
    public virtual bool ShouldMoveVertically
    {
        get
        {
            float size = mBounds.size.y;
            return size - mViewWorldSize.y > 0f;
        }
    }

    /// <summary>
    /// Manually invalidate the scroll view's bounds so they're recalculated.
    /// </summary>
    void RebuildBounds()
    {
        if (null != mContainerTrans)
        {
            mBounds = NGUIMath.CalculateAbsoluteWidgetBounds(mContainerTrans);
        }
    }

    /// <summary>
    /// 是否可以按水平方向拖拽
    /// </summary>
    public bool CanMoveHorizontally { get { return 滚动速度.x != 0f; } }
    /// <summary>
    /// 是否可以按垂直方向拖拽
    /// </summary>
    public bool CanMoveVertically { get { return 滚动速度.y != 0f; } }
    /// <summary>
    /// 缓存 Transform
    /// </summary>
    Transform mCacheTrans;
    /// <summary>
    /// 内容 Transform
    /// </summary>
    Transform mContainerTrans;

    protected virtual bool ShouldMove
    {
        get
        {
            if (!disableDragIfFits) return true;

            Bounds bounds = 滚动容器.Bounds;
            Vector4 clip = new Vector4(
                mCacheTrans.localPosition.x,
                mCacheTrans.localPosition.y,
                 mViewScreenSize.x,
                 mViewScreenSize.y);
            float hx = (clip.z == 0f) ? Screen.width : clip.z * 0.5f;
            float hy = (clip.w == 0f) ? Screen.height : clip.w * 0.5f;

            if (CanMoveHorizontally)
            {
                if (bounds.min.x < clip.x - hx) return true;
                if (bounds.max.x > clip.x + hx) return true;
            }

            if (CanMoveVertically)
            {
                if (bounds.min.y < clip.y - hy) return true;
                if (bounds.max.y > clip.y + hy) return true;
            }
            return false;
        }
    }

    /// <summary>
    /// 按下
    /// </summary>
    bool mPressed;
    /// <summary>
    /// 按下动量
    /// </summary>
    Vector2 mMomentum = Vector2.zero;
    /// <summary>
    /// 内容尺寸限制
    /// </summary>
    Bounds mBounds;
    /// <summary>
    /// 修改后的内容尺寸限制
    /// </summary>
    Bounds mFixedBounds;
    /// <summary>
    /// 开始Y偏移量（滚轮用）
    /// </summary>
    float mScroll;
    bool mDragStarted;
    public UIWidget.Pivot contentPivot;
    /// <summary>
    /// The touch ID associated with the scroll view
    /// </summary>

    protected int mDragID = -10;

    protected bool mStarted;
    protected bool mShouldMove;
    protected bool mIgnoreCallbacks;
    Vector2 mViewWorldSize = Vector2.zero;
    Vector2 mViewScreenSize = Vector2.zero;//屏幕矩形对应的宽高
    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        mCacheTrans = transform;
    }

    Camera OnAddUICamera()
    {
        var scp = GetComponent<UICamera>();

        if (null == scp)
        {
            var c = GetComponent<Camera>();

            if (null == c)
            {
                c = gameObject.AddComponent<Camera>();
            }

            c.clearFlags = CameraClearFlags.Nothing;
            c.cullingMask = 1 << ScrollLayer;
            c.orthographic = true;
            c.farClipPlane = 10f;
            c.nearClipPlane = -10f;
            c.depth = 2f;

            scp = gameObject.AddComponent<UICamera>();
            scp.eventType = 滚动相机事件类型;
            scp.eventReceiverMask = 1 << ScrollLayer;
        }
        return scp.cachedCamera;
    }
    /// <summary>
    /// Set the initial drag amount and starting scrollbar visibility.
    /// </summary>
    void Start()
    {
        if (null == 滚动相机)
        {
            滚动相机 = camera;
            if (null == 滚动相机)
                滚动相机 = OnAddUICamera();
        }
        if (null == 源相机)
        {
            var rp = Assets.Script.Tools.SingletonMBT<Assets.Script.UIView.NGUI2DRootPanel>.Inst;
            if (null != rp)
            {
                源相机 = rp.mUICamera;
            }

            if (null == 源相机)
                源相机 = Camera.main;
        }
        if (null == UI系统)
        {
            UI系统 = NGUITools.FindInParents<UIRoot>(gameObject);

            if (UI系统 == null)
            {
                Debug.LogError(NGUITools.GetHierarchy(gameObject) + " needs the 'Root For Bounds' parameter to be set", this);
                enabled = false;
                return;
            }
        }

        mContainerTrans = 滚动容器.transform;

        滚动容器.OnReposed += OnContainerChanged;

        if (Application.isPlaying)
        {
            CheckScrollbars();
        }

        mStarted = true;
    }

    void OnEnable()
    {
        if (mStarted && Application.isPlaying)
        {
            CheckScrollbars();
            UpdateScrollbars();
        }
    }
    void OnContainerChanged(List<Transform> ch,Bounds b)
    {
        if (mStarted && Application.isPlaying)
        {
            CheckScrollbars();
            UpdateScrollbars();
        }
    }
    /// <summary>
    /// Restrict the scroll view's offset to be within the allowed area.
    /// </summary>

    Vector3 CalculateConstrainOffset()
    {
        if (mContainerTrans == null || mContainerTrans.childCount == 0)
            return Vector3.zero;

        Vector3 minRect = new Vector3(滚动相机.rect.xMin * Screen.width, 滚动相机.rect.yMin * Screen.height, 0f);
        Vector3 maxRect = new Vector3(滚动相机.rect.xMax * Screen.width, 滚动相机.rect.yMax * Screen.height, 0f);
        minRect = 滚动相机.ScreenToWorldPoint(minRect);
        maxRect = 滚动相机.ScreenToWorldPoint(maxRect);

        Vector2 minBounds = new Vector2(mFixedBounds.min.x, mFixedBounds.min.y);
        Vector2 maxBounds = new Vector2(mFixedBounds.max.x, mFixedBounds.max.y);

        return NGUIMath.ConstrainRect(minBounds, maxBounds, minRect, maxRect);
    }

    /// <summary>
    /// Restrict the scroll view's local position, optionally clamping it as well.
    /// </summary>
    public bool ConstrainToBounds(bool immediate)
    {
        if (mCacheTrans != null && mContainerTrans != null)
        {
            Vector3 constraint = CalculateConstrainOffset();

            if (constraint.sqrMagnitude > 0f)
            {
                if (immediate)
                {
                    mCacheTrans.position -= constraint;
                }
                else
                {
                    var s = SpringCameraPosition.Begin(gameObject, mCacheTrans.position - constraint, 回弹力度);

                    s.onFinished = OnSpringStop;
                    s.updateScrollView = true;
                    s.ignoreTimeScale = true;
                    s.worldSpace = true;

                    if (OnDragFinished != null) OnDragFinished();
                }

                return true;
            }
        }
        return false;
    }

    public bool CalcScreenBounds()
    {
        bool restrictWithinX = false;

        Vector3 bSize = mBounds.size;
        Vector3 bMin = mBounds.min;
        Vector3 bMax = mBounds.max;

        bool minVisableX = bSize.x < mViewWorldSize.x;
        bool minVisableY = bSize.y < mViewWorldSize.y;

        if (minVisableX || minVisableY)
        {
            if (minVisableX)
            {
                if (滚动速度.x > 0f)
                    bMax.x = bMin.x + mViewWorldSize.x;
                else if (滚动速度.x < 0f)
                    bMin.x = bMax.x - mViewWorldSize.x;
            }
            if (minVisableY)
            {
                if (滚动速度.y > 0f)
                    bMin.y = bMax.y - mViewWorldSize.y;
                else if (滚动速度.y < 0f)
                    bMax.y = bMin.y + mViewWorldSize.y;
            }
            restrictWithinX = true;
        }

        mFixedBounds.SetMinMax(bMin, bMax);

        return restrictWithinX;
    }
    /// <summary>
    /// Call this function when the drag action changes state.
    /// </summary>

    public void Press(bool isPressed)
    {
        if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
            return;

        if (this.enabled && NGUITools.GetActive(gameObject))
        {
            // If the drag ID is released, then the object is no longer being dragged
            if (!isPressed && mDragID == UICamera.currentTouchID) mDragID = -10;

            // Check to see if the content should be allowed to be dragged
            mShouldMove = ShouldMove;

            if (isPressed && null != OnDragStarted)
            {
                OnDragStarted();
            }

            if (!mShouldMove) return;
        }
        if (isPressed)
        {
            mDragStarted = false;
        }

        if (mContainerTrans != null)
        {
            mPressed = isPressed;

            if (isPressed)
            {
                // Remove all physics-based motion
                mBounds = NGUIMath.CalculateAbsoluteWidgetBounds(mContainerTrans);
                CalcScreenBounds();

                mMomentum = Vector2.zero;
                mScroll = 0f;
                // Disable the spring movement
                DisableSpring();
            }
            else if (滚动效果 == UIDragObject.DragEffect.MomentumAndSpring) ConstrainToBounds(false);
        }
    }

    /// <summary>
    /// Drag the object along the plane.
    /// </summary>
    public void Drag(Vector2 delta)
    {
        if (smoothDragStart && !mDragStarted)
        {
            mDragStarted = true;
            return;
        }

        if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
            return;

        if (this.enabled && NGUITools.GetActive(gameObject) && mShouldMove)
        {
            if (mDragID == -10) mDragID = UICamera.currentTouchID;

            UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

            // Adjust the momentum
            if (UI系统 != null) delta *= UI系统.pixelSizeAdjustment;
            Vector2 sysDelta = Vector2.Scale(delta, -滚动速度);
            mMomentum = Vector2.Lerp(mMomentum, mMomentum + sysDelta * (0.01f * 惯性速度), 0.67f);

            // Move the scroll view
            if (!模拟IOS拖拽 || 滚动效果 != UIDragObject.DragEffect.MomentumAndSpring)
            {
                MoveAbsolute(sysDelta);
            }
            else
            {
                // Calculate the offset
                Vector3 offset = CalculateConstrainOffset();

                // Adjust the effect of the motion
                if (offset.magnitude > 1f)
                {
                    MoveAbsolute(sysDelta * 0.5f);
                    mMomentum *= 0.5f;
                }
                else
                {
                    MoveAbsolute(sysDelta);
                }
            }

            // We want to constrain the UI to be within bounds
            if (滚动效果 != UIDragObject.DragEffect.MomentumAndSpring && ConstrainToBounds(true))
            {
                mMomentum = Vector2.zero;
                mScroll = 0f;
            }
        }
    }

    public float CalcMinMax(Vector3 size,UIWidget.Pivot pivot)
    {
        var o = Vector3.zero;
        switch (pivot)
        {
            case UIWidget.Pivot.TopLeft:
                o.x = ViewScreenSize.x * 0.5f;
                o.y = -ViewScreenSize.y * 0.5f;
                break;
            case UIWidget.Pivot.Top:
                if(滚动速度.x != 0f)
                {
                    o.x = -ViewScreenSize.x * 0.5f;
                }

                if (滚动速度.y != 0f)
                {
                    o.y = -ViewScreenSize.y * 0.5f;
                }
                break;
        }
       
        起始位置 = o;
        结束位置 = o;
        float d = 0f;
        if (滚动速度.x != 0f)
        {
            d = size.x - ViewScreenSize.x;

            if (d > 0f)
                结束位置.x += d;
        }
        else if (滚动速度.y != 0f)
        {
            d = size.y - ViewScreenSize.y;

            if (d > 0f)
                结束位置.y -= d;
        }

        CacheTrans.localPosition = o;

        return d;
    }

    public void Scroll(float pos,Vector3 size,UIWidget.Pivot pivot)
    {
        var d = CalcMinMax(size,pivot);

        var trans = 滚动相机.transform;

        var o = trans.localPosition;
        if (滚动速度.x != 0f)
        {
            if (d < 0f)
            {
                pos = 起始位置.x;
            }
            else if (pos < 起始位置.x)
            {
                pos = 起始位置.x;
            }
            else if (pos > 结束位置.x)
            {
                pos = 结束位置.x;
            }

            o.x = pos;
        }
        else if (滚动速度.y != 0f)
        {
            if (d < 0f)
            {
                pos = 起始位置.y;
            }
            else if (pos > 起始位置.y)
            {
                pos = 起始位置.y;
            }
            else if (pos < 结束位置.y)
            {
                pos = 结束位置.y;
            }

            o.y = pos;
        }

        trans.localPosition = o;

        UpdateScrollbars();
    }

    /// <summary>
    /// Scroll the UI by the specified amount.
    /// </summary>

    public void Scroll(float delta)
    {
        if (enabled && NGUITools.GetActive(gameObject))
        {
            mShouldMove |= ShouldMove;
            if (Mathf.Sign(mScroll) != Mathf.Sign(delta)) mScroll = 0f;
            mScroll += delta * 滚轮速度;
        }
    }
    /// <summary>
    /// 瞬间移动视口位置（像传送一样）
    /// </summary>
    /// <param name="absolute"></param>
    public void MoveAbsolute(Vector3 absolute)
    {
        mCacheTrans.localPosition += absolute;
        UpdateScrollbars(false);
    }
    /// <summary>
    /// Apply the dragging momentum.
    /// </summary>
    void Update()
    {
        float delta = RealTime.deltaTime;

        if (mPressed)
        {
            DisableSpring();
            mScroll = 0F;
        }
        else
        {
            mMomentum += 滚动速度 * (mScroll * 20F);
            mScroll = NGUIMath.SpringLerp(mScroll, 0f, 20f, delta);

            if (mMomentum.magnitude > 0.01f)
            {
                mCacheTrans.localPosition += (Vector3)NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
                mBounds = NGUIMath.CalculateAbsoluteWidgetBounds(mContainerTrans);


                CalcScreenBounds();

                if (!ConstrainToBounds(滚动效果 == UIDragObject.DragEffect.None))
                    DisableSpring();

                UpdateScrollbars(false);
                return;
            }
            else mScroll = 0f;
        }

        // Dampen the momentum
        NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
    }
    /// <summary>
    /// 视口位置 限制
    /// </summary>
    void LateUpdate()
    {
        if ((左上 != null) && (右下 != null))
        {
            Vector3 min = 源相机.WorldToScreenPoint(左上.position);
            Vector3 max = 源相机.WorldToScreenPoint(右下.position);

            var rect = new Rect(min.x / Screen.width, max.y / Screen.height, (max.x - min.x) / Screen.width, (min.y - max.y) / Screen.height);

            var size = 视口尺寸 * rect.height;

            if (rect != 滚动相机.rect)
            {
                滚动相机.rect = rect;
            }

            if (滚动相机.orthographicSize != size)
            {
                滚动相机.orthographicSize = size;
            }

            min = 滚动相机.ScreenToWorldPoint(min);
            max = 滚动相机.ScreenToWorldPoint(max);

            mViewWorldSize = new Vector2(max.x - min.x, min.y - max.y);
            mViewScreenSize = new Vector2(右下.localPosition.x - 左上.localPosition.x, 左上.localPosition.y - 右下.localPosition.y);
        }

        if (!Application.isPlaying) return;

        float delta = RealTime.deltaTime;

        if (滚动条_显示方式 != UIScrollView.ShowCondition.Always && (滚动条_垂直 || 滚动条_水平))
        {
            bool vertical = false;
            bool horizontal = false;

            if (滚动条_显示方式 != UIScrollView.ShowCondition.WhenDragging || mDragID != -10 || mMomentum.magnitude > 0.01f)
            {
                vertical = ShouldMoveVertically;
                horizontal = ShouldMoveHorizontally;
            }

            if (滚动条_垂直)
            {
                float alpha = 滚动条_垂直.alpha;

                if (vertical)
                    alpha += delta * 6f;
                else
                    alpha -= delta * 3f;

                alpha = Mathf.Clamp01(alpha);

                if (滚动条_垂直.alpha != alpha) 滚动条_垂直.alpha = alpha;
            }

            if (滚动条_水平)
            {
                float alpha = 滚动条_水平.alpha;

                if (horizontal)
                    alpha += delta * 6f;
                else
                    alpha -= delta * 3f;

                alpha = Mathf.Clamp01(alpha);

                if (滚动条_水平.alpha != alpha) 滚动条_水平.alpha = alpha;
            }
        }
    }
    /// <summary>
    /// Disable the spring movement.
    /// </summary>

    public void DisableSpring()
    {
        SpringCameraPosition sp = GetComponent<SpringCameraPosition>();
        if (sp != null && sp.enabled)
        {
            sp.enabled = false;
            OnSpringStop();
        }
    }
    /// <summary>
    /// Callback triggered by the drag scroll view when the spring finishes.
    /// </summary>

    void OnSpringStop()
    {
        if (null != OnStoppedMoving)
        {
            OnStoppedMoving();
        }
    }
    /// <summary>
    /// Movement of the scroll view, in pixels.
    /// </summary>
    public virtual void SetDragAmount(float x,float y,bool updateScrollbars)
    {
        DisableSpring();

        Bounds b = 滚动容器.Bounds;
        if (b.min.x == b.max.x || b.min.y == b.max.y) return;

        Vector4 clip = new Vector4(
            mCacheTrans.localPosition.x,
            mCacheTrans.localPosition.y,
            mViewScreenSize.x,
            mViewScreenSize.y);

        float hx = clip.z * 0.5f;
        float hy = clip.w * 0.5f;
        
        float minX = b.min.x + hx;
        float maxX = b.max.x - hx;
        float minY = b.min.y + hy;
        float maxY = b.max.y - hy;

        float lerpPosX = Mathf.Lerp(minX, maxX, x);
        float lerpPosY = Mathf.Lerp(maxY, minY, y);

        if(!updateScrollbars)
        {
            Vector3 o = mCacheTrans.localPosition;

            if (CanMoveHorizontally)
            {
                o.x += clip.x - lerpPosX;
            }

            if (CanMoveVertically)
            {
                o.y += clip.y - lerpPosY;
            }

            mCacheTrans.localPosition = o;
        }

        if (CanMoveHorizontally)
        {
            clip.x = lerpPosX;
        }
        if (CanMoveVertically)
        {
            clip.y = lerpPosY;
        }

        if (updateScrollbars) UpdateScrollbars(mDragID == -10);
    }

    /// <summary>
    /// Reset the position to top left
    /// </summary>
    [ContextMenu("Reset Clipping Position")]
    public void ResetPosition()
    {
        if (NGUITools.GetActive(this))
        {
            Vector2 pivot = NGUIMath.GetPivotOffset(contentPivot);
            SetDragAmount(pivot.x, 1f - pivot.y, false);
            SetDragAmount(pivot.x, 1f - pivot.y, true);
        }
    }

    /// <summary>
    /// Update the visibility of the scroll bars.
    /// </summary>

    public void CheckScrollbars(bool rebounds)
    {
        RebuildBounds();
        CheckScrollbars();
    }
    /// <summary>
    /// Update the visibility of the scroll bars.
    /// </summary>

    public void CheckScrollbars()
    {
        if (滚动条_水平)
        {
            滚动条_水平.alpha = (滚动条_显示方式 == UIScrollView.ShowCondition.Always || ShouldMoveHorizontally) ? 1f : 0f;
        }

        if (滚动条_垂直)
        {
            滚动条_垂直.alpha = (滚动条_显示方式 == UIScrollView.ShowCondition.Always || ShouldMoveVertically) ? 1f : 0f;
        }
    }
    /// <summary>
    /// Update the values of the associated scroll bars.
    /// </summary>

    public void UpdateScrollbars()
    {
        UpdateScrollbars(true);
    }
    /// <summary>
    /// Update the values of the associated scroll bars.
    /// </summary>

    public virtual void UpdateScrollbars(bool recalculateBounds)
    {
        if (滚动条_水平 != null || 滚动条_垂直 != null)
        {
            if (recalculateBounds) mShouldMove = ShouldMove;
            Bounds b = 滚动容器.Bounds;
            Vector2 min = b.min;
            Vector2 max = b.max;

            if (滚动条_水平 != null && max.x > min.x)
            {
            }

            if (滚动条_垂直 != null && max.y > min.y)
            {
                int intScreenObjectW = Mathf.RoundToInt(mViewScreenSize.y);

                if ((intScreenObjectW & 1) != 0) intScreenObjectW--;
                float hy = intScreenObjectW * 0.5f;
                hy = Mathf.Round(hy);

                float hx = hy * 2f;

                float visAreaHeight = min.y;
                float visAreaTop = max.y;

                float objAreaHeight = visAreaTop - visAreaHeight;
                float objPos = mCacheTrans.localPosition.y - 起始位置.y;

                float scrollSpace = objAreaHeight - hx;

                mIgnoreCallbacks = true;

                if (objPos < -scrollSpace)
                {
                    objAreaHeight -= Mathf.Abs(objPos) - scrollSpace;
                    滚动条_垂直.value = 1f;
                }
                else if (objPos > 0f)
                {
                    objAreaHeight -= objPos;
                    滚动条_垂直.value = 0F;
                }
                else
                {
                    滚动条_垂直.value = Mathf.Abs(objPos / scrollSpace);
                }

                var j = 滚动条_垂直 as UIScrollBar;
                float si = scrollSpace / objAreaHeight;

                if (j != null)
                {
                    if (si < 0)
                    {
                        j.barSize = 0f;
                    }
                    else
                    {
                        j.barSize = (1f - scrollSpace / objAreaHeight);
                    }
                }

                mIgnoreCallbacks = false;
            }
        }
    }

    /// <summary>
    /// Callback triggered by the scroll bars when they were changed.
    /// </summary>

    public void UpdatePosition()
    {
        if (mIgnoreCallbacks) return;

        if (滚动条_水平 != null || 滚动条_垂直 != null)
        {
            mIgnoreCallbacks = true;

            Vector2 pivot = NGUIMath.GetPivotOffset(contentPivot);
            float x = 滚动条_水平 ? 滚动条_水平.value : pivot.x;
            float y = 滚动条_垂直 ? 滚动条_垂直.value : 1f - pivot.y;

            SetDragAmount(x, y, false);
            UpdateScrollbars(true);

            mIgnoreCallbacks = false;
        }
    }
}
