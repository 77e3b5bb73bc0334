/*
 * Opens the game's screens as the game does and feeds them server messages through a test
 * listener, then checks that their red-dot badges follow the data. Each test loads a view, runs
 * frames so it comes up, and then feeds messages. Dispose tears the scene down again.
 */
using System;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Activity;
using Assets.Script.UIView.Main;
using Assets.Script.Tools;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ShopEconomyTests : IDisposable
    {
        // the screens as the game opens them (GameTestKit.InScene), the game's network on a test listener
        readonly GameTestKit.InScene mScene = new GameTestKit.InScene();

        /// <summary>
        /// xUnit builds a new instance for each test, so the player's level is reset to 1 before
        /// every test.
        /// </summary>
        public ShopEconomyTests() { LocalPlayer.Inst.BaseInfo.SetLv(1); }

        public void Dispose() { mScene.Dispose(); }

        /// <summary>
        /// Advances the engine by n frames.
        /// </summary>
        static void Frames(int n) { GameTestKit.InScene.Frames(n); }

        [Fact]
        public void TheDayToDayTabsBadgesShowEachItsOwnGifts()
        {
            var view = SharedUIViewData.LoadUIViewRes<Day2DayView>(界面类型.日常界面);
            // Ten frames let the view come up before the messages arrive.
            Frames(10);
            mScene.Feed(接收消息类型.连续登陆信息, s => { s.Write(1); s.Write(1); s.Write(1); });         // day 1, its gift due
            mScene.Feed(接收消息类型.更新活跃度, s => { s.Write(25); s.Write((byte)0); s.Write((byte)1); s.Write(20); });   // the 20 gift taken
            // With 25 points and the 20 gift taken, no activity gift is due, so only the login
            // badge shows.
            Assert.False(view.活跃度角标.activeSelf);
            Assert.True(view.累计登陆角标.activeSelf);

            mScene.Feed(接收消息类型.连续登陆信息, s => { s.Write(1); s.Write(0); });                    // the login gift taken
            mScene.Feed(接收消息类型.更新活跃度, s => { s.Write(45); s.Write((byte)0); s.Write((byte)1); s.Write(20); });   // the 40 gift due
            Assert.True(view.活跃度角标.activeSelf);
            Assert.False(view.累计登陆角标.activeSelf);

            mScene.Feed(接收消息类型.连续登陆信息, s => { s.Write(2); s.Write(1); s.Write(1); });         // day 2, day 1's gift still due
            Assert.True(view.累计登陆角标.activeSelf);
        }

        [Fact]
        public void TheMainScreensOfflineMarkGoesWhenTheExperienceIsTakenAsTheNewTimeComes()
        {
            var main = SharedUIViewData.LoadUIViewRes<NoFightMainView>(界面类型.非战斗主界面);
            Frames(10);
            mScene.Feed(接收消息类型.离线经验信息, s => { s.Write(24 * 3600); s.Write(24 * 3600); });     // the most offline time
            // The training button's dot shows while offline experience waits to be taken, and it
            // clears when the next answer reports none.
            Assert.True(main.修炼按钮红点.activeSelf);

            mScene.Feed(接收消息类型.离线经验信息, s => { s.Write(0); s.Write(0); });                     // taken
            Assert.False(main.修炼按钮红点.activeSelf);
        }
    }
}
