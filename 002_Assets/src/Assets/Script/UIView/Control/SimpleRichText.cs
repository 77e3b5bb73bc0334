/*
 * 简单富文本: 用HtmlParse读内容, 文字(按当前字体, 字号, 颜色)与图片逐个排进视图宽度里, 放不下就换行; 链接文字是
 * UIHyperLinkLabel, 点击时交给 OnLinkClicked. 单元挂在底板下, 原点在视图顶边的中点, mNowWritePos 是当前行的书写位置
 * (x从0到视图宽, y向下为负). 地址不为空时内容从该文件读. 视图尺寸.y大于0时是最大高度, 超出的内容不再显示(DoReplaceLimitText 可补上省略号).
 * 子类在 OnHandleTagBegin 里处理自己的标签, 交回基类的是通用排版标签.
 */
using System.Collections.Generic;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Loader;
using UnityEngine;

namespace Assets.Script.UIView.Control
{
    public class SimpleRichText : MonoBehaviour
    {
        /// <summary>
        /// o and n are the bounds before and after, and maxHeight is 视图尺寸.y cast to int, where 0
        /// means no limit.
        /// </summary>
        public delegate void HeightEventHandler(Bounds o, Bounds n, int maxHeight);
        public event HeightEventHandler OnChangeHeight;

        [Multiline]
        public string 内容 = string.Empty;
        /// <summary>不为空时, 内容为StreamingAssets下HTML目录里这个文件的文字</summary>
        public string 地址 = string.Empty;
        /// <summary>
        /// x is the line width the layout fills. When y is above 0, DoChangeLine stops placing
        /// content below that height.
        /// </summary>
        public Vector2 视图尺寸 = new Vector2(300f, 0f);
        public UIWidget.Pivot 内容锚定方向 = UIWidget.Pivot.Top;
        public UIWidget 底板;
        public 动态字体类型 字体 = 动态字体类型.SIMHEI;
        public int 字号 = 20;
        public Color 颜色 = Color.white;
        public float 行间距 = 4f;
        /// <summary>
        /// True by default, so the first Update parses the content. DoParse clears it.
        /// </summary>
        public bool 重新解析 = true;
        public string[] 文本片段;       // 界面上设好的固定文字片段, 子类按序号取用

        /// <summary>
        /// Gives an empty string when 文本片段 is null or i is past its end.
        /// </summary>
        public string this[int i]
        {
            get { return null != 文本片段 && i < 文本片段.Length ? 文本片段[i] : string.Empty; }
        }
        /// <summary>
        /// Setting this makes the next Update recompute Bounds without re-parsing.
        /// </summary>
        public bool 重新计算边界 = false;

        /// <summary>置位时下一段文字不显示(随后自动复位)</summary>
        protected bool NextTextIsNotShow;

        /// <summary>
        /// x runs from 0 at the view's left edge; y is 0 at the top and goes negative downwards.
        /// Units are positioned by converting from these to the view's centre.
        /// </summary>
        protected Vector2 mNowWritePos = Vector2.zero;
        /// <summary>
        /// Units on the current line. Whether this is empty decides whether a line break can help
        /// when something does not fit.
        /// </summary>
        protected List<UIWidget> mNowLineUnits = new List<UIWidget>();
        protected List<UIWidget> mUnits = new List<UIWidget>();
        /// <summary>
        /// ClearUnits pushes a base size and colour, and end tags never pop below it, so Peek on
        /// these two stacks is safe once ClearUnits has run. The other stacks may be empty, which
        /// means no override is active.
        /// </summary>
        protected Stack<int> mFontSizeTagStack = new Stack<int>();
        protected Stack<Color> mColorTagStack = new Stack<Color>();
        protected Stack<int> mTransSizeWStack = new Stack<int>();
        protected Stack<int> mTransPosXStack = new Stack<int>();
        protected Stack<string> mLinkStack = new Stack<string>();
        protected Stack<Color> mLinkColorStack = new Stack<Color>();

