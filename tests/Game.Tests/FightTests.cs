/*
 * Drives fight and movement code through the real engine loop. Each FightInSceneTests case builds
 * a GameTestKit.InScene (loaded UI, a scene logic model and a loopback socket on the server's
 * side), spawns the local player's controller when it needs one, and then feeds S2C messages or
 * holds keys. It checks the C2S messages the game sent back and where the characters stand.
 * HostedFightTests instead script taps and holds through StartFlowTests from the start into scene
 * 101, and judge by monster counts and summed HP. The server alias reaches the server assembly's
 * hosted attack interval, and the shared "Engine" collection runs these tests one after another
 * with the other engine-bound tests.
 */
extern alias server;
using System;
using System.IO;
using System.Linq;
using Assets.Script.Controllers;
using Assets.Script.Loader;
using Assets.Script.Network.Messages;
using Assets.Script.Objects;
using Assets.Script.Objects.Characters;
using Assets.Script.Tools;
using Assets.Script.UIView;
using Assets.Script.UIView.Main;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Fights in a scene: the attack's facing and start place, the characters' movable bounds, a walk through a trans point, another player's walk.</summary>
    [Collection("Engine")]
    public class FightInSceneTests : IDisposable
    {
        readonly GameTestKit.InScene mScene = new GameTestKit.InScene();
        GameObject mCamera;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts at level 1; the InScene
        /// field initializer has already run by the time this body runs.
        /// </summary>
        public FightInSceneTests() { LocalPlayer.Inst.BaseInfo.SetLv(1); }

        /// <summary>
        /// Tears down in reverse of setup: the controller and camera first, then the scene, whose
        /// Dispose closes the connection and clears the UI.
        /// </summary>
        public void Dispose()
        {
            LocalPlayer.Inst.DestoryController();
            // Tests that never call Player leave mCamera unset.
            if (null != mCamera) UnityEngine.Object.DestroyImmediate(mCamera);
            mScene.Dispose();
        }

        /// <summary>
        /// Spawns the map camera and the local player's controller as a loaded map would.
        /// Model.list is read only while the model manager has not finished a load, so later tests
        /// in the same process reuse the first read. Three frames then run before the test acts.
        /// </summary>
        void Player()
        {
            mCamera = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("PrefabObject/Map2DMainCamera"));
            var models = ModelResourceManager.FindManager();
            if (!models.CharaModelLoadOvered)
            {
                models.Read(new MemoryStream(File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "Model.list"))));
                ModelResourceManager.OnLoadCharaModel();
            }
            Assert.True(LocalPlayer.Inst.BuildController());
            GameTestKit.InScene.Frames(3);
        }

        [Fact]
        public void AnAttackSendsThePlayersFacingAndARefusalKeepsHimWhereHeStood()
        {
            Player();
            // Recorded before the attack to compare with where the player ends up after the
            // refusal.
            var at = LocalPlayer.Inst.Controller.transform.localPosition;
            LocalPlayer.Inst.OnAttackOperate(true);
            // Sent(305) skips any other C2S sent first, and the first int read back is the facing;
            // a newly built player is expected to face right.
            Assert.Equal((int)ActorFaceRight.Right, mScene.Sent(305).Read(out int face));

            // Feeds back the skill just used with a trailing 0 byte, the case this test treats as
            // a refusal; the player must stay within 0.5 units of where he stood.
            mScene.Feed(接收消息类型.攻击反馈, s => { s.Write(LocalPlayer.Inst.NowSkillCode); s.Write((byte)0); });
            Assert.True(Vector3.Distance(at, LocalPlayer.Inst.Controller.transform.localPosition) < 0.5f);     // not pulled to (0,0,0)
        }

        [Fact]
        public void AnotherCharactersMovableBoundsAreTheScenesEdge()
        {
            // Set before the controller is added, so InSceneRect reads this value; the negative
            // height must pass through unchanged.
            mScene.Model.SceneEdge = new Rect(0, 0, 40, -10);
            var other = new GameObject("other").AddComponent<H2DPlayerController>();
            var edge = other.InSceneRect;
            // Rect is a struct, so the copy in edge survives destroying the object.
            UnityEngine.Object.DestroyImmediate(other.gameObject);
            Assert.Equal(mScene.Model.SceneEdge, edge);
        }

        [Fact]
        public void AWalkThroughATransPointEndsWithAStopWhereThePlayerStands()
        {
            mScene.Model.SceneEdge = new Rect(0, 0, 40, -10);
            Player();
            var me = LocalPlayer.Inst.Controller.transform;
            // CreatePrimitive already gives the cube a collider, which is turned into a trigger
            // below.
            var point = GameObject.CreatePrimitive(PrimitiveType.Cube);      // as the map makes one: a trigger with a rigidbody
            point.transform.localPosition = me.localPosition + new Vector3(1.5f, 0f, 0f);
            point.AddComponent<Rigidbody>();
            point.AddComponent<SceneTransPoint>().章节关卡传送 = true;
            point.collider.isTrigger = true;
            // Forty frames holding right are meant to carry the player into the point 1.5 units to
            // his right; three frames after release let the final move go out.
            Input.HoldKey(KeyCode.RightArrow, true);
            GameTestKit.InScene.Frames(40);
            Input.HoldKey(KeyCode.RightArrow, false);
            GameTestKit.InScene.Frames(3);
            UnityEngine.Object.DestroyImmediate(point);
            // SentSoFar drains every buffered C2S; the last 303 must be a stop whose x is in
            // hundredths, matched to zero decimals, e.g. a final x of 3.27 is sent as 327.
            var last = mScene.SentSoFar().Last(m => m.Key == 303).Value;       // the last move the others are told of
            Assert.Equal((int)ActorMoveDir.stop, last.Read(out int dir));
            Assert.Equal(me.localPosition.x * 100f, last.Read(out float x), 0);
        }

        [Fact]
        public void AnotherPlayerWalksFromWhereHisMoveSaysEvenInTheFrameHeEntered()
        {
            mScene.Model.SceneEdge = new Rect(0, 0, 40, -10);
            Player();
            // Positions in these messages are in hundredths, so 400.0 places him at x 4 on
            // entering.
            mScene.Queue(接收消息类型.进入场景, s =>       // as the server tells of a player: id, name, job, enemy 0, level, x, y ...
            {
                s.Write(1); s.Write("20001"); s.Write("他"); s.Write(1); s.Write(0); s.Write(1); s.Write(400.0); s.Write(600.0);
                s.Write((byte)0); s.Write(0.0); s.Write((byte)0); s.Write(100); s.Write(100); s.Write(0); s.Write(0); s.Write((byte)0); s.Write((byte)0);
                s.Write((byte)0); s.Write(0.3); s.Write(0); s.Write(0L); s.Write((byte)0); s.Write((byte)0); s.Write((byte)0); s.Write((byte)0); s.Write(0);
            });
            // Queued without an update, so the enter and the move (500.0, that is x 5, walking
            // right) are handled in the same UpdateImpl call below.
            mScene.Queue(接收消息类型.生物移动, s => { s.Write("20001"); s.Write((int)ActorMoveDir.right); s.Write(500.0); s.Write(600.0); s.Write(0.0); });
            mScene.Model.UpdateImpl();      // both in one frame: his controller starts on the next
            var him = CharaActorManager.FindActor("20001").Controller.transform;
            // Right after that update he stands at the move's x of 5, to one decimal, not the 4 he
            // entered at.
            Assert.Equal(5f, him.localPosition.x, 1);
            GameTestKit.InScene.Frames(10);
            // Once his controller runs, ten frames must carry him past 5.5.
            Assert.True(him.localPosition.x > 5.5f, "he walks right: " + him.localPosition.x);
        }
    }

    /// <summary>The fight in scene 101 as the start reaches it: a combo, a walk to the next monster, hosting (托管), where the stand-in server fights for the hosted player until he cancels.</summary>
    [Collection("Engine")]
    public class HostedFightTests : IDisposable
    {
        /// <summary>
        /// Kept so that its Dispose tears down what the start flow built after each test here.
        /// </summary>
        readonly StartFlowTests mStart = new StartFlowTests();

        public void Dispose() { mStart.Dispose(); }

        /// <summary>
        /// Summed over every monster, so any hit on any monster lowers it.
        /// </summary>
        static int MonstersHP() { return AutoSingleT<MonsterManager>.Inst.AllObjs.Sum(m => m.BaseInfo.HP); }

        const string To101 = @"
tap 非战斗主界面/聊天区面板
frames 30
type 聊天界面/聊天输入 @g 101
tap 聊天界面/聊天输入/发送按钮
frames 200
tap 战前指导界面/指导图片
frames 40
tap 战前指导界面/指导图片
frames 40";

        [Fact]
        public void AfterAKillAWalkOfTwoUnitsReachesTheNextMonster()
        {
            StartFlowTests.UntilUpdated();
            StartFlowTests.Run(StartFlowTests.Enter + To101);
            var monsters = AutoSingleT<MonsterManager>.Inst;
            int count = monsters.Count;
            // Up to 30 rounds of holding attack for 30 frames then waiting 10, stopping as soon as
            // one monster is gone.
            for (int i = 0; i < 30 && monsters.Count == count; i++) StartFlowTests.Run("hold 战斗主界面/攻击按钮 30\nframes 10");
            Assert.Equal(count - 1, monsters.Count);        // the first 小妖, two units ahead
            Assert.NotEqual("1", GameObject.Find("提示信息模板/连击提示/连击数").GetComponent<UILabel>().text);     // its hits in a row count as a combo
            StartFlowTests.Run("frames 30");      // the last attack ends
            int hp = MonstersHP();
            // Twenty frames on the right stick, then attacks; a lower HP sum proves the next
            // monster was reached and hit.
            StartFlowTests.Run("hold 战斗主界面/移动摇杆/右滑动区 20\nhold 战斗主界面/攻击按钮 60\nframes 30");     // two units on, to the next
            Assert.True(MonstersHP() < hp, "the next 小妖 is hit");
        }

        [Fact]
        public void TheServerKillsTheMonstersForAHostedPlayerUntilHeCancels()
        {
            StartFlowTests.UntilUpdated();
            // Tapping 未托管 turns hosting on, leaving the fighting to the server.
            StartFlowTests.Run(StartFlowTests.Enter + To101 + "\ntap 战斗主界面/未托管组/未托管");
            var monsters = AutoSingleT<MonsterManager>.Inst;
            int count = monsters.Count;
            // Up to 200 rounds of 10 frames, about 2000 frames, for the server to kill one
            // monster.
            for (int i = 0; i < 200 && monsters.Count == count; i++) StartFlowTests.Run("frames 10");
            Assert.Equal(count - 1, monsters.Count);        // the nearest one died and left
            Assert.True(UISingleViewFadePanel<FightingMainView>.Inst.经验条.value > 0);     // its experience

            // Tapping 托管中 cancels hosting.
            StartFlowTests.Run("tap 战斗主界面/托管中\nframes 60");
            Assert.False(LocalPlayer.Inst.InAutoFight);
            int hp = MonstersHP();
            // Waiting twice the server's hosted attack interval, in milliseconds, leaves room for
            // two attacks had hosting stayed on; an unchanged HP sum shows none came.
            System.Threading.Thread.Sleep(2 * server::GameServer.Server.托管攻击间隔);
            StartFlowTests.Run("frames 60");
            Assert.Equal(hp, MonstersHP());
        }
    }
}
