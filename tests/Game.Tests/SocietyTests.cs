/*
 * Covers two social paths. First, a duel invitation fed to the town screen brings up a prompt, and
 * confirming it sends the answer back as message 1407. Second, a full start against the test
 * server: offline time set on the server's character is turned into experience when the player
 * enters again, raising the level on both sides.
 */
using System;
using System.Linq;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;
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
            // The invitation carries the inviter's name, a byte and two ints; only the name
            // appears in the prompt.
            mScene.Feed(接收消息类型.邀请切磋, s => { s.Write("八戒"); s.Write((byte)1); s.Write(20); s.Write(300); });
            // Last picks the newest dialog under the root, which is the one the invitation opened.
            var prompt = SingletonMBT<NGUI2DRootPanel>.Inst.GetComponentsInChildren<PopupDialogView>().Last();
            Assert.Equal("八戒" + SharedShowStrings.对你发起切磋请求 + "," + SharedShowStrings.是否同意 + "?", prompt.内容.内容);
            UICamera.Tap(prompt.确认按钮.gameObject);
            // Sent(1407) gives what the game sent under that message number; its first int is the
            // chosen mode.
            Assert.Equal((int)InterchangeMode.Accepted, mScene.Sent(1407).Read(out int mode));
        }
    }

    /// <summary>Society's jobs through the start against the stand-in server.</summary>
    [Collection("Engine")]
    public class SocietyStartTests : IDisposable
    {
        /// <summary>
        /// Reuses StartFlowTests for its server, its setup and its Dispose; constructing it here
        /// starts the server and sets the game up.
        /// </summary>
        readonly StartFlowTests mStart = new StartFlowTests();

        public void Dispose() { mStart.Dispose(); }

        [Fact]
        public void TheOfflineExperienceIsTakenOnEnteringAgainAndLevelsUpAsAKillsDoes()
        {
            UnityEngine.AndroidJavaObject.PlatformUser = "alice";
            StartFlowTests.UntilUpdated();
            // The first run creates the character and goes back to the login, so the second entry
            // reads the values changed in between.
            StartFlowTests.Run(StartFlowTests.SignIn + StartFlowTests.Created + "\n" + StartFlowTests.Back);
            var chara = mStart.mServer.Characters.Values.Single();
            chara.Level = 10;                                       // 修炼's level
            // These are set on the server's own record between the two runs, so the offline time
            // is counted when the player enters again.
            chara.下线时间 = DateTime.UtcNow.AddMinutes(-10);       // ten minutes offline
            StartFlowTests.UntilUpdated();
            StartFlowTests.Run(StartFlowTests.SignIn + StartFlowTests.EnterAgain);
            // ten minutes at the role table's 30 a minute at level 10: 300, to level 17 (30+33+...+48 = 273)
            Assert.Equal(new[] { 17, 17 }, new[] { chara.Level, LocalPlayer.Inst.Lvl });
        }
    }
}
