/*
 * Opens fight and shop screens as the game does, feeds server answers and checks the labels, the
 * enabled buttons and the requests sent back. The arena test feeds a scene-ready message with a
 * countdown in milliseconds and follows the label through frames until it hides. The shop test
 * opens the shop through the NPC function with enough level and money, feeds its item list and
 * buys the first item through the confirm popup.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Popup;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Shared;
using Assets.Script.Text;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ScreensMoreTests : IDisposable
    {
        // more screens as the game opens them, the game's network on a test listener
        readonly GameTestKit.InScene mScene = new GameTestKit.InScene();

        public void Dispose() { mScene.Dispose(); }

        static void Frames(int n) { GameTestKit.InScene.Frames(n); }

        [Fact]
        public void TheArenasStartCountdownShowsTheSecondsLeftAndHidesAtZero()
        {
            var main = SharedUIViewData.LoadUIViewRes<FightingMainView>(界面类型.战斗主界面);
            Frames(10);
            // 3000 ms is shown as "3".
            mScene.Feed(接收消息类型.场景加载完毕, s => s.Write(3000));     // the scene is ready: 3 seconds to the start
            Assert.True(main.竞技场开始.gameObject.activeSelf);
            Assert.Equal("3", main.竞技场开始.倒计时.Text);
            Frames(60);
            // Sixty frames later "1" is left.
            Assert.Equal("1", main.竞技场开始.倒计时.Text);
            Frames(40);
            // Forty more frames take it past zero, and the countdown hides.
            Assert.False(main.竞技场开始.gameObject.activeSelf);
        }

        [Fact]
        public void TheGambleShopShowsTheItemsOfItsAnswerAndBuyingSendsTheRequest()
        {
            // With 1000 money, a price of 300 can be paid and a price of 5000 can't.
            LocalPlayer.Inst.ConsumeInfo = new PlayerConsumeInfo { Level = 15, Money = 1000 };     // the shop's opening level
            NpcFunctionDialog.OnExcuteNpcFunction(Npc功能类型.天命商店);     // the NPC's function opens it
            Frames(10);
            mScene.Feed(接收消息类型.刷新赌博商店, s =>
            {
                s.Write(3); s.Write(2);     // times bought, two items: index, item type, part, currency, price
                s.Write(4); s.Write((int)物品类型.装备); s.Write((int)装备物品类型.武器); s.Write((int)货币类型.铜钱); s.Write(300);
                s.Write(7); s.Write((int)物品类型.装备); s.Write((int)装备物品类型.胸部); s.Write((int)货币类型.铜钱); s.Write(5000);
            });
            var shop = GambleShopView.Inst;
            // The first field of the answer, 3, is the times-bought label.
            Assert.Equal("3", shop.购买次数.text);
            var rows = shop.列表.GetComponentsInChildren<GambleShopItem>();
            Assert.Equal(new[] { "300", "5000" }, rows.Select(r => r.价格.text));
            Assert.Equal(new[] { true, false }, rows.Select(r => r.购买按钮.isEnabled));     // not money enough for the second

            UICamera.Tap(rows[0].购买按钮.gameObject);
            Frames(5);
            var popup = UnityEngine.Object.FindObjectOfType<ItemBuySellPopupDialog>();
            UICamera.Tap(popup.确认按钮.gameObject);
            // Buying sends message 513 with the item's index from the answer (4), not its row
            // position.
            Assert.Equal(4, mScene.Sent(513).Read(out int index));
        }
    }
}