        /// <summary>
        /// The appended text segments, kept so RemoveTextAt can drop one and lay the rest out
        /// again.
        /// </summary>
        private readonly List<string> mTexts = new List<string>();
        /// <summary>
        /// Height of the tallest unit on the current line. It sets how far the next line moves
        /// down.
        /// </summary>
        private float mNowLineHeight;
        /// <summary>
        /// Set once the height limit is reached; from then on no more text or images are placed.
        /// </summary>
        private bool mLimited;
        private Bounds mBounds;

        public Bounds Bounds
        {
            get { return mBounds; }
        }

        /// <summary>排好的单元(文字与图片)</summary>
        public List<UIWidget> Units
        {
            get { return mUnits; }
        }

        /// <summary>
        /// Units hang under 底板 when one is set, otherwise under this object.
        /// </summary>
        private GameObject UnitParent
        {
            get { return null != 底板 ? 底板.gameObject : gameObject; }
        }

        #region 内容
        /// <summary>换掉全部内容并重新排版</summary>
        public void SetText(string text)
        {
            mTexts.Clear();
            if (!string.IsNullOrEmpty(text))
            {
                mTexts.Add(text);
            }
            // If 地址 is set, DoParse reloads the file and replaces this text with the file's
            // contents.
            内容 = text ?? string.Empty;
            DoParse();
        }

        /// <summary>清空内容与排好的单元</summary>
        public void Clear()
        {
            // 地址 is cleared too, so DoParse does not load the file content back in.
            内容 = string.Empty;
            地址 = string.Empty;
            DoParse();
        }

        /// <summary>在后面接一段内容, 接着排版</summary>
        public void AddText(string text)
        {
            // On the first append, the existing content is recorded as segment 0 so that
            // RemoveTextAt indices match the order of the pieces.
            if (mTexts.Count == 0 && !string.IsNullOrEmpty(内容))
            {
                mTexts.Add(内容);
            }
            mTexts.Add(text);
            内容 += text;
            // Continues from the current write position, style stacks and line, without clearing
            // the units already laid out.
            ParseText(text);
            OnParseFinished();
        }

        /// <summary>去掉第index段内容并重新排版</summary>
        public void RemoveTextAt(int index)
        {
            if (index < 0 || index >= mTexts.Count)
            {
                return;
            }
            mTexts.RemoveAt(index);
            // DoParse replaces mTexts with the joined content as one entry, so the segment list is
            // saved and restored around it. Example: segments "a","b","c" and index 1 give content
            // "ac" and segments "a","c".
            内容 = string.Concat(mTexts.ToArray());
            List<string> texts = new List<string>(mTexts);
            DoParse();
            mTexts.Clear();
            mTexts.AddRange(texts);
        }

        private void ClearUnits()
        {
            // Each unit is detached before Destroy because Unity destroys objects only at the end
            // of the frame; this removes them from the parent at once.
            foreach (UIWidget w in mUnits)
            {
                if (null != w)
                {
                    w.transform.parent = null;
                    Destroy(w.gameObject);
                }
            }
            mUnits.Clear();
            mNowLineUnits.Clear();
            mNowWritePos = Vector2.zero;
            mNowLineHeight = 0f;
            mLimited = false;
            NextTextIsNotShow = false;
            mFontSizeTagStack.Clear();
            // Base entries for the default size and colour, which later tag handling relies on
            // being present.
            mFontSizeTagStack.Push(字号);
            mColorTagStack.Clear();
            mColorTagStack.Push(颜色);
            mTransSizeWStack.Clear();
            mTransPosXStack.Clear();
            mLinkStack.Clear();
            mLinkColorStack.Clear();
        }

        private void DoParse()
        {
            // Cleared first so that Update does not parse again on the next frame.
            重新解析 = false;
            ClearUnits();
            mTexts.Clear();
            if (!string.IsNullOrEmpty(地址))
            {
                WWW file = StreamAssetHelper.LoadAsset(StreamAssetRoot.HTML_ROOT, 地址);
                // If loading fails, the error is logged and the previous 内容 is laid out instead.
                if (string.IsNullOrEmpty(file.error))
                {
                    内容 = file.text;
                }
                else
                {
                    Debug.LogError(file.error);
                }
            }
            if (!string.IsNullOrEmpty(内容))
            {
                mTexts.Add(内容);
                ParseText(内容);
            }
            OnParseFinished();
        }

