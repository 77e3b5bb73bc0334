/*
 * Opens screens straight from their prefabs and checks that nothing throws while their nested
 * parts wake, that an empty server list leaves no server chosen, and that the message stack's
 * template stays hidden while real buttons show. The Log helper captures console output across
 * opening a screen and ten frames, and the tests fail if that text holds "[Exception]". A second
 * class runs whole start-up scripts through StartFlowTests: it reaches the town, goes back to
 * login and enters again, or creates and leaves a copy-scene room, then checks the resulting scene
 * objects.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.CopyScene;
using Assets.Script.UIView.Login;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.Skill;
using Xunit;

namespace Game.Tests
{
    /// <summary>Prefabs as the editor left them: nested parts have their fields before they wake, a template stays hidden until a copy shows.</summary>
    [Collection("Engine")]
    public class ScreenFaultsTests : IDisposable
    {
        readonly GameTestKit.InScene mScene = new GameTestKit.InScene();

        /// <summary>
        /// The screens read the player's name and level when they open, so each test starts with a
        /// fresh base info.
        /// </summary>
        public ScreenFaultsTests() { LocalPlayer.Inst.BaseInfo = new BaseCharacterInfo { Name = "悟空", Lv = 1 }; }

        /// <summary>
        /// The shared message stack is a singleton and outlives the test, so the button the stack
        /// test adds is cleared here.
        /// </summary>
        public void Dispose() { AutoSingleT<SharedMessageBtns>.Inst.Clear(); mScene.Dispose(); }

        /// <summary>
        /// Ten frames after opening let the nested parts wake, so exceptions thrown in those frames
        /// are captured as well.
        /// </summary>
        static string Log(Action open) => GameTestKit.ConsoleOutput(() => { open(); GameTestKit.InScene.Frames(10); });

        [Fact]
        public void TheSkillScreensRequirementPartsWakeWithTheirEditorSetFields()
        {
            Assert.DoesNotContain("[Exception]", Log(() => SharedUIViewData.LoadUIViewRes<SkillUIView>(界面类型.技能界面)));
        }

        [Fact]
        public void AnEmptyServerListOpensTheServerScreenWithNoServerChosen()
        {
            // Deleting the key makes the screen find no remembered server, the same state as a
            // first launch.
            UnityEngine.PlayerPrefs.DeleteKey("lastserver");      // a first start, with no last server
            SingletonT<SharedServerList>.Create(new GameServerInfo[0]);
            Assert.DoesNotContain("[Exception]", Log(() => SharedUIViewData.LoadUIViewRes<ServerListUIView>(界面类型.服务器选择界面)));
            Assert.Null(SingletonT<SharedServerList>.Inst.Selected);
        }

        [Fact]
        public void TheMessageStacksTemplateStaysHiddenUntilAMessageIsStacked()
        {
            var main = SharedUIViewData.LoadUIViewRes<NoFightMainView>(界面类型.非战斗主界面);
            GameTestKit.InScene.Frames(10);
            Assert.False(main.消息栈模板.activeSelf);

            AutoSingleT<SharedMessageBtns>.Inst.AddWithName(消息栈类型.挑战, "1", "对手", 10);
            // Calls the static update directly with the screen's stack list and template, so the
            // check covers only how the screen builds buttons from the shared stack.
            NoFightMainView.OnUpdateMessageBtn(消息栈类型.挑战, 1, main.消息栈, main.消息栈模板);     // as the invitation's handler does
            GameTestKit.InScene.Frames(5);
            Assert.True(main.消息栈[0].gameObject.activeInHierarchy);
            // The shown button is a copy; the template it was copied from must still be inactive.
            Assert.False(main.消息栈模板.activeSelf);
        }
    }

    /// <summary>The town and going back to the login as the start builds them, against the stand-in server.</summary>
    [Collection("Engine")]
    public class StartFaultsTests : IDisposable
    {
        /// <summary>
        /// Reuses the start-flow fixture's setup and teardown; Dispose hands cleanup to it.
        /// </summary>
        readonly StartFlowTests mStart = new StartFlowTests();

        public void Dispose() { mStart.Dispose(); }

        [Fact]
        public void TheTownHoldsTheTablesNpcsAndItsTransPointSoTheFindWayTrackerListsThem()
        {
            // Each script runs only after UntilUpdated, so the start's update step has finished
            // first.
            StartFlowTests.UntilUpdated();
            StartFlowTests.Run(StartFlowTests.Enter + "\ntap 非战斗主界面/寻路按钮\nframes 30");
            var rows = FindWayTrackerDialog.Inst.列表.GetComponentsInChildren<FindWayTrackerItem>().Select(r => r.Npc名.text);
            // Assert.Subset needs each of the three names among the tracker's rows; other rows may
            // also be there.
            Assert.Subset(rows.ToHashSet(), new[] { "土地公", "铁匠", SharedShowStrings.传送.ToString() }.ToHashSet());     // 土地公: the first main task's
        }

        [Fact]
        public void EnteringAgainAfterTheLoginHoldsOneCharacterRootWithTheNewPlayersHead()
        {
            StartFlowTests.UntilUpdated();
            StartFlowTests.Run(StartFlowTests.Enter + "\n" + StartFlowTests.Back);
            StartFlowTests.UntilUpdated();
            // The second entry logs in with another account, so a leftover root from the first
            // player would show up as a second "CharaRootNode".
            StartFlowTests.Run(StartFlowTests.Enter.Replace("tester", "tester2"));
            Assert.Single(UnityEngine.Object.FindObjectsOfType<UnityEngine.Transform>(), t => t.name == "CharaRootNode");
            Assert.NotNull(UnityEngine.GameObject.Find("CharaRootNode").transform.Find(LocalPlayer.Inst.ActorName));
        }

        [Fact]
        public void APlayerWhoLeavesForAnotherSceneLeavesHisRoomSoHisNextRoomIsHisOwn()
        {
            // Script steps open the copy-scene screen, create a room and confirm, with frames
            // between them for the screens to load.
            const string create = "\ntap 非战斗主界面/副本按钮\nframes 60\ntap 多人副本界面/创建房间按钮\nframes 30\ntap 创建房间/确认按钮\nframes 60";
            StartFlowTests.UntilUpdated();
            StartFlowTests.Run(StartFlowTests.Enter + create + "\ntype 副本房间界面/聊天面板/聊天框模板/输入框 @g 101"
                + "\ntap 副本房间界面/聊天面板/聊天框模板/发送按钮大组/发送按钮大\nframes 200\ntap 战斗主界面/退出副本按钮\nframes 10\ntap 确认提示/确认按钮\nframes 200" + create);
            var room = UISingleViewFadePanel<CopySceneRoomView>.Inst;     // a new room of his own, not 已在房间中 (he stayed in the one he left)
            // Room "2" shows that the second create made a new room instead of failing because the
            // player was still in the first.
            Assert.Equal("2", room.房间编号.text);
            Assert.Equal(LocalPlayer.Inst.ActorName, room.transform.Find("玩家0/玩家名字").GetComponent<UILabel>().text);
        }
    }
}
