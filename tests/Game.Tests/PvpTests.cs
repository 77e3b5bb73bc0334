/*
 * Covers the ring and arena screens: the stake's currency, cancelling a ring, a duel's countdown
 * and the arena's end list. PvpStartTests reuses StartFlowTests to run two clients against its
 * server through a whole ring fight. The constructor gives each test a named local player at level
 * 20.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.PVP;
using Assets.Script.UIView.Popup;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class PvpTests : IDisposable
    {
        // the ring and the arena as the game shows them, the game's network on a test listener
        readonly GameTestKit.InScene mScene = new GameTestKit.InScene();

        public PvpTests()
        {
            LocalPlayer.Inst.BaseInfo = new BaseCharacterInfo { Name = "悟空" };
            LocalPlayer.Inst.ConsumeInfo = new PlayerConsumeInfo { Level = 20 };
        }

        public void Dispose() { mScene.Dispose(); }

        /// <summary>
        /// Shorthand for running n engine frames.
        /// </summary>
        static void Frames(int n) { GameTestKit.InScene.Frames(n); }

        [Fact]
        public void TheRingsGoldTypedAfterItsSilverStaysAndIsTheStake()
        {
            var setting = Assert.IsType<RingSettingDialog>(PopupDialogView.Popup(弹框类型.擂台设置));
            Frames(10);
            UICamera.Type(setting.铜钱数量.gameObject, "5000", false);
            UICamera.Type(setting.元宝数量.gameObject, "100", false);
            // Typing gold after silver clears the silver, so only one currency is staked.
            Assert.Equal("100", setting.元宝数量.value);
            Assert.Equal("", setting.铜钱数量.value);

            UICamera.Tap(setting.transform.Find("开始按钮").gameObject);
            // The ring request carries the gold stake and then the silver, here 0.
            var ask = mScene.Sent(2700);
            Assert.Equal(100, ask.Read(out int gold));
            Assert.Equal(0, ask.Read(out int silver));
        }

        [Fact]
        public void TheRingsSilverClearedAfterTypingIsNoStake()
        {
            var setting = Assert.IsType<RingSettingDialog>(PopupDialogView.Popup(弹框类型.擂台设置));
            Frames(10);
            UICamera.Type(setting.铜钱数量.gameObject, "5000", false);
            setting.铜钱数量.value = "";     // the player deletes it again

            UICamera.Tap(setting.transform.Find("开始按钮").gameObject);
            // Clearing the typed silver leaves no stake, so no ring request goes out at all.
            Assert.DoesNotContain(2700, mScene.SentSoFar().Select(m => m.Key));
        }

        [Fact]
        public void CancellingTheRingLeavesThePlayerOutOfTheRing()
        {
            LocalPlayer.Inst.Controller = new GameObject("本地玩家");     // the player's object in the scene
            LocalPlayer.Inst.BaseInfo.InRing = true;                      // as the player's entry in the scene said
            // The cancel message has no fields.
            mScene.Feed(接收消息类型.自己取消摆擂, s => { });
            Assert.False(LocalPlayer.Inst.BaseInfo.InRing);
            UnityEngine.Object.DestroyImmediate(LocalPlayer.Inst.Controller);
        }

        [Fact]
        public void ADuelsCountdownRunsTheFightsFullTimeFromTheScenesLoading()
        {
            // One 180-second frame moves the engine clock on before the scene loads, then the step
            // returns to 30 frames a second. A countdown taken from the engine's start rather than
            // the scene's loading would show about three minutes less.
            EngineLoop.FrameStep = 180f; Frames(1); EngineLoop.FrameStep = 1f / 30f;     // minutes after the start
            mScene.Model.SceneType = 场景类型.切磋;
            var camera = GameTestKit.InScene.Player();
            var platform = new GameObject("PlatformSDKInterface").AddComponent<PlatformSDKInterface>();    // as the scene holds it
            mScene.Model.CameraController = camera.GetComponent<H2DCameraBoundsController>();
            mScene.Model.OnSceneLoaded();     // the duel's map has loaded
            Frames(10);
            Assert.Equal("04:58", UISingleViewFadePanel<FightingMainView>.Inst.副本倒计时.text);     // MAX_ARENA_DELAY's five minutes, less the loading's second
            LocalPlayer.Inst.DestoryController();
            UnityEngine.Object.DestroyImmediate(camera);
            UnityEngine.Object.DestroyImmediate(platform.gameObject);
        }

        [Fact]
        public void TheArenasEndShowsEachPlayersHonourUntilItsDelayIsOver()
        {
            mScene.Model.SceneType = 场景类型.竞技场;
            var main = SharedUIViewData.LoadUIViewRes<FightingMainView>(界面类型.战斗主界面);
            Frames(10);
            Assert.Equal("悟空", main.竞技场玩家[0].玩家名.text);

            mScene.Feed(接收消息类型.竞技荣誉结算, s =>
            {
                // A 3000, the win result and a count of 2, then for each player a name, a state, a
                // long and three ints.
                s.Write(3000); s.Write((int)ArenaEndType.胜利); s.Write(2);
                s.Write("八戒"); s.Write((int)HonourState.淘汰); s.Write(120L); s.Write(5); s.Write(0); s.Write(0);
                s.Write("悟空"); s.Write((int)HonourState.胜利); s.Write(480L); s.Write(20); s.Write(1); s.Write(1);
            });
            var end = UISingleViewFadePanel<ArenaEndingView>.Inst;
            // The list shows 悟空 first, though he was fed second.
            Assert.Equal(new[] { "悟空 20", "八戒 5" }, end.结算列表.text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));
            Assert.Equal("2", end.关闭倒计时.text);
            // Ninety frames at a thirtieth of a second is 3 seconds, enough for the close
            // countdown to run out.
            Frames(90);
            // Unity's overloaded equality makes a destroyed view compare equal to null.
            Assert.True(end == null);
        }
    }

    /// <summary>The ring through two starts against the stand-in server.</summary>
    [Collection("Engine")]
    public class PvpStartTests : IDisposable
    {
        readonly StartFlowTests mStart = new StartFlowTests();

        public void Dispose() { mStart.Dispose(); }

        [Fact]
        public void TheRingsWinnerGetsWhatTheLoserPaid()
        {
            // The first client's platform user, who becomes the ring's owner.
            AndroidJavaObject.PlatformUser = "alice";
            StartFlowTests.UntilUpdated();
            StartFlowTests.Run(StartFlowTests.SignIn + StartFlowTests.Created + "\n" + StartFlowTests.Back);
            var owner = mStart.mServer.Characters.Values.Single();
            owner.Level = 20;                   // the ring's level
            owner.Money = 1000;
            StartFlowTests.UntilUpdated();
            StartFlowTests.Run(StartFlowTests.SignIn + StartFlowTests.EnterAgain);
            var second = mStart.StartSecond("bob");
            second.Run(StartFlowTests.SignIn + StartFlowTests.SecondCreated);
            var challenger = mStart.mServer.Characters.Values.Single(c => c != owner);
            challenger.Money = 300;             // less than the stake

            // The owner opens the ring with a stake of 1000 copper.
            StartFlowTests.Run("tap 非战斗主界面/摆擂按钮\nframes 30\ntype 擂台设置/铜钱数量 1000\ntap 擂台设置/开始按钮\nframes 60");
            // The second client taps the owner by name, picks him from the scene object list and
            // starts the fight.
            second.Run("frames 30\ntap /" + owner.Name + "\nframes 30\ntap 场景对象列表/对象名0组\nframes 90\ntap 擂台界面/开始打擂按钮\nframes 30");
            StartFlowTests.Run("frames 30\ntap 确认提示/确认按钮\nframes 200");
            second.Run("frames 200");
            StartFlowTests.Run("hold 战斗主界面/攻击按钮 200\nframes 200");

            // The owner had 1000 and staked all of it. Winning returns the stake plus the
            // challenger's 300, so 1300, and the challenger ends at 0.
            Assert.Equal(new[] { 1300L, 0L }, new[] { LocalPlayer.Inst.ConsumeInfo.Money, challenger.Money });
        }
    }
}
