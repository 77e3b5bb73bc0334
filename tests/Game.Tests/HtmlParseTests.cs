/*
 * Records each event HtmlParse raises as a string ("<TAG=value" on a begin, ">TAG" on an end, the
 * plain text as is), then compares the sequence and the returned tree.
 */
using System.Collections.Generic;
using Assets.Script.Tools;
using Xunit;

namespace Game.Tests
{
    public class HtmlParseTests
    {
        static List<string> Parse(string text, out bool ok, out StrTreeNode root)
        {
            var seen = new List<string>();
            var parse = new HtmlParse();
            parse.OnReadTagBegin += (tag, value) => { seen.Add("<" + tag + "=" + value); return true; };
            parse.OnReadTagEnd += tag => seen.Add(">" + tag);
            parse.OnReadText += t => seen.Add(t);
            ok = parse.DoParseString(text, out root);
            return seen;
        }

        [Fact]
        public void RaisesTagsValuesAndTextsInOrder()
        {
            var seen = Parse("<font color=\"ff0000\">HP<!-- 注释 --><a href=\"ITEM=1\" color='00ff00'>剑</a></aend></font>"
                + "<imganim id = \"chatface/1\"/><br>x", out bool ok, out StrTreeNode root);
            Assert.True(ok);
            // Names come out upper-cased and joined as TAG_ATTRIBUTE, one begin per attribute,
            // with ends in reverse order. The comment raises nothing, the stray </aend> still
            // raises an end, and <br> closes only after the text that follows it.
            Assert.Equal(new[] { "<FONT_COLOR=ff0000", "HP", "<A_HREF=ITEM=1", "<A_COLOR=00ff00", "剑", ">A_COLOR", ">A_HREF",
                ">AEND", ">FONT_COLOR", "<IMGANIM_ID=chatface/1", ">IMGANIM_ID", "<BR=", "x", ">BR" }, seen);
            // Three levels down from the root is the text 剑 inside the link.
            Assert.Equal("剑", root.Children[0].Children[1].Children[0].Text);
        }

        [Theory]
        [InlineData("ab<font color=\"ff0000>cd")]
        [InlineData("<blink>cd</blink>")]
        public void MalformedTextFailsWithoutTree(string text)
        {
            Parse(text, out bool ok, out StrTreeNode root);
            Assert.False(ok);
            Assert.Null(root);
        }
    }
}