        private void ParseText(string text)
        {
            // The stacks are empty only if ClearUnits has never run, for example when AddText is
            // the first call. Resetting here gives Peek its base entries.
            if (mFontSizeTagStack.Count == 0)
            {
                ClearUnits();
            }
            HtmlParse parse = new HtmlParse();
            // The parser drives the layout through these callbacks, in document order.
            parse.OnReadTagBegin += OnHandleTagBegin;
            parse.OnReadTagEnd += OnHandleTagEnd;
            parse.OnReadText += OnCreateText;
            StrTreeNode root;
            parse.DoParseString(text, out root);
        }

        private void OnParseFinished()
        {
            CalcBounds();
            OnParseOvered();
        }

        /// <summary>一次排版完成时</summary>
        protected virtual void OnParseOvered()
        {
        }

        private void CalcBounds()
        {
            重新计算边界 = false;
            Bounds old = mBounds;
            // Bottom edge of the current line, a negative y or 0.
            float bottom = mNowWritePos.y - mNowLineHeight;
            float w = 0f;
            foreach (UIWidget u in mUnits)
            {
                if (null != u)
                {
                    // Unit x is relative to the view's centre. Adding half the view width and half
                    // the unit's width gives its right edge from the left. Example: view 300, unit
                    // at -100, width 40 gives -100+150+20 = 70.
                    w = Mathf.Max(w, u.transform.localPosition.x + 视图尺寸.x * 0.5f + u.width * 0.5f);
                }
            }
            // The box runs from the top edge (y 0) down to bottom. Example: bottom -48 gives
            // centre y -24 and height 48. The width is the rightmost unit edge, capped at the view
            // width.
            mBounds = new Bounds(new Vector3(0f, bottom * 0.5f, 0f), new Vector3(Mathf.Min(w, 视图尺寸.x), -bottom, 0f));
            // The event fires only when the size changes, not the centre alone.
            if (old.size != mBounds.size && null != OnChangeHeight)
            {
                OnChangeHeight(old, mBounds, (int)视图尺寸.y);
            }
        }
        #endregion

        #region 标签
        /// <summary>
        /// Returns true for tags handled here. False tells an override that the tag is one it must
        /// handle itself.
        /// </summary>
        protected virtual bool OnHandleTagBegin(HtmlTagType tag, string value)
        {
            switch (tag)
            {
                case HtmlTagType.BR:
                    DoChangeLine();
                    return true;
                case HtmlTagType.SPACE:
                case HtmlTagType.SPACE_HOR:
                    // A missing or non-numeric value advances by one font size.
                    mNowWritePos.x += ParseInt(value, mFontSizeTagStack.Peek());
                    return true;
                case HtmlTagType.SPACE_VER:
                    // Moves the write position down without breaking the line, so x is kept.
                    mNowWritePos.y -= ParseInt(value, 0);
                    return true;
                case HtmlTagType.SPACE_SEGMENT:
                    DoChangeLine();
                    // Breaks the line, then adds an extra gap of one font size unless a number is
                    // given.
                    mNowWritePos.y -= ParseInt(value, mFontSizeTagStack.Peek());
                    return true;
                case HtmlTagType.FONT_COLOR:
                    // An unreadable colour pushes the current colour again, so the matching end
                    // tag still pops one entry.
                    mColorTagStack.Push(ParseColor(value, mColorTagStack.Peek()));
                    return true;
                case HtmlTagType.FONT_SIZE:
                    mFontSizeTagStack.Push(ParseInt(value, mFontSizeTagStack.Peek()));
                    return true;
                case HtmlTagType.TRANS_SIZE_W:
                    mTransSizeWStack.Push(ParseInt(value, 0));
                    return true;
                case HtmlTagType.TRANS_POS_X:
                    mTransPosXStack.Push(ParseInt(value, 0));
                    return true;
                case HtmlTagType.A_HREF:
                    mLinkStack.Push(value);
                    return true;
                case HtmlTagType.A_COLOR:
                    mLinkColorStack.Push(ParseColor(value, mColorTagStack.Peek()));
                    return true;
                // An AEND tag can arrive as a begin tag too, and it closes the link the same way.
                case HtmlTagType.AEND:
                    if (mLinkStack.Count > 0) mLinkStack.Pop();
                    if (mLinkColorStack.Count > 0) mLinkColorStack.Pop();
                    return true;
                case HtmlTagType.IMAGE_ID:
                    OnCreateImage(value, false);
                    return true;
                case HtmlTagType.IMGANIM_ID:
                    OnCreateImage(value, true);
                    return true;
            }
            return false;
        }

