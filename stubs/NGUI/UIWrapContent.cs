// Stand-in for the NGUI kit: UIWrapContent lays its children out in a row or column, itemSize apart.
using System.Collections.Generic;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
    public int itemSize = 100;
    public bool cullContent = true;

    protected List<Transform> mChildren = new List<Transform>();

    /// <summary>The children in the order they are laid out.</summary>
    public List<Transform> Childrens { get { return mChildren; } }

    /// <summary>Orders the children by their position along the scroll view's movement and lays them out.</summary>
    public void SortBasedOnScrollMovement()
    {
        bool horizontal = IsHorizontal();
        Collect();
        if (horizontal) mChildren.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else mChildren.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        Layout(horizontal);
    }

    public void SortAlphabetically()
    {
        Collect();
        mChildren.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        Layout(IsHorizontal());
    }

    bool IsHorizontal()
    {
        UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
        return sv == null || sv.movement != UIScrollView.Movement.Vertical;
    }

    void Collect()
    {
        mChildren.Clear();
        foreach (Transform t in transform) mChildren.Add(t);
    }

    void Layout(bool horizontal)
    {
        for (int i = 0; i < mChildren.Count; ++i)
            mChildren[i].localPosition = horizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
    }
}
