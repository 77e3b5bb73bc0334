/*
 * Tests how the game handles the local player's death and buffs by feeding server messages into
 * the scene and checking the popups that result. Each test runs against a fresh scene with a
 * camera-bearing player. Battle events go through the Event helper, which writes the event header
 * for the local player and then runs the logic model so the events reach the screens. Dispose puts
 * back the actor id and alive flag that the constructor and the death change, then tears down the
 * player, the camera and the scene.
 */
using System;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.UIView.Popup;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Death and revival, and the buffs: the death popup's cost by the death count, the buff list's closing.</summary>
    [Collection("Engine")]
    public class ReviveTests : IDisposable
    {
        readonly GameTestKit.InScene mScene = new GameTestKit.InScene();
        readonly GameObject mCamera;
        /// <summary>
        /// Field initialisers run before the constructor body, so this captures the id in use
        /// before the constructor sets "p1"; Dispose restores it.
        /// </summary>
        readonly string mActorId = LocalPlayer.Inst.BaseInfo.actorId;

        public ReviveTests()
        {
            // Gold 0 means the popup can't offer revival for gold, which the death test relies on
            // when it expects a disabled revive button.
            LocalPlayer.Inst.ConsumeInfo = new PlayerConsumeInfo { Level = 1, Gold = 0 };
            LocalPlayer.Inst.BaseInfo.actorId = "p1";      // the events find the player by it
            mCamera = GameTestKit.InScene.Player();
            // A few frames let the player's controller and camera settle before any message is
            // fed.
            GameTestKit.InScene.Frames(3);
        }

        public void Dispose()
        {
            LocalPlayer.Inst.BaseInfo.actorId = mActorId;
            LocalPlayer.Inst.Alive = true;
            // The controller goes before the camera and scene it was built in.
            LocalPlayer.Inst.DestoryController();
            UnityEngine.Object.DestroyImmediate(mCamera);
            mScene.Dispose();
        }

        void Event(战斗事件 t, Action<System.IO.Stream> fields)
        {
            // Battle event layout: a short event count (1), the event type byte, the local
            // player's actor id, then the type's own fields from the caller.
            mScene.Feed(接收消息类型.战斗事件, s => { s.Write((short)1); s.Write((byte)t); s.Write(LocalPlayer.Inst.ActorID); fields(s); });
            for (int i = 0; i < 30; i++) { mScene.Model.UpdateImpl(); EngineLoop.RunFrame(); }     // the logic hands the events on
        }

        [Fact]
        public void TheSecondDeathWantsTwoRelifeItemsAndLeavingIsFree()
        {
            mScene.Feed(接收消息类型.刷新背包, s =>
            {
                // Bag refresh: bag type, capacity 30, one entry; then that entry's grid index 0,
                // item id 4001, count 1 and two zero flag bytes.
                s.Write((byte)BagType.bag); s.Write((short)30); s.Write((short)1);
                s.Write((short)0); s.Write(4001); s.Write((short)1); s.Write((byte)0); s.Write((byte)0);     // one 金创药, the relife item
            });
            Event(战斗事件.生物死亡, s => { s.Write(2); s.Write(0); s.Write("小妖"); });

            var dlg = DeathPopupDialog.Inst;
            // "1/2" is the one relife item held against the two this death asks for.
            Assert.Equal("[ffffff]1/2", dlg.道具数量.text);
            Assert.False(dlg.复活按钮.isEnabled);       // no gold either
            UICamera.Tap(dlg.取消按钮.gameObject);
            mScene.Sent(1002);      // 退出副本
        }

        [Fact]
        public void TheBuffListClosesWhenItsLastBuffEnds()
        {
            Event(战斗事件.增加buff, s => { s.Write(3); s.Write(30000L); });       // 大力, not a fighting buff
            PopupDialogView.Popup(弹框类型.状态列表);
            GameTestKit.InScene.Frames(5);
            Assert.Equal("大力", BufferListDialog.Inst.GetComponentInChildren<Assets.Script.UIView.Skill.BufferItem>().状态名.text);

            // Removing buff 3, the only one the list showed, empties it, and the dialog then
            // closes itself so its Inst reads null.
            Event(战斗事件.移除buff, s => s.Write(3));
            GameTestKit.InScene.Frames(10);
            Assert.Null(BufferListDialog.Inst);
        }
    }
}
