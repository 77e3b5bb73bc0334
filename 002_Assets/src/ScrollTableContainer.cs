/*
 * Content of a scroll camera laid out as a table: on Reposition (or when repositionNow is set) the
 * active children stand 列数 to a row, 格子尺寸 apart, from the top left. The bounds of the laid-out
 * cells go to ScrollCameraContainer's OnReposed and, with the cells, to this class's OnReposed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScrollTableContainer : ScrollCameraContainer
{
    public delegate void TableReposEventHandler(List<Transform> children, Bounds b);

    public new event TableReposEventHandler OnReposed;

    public int 列数 = 1;
    public Vector2 格子尺寸 = new Vector2(80f, 80f);
    public bool repositionNow = false;

    protected List<Transform> mChildren = new List<Transform>();

    public List<Transform> Children
    {
        get { return mChildren; }
    }

    void LateUpdate()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    public void Reposition()
    {
        mChildren.Clear();
        foreach (Transform t in transform)
        {
            if (t.gameObject.activeSelf)
            {
                mChildren.Add(t);
            }
        }
        int cols = Mathf.Max(1, 列数);
        for (int i = 0; i < mChildren.Count; ++i)
        {
            mChildren[i].localPosition = new Vector3((i % cols) * 格子尺寸.x, -(i / cols) * 格子尺寸.y, 0f);
        }
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform);
        OnReposition(b);
        if (OnReposed != null)
        {
            OnReposed(mChildren, b);
        }
    }
}
