/*
 * 表格: 把激活的子对象按顺序从上到下(列数大于1时先从左到右)排开, 每个子对象占它的控件范围加元素间距.
 * repositionNow 置位后在下一次LateUpdate排列.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScrollTable : MonoBehaviour
{
    public int 列数 = 1;
    public Vector2 元素间距 = Vector2.zero;
    public bool repositionNow = false;
    /// <summary>ScrollTableView 的行在视口宽度里的对齐</summary>
    public UIWidget.Pivot 容器锚点 = UIWidget.Pivot.Left;

    public List<Transform> Childrens
    {
        get
        {
            List<Transform> list = new List<Transform>();
            // Only active children are listed, so hidden children take no cell.
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform t = transform.GetChild(i);
                if (t.gameObject.activeSelf)
                {
                    list.Add(t);
                }
            }
            return list;
        }
    }

    /// <summary>销毁所有子对象</summary>
    public void Clear()
    {
        // Works backwards because each detached child leaves the child list. Unparenting removes
        // it at once, while Destroy takes effect later in the frame.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Transform t = transform.GetChild(i);
            t.parent = null;
            Destroy(t.gameObject);
        }
    }

    public Vector2 Reposition()
    {
        List<Transform> list = Childrens;
        int cols = Mathf.Max(1, 列数);
        float x = 0f, y = 0f, rowHeight = 0f, width = 0f;
        for (int i = 0; i < list.Count; i++)
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(list[i]);
            // A new row starts every cols items; with 列数 2, items 2 and 4 start the second and
            // third rows.
            if (i % cols == 0 && i > 0)
            {
                y -= rowHeight + 元素间距.y;
                x = 0f;
                rowHeight = 0f;
            }
            // Subtracting the bounds' min x and max y puts each child's top-left corner at (x, y),
            // whatever its pivot.
            list[i].localPosition = new Vector3(x - b.min.x, y - b.max.y, 0f);
            x += b.size.x + 元素间距.x;
            width = Mathf.Max(width, x);
            rowHeight = Mathf.Max(rowHeight, b.size.y);
        }
        // Height is the last row's height plus how far y went down: two rows 40 high with spacing
        // 10 give 40 + 50 = 90. Width includes the spacing after the widest row's last item.
        Vector2 size = new Vector2(width, rowHeight - y);
        ScrollViewport sv = GetComponentInParent<ScrollViewport>();
        if (null != sv)
        {
            // The nearest ScrollViewport above gets the size, and setting it also re-clamps that
            // viewport's offset.
            sv.ContentSize = size;
        }
        return size;
    }

    void LateUpdate()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }
}
