/*
 * Spring-moves a GameObject toward a target position and, while it moves, keeps the scrollbars of
 * an enclosing ScrollCameraViewport in step. OnStart looks the viewport up once, and only when
 * updateScrollView is set. OnUpdate then refreshes that viewport's scrollbars on each step. Begin
 * reuses or adds the component, sets the new target and restarts it.
 */
using UnityEngine;

/// <summary>
/// Spring-like movement toward the target value.
/// </summary>

public class SpringCameraPosition : SpringPosition
{
    ScrollCameraViewport mSc;

    /// <summary>
    /// Find the scroll viewport in the parents if the scroll view should be updated.
    /// </summary>

    override protected void OnStart()
    {
        if (updateScrollView)
        {
            mSc = NGUITools.FindInParents<ScrollCameraViewport>(gameObject);
        }
    }

    /// <summary>
    /// Update the scrollbars of the scroll viewport.
    /// </summary>

    override protected void OnUpdate()
    {
        if (mSc != null)
        {
            mSc.UpdateScrollbars(true);
        }
    }

    /// <summary>
    /// Start the tweening operation.
    /// </summary>

    static public SpringCameraPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringCameraPosition sp = go.GetComponent<SpringCameraPosition>();

        if (sp == null) sp = go.AddComponent<SpringCameraPosition>();
        sp.target = pos;
        sp.strength = strength;
        // Clears any callback left from an earlier Begin so it does not fire at the end of this
        // move.
        sp.onFinished = null;

        // Only a stopped spring has its threshold reset and is re-enabled; a running one just
        // keeps moving toward the new target.
        if (!sp.enabled)
        {
            sp.mThreshold = 0f;
            sp.enabled = true;
        }
        return sp;
    }
}
