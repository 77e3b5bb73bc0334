/*
 * 图片字: Text的每个字符是图包里的一张图片(名字见NGUIUtil.Number2ImageName), 从左到右排开.
 */
using System.Collections.Generic;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using UnityEngine;

namespace Assets.Script.UIView.Control
{
    public class UIImageLabel : MonoBehaviour
    {
        public UI图包类型 图包 = UI图包类型.公用数字图包1;
        /// <summary>
        /// Passed with each character of the text to Number2ImageName to build that character's
        /// sprite name.
        /// </summary>
        public string 格式 = "u_10_";
        public int 字间距 = 0;

        [SerializeField]
        private string mText = string.Empty;
        private readonly List<UISprite> mSprites = new List<UISprite>();

        /// <summary>
        /// Changing the format rebuilds all sprites at once.
        /// </summary>
        public string Format
        {
            get { return 格式; }
            set { 格式 = value; Rebuild(); }
        }

        public string Text
        {
            get { return mText; }
            // Null becomes empty, which leaves no sprites after the rebuild.
            set { mText = value ?? string.Empty; Rebuild(); }
        }

        private void Rebuild()
        {
            // Sprites from the previous text are detached and destroyed before new ones are made.
            // The mText field alone does not trigger this rebuild; only the property setters do.
            foreach (UISprite sp in mSprites)
            {
                if (null != sp)
                {
                    sp.transform.parent = null;
                    Destroy(sp.gameObject);
                }
            }
            mSprites.Clear();
            float x = 0f;
            for (int i = 0; i < mText.Length; i++)
            {
                UISprite sp = SharedUIViewData.AddUISprite(gameObject, 图包, NGUIUtil.Number2ImageName(mText[i], 格式));
                // A left pivot makes x the sprite's left edge, so each sprite starts where the
                // last one ended. Example: width 20, 字间距 2 gives positions 0, 22, 44.
                sp.pivot = UIWidget.Pivot.Left;
                sp.transform.localPosition = new Vector3(x, 0f, 0f);
                x += sp.width + 字间距;
                mSprites.Add(sp);
            }
        }
    }
}
