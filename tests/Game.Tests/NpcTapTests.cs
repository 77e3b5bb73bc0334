using System;
using System.Linq;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Template;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class NpcTapTests : IDisposable
    {
        readonly GameTestKit.InScene mScene = new GameTestKit.InScene();

        public void Dispose() { mScene.Dispose(); }

        [Fact]
        public void ItemsJustGottenShowInTheBagEachWithItsNewMark()
        {
            SharedUIViewData.LoadUIViewRes<CharacterBagView>(界面类型.人物背包界面);
            GameTestKit.InScene.Frames(10);
            foreach (int id in new[] { 4001, 5001 })       // 在线礼包的金创药和新手礼包
                mScene.Feed(接收消息类型.更新物品格子, s =>
                {
                    s.Write((byte)BagType.bag); s.Write((byte)1);       // 新得到的
                    s.Write((short)(id / 100)); s.Write(id); s.Write((short)1); s.Write((byte)0); s.Write((byte)0);
                });
            UICamera.Tap(ItemGridsViewPanel.Inst.标签页[(int)背包筛选类型.消耗品].gameObject);
            GameTestKit.InScene.Frames(5);

            var icons = ItemGridsViewPanel.Inst.格子.GetComponentsInChildren<IconViewDynamicItem>().Where(i => i.ItemData.index >= 40).ToArray();
            Assert.Equal(new[] { 4001, 5001 }, icons.Select(i => i.ItemData.id).OrderBy(i => i));
            Assert.All(icons, i => Assert.NotNull(i.新物品));
        }
    }
}
