// Stand-in for the NGUI kit: UICamera, the event source; Tap/Drag/Type send a widget the touch events NGUI would.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum EventType { World_3D, UI_3D, World_2D, UI_2D }
    public enum ControlScheme { Mouse, Touch, Controller }
    public enum ClickNotification { None, Always, BasedOnDelta }

    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 delta;
        public Vector2 totalDelta;
        public GameObject current;
        public GameObject pressed;
        public ClickNotification clickNotification = ClickNotification.Always;
    }

    public static MouseOrTouch currentTouch = new MouseOrTouch();
    public static int currentTouchID = -1;
    public static ControlScheme currentScheme = ControlScheme.Touch;
    public static Vector2 lastTouchPosition = Vector2.zero;
    public static UICamera current;
    /// <summary>Drags shorter than this (in pixels) still count as a click.</summary>
    public static float touchClickThreshold = 40f;

    public EventType eventType = EventType.UI_3D;
    public LayerMask eventReceiverMask = -1;

    public Camera cachedCamera { get { return GetComponent<Camera>(); } }

    static GameObject mSelected;

    /// <summary>The object that has the input focus; changing it sends OnSelect(false) and OnSelect(true).</summary>
    public static GameObject selectedObject
    {
        get { return mSelected; }
        set
        {
            if (mSelected == value) return;
            GameObject old = mSelected;
            mSelected = value;
            if (old != null) Notify(old, "OnSelect", false);
            if (value != null) Notify(value, "OnSelect", true);
        }
    }

    /// <summary>Sends the message to every script on the object, as NGUI does for its events.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy) return;
        go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    static void BeginTouch(GameObject go, Vector2 screenPos)
    {
        currentTouchID = currentScheme == ControlScheme.Mouse ? -1 : 0;
        currentTouch.pos = screenPos;
        currentTouch.delta = currentTouch.totalDelta = Vector2.zero;
        currentTouch.current = currentTouch.pressed = go;
        currentTouch.clickNotification = ClickNotification.Always;
        lastTouchPosition = screenPos;
        Notify(go, "OnPress", true);
        selectedObject = go;
    }

    static void EndTouch(GameObject go)
    {
        Notify(go, "OnPress", false);
        bool click = currentTouch.clickNotification == ClickNotification.Always ||
            (currentTouch.clickNotification == ClickNotification.BasedOnDelta && currentTouch.totalDelta.magnitude < touchClickThreshold);
        if (click && currentTouch.pressed == go) Notify(go, "OnClick", null);
        currentTouch.pressed = null;
    }

    /// <summary>Touches the object as a finger would: press, release and click. False if it is not active.</summary>
    public static bool Tap(GameObject go)
    {
        if (go == null || !go.activeInHierarchy) return false;
        UIButton button = go.GetComponent<UIButton>();
        if (button != null && !button.isEnabled) return true;      // a disabled button's collider takes no touch
        BeginTouch(go, lastTouchPosition);
        EndTouch(go);
        return true;
    }

    /// <summary>Presses the object, drags it by delta (in pixels) and releases it.</summary>
    public static bool Drag(GameObject go, Vector2 delta)
    {
        if (go == null || !go.activeInHierarchy) return false;
        BeginTouch(go, lastTouchPosition);
        Notify(go, "OnDragStart", null);
        currentTouch.delta = delta;
        currentTouch.totalDelta += delta;
        currentTouch.pos += delta;
        lastTouchPosition = currentTouch.pos;
        Notify(go, "OnDrag", delta);
        Notify(go, "OnDragEnd", null);
        EndTouch(go);
        return true;
    }

    /// <summary>Taps the input and types the text into it; with submit, presses the return key after.</summary>
    public static bool Type(GameObject go, string text, bool submit)
    {
        if (!Tap(go)) return false;
        UIInput input = go.GetComponent<UIInput>();
        if (input == null || !input.isSelected) return false;
        input.Insert(text);
        if (submit) input.Submit();
        return true;
    }

    void Awake() { if (current == null) current = this; }
    void OnDestroy() { if (current == this) current = null; }
}
