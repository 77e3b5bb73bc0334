/*
 * Drives the copy-scene, settlement, activity and room-invitation screens by feeding server
 * messages through GameTestKit.InScene, then checks what the views show and what is sent back.
 * Each message is an id cast to 接收消息类型 with a body written field by field, so the order and the
 * casts of the Write calls must match what the game's handler reads. The first class gets a new
 * InScene per test and disposes it after; CopySceneStartTests runs two signed-in clients against
 * the server from StartFlowTests using its text scripts of taps, holds and frames.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Objects;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Activity;
using Assets.Script.UIView.CopyScene;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Popup;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Copy scenes, rooms and activities: their settlements and invitations as the screens show them.</summary>
    [Collection("Engine")]
    public class CopySceneTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts on its own InScene and
        /// Dispose closes it.
        /// </summary>
        readonly GameTestKit.InScene mScene = new GameTestKit.InScene();

        public void Dispose() { mScene.Dispose(); }

        static void Frames(int n) { GameTestKit.InScene.Frames(n); }

        void Answer(int id, Action<Stream> fields) { mScene.Feed((接收消息类型)id, fields); }

        /// <summary>
        /// Takes the last PopupDialogView found under the NGUI root.
        /// </summary>
        static PopupDialogView Popup() { return SingletonMBT<NGUI2DRootPanel>.Inst.GetComponentsInChildren<PopupDialogView>().Last(); }

        /// <summary>A settlement by dice of one player (p1 悟空) whose one item (金创药) is his already.</summary>
        static void Settlement(Stream s)
        {
            // The casts pick which Write overload runs, so changing one changes every field the
            // handler reads after it.
            s.Write(30000); s.Write(60000); s.Write((byte)1); s.Write("p1");
            s.Write((byte)1); s.Write("p1"); s.Write("悟空");
            // 4001 is the item id that the reward test expects to see.
            s.Write((short)1); s.Write((short)0); s.Write(4001); s.Write((short)1); s.Write((byte)0); s.Write((byte)0);
            s.Write((short)1); s.Write((short)0); s.Write((byte)1); s.Write("悟空"); s.Write((byte)0); s.Write((byte)0);
        }

        [Fact]
        public void AClearedStageShowsItsHiddenTransPoint()
        {
            // The point starts hidden and is registered with the model as 副本内; message 1010, with
            // an empty body, has to show it without sending anything.
            var point = new GameObject("传送阵").AddComponent<SceneTransPoint>();     // as the stage's map makes it: hidden until cleared
            point.章节关卡传送 = true;
            point.gameObject.SetActive(false);
            mScene.Model.AddTransPoint(传送点类型.副本内, point);
            Answer(1010, s => { });
            Assert.True(point.gameObject.activeSelf);
            Assert.Empty(mScene.SentSoFar());
        }

        [Fact]
        public void ASinglePlayersSettlementShowsItsItemInTheReward()
        {
            // The local player is p1, the same actor the settlement names.
            LocalPlayer.Inst.BaseInfo = new BaseCharacterInfo { actorId = "p1", Name = "悟空", Lv = 30 };
            LocalPlayer.Inst.InCopySceneID = 1;
            mScene.Model.SceneType = 场景类型.副本;
            Answer(1012, Settlement);
            var view = UISingleViewFadePanel<SingledCSWinnerView>.Inst;
            Frames(10);
            Assert.Equal(4001, view.奖励内容.Units.OfType<IconViewDynamicItem>().Single().ItemData.id);
        }

        [Fact]
        public void TheGoldGodsResultRowShowsItsTimeInWholeMinutesAndSeconds()
        {
            LocalPlayer.Inst.BaseInfo = new BaseCharacterInfo { actorId = "p1", Name = "悟空", Lv = 30 };
            LocalPlayer.Inst.InCopySceneID = 902;
            mScene.Model.SceneType = 场景类型.天降财神;
            // The message gives 90 seconds for the row; the asserts expect it as 1 分 30 秒 (90 / 60
            // = 1, 90 mod 60 = 30), with 300 shown as it is.
            Answer(1019, s => { s.Write((byte)1); s.Write("悟空"); s.Write(0); s.Write(300); s.Write(90); s.Write((byte)0); });
            Answer(1012, Settlement);
            var view = UISingleViewFadePanel<ActivityCSEndingView>.Inst;
            Frames(10);
            var row = view.天降财神列表[0];
            Assert.Equal(new[] { "悟空", "1" + SharedShowStrings.分 + "30" + SharedShowStrings.秒, "300" }, new[] { row.文本1.text, row.文本2.text, row.文本3.text });
        }

        [Fact]
        public void ARoomInvitationShowsTheLevelAndAcceptingItAnswersTheRoom()
        {
            var main = SharedUIViewData.LoadUIViewRes<NoFightMainView>(界面类型.非战斗主界面);
            Frames(10);
            // The third int, 12, is what the row shows as the level.
            Answer(1008, s => { s.Write("八戒"); s.Write(3); s.Write(12); });
            UICamera.Tap(main.消息栈.Single().gameObject);
            Frames(10);
            var list = Assert.IsType<MorePlayerDialog>(Popup());
            var row = list.列表.Rows.Single();
            Assert.Equal("12" + SharedShowStrings.级, row.transform.Find("Label2").GetComponent<UILabel>().text);
            UICamera.Tap(row);
            Frames(10);
            UICamera.Tap(Popup().确认按钮.gameObject);
            // After accepting, the first int in the 1009 reply is 0.
            Assert.Equal(0, mScene.Sent(1009).Read(out int refused));
        }
    }

    /// <summary>Copy scenes through two starts against the stand-in server.</summary>
    [Collection("Engine")]
    public class CopySceneStartTests : IDisposable
    {
        /// <summary>
        /// Provides the server and the script runner, and is disposed with this class.
        /// </summary>
        readonly StartFlowTests mStart = new StartFlowTests();

        public void Dispose() { mStart.Dispose(); }

        [Fact]
        public void TwoPlayersInTheSameSingleCopyEachFightTheirOwnMonsters()
        {
            const string toCopy = "\ntap 非战斗主界面/寻路按钮\nframes 30\ntap 寻路追踪/列表/表格/4\nframes 300\ntap 单人副本界面/副本列表/表格/0/进入按钮\nframes 300";
            AndroidJavaObject.PlatformUser = "alice";
            StartFlowTests.UntilUpdated();
            StartFlowTests.Run(StartFlowTests.SignIn + StartFlowTests.Created);
            var second = mStart.StartSecond("bob");
            second.Run(StartFlowTests.SignIn + StartFlowTests.SecondCreated);
            // Levels are raised on the server's characters before anyone enters the copy.
            foreach (var c in mStart.mServer.Characters.Values) c.Level = 20;      // the monsters hardly hurt them
            // bob is the server's character whose name isn't the local player's.
            var bob = mStart.mServer.Characters.Values.Single(c => c.Name != LocalPlayer.Inst.ActorName);
            StartFlowTests.Run(toCopy);
            second.Run(toCopy + "\nhold 战斗主界面/攻击按钮 100");         // bob kills the first stage's two
            StartFlowTests.Run("frames 30");

            Assert.Equal(2, bob.副本击杀);
            // bob's kills are counted on the server while alice's client still has two 小妖 under
            // CharaRootNode, so each player's copy keeps its own monsters.
            Assert.Equal(2, GameObject.Find("CharaRootNode").transform.Cast<Transform>().Count(t => t.name == "小妖"));     // alice's own two, still there
        }
    }
}
