/*
 * Taps the main screen's buttons and the panels inside screens and checks which screen opens and
 * which request is sent, using the button bindings that the screens are loaded with. Shown looks
 * for a named child under the root panel and treats it as open only while it is active in the
 * hierarchy. Requests are read back from the scene's sent-message queue by message id, and server
 * answers are fed in as raw message streams.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.Society;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The screens' buttons as the editor index binds them: the main screen opens each screen, its close button closes it.</summary>
    [Collection("Engine")]
    public class ScreensHandlersTests : IDisposable
    {
        readonly GameTestKit.InScene mScene = new GameTestKit.InScene();

        public ScreensHandlersTests() { LocalPlayer.Inst.BaseInfo = new BaseCharacterInfo { Name = "悟空", Lv = 1 }; }

        public void Dispose() { mScene.Dispose(); }

        /// <summary>
        /// Frames run the engine loop, so screens fade, load and answer between taps.
        /// </summary>
        static void Frames(int n) { GameTestKit.InScene.Frames(n); }

        static bool Shown(string screen)
        {
            var t = SingletonMBT<NGUI2DRootPanel>.Inst.transform.Find(screen);
            // A missing child and a hidden one both count as not shown, so a screen that is
            // destroyed on close and one that is only deactivated both pass.
            return null != t && t.gameObject.activeInHierarchy;
        }

        [Fact]
        public void EachButtonOfTheMainScreenOpensItsScreenWhoseCloseButtonClosesIt()
        {
            var main = SharedUIViewData.LoadUIViewRes<NoFightMainView>(界面类型.非战斗主界面);
            Frames(10);
            // Button name to screen name; the social and friend buttons both open the friend
            // screen.
            var opens = new Dictionary<string, string>
            {
                { "好友按钮", "好友界面" }, { "邮件按钮", "邮件界面" }, { "排行榜按钮", "排行榜界面" }, { "日常按钮", "日常界面" },
                { "商城按钮", "商城界面" }, { "首冲按钮", "首充界面" }, { "社交按钮", "好友界面" }, { "副本按钮", "多人副本界面" }, { "聊天区面板", "聊天界面" },
            };
            foreach (var o in opens)
            {
                // Tap returns whether the tap reached a handler, and the button name is passed as
                // the failure message.
                Assert.True(UICamera.Tap(main.transform.Find(o.Key).gameObject), o.Key);
                Frames(10);
                Assert.True(Shown(o.Value), o.Value);
                UICamera.Tap(GameObject.Find(o.Value + "/关闭按钮"));
                // Sixty frames let the screen fade out before Shown checks it.
                Frames(60);
                Assert.False(Shown(o.Value), o.Value);
            }
        }

        [Fact]
        public void TheRankingOpensOnItsFirstTabsPageAndTappingTheCheckedTabKeepsIt()
        {
            var view = SharedUIViewData.LoadUIViewRes<RankingView>(界面类型.排行榜界面);
            Frames(10);
            // Opening the ranking sends exactly one request, message 800, for the first tab's
            // page.
            Assert.Equal(800, Assert.Single(mScene.SentSoFar()).Key);     // the first tab's page

            UICamera.Tap(view.战力页签.gameObject);
            Assert.True(view.战力页签.value);
            // The second SentSoFar is empty, so tapping the tab that is already checked did not
            // ask for the page again.
            Assert.Empty(mScene.SentSoFar());
        }

        [Fact]
        public void AFriendRowsBlackListButtonAsksAndConfirmingMovesTheFriend()
        {
            // Friend list message 700 with one entry: friend type, id "a1", name "甲", level 20,
            // then the remaining flag and number fields.
            mScene.Feed((接收消息类型)700, s => { s.Write(1); s.Write((byte)好友类型.好友); s.Write("a1"); s.Write("甲"); s.Write(20); s.Write((byte)0); s.Write(100); s.Write((byte)1); s.Write((byte)0); });
            var view = SharedUIViewData.LoadUIViewRes<FriendView>(界面类型.好友界面);
            Frames(10);
            UICamera.Tap(view.列表.Rows.Single().GetComponent<FriendItemTemplate>().拉入黑名单按钮);
            Frames(5);
            // The newest popup is the last one under the root panel, which is the confirmation the
            // button opened.
            var ask = SingletonMBT<NGUI2DRootPanel>.Inst.GetComponentsInChildren<PopupDialogView>().Last();
            UICamera.Tap(ask.确认按钮.gameObject);
            var move = mScene.Sent(703);
            // The first int of message 703 picks the target list (0 here); the friend's id comes
            // next.
            Assert.Equal(0, move.Read(out int toBlack));     // to the black list
            Assert.Equal("a1", move.Read(out string id));
        }

        [Fact]
        public void TheChatPanelSendsItsLineOnItsChannelAndItsContentOpensTheChatScreen()
        {
            var parent = new GameObject("房间聊天");
            // The chat panel is built under a named parent on the root panel, the same way a room
            // screen hosts its own panel.
            parent.transform.SetParent(SingletonMBT<NGUI2DRootPanel>.Inst.transform, false);
            var panel = SharedUIViewData.AddChatPanel(parent);
            // The panel's channel, its size in pixels, and options: the channel filters to show
            // and a false flag.
            panel.SetParams(聊天频道.当前, new Vector2(300, 100), new object[] { new List<频道筛选> { 频道筛选.当前 }, false });
            Frames(2);
            UICamera.Type(panel.输入框.gameObject, "大家好", false);
            UICamera.Tap(panel.发送按钮大.gameObject);
            var sent = mScene.Sent(400);
            Assert.Equal((byte)聊天频道.当前, sent.Read(out byte channel));

            // Tapping the content's overlay opens the full chat screen, which the last check finds
            // by name.
            UICamera.Tap(panel.内容滚动覆盖.gameObject);
            Frames(10);
            Assert.True(Shown("聊天界面"));
        }
    }
}