        protected virtual void OnHandleTagEnd(HtmlTagType tag)
        {
            switch (tag)
            {
                case HtmlTagType.FONT_COLOR:
                    // The count check keeps the base entry that ClearUnits pushed.
                    if (mColorTagStack.Count > 1) mColorTagStack.Pop();
                    break;
                case HtmlTagType.FONT_SIZE:
                    if (mFontSizeTagStack.Count > 1) mFontSizeTagStack.Pop();
                    break;
                case HtmlTagType.TRANS_SIZE_W:
                    if (mTransSizeWStack.Count > 0) mTransSizeWStack.Pop();
                    break;
                case HtmlTagType.TRANS_POS_X:
                    if (mTransPosXStack.Count > 0) mTransPosXStack.Pop();
                    break;
                case HtmlTagType.AEND:
                    if (mLinkStack.Count > 0) mLinkStack.Pop();
                    if (mLinkColorStack.Count > 0) mLinkColorStack.Pop();
                    break;
            }
        }

        private static int ParseInt(string s, int def)
        {
            int v;
            return int.TryParse(s, out v) ? v : def;
        }

        /// <summary>
        /// A leading '#' is dropped and the first six hex digits are read as RRGGBB with alpha 1;
        /// any extra characters are ignored. Example: "#ff8000" gives (1, 128/255, 0).
        /// </summary>
        private static Color ParseColor(string s, Color def)
        {
            if (string.IsNullOrEmpty(s))
            {
                return def;
            }
            s = s.TrimStart('#');
            int v;
            if (s.Length < 6 || !int.TryParse(s.Substring(0, 6), System.Globalization.NumberStyles.HexNumber, null, out v))
            {
                return def;
            }
            return new Color(((v >> 16) & 0xff) / 255f, ((v >> 8) & 0xff) / 255f, (v & 0xff) / 255f, 1f);
        }
        #endregion

        #region 排版
        /// <summary>
        /// Used once: the next OnCreateText formats with these values and then clears them.
        /// </summary>
        object[] mTextParams;
        /// <summary>下一段文字的参数: 文字里的{0}{1}..由它们填上</summary>
        protected void SetParam(params object[] ps)
        {
            mTextParams = ps;
        }

        /// <summary>文字: 放不下的部分换行接着排</summary>
        protected void OnCreateText(string text)
        {
            // The flag hides exactly one text piece and then resets itself.
            if (NextTextIsNotShow)
            {
                NextTextIsNotShow = false;
                return;
            }
            if (null != mTextParams)
            {
                text = string.Format(text, mTextParams);
                mTextParams = null;
            }
            // Each pass places as much of the text as fits on the current line and moves the rest
            // to the next line.
            while (!string.IsNullOrEmpty(text) && !mLimited)
            {
                OnUnitAddBefore();
                int size = mFontSizeTagStack.Peek();
                float space = CalcNowLineCanUsedSpace();
                int n = text.Length;
                // Shortens the prefix one character at a time until it fits. Example: space 50,
                // size 20, "ab中文" measures 10+10+20+20 = 60, so n drops to 3 (40). Under a
                // TRANS_SIZE_W tag every prefix measures the same fixed width.
                while (n > 0 && CalcUnitSize(CalcTextPrintSize(text.Substring(0, n), null, size, FontStyle.Normal, true, 1000000, 1000000)).x > space)
                {
                    n--;
                }
                if (n == 0)
                {
                    if (mNowLineUnits.Count == 0)
                    {
                        // 空行至少放一个字(定位标签可把书写位置放在视图宽之外)
                        n = 1;
                    }
                    else
                    {
                        // The line already holds units, so breaking gives the full view width for
                        // the retry.
                        DoChangeLine();
                        continue;
                    }
                }
                // The text inside the innermost open link becomes a link label.
                DoAddText(text.Substring(0, n), mLinkStack.Count > 0 ? mLinkStack.Peek() : string.Empty, string.Empty, string.Empty, false);
                text = text.Substring(n);
                if (text.Length > 0)
                {
                    DoChangeLine();
                }
            }
        }

