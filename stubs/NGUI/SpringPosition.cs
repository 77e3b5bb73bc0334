// Stand-in for the NGUI kit: SpringPosition springs its object toward a target position, then calls onFinished.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
    public delegate void OnFinished();

    public static SpringPosition current;

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public bool worldSpace = false;
    public bool ignoreTimeScale = false;
    /// <summary>
    /// This stub never reads this flag, whereas NGUI's SpringPosition refreshes the enclosing
    /// scroll view's bars while the object moves.
    /// </summary>
    public bool updateScrollView = false;
    public OnFinished onFinished;

    protected float mThreshold = 0f;

    void Start() { OnStart(); }

    protected virtual void OnStart() { }
    protected virtual void OnUpdate() { }

    void Update()
    {
        float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
        Transform t = transform;
        Vector3 pos = worldSpace ? t.position : t.localPosition;
        if (mThreshold == 0f) mThreshold = (target - pos).sqrMagnitude * 0.00001f;
        pos = NGUIMath.SpringLerp(pos, target, strength, delta);
        bool done = mThreshold >= (target - pos).sqrMagnitude;
        if (done) pos = target;
        if (worldSpace) t.position = pos; else t.localPosition = pos;
        OnUpdate();
        if (done)
        {
            enabled = false;
            current = this;
            try { if (onFinished != null) onFinished(); }
            finally { current = null; }
        }
    }
}
