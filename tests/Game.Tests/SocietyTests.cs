using System;
using System.Linq;
using Assets.Script.Network.Messages;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Main;
using Assets.Script.Shared;
using Assets.Script.UIView;
using Assets.Script.UIView.Popup;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class SocietyTests : IDisposable
    {
        readonly GameTestKit.InScene mScene = new GameTestKit.InScene();

        public void Dispose() { mScene.Dispose(); }

        [Fact]
        public void AChallengeToADuelAsksAndTheAnswerGoesBack()
        {
            SharedUIViewData.LoadUIViewRes<NoFightMainView>(界面类型.非战斗主界面);     // in the town
            GameTestKit.InScene.Frames(10);
            mScene.Feed(接收消息类型.邀请切磋, s => { s.Write("八戒"); s.Write((byte)1); s.Write(20); s.Write(300); });
            var prompt = SingletonMBT<NGUI2DRootPanel>.Inst.GetComponentsInChildren<PopupDialogView>().Last();
            Assert.Equal("八戒" + SharedShowStrings.对你发起切磋请求 + "," + SharedShowStrings.是否同意 + "?", prompt.内容.内容);
            UICamera.Tap(prompt.确认按钮.gameObject);
            Assert.Equal((int)InterchangeMode.Accepted, mScene.Sent(1407).Read(out int mode));
        }
    }
}
