/*
 * Plays taps through the town scene. Tapping an NPC by the player opens the scene object dialog,
 * then his function dialog, then his task list. A second test feeds two bag-slot updates and
 * checks the consumables tab marks both items as new. InScene supplies the scene and Feed pushes
 * server messages into it. Dispose removes the NPCs, destroys the objects the test made, then the
 * scene.
 */
using System;
using System.Linq;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.Template;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class NpcTapTests : IDisposable
    {
        readonly GameTestKit.InScene mScene = new GameTestKit.InScene();
        /// <summary>
        /// Objects a test creates, destroyed in Dispose even when an assert fails.
        /// </summary>
        readonly System.Collections.Generic.List<GameObject> mMade = new System.Collections.Generic.List<GameObject>();

        public void Dispose()
        {
            AutoSingleT<NpcManager>.Inst.RemoveAllNpc();
            mMade.ForEach(UnityEngine.Object.DestroyImmediate);     // 相机和玩家
            mScene.Dispose();
        }

        [Fact]
        public void TappingAnNpcByThePlayerOpensHisFunctionsAndHisTaskList()
        {
            mMade.Add(GameTestKit.InScene.Player());
            mMade.Add(LocalPlayer.Inst.Controller);
            var npc = AutoSingleT<NpcManager>.Inst.NewNpc(10, true, 10, new Vector3(0, 1, 0));     // 玩家身边的土地公
            SharedUIViewData.LoadUIViewRes<NoFightMainView>(界面类型.非战斗主界面);
            // Two task records, ids 1 and 4, each in progress with one talk-to-NPC event.
            mScene.Feed(接收消息类型.刷新任务信息, s =>       // 拜见土地和土地的嘱托：都是和他对话
            {
                s.Write((byte)2);
                foreach (int id in new[] { 1, 4 }) { s.Write(id); s.Write((byte)任务状态.进行中); s.Write((byte)1); s.Write((int)事件类型.对话NPC); s.Write(0); s.Write(1); }
            });
            // Lets the views load and take in the fed tasks before the taps.
            GameTestKit.InScene.Frames(10);

            UICamera.Tap(npc.Controller);
            GameTestKit.InScene.Frames(5);
            // Taps the first listed object's row, the parent of its name label, to open that NPC's
            // functions.
            UICamera.Tap(UnityEngine.Object.FindObjectOfType<SceneObjectDialog>().对象名[0].transform.parent.gameObject);
            GameTestKit.InScene.Frames(5);
            var functions = UnityEngine.Object.FindObjectOfType<NpcFunctionDialog>();
            Assert.Equal("杂货铺", functions.功能名[1].text);
            UICamera.Tap(functions.功能名[0].transform.parent.gameObject);      // 任务
            GameTestKit.InScene.Frames(5);

            var tasks = UnityEngine.Object.FindObjectOfType<MoreTaskListDialog>();
            // Task names are read from the rows' Label2 labels in list order.
            Assert.Equal(new[] { "拜见土地", "土地的嘱托" }, tasks.列表.GetComponentsInChildren<UILabel>().Where(l => l.name == "Label2").Select(l => l.text));
        }

        [Fact]
        public void ItemsJustGottenShowInTheBagEachWithItsNewMark()
        {
            SharedUIViewData.LoadUIViewRes<CharacterBagView>(界面类型.人物背包界面);
            GameTestKit.InScene.Frames(10);
            foreach (int id in new[] { 4001, 5001 })       // 在线礼包的金创药和新手礼包
                mScene.Feed(接收消息类型.更新物品格子, s =>
                {
                    s.Write((byte)BagType.bag); s.Write((byte)1);       // 新得到的
                    // The slot index is id / 100, so 4001 lands in slot 40 and 5001 in slot 50.
                    s.Write((short)(id / 100)); s.Write(id); s.Write((short)1); s.Write((byte)0); s.Write((byte)0);
                });
            UICamera.Tap(ItemGridsViewPanel.Inst.标签页[(int)背包筛选类型.消耗品].gameObject);
            GameTestKit.InScene.Frames(5);

            // Keeping slots 40 and above leaves only the two fed items, whatever else the bag
            // holds.
            var icons = ItemGridsViewPanel.Inst.格子.GetComponentsInChildren<IconViewDynamicItem>().Where(i => i.ItemData.index >= 40).ToArray();
            Assert.Equal(new[] { 4001, 5001 }, icons.Select(i => i.ItemData.id).OrderBy(i => i));
            Assert.All(icons, i => Assert.NotNull(i.新物品));
        }
    }
}
