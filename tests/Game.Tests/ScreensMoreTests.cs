using System;
using System.IO;
using System.Linq;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Main;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ScreensMoreTests : IDisposable
    {
        // more screens as the game opens them, the game's network on a test listener
        readonly GameTestKit.InScene mScene = new GameTestKit.InScene();

        public void Dispose() { mScene.Dispose(); }

        static void Frames(int n) { GameTestKit.InScene.Frames(n); }

        [Fact]
        public void TheArenasStartCountdownShowsTheSecondsLeftAndHidesAtZero()
        {
            var main = SharedUIViewData.LoadUIViewRes<FightingMainView>(界面类型.战斗主界面);
            Frames(10);
            mScene.Feed(接收消息类型.场景加载完毕, s => s.Write(3000));     // the scene is ready: 3 seconds to the start
            Assert.True(main.竞技场开始.gameObject.activeSelf);
            Assert.Equal("3", main.竞技场开始.倒计时.Text);
            Frames(60);
            Assert.Equal("1", main.竞技场开始.倒计时.Text);
            Frames(40);
            Assert.False(main.竞技场开始.gameObject.activeSelf);
        }
    }
}