        /// <summary>在书写位置加一段文字(有链接时是链接文字)</summary>
        protected UILabel DoAddText(string text, string href, string hrefColor, string hrefEnable, bool changeLine, bool force = false)
        {
            if (mLimited && !force)
            {
                return null;
            }
            OnUnitAddBefore();
            UILabel lbl;
            if (!string.IsNullOrEmpty(href))
            {
                UIHyperLinkLabel link = NGUITools.AddWidget<UIHyperLinkLabel>(UnitParent);
                link.链接数据 = href;
                // Any value other than "false", including an empty string, leaves the link
                // clickable.
                link.可点击 = hrefEnable != "false";
                link.OnClicked += OnLinkClicked;
                // The colour comes from an open A_COLOR tag. Otherwise it is hrefColor, or the
                // current text colour if hrefColor is not readable.
                link.color = mLinkColorStack.Count > 0 ? mLinkColorStack.Peek() : ParseColor(hrefColor, mColorTagStack.Peek());
                lbl = link;
            }
            else
            {
                lbl = NGUITools.AddWidget<UILabel>(UnitParent);
                lbl.color = mColorTagStack.Peek();
            }
            lbl.name = text;
            UIResourceManager mgr = SingletonMBT<UIResourceManager>.Inst;
            if (null != mgr)
            {
                // The font is set only when a UIResourceManager instance exists.
                lbl.ambigiousFont = mgr.GetFont(字体);
            }
            lbl.fontSize = mFontSizeTagStack.Peek();
            lbl.text = text;
            // The size comes from CalcTextPrintSize's character count estimate, not from font
            // metrics. The minimum is 2 by 2.
            Vector2 size = CalcUnitSize(CalcTextPrintSize(text, null, lbl.fontSize, FontStyle.Normal, true, 1000000, 1000000));
            lbl.width = Mathf.Max(2, (int)size.x);
            lbl.height = Mathf.Max(2, (int)size.y);
            // Converts from left-based x to a centre-based position, with the unit's top at the
            // write y. Example: view 300, x 0, width 40 gives -130.
            lbl.transform.localPosition = new Vector3(mNowWritePos.x - (视图尺寸.x - lbl.width) * 0.5f, mNowWritePos.y - lbl.height * 0.5f);
            OnUnitAdded(lbl);
            if (changeLine)
            {
                DoChangeLine();
            }
            return lbl;
        }

        /// <summary>图片: 值为 图包/图片名, 动画为 图包/图片名前缀/首帧/帧率</summary>
        private void OnCreateImage(string value, bool anim)
        {
            if (mLimited || string.IsNullOrEmpty(value))
            {
                return;
            }
            string[] v = value.Split('/');
            if (v.Length < 2)
            {
                return;
            }
            UI图包类型 at = UI图包类型.未设置;
            // An atlas name that is not a UI图包类型 member falls back to 未设置.
            if (System.Enum.IsDefined(typeof(UI图包类型), v[0]))
            {
                at = (UI图包类型)System.Enum.Parse(typeof(UI图包类型), v[0]);
            }
            // For an animation, the sprite name is the prefix joined with the first frame; later
            // parts of the value are not read here.
            string spriteName = anim && v.Length >= 3 ? v[1] + v[2] : v[1];
            OnUnitAddBefore();
            int size = mFontSizeTagStack.Peek();
            // Breaks before the image only if a square of the font size would not fit and the line
            // already has units; an empty line takes it anyway.
            if (CalcUnitSize(new Vector2(size, size)).x > CalcNowLineCanUsedSpace() && mNowLineUnits.Count > 0)
            {
                DoChangeLine();
            }
            // The sprite is requested at font size by font size, and a TRANS_SIZE_W tag can then
            // widen or narrow it.
            UISprite sp = SharedUIViewData.AddUISprite(UnitParent, at, spriteName, null, UIBasicSprite.Type.Simple, size, size);
            Vector2 us = CalcUnitSize(new Vector2(sp.width, sp.height));
            sp.width = (int)us.x;
            sp.height = (int)us.y;
            sp.transform.localPosition = new Vector3(mNowWritePos.x - (视图尺寸.x - sp.width) * 0.5f, mNowWritePos.y - sp.height * 0.5f);
            OnUnitAdded(sp);
        }

