/*
 * 富文本里的超链接文字: 点击时把链接数据交给 OnClicked 的接收者.
 */
using UnityEngine;

namespace Assets.Script.UIView.Control
{
    public class UIHyperLinkLabel : UILabel
    {
        public delegate void ClickEventHandler(UIHyperLinkLabel sender, object data);
        public event ClickEventHandler OnClicked;

        public object 链接数据;
        public bool 可点击 = true;

        /// <summary>
        /// NGUI's event system calls this by message. Nothing happens when 可点击 is false or no one
        /// is subscribed.
        /// </summary>
        void OnClick()
        {
            if (可点击 && null != OnClicked)
            {
                OnClicked(this, 链接数据);
            }
        }
    }
}
