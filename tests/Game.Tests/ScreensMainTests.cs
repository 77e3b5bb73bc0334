/*
 * Drives the main screens in and out of fights through their buttons and through fed server
 * messages, and reads the requests the game sends back by message id. Tests that need the player
 * and map camera call Player, which stores the camera so Dispose can destroy it. Tests that set
 * static state, such as the copy scene's settlement type, NPCs or the online gift, leave it for
 * Dispose or for their own last line to reset. Frame counts after taps and feeds give screens time
 * to load, fade, or let timers run out before the checks.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Script.Controllers;
using Assets.Script.Loader;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Intro;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Popup;
using Assets.Script.Tools.Maths;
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

        /// <summary>
        /// Dispose undoes what any test may have left: NPCs, the player controller, the camera and
        /// the static settlement type. max is the value the other tests run with.
        /// </summary>
        public void Dispose()
        {
            AutoSingleT<NpcManager>.Inst.RemoveAllNpc();
            LocalPlayer.Inst.DestoryController();
            // mCamera is set only by tests that call Player, hence the null check.
            if (null != mCamera) UnityEngine.Object.DestroyImmediate(mCamera);
            SharedCopyScenesInfo.结算类型 = 副本结算类型.max;
            mScene.Dispose();
        }

        static void Frames(int n) { GameTestKit.InScene.Frames(n); }

        [Fact]
        public void TheChangeLinePopupListsTheLinesOfTheAnswerAndChoosingOneSendsIt()
        {
            var main = SharedUIViewData.LoadUIViewRes<NoFightMainView>(界面类型.非战斗主界面);
            Frames(10);
            UICamera.Tap(main.换线按钮.gameObject);
            Frames(10);
            // Tapping the change-line button sends message 318 to ask for the lines.
            mScene.Sent(318);     // it asks for the lines

            // Line list answer: 100, a count of 2, then the pairs (2, 90) and (1, 10).
            mScene.Feed(接收消息类型.线路列表, s => { s.Write(100); s.Write(2); s.Write(2); s.Write(90); s.Write(1); s.Write(10); });
            var rows = ChangeLineListDialog.Inst.列表.GetComponentsInChildren<ChangeLineItem>();
            Assert.Equal(new[] { "1" + SharedShowStrings.线, "2" + SharedShowStrings.线 }, rows.Select(r => r.线.text));
            // The line that came with 10 shows its 流畅 mark and the one with 90 does not.
            Assert.Equal(new[] { true, false }, rows.Select(r => r.流畅.activeSelf));

            UICamera.Tap(rows[1].gameObject);
            // Tapping the second row sends message 319 with that row's line, 2.
            Assert.Equal(2, mScene.Sent(319).Read(out int line));
        }

        [Fact]
        public void AnIntroTextShowsOnTheTemplatesPanelOfItsAreaTheCenterOneForItsTime()
        {
            SharedUIViewData.LoadUIViewRes<NoFightMainView>(界面类型.非战斗主界面);
            // Each IntroTextPanel has an area, and the tests pick the left and center panels by
            // it.
            var panels = SharedUIViewData.AddIntroPanel().GetComponentsInChildren<IntroTextPanel>();
            Frames(2);
            AutoSingleT<IntroTextManager>.Inst.AddLeftIntro("任务完成");
            // The center text is timed for 1 second, while the left one has no timer.
            AutoSingleT<IntroTextManager>.Inst.AddIntroTimer("中间提示", 1f);
            Assert.Equal("任务完成", panels.Single(p => p.区域 == IntroPanelArea.left).文字.text);
            var center = panels.Single(p => p.区域 == IntroPanelArea.center).文字;
            Assert.Equal("中间提示", center.text);
            Frames(40);
            // Forty frames outlast the timer, and the center text is cleared to empty.
            Assert.Equal("", center.text);
        }

        // the player in the scene with the map's camera, as once the map has loaded
        GameObject mCamera;

        void Player() { mCamera = GameTestKit.InScene.Player(); }

        [Fact]
        public void PressingTheMoveStickSendsThePlayersMove()
        {
            var main = SharedUIViewData.LoadUIViewRes<NoFightMainView>(界面类型.非战斗主界面);
            Player();     // the player's controller after the screen, as on entering a scene (InSceneLogicModel.OnSceneLoaded)
            Frames(10);
            var stick = main.GetComponentInChildren<MoveStackThumb>();
            // Pressing the stick's left slide area is enough to send move message 303, whose first
            // int is 1.
            UICamera.Notify(stick.左滑动区.gameObject, "OnPress", true);
            Frames(3);
            Assert.Equal(1, mScene.Sent(303).Read(out int left));
        }

        [Fact]
        public void PressingTheMoveStickItselfShowsItsPressedBoardUntilReleased()
        {
            var main = SharedUIViewData.LoadUIViewRes<NoFightMainView>(界面类型.非战斗主界面);
            Player();
            Frames(10);
            var stick = main.GetComponentInChildren<MoveStackThumb>();
            // The pressed board follows the press state straight away, with no frames in between.
            UICamera.Notify(stick.gameObject, "OnPress", true);
            Assert.True(stick.按下显示底板.activeSelf);
            UICamera.Notify(stick.gameObject, "OnPress", false);
            Assert.False(stick.按下显示底板.activeSelf);
        }
            [Fact]
        public void TheFindWayTrackerListsTheNpcsFunctionsAndChoosingOneWalksThere()
        {
            Player();
            // One horizontal ground segment from x -50 to 0 for the walk to run on.
            H2DColliderController.StaticSegments = new[] { new Segment2D(new Rect(-50, 0, 50, 0)) };     // the map's ground
            // NPC 11 stands at x 8, and the walk later sends that x converted to pixels.
            AutoSingleT<NpcManager>.Inst.NewNpc(11, true, 11, new Vector3(8, 1, 0));
            var main = SharedUIViewData.LoadUIViewRes<NoFightMainView>(界面类型.非战斗主界面);
            Frames(10);
            UICamera.Tap(main.寻路按钮.gameObject);
            Frames(10);
            var row = Assert.Single(FindWayTrackerDialog.Inst.列表.GetComponentsInChildren<FindWayTrackerItem>());
            // The row shows the NPC's name and the function type's name.
            Assert.Equal(new[] { "杂货商", Npc功能类型.黑市.ToString() }, new[] { row.Npc名.text, row.名字.text });

            UICamera.Tap(row.gameObject);
            Frames(3);
            // Message 317 carries the target x in pixels, U3DUnit2Pixel(8) truncated to int.
            Assert.Equal((int)SharedGlobalParams.U3DUnit2Pixel(8), mScene.Sent(317).Read(out int x));
        }
            [Fact]
        public void AFriendInvitationStacksAButtonWhoseListPromptsTheAnswer()
        {
            var main = SharedUIViewData.LoadUIViewRes<NoFightMainView>(界面类型.非战斗主界面);
            Frames(10);
            // Friend request: a byte 1, the requester's id "p2", name "八戒" and level 5.
            mScene.Feed(接收消息类型.申请好友, s => { s.Write((byte)1); s.Write("p2"); s.Write("八戒"); s.Write(5); });
            var button = Assert.Single(main.消息栈);
            Assert.Equal(消息栈类型.好友.ToString(), button.按钮.text);

            UICamera.Tap(button.gameObject);
            Frames(5);
            var row = UnityEngine.Object.FindObjectOfType<MorePlayerDialog>().列表.GetComponentsInChildren<UILabel>().Select(l => l.text);
            Assert.Equal(new[] { "八戒", "5" + SharedShowStrings.级 }, row);

            // The row is the parent of its first label, and tapping it opens the answer prompt.
            UICamera.Tap(UnityEngine.Object.FindObjectOfType<MorePlayerDialog>().列表.GetComponentInChildren<UILabel>().transform.parent.gameObject);
            Frames(5);
            var prompt = SingletonMBT<NGUI2DRootPanel>.Inst.GetComponentsInChildren<PopupDialogView>().Last();
            Assert.Equal("八戒" + SharedShowStrings.想添加你为好友 + "," + SharedShowStrings.是否同意 + "?", prompt.内容.内容);
            UICamera.Tap(prompt.确认按钮.gameObject);
            var sent = mScene.Sent(702);
            // 0 is the accept answer here, followed by the requester's id; answering also removes
            // the stacked button.
            Assert.Equal(0, sent.Read(out int refused));
            Assert.Equal("p2", sent.Read(out string id));
            Assert.Empty(main.消息栈);
        }

        [Fact]
        public void PressingTheAttackButtonSendsTheAttack()
        {
            // Skill info: one skill, id 101, then its level fields and a 0.
            mScene.Feed(接收消息类型.更新技能信息, s => { s.Write(1); s.Write(101); s.Write(1); s.Write(1); s.Write(0); });
            Player();
            var main = SharedUIViewData.LoadUIViewRes<FightingMainView>(界面类型.战斗主界面);
            Frames(30);     // the model has loaded
            // The attack button reacts to OnPress, so it is notified directly instead of tapped.
            UICamera.Notify(main.GetComponentInChildren<AttackBtnPressing>().gameObject, "OnPress", true);
            Frames(3);
            var sent = mScene.Sent(305);
            // The first int, the facing, is read only to reach the skill field.
            sent.Read(out int face);
            Assert.Equal(-1, sent.Read(out int skill));     // the normal attack
        }

        [Fact]
        public void AnItemCooldownFromTheServerKeepsItsFractionOfASecond()
        {
            mScene.Feed(接收消息类型.更新道具CD, s => { s.Write(1); s.Write(4001); s.Write(1500); });     // 金创药, 1.5 s left
            // 1500 ms is 1.5 s; the check passes only if the fraction survives the conversion,
            // since the elapsed loading time takes an integer value out of the range.
            Assert.InRange(AutoSingleT<SharedItemBag>.Inst.GetItemCD(4001), 0.3f, 0.5f);     // less the scene's loading second and the frames
        }

        [Fact]
        public void TappingTheJumpButtonSendsTheJump()
        {
            Player();
            var main = SharedUIViewData.LoadUIViewRes<FightingMainView>(界面类型.战斗主界面);
            Frames(30);
            UICamera.Tap(main.transform.Find("跳跃按钮").gameObject);     // its view model has bound it to the player and gone
            Frames(3);
            var sent = mScene.Sent(304);
            // The x must match the player's position in pixels to within one unit of precision.
            Assert.Equal(SharedGlobalParams.U3DUnit2Pixel(LocalPlayer.Inst.Position.x), sent.Read(out float x), 1);     // where the player is
            sent.Read(out float y);
            Assert.Equal(1, sent.Read(out int step));     // the first jump
        }

        [Fact]
        public void AnItemGottenInAFightShowsInTheLootPanel()
        {
            Player();
            SharedCopyScenesInfo.结算类型 = 副本结算类型.单人;     // in a single player's copy scene, as its entering sets it
            var main = SharedUIViewData.LoadUIViewRes<FightingMainView>(界面类型.战斗主界面);
            Frames(30);
            // Battle event for the local player: two ints of 100, item 4001 and count 2.
            mScene.Feed(接收消息类型.战斗事件, s => { s.Write((short)1); s.Write((byte)战斗事件.获得道具); s.Write(LocalPlayer.Inst.ActorID); s.Write(100); s.Write(100); s.Write(4001); s.Write(2); });
            // Runs the logic and the engine up to 300 frames, stopping once the loot panel holds a
            // dropped-item view.
            for (int i = 0; i < 300 && null == main.战利品面板.滚动面板.GetComponentInChildren<DropedItemView>(); i++) { mScene.Model.UpdateImpl(); EngineLoop.RunFrame(); }     // the logic drops it, it flies to the player
            var item = main.战利品面板.滚动面板.GetComponentInChildren<DropedItemView>();
            Assert.Equal(new[] { "金创药", "X2" }, new[] { item.名字.text, item.数量.text });
        }

        [Fact]
        public void TappingASkillButtonSendsItsSkill()
        {
            // Two skills, 101 and 102; 技能按钮1 is the second slot, so tapping it sends 102.
            mScene.Feed(接收消息类型.更新技能信息, s => { s.Write(2); s.Write(101); s.Write(1); s.Write(1); s.Write(0); s.Write(102); s.Write(1); s.Write(1); s.Write(0); });
            Player();
            var main = SharedUIViewData.LoadUIViewRes<FightingMainView>(界面类型.战斗主界面);
            Frames(30);
            UICamera.Tap(main.transform.Find("技能按钮1").gameObject);
            Frames(3);
            var sent = mScene.Sent(305);
            sent.Read(out int face);
            Assert.Equal(102, sent.Read(out int skill));
        }

        [Fact]
        public void AnOnlineGiftUpdatedDuringItsCountdownCountsTheNewTimeOnly()
        {
            var main = SharedUIViewData.LoadUIViewRes<NoFightMainView>(界面类型.非战斗主界面);
            Frames(10);
            // A first gift of 5 seconds, then a second update 30 frames into its countdown.
            NoFightMainView.OnUpdateOnlineGift(4001, 5f);
            Frames(30);
            NoFightMainView.OnUpdateOnlineGift(5001, 100f);     // the server's next update while the first still counts
            Frames(150);                                        // past the first one's end
            // After the first countdown would have ended, the gift still shows as not claimable,
            // so only the 100-second time is counting.
            Assert.False(main.可领取在线奖励.activeSelf);
            Assert.True(main.不可领在线奖励.activeSelf);
            // Clears the static gift state so later tests start without a countdown.
            NoFightMainView.OnUpdateOnlineGift(0, 0f);
        }

        [Fact]
        public void TheRadarMapMarksTheScenesNpc()
        {
            Player();
            // The map spans 60 across, and the NPC at x 30 sits inside it so the radar places a
            // marker.
            mScene.Model.SceneEdge = new Rect(0, 0, 60, -20);     // the map's size and ground, as its loading sets them
            mScene.Model.Grounds = new[] { new Rect(0, 0, 60, 0) };
            AutoSingleT<NpcManager>.Inst.NewNpc(11, true, 11, new Vector3(30, 1, 0));
            var main = SharedUIViewData.LoadUIViewRes<NoFightMainView>(界面类型.非战斗主界面);
            Frames(30);
            var radar = main.GetComponentInChildren<RadarMapView>();
            Assert.Contains("NPC", radar.地图.GetComponentsInChildren<UISprite>().Select(sp => sp.spriteName));
        }

        [Fact]
        public void TheFirstFightGuideShowsTheJobsPictureUntilTappedTwiceThenTheFightingScreenShows()
        {
            var guide = SharedUIViewData.LoadUIViewRes<FirstFightGuideView>(界面类型.战前指导界面);     // as a level 1 player's first fight opens them
            var main = SharedUIViewData.LoadUIViewRes<FightingMainView>(界面类型.战斗主界面);
            Frames(60);
            // The job's picture is shown while the fighting screen's alpha stays at 0.
            Assert.Equal("FightGuide0.jpg", guide.指导图片.mainTexture.name);
            Assert.Equal(0f, main.RootPanel.alpha);

            UICamera.Tap(guide.指导图片.gameObject);
            Frames(60);
            // The first tap brings up the continue button; the second closes the guide.
            Assert.True(guide.继续按钮.gameObject.activeSelf);
            UICamera.Tap(guide.指导图片.gameObject);
            Frames(90);
            // Unity's == null is true for a destroyed object, so the check uses it and not
            // Assert.Null.
            Assert.True(FirstFightGuideView.Inst == null);
            Assert.Equal(1f, main.RootPanel.alpha);
        }

        [Fact]
        public void TheQuitButtonAsksAndLeavesTheCopyScene()
        {
            var main = SharedUIViewData.LoadUIViewRes<FightingMainView>(界面类型.战斗主界面);
            Frames(10);
            UICamera.Tap(main.transform.Find("退出副本按钮").gameObject);
            Frames(5);
            var prompt = SingletonMBT<NGUI2DRootPanel>.Inst.GetComponentsInChildren<PopupDialogView>().Last();
            Assert.Equal(SharedShowStrings.确定退出副本吗 + "？", prompt.内容.内容);
            UICamera.Tap(prompt.确认按钮.gameObject);
            mScene.Sent(1002);
        }
    }
}