        /// <summary>文字按字号量出的打印尺寸: 全角字占一个字号宽, 半角字半个</summary>
        protected Vector2 CalcTextPrintSize(string text, Font font, int fontSize, FontStyle style, bool encoding, int maxWidth, int maxHeight)
        {
            float w = 0f;
            foreach (char c in text)
            {
                // Characters below 0x80 count half a font size and all others a full one. Example:
                // "ab中" at size 20 gives 10+10+20 = 40 wide and 20 high.
                w += c < 0x80 ? fontSize * 0.5f : fontSize;
            }
            return new Vector2(Mathf.Min(w, maxWidth), Mathf.Min(fontSize, maxHeight));
        }

        /// <summary>单元加入前: 有定位标签时书写位置移到那里</summary>
        protected void OnUnitAddBefore()
        {
            // Only moves the position right to the tagged x, never back left.
            if (mTransPosXStack.Count > 0 && mNowWritePos.x < mTransPosXStack.Peek())
            {
                mNowWritePos.x = mTransPosXStack.Peek();
            }
        }

        /// <summary>单元占的尺寸: 有定宽标签时宽为该值</summary>
        protected Vector2 CalcUnitSize(Vector2 size)
        {
            if (mTransSizeWStack.Count > 0)
            {
                size.x = mTransSizeWStack.Peek();
            }
            return size;
        }

        /// <summary>
        /// Negative once a positioning tag or a forced character has pushed x past the view width.
        /// </summary>
        protected float CalcNowLineCanUsedSpace()
        {
            return 视图尺寸.x - mNowWritePos.x;
        }

        /// <summary>
        /// Advances x by the unit's width and raises the line height to the tallest unit.
        /// </summary>
        protected void OnUnitAdded(UIWidget unit)
        {
            mUnits.Add(unit);
            mNowLineUnits.Add(unit);
            mNowWritePos.x += unit.width;
            mNowLineHeight = Mathf.Max(mNowLineHeight, unit.height);
        }

        /// <summary>换行; 超过最大高度时不再排后面的内容</summary>
        protected void DoChangeLine()
        {
            if (mLimited)
            {
                return;
            }
            // An empty line still moves down by one font size.
            float lineHeight = mNowLineUnits.Count > 0 ? mNowLineHeight : mFontSizeTagStack.Peek();
            if (视图尺寸.y > 0f && -(mNowWritePos.y - lineHeight - 行间距 - mFontSizeTagStack.Peek()) > 视图尺寸.y)
            {
                // Called while mLimited is still false, so an override can still add units without
                // force.
                DoReplaceLimitText();
                mLimited = true;
                return;
            }
            mNowWritePos.x = 0f;
            mNowWritePos.y -= lineHeight + 行间距;
            mNowLineHeight = 0f;
            mNowLineUnits.Clear();
            DoChangeLineAfter();
        }

        /// <summary>内容超过最大高度时, 替换最后一行放不下的部分</summary>
        protected virtual void DoReplaceLimitText()
        {
        }

        /// <summary>换行之后</summary>
        protected virtual void DoChangeLineAfter()
        {
        }

        protected virtual void OnLinkClicked(UIHyperLinkLabel sender, object data)
        {
        }
        #endregion

        /// <summary>
        /// Re-parsing runs first and recomputes the bounds itself, and the bounds flag is then
        /// handled on its own.
        /// </summary>
        protected virtual void Update()
        {
            if (重新解析)
            {
                DoParse();
            }
            if (重新计算边界)
            {
                CalcBounds();
            }
        }
    }
}
