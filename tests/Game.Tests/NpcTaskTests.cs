/*
 * Follows the task screen's go button for a talk task. The player walks to the task's NPC, his
 * dialogue opens, and each tap on the dialogue shows the next line. The tap on the last line sends
 * the talk event, message 603, with the NPC's id. Dispose removes the NPCs, the player's
 * controller and the camera, then the scene.
 */
using System;
using System.Linq;
using Assets.Script.Controllers;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.Tools.Maths;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.Task;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class NpcTaskTests : IDisposable
    {
        // the town's screens as the game opens them, the game's network on a test listener
        readonly GameTestKit.InScene mScene = new GameTestKit.InScene();
        /// <summary>
        /// Camera object made by Player(); null if the test failed before making it.
        /// </summary>
        GameObject mCamera;

        public void Dispose()
        {
            AutoSingleT<NpcManager>.Inst.RemoveAllNpc();
            LocalPlayer.Inst.DestoryController();
            if (null != mCamera) UnityEngine.Object.DestroyImmediate(mCamera);
            mScene.Dispose();
        }

        [Fact]
        public void TheTaskScreensGoButtonWalksToTheTasksNpcWhoseDialogueShowsEachLineAndTalksToHim()
        {
            mCamera = GameTestKit.InScene.Player();
            // Gives the collider controller a single ground segment, so the walk has something to
            // stand on.
            H2DColliderController.StaticSegments = new[] { new Segment2D(new Rect(-50, 0, 50, 0)) };     // the map's ground
            AutoSingleT<NpcManager>.Inst.NewNpc(10, true, 10, new Vector3(0, 1, 0));     // 土地公 by the player
            SharedUIViewData.LoadUIViewRes<NoFightMainView>(界面类型.非战斗主界面);
            // 拜见土地: talk to NPC 10 once
            mScene.Feed(接收消息类型.刷新任务信息, s => { s.Write((byte)1); s.Write(1); s.Write((byte)任务状态.进行中); s.Write((byte)1); s.Write((int)事件类型.对话NPC); s.Write(0); s.Write(1); });
            var view = SharedUIViewData.LoadUIViewRes<TaskMainUIView>(界面类型.任务界面);
            GameTestKit.InScene.Frames(10);
            UICamera.Tap(view.transform.Find("按钮").gameObject);
            // Thirty frames for the walk to the NPC and for his dialogue to open.
            GameTestKit.InScene.Frames(30);

            // Single asserts exactly one dialogue opened.
            var dialogue = UnityEngine.Object.FindObjectsOfType<NpcDialogueDialog>().Single();
            Assert.Equal("小猴子, 你来了.", dialogue.内容.内容);
            UICamera.Tap(dialogue.翻转面板);
            GameTestKit.InScene.Frames(2);
            Assert.Equal("城外有妖怪作乱.", dialogue.内容.内容);     // each line once, in order; the last one's tap talks to him
            UICamera.Tap(dialogue.翻转面板);
            // Sent returns the recorded 603 message's fields after its id: the event mode, then
            // the NPC id.
            var sent = mScene.Sent(603);
            Assert.Equal(new[] { (int)任务事件类型.对话, 10 }, new[] { sent.Read(out int mode), sent.Read(out int npc) });
        }
    }
}
