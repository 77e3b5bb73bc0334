/*
 * Reads the game's rich text (task, chat, VIP, equipment and skill texts) with the Winista lexer.
 * DoParseString raises OnReadTagBegin for each tag type of a start tag (see HtmlTagType), OnReadText
 * for each text, and OnReadTagEnd for the same types in reverse when the tag's end tag comes; an end
 * tag that closes no open tag (</aend>) is raised under its own name, tags still open at the end of
 * the text are closed there, and remarks are skipped. The tree of what was read comes back in root.
 * A text the lexer can't read, or a tag or attribute name that the game doesn't know, is logged and
 * ends the parse with false and no tree.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Winista.Text.HtmlParser;
using Winista.Text.HtmlParser.Lex;
using Winista.Text.HtmlParser.Util;
using Winista.Text.HtmlParser.Visitors;

namespace Assets.Script.Tools
{
    public delegate bool HtmlTagBeginEventHandler(HtmlTagType tag, string value);
    public delegate void HtmlTagEndEventHandler(HtmlTagType tag);
    public delegate void HtmlTextEventHandler(string text);

    public class HtmlParse : NodeVisitor
    {
        public event HtmlTagBeginEventHandler OnReadTagBegin;
        public event HtmlTagEndEventHandler OnReadTagEnd;
        public event HtmlTextEventHandler OnReadText;

        private StrTreeNode mRoot;
        private List<StrTreeNode> mOpened = new List<StrTreeNode>();   //未结束的标签, 最内层在末尾

        public bool DoParseString(string str, out StrTreeNode root)
        {
            mRoot = new StrTreeNode(null, null);
            mOpened.Clear();
            try
            {
                Lexer lexer = new Lexer(str);
                for (INode node = lexer.NextNode(); node != null; node = lexer.NextNode())
                    node.Accept(this);
                while (mOpened.Count > 0)
                    CloseTag(mOpened.Count - 1);
                root = mRoot;
                return true;
            }
            catch (ParserException e)
            {
                Debug.LogError("HtmlParse: " + e.Message + ": " + str);
                root = null;
                return false;
            }
        }

        public override void VisitTag(ITag tag)
        {
            StrTreeNode node = new StrTreeNode(tag.TagName, mOpened.Count > 0 ? mOpened[mOpened.Count - 1] : mRoot);
            if (tag.Attributes.Count == 0)
            {
                node.Tags.Add(ToTagType(tag.TagName));
                node.Values.Add(string.Empty);
            }
            foreach (TagAttribute attr in tag.Attributes)
            {
                string attrName = attr.Name.ToUpperInvariant();
                if (!Enum.IsDefined(typeof(HtmlTagAttrType), attrName))
                    throw new ParserException("unknown attribute " + attrName + " of " + tag.TagName);
                node.Tags.Add(ToTagType(tag.TagName + "_" + attrName));
                node.Values.Add(attr.Value ?? string.Empty);
            }
            mOpened.Add(node);
            for (int i = 0; i < node.Tags.Count; i++)
            {
                if (OnReadTagBegin != null)
                    OnReadTagBegin(node.Tags[i], node.Values[i]);
            }
            if (tag.IsEmptyXmlTag())
                CloseTag(mOpened.Count - 1);
        }

        public override void VisitEndTag(ITag tag)
        {
            int index = mOpened.FindLastIndex(n => n.Name == tag.TagName);
            if (index >= 0)
                CloseTag(index);
            else if (OnReadTagEnd != null)
                OnReadTagEnd(ToTagType(tag.TagName));
        }

        public override void VisitStringNode(IText text)
        {
            StrTreeNode node = new StrTreeNode(null, mOpened.Count > 0 ? mOpened[mOpened.Count - 1] : mRoot);
            node.Text = text.GetText();
            if (OnReadText != null)
                OnReadText(node.Text);
        }

        private void CloseTag(int index)
        {
            StrTreeNode node = mOpened[index];
            mOpened.RemoveAt(index);
            for (int i = node.Tags.Count - 1; i >= 0; i--)
            {
                if (OnReadTagEnd != null)
                    OnReadTagEnd(node.Tags[i]);
            }
        }

        private static HtmlTagType ToTagType(string name)
        {
            if (!Enum.IsDefined(typeof(HtmlTagType), name))
                throw new ParserException("unknown tag " + name);
            return (HtmlTagType)Enum.Parse(typeof(HtmlTagType), name);
        }
    }
}
