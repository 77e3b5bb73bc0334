using System;
using System.IO;
using System.Linq;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Popup;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ScreensMainTests : IDisposable
    {
        // the main screens as the game opens them, the game's network on a test listener
        readonly GameTestKit.InScene mScene = new GameTestKit.InScene();

        public ScreensMainTests() { LocalPlayer.Inst.BaseInfo.SetLv(1); }     // the level that the main screen's experience bar reads

        public void Dispose() { mScene.Dispose(); }

        static void Frames(int n) { GameTestKit.InScene.Frames(n); }

        [Fact]
        public void TheChangeLinePopupListsTheLinesOfTheAnswerAndChoosingOneSendsIt()
        {
            var main = SharedUIViewData.LoadUIViewRes<NoFightMainView>(界面类型.非战斗主界面);
            Frames(10);
            UICamera.Tap(main.换线按钮.gameObject);
            Frames(10);
            mScene.Sent(out int id);
            Assert.Equal(318, id);

            mScene.Feed(接收消息类型.线路列表, s => { s.Write(100); s.Write(2); s.Write(2); s.Write(90); s.Write(1); s.Write(10); });
            var rows = ChangeLineListDialog.Inst.列表.GetComponentsInChildren<ChangeLineItem>();
            Assert.Equal(new[] { "1" + SharedShowStrings.线, "2" + SharedShowStrings.线 }, rows.Select(r => r.线.text));
            Assert.Equal(new[] { true, false }, rows.Select(r => r.流畅.activeSelf));

            UICamera.Tap(rows[1].gameObject);
            var sent = mScene.Sent(out id);
            Assert.Equal(319, id);
            Assert.Equal(2, sent.Read(out int line));
        }
            // the player in the scene with the map's camera, as once the map has loaded
        static void Player()
        {
            UnityEngine.Object.Instantiate(Resources.Load("PrefabObject/Map2DMainCamera"));
            Assert.True(LocalPlayer.Inst.BuildController());
        }

        [Fact]
        public void PressingTheMoveStickSendsThePlayersMove()
        {
            Player();
            var main = SharedUIViewData.LoadUIViewRes<NoFightMainView>(界面类型.非战斗主界面);
            Frames(10);
            var stick = main.GetComponentInChildren<MoveStackThumb>();
            UICamera.Notify(stick.左滑动区.gameObject, "OnPress", true);
            Frames(3);
            Assert.Equal(1, mScene.Sent(303).Read(out int left));
        }
    }
}
