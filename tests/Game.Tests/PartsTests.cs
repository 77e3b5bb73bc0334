/*
 * Checks parts of the bag and ranking screens under InScene: a newly gotten item's mark in the
 * bag, the worn equipment cells of a selected ranking row, and switching the ranking preview
 * between two jobs. ConsoleOutput captures what the engine logs, so tests can assert no exception
 * was written. xUnit makes a new instance for each test, so the constructor gives every test the
 * same local player.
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
using Assets.Script.UIView.Chara;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Society;
using Assets.Script.UIView.Template;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>编辑器给的部件：排行榜的装备格，背包里的新物品标记，物品图标不带滚动相机</summary>
    [Collection("Engine")]
    public class PartsTests : IDisposable
    {
        readonly GameTestKit.InScene mScene = new GameTestKit.InScene();

        /// <summary>
        /// Each test starts with this name and level 1 for the local player.
        /// </summary>
        public PartsTests() { LocalPlayer.Inst.BaseInfo = new BaseCharacterInfo { Name = "悟空", Lv = 1 }; }

        public void Dispose() { mScene.Dispose(); }

        [Fact]
        public void ANewItemInTheBagShowsItsNewMark()
        {
            IconViewDynamicItem icon = null;
            // The icon is assigned inside the captured action and checked after the log is in
            // hand.
            string log = GameTestKit.ConsoleOutput(() =>
            {
                SharedUIViewData.LoadUIViewRes<CharacterBagView>(界面类型.人物背包界面);
                GameTestKit.InScene.Frames(10);
                // A bag refresh with 30 and no item records, so the bag starts empty before the
                // update.
                mScene.Feed(接收消息类型.刷新背包, s => { s.Write((byte)BagType.bag); s.Write((short)30); s.Write((short)0); });
                // 任务奖励那样新得到的一个金创药
                mScene.Feed(接收消息类型.更新物品格子, s =>
                {
                    // The byte 1 flags the slot update as a newly gotten item.
                    s.Write((byte)BagType.bag); s.Write((byte)1);
                    s.Write((short)0); s.Write(4001); s.Write((short)1); s.Write((byte)0); s.Write((byte)0);
                });
                var grid = ItemGridsViewPanel.Inst;
                UICamera.Tap(grid.标签页[(int)背包筛选类型.消耗品].gameObject);
                GameTestKit.InScene.Frames(5);
                // The refresh emptied the bag, so this is the only icon.
                icon = Assert.Single(grid.格子.GetComponentsInChildren<IconViewDynamicItem>());
            });
            Assert.DoesNotContain("[Exception]", log);
            Assert.DoesNotContain("Root For Bounds", log);     // 图标的滚动相机是格子的
            Assert.Equal(4001, icon.ItemData.id);
            Assert.True(icon.IsNewItem);
            // The new mark is a UISpriteEx that asks to be made pixel perfect.
            Assert.True(((UISpriteEx)icon.新物品).NeedMakePixelPerfect);
        }

        [Fact]
        public void ASelectedRankingRowShowsThePlayersWornEquipmentInItsCells()
        {
            var view = SharedUIViewData.LoadUIViewRes<RankingView>(界面类型.排行榜界面);
            GameTestKit.InScene.Frames(10);
            mScene.Feed(接收消息类型.获取排行, s =>
            {
                s.Write((int)排行榜分类.战力); s.Write(1); s.Write(1); s.Write(1); s.Write(1);
                // One row: rank, id, name, job, level 3, two numbers, an empty string, then one
                // equipment record.
                s.Write(1); s.Write("id八戒"); s.Write("八戒"); s.Write((byte)1); s.Write(3); s.Write(150); s.Write(150L); s.Write(""); s.Write((short)1);
                // 穿着的九齿钉耙：格子，ID，数量，绑定；强化，等级，孔数，前后缀与技能，属性数，镶嵌数
                s.Write((short)装备物品类型.武器); s.Write(1002); s.Write((short)1); s.Write((byte)0); s.Write((byte)0);
                s.Write(0); s.Write(1); s.Write(0); for (int i = 0; i < 7; i++) s.Write(0); s.Write((byte)0); s.Write((byte)0); s.Write((byte)0); s.Write((byte)0);
            });
            // Selecting the first row shows that player's name, level and equipment.
            UICamera.Tap(view.列表.Rows.First());
            GameTestKit.InScene.Frames(20);
            Assert.Equal("八戒\n3" + SharedShowStrings.级, view.选中玩家名字等级.text);
            Assert.Equal(1002, view.装备格[(int)装备物品类型.武器].GetComponentInChildren<IconViewDynamicItem>().ItemData.id);
            // Only a weapon was sent, so the head cell holds no icon.
            Assert.Null(view.装备格[(int)装备物品类型.头部].GetComponentInChildren<IconViewDynamicItem>());
        }

        [Fact]
        public void ChoosingARankingRowThenAnotherJobsRowShowsTheirModelsWithoutAFault()
        {
            var camera = GameTestKit.InScene.Player();     // the models read, as at the login
            var view = SharedUIViewData.LoadUIViewRes<RankingView>(界面类型.排行榜界面);
            GameTestKit.InScene.Frames(10);
            mScene.Feed(接收消息类型.获取排行, s =>
            {
                s.Write((int)排行榜分类.战力); s.Write(1); s.Write(1); s.Write(1); s.Write(2);
                s.Write(1); s.Write("id悟空"); s.Write("悟空"); s.Write((byte)0); s.Write(3); s.Write(150); s.Write(150L); s.Write(""); s.Write((short)0);
                // The second row's job byte differs from the first, so the preview has to load
                // another job's model.
                s.Write(2); s.Write("id八戒"); s.Write("八戒"); s.Write((byte)1); s.Write(3); s.Write(140); s.Write(140L); s.Write(""); s.Write((short)0);
            });
            string log = GameTestKit.ConsoleOutput(() => { foreach (var row in view.列表.Rows.Take(2)) { UICamera.Tap(row); GameTestKit.InScene.Frames(20); } });     // the preview's model of each job
            Assert.DoesNotContain("[Exception]", log);
            // Removes the controller and camera that Player() made; this test cleans them up
            // itself.
            LocalPlayer.Inst.DestoryController();
            UnityEngine.Object.DestroyImmediate(camera);
        }
    }
}
