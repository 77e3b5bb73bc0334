/*
 * Fills one notice entry with a title and rich text, then moves its divider below the rendered
 * text.
 */
using UnityEngine;
using Assets.Script.UIView.Control;

namespace Assets.Script.UIView.Login
{
    public class NoticeContextItem : MonoBehaviour
    {
        public UILabel 标题;
        public Assets.Script.UIView.Control.SimpleRichText 内容;

        public Transform 分割线;

        public void SetData(string title, string text, float space, ScrollViewport sv)
        {
            标题.text = title;

            内容.SetText(text + "<br>");

            float height = 内容.Bounds.size.y;

            Vector3 pos = 分割线.localPosition;
            // The divider's local y becomes minus the sum of text height and space; e.g. height
            // 120 and space 10 give -130.
            pos.y = -(height + space);
            分割线.localPosition = pos;
        }
    }
}
