// Stand-in for the NGUI kit: UIDragObject moves its target with drags.
using UnityEngine;

public class UIDragObject : MonoBehaviour
{
    public enum DragEffect { None, Momentum, MomentumAndSpring }

    public Transform target;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;

    void OnDrag(Vector2 delta)
    {
        if (enabled && target != null) target.localPosition += (Vector3)delta;
    }
}
