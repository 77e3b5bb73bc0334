using System;
using System.IO;
using System.Linq;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Chara;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Template;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>编辑器给的部件：背包里的新物品标记，物品图标不带滚动相机</summary>
    [Collection("Engine")]
    public class PartsTests : IDisposable
    {
        readonly GameTestKit.InScene mScene = new GameTestKit.InScene();

        public PartsTests() { LocalPlayer.Inst.BaseInfo = new BaseCharacterInfo { Name = "悟空", Lv = 1 }; }

        public void Dispose() { mScene.Dispose(); }

        [Fact]
        public void ANewItemInTheBagShowsItsNewMark()
        {
            var log = new StringWriter();
            var was = Console.Out;
            Console.SetOut(log);
            IconViewDynamicItem icon;
            try
            {
                SharedUIViewData.LoadUIViewRes<CharacterBagView>(界面类型.人物背包界面);
                GameTestKit.InScene.Frames(10);
                mScene.Feed(接收消息类型.刷新背包, s => { s.Write((byte)BagType.bag); s.Write((short)30); s.Write((short)0); });
                // 任务奖励那样新得到的一个金创药
                mScene.Feed(接收消息类型.更新物品格子, s =>
                {
                    s.Write((byte)BagType.bag); s.Write((byte)1);
                    s.Write((short)0); s.Write(4001); s.Write((short)1); s.Write((byte)0); s.Write((byte)0);
                });
                var grid = ItemGridsViewPanel.Inst;
                UICamera.Tap(grid.标签页[(int)背包筛选类型.消耗品].gameObject);
                GameTestKit.InScene.Frames(5);
                icon = Assert.Single(grid.格子.GetComponentsInChildren<IconViewDynamicItem>());
            }
            finally { Console.SetOut(was); }
            Assert.DoesNotContain("[Exception]", log.ToString());
            Assert.DoesNotContain("Root For Bounds", log.ToString());     // 图标的滚动相机是格子的
            Assert.Equal(4001, icon.ItemData.id);
            Assert.True(icon.IsNewItem);
            Assert.True(((UISpriteEx)icon.新物品).NeedMakePixelPerfect);
        }
    }
}
