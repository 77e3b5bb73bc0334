// Stand-in for the NGUI kit: UIRect, the common base of widgets and panels.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    Transform mTrans;
    GameObject mGo;

    public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
    public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

    public abstract float alpha { get; set; }

    /// <summary>The nearest widget or panel above this one.</summary>
    public UIRect parent { get { Transform p = cachedTransform.parent; return p != null ? p.GetComponentInParent<UIRect>() : null; } }
}
