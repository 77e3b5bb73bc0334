/*
 * Checks three popups. The sell dialog keeps its quantity within the held count and sends the slot
 * and count. The gotten-items dialog names money like an item. The friends input shows its title
 * and sends the typed name. Tap finds a part by path under a view and runs five frames so the
 * popup can react.
 */
using System;
using System.Linq;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.Society;
using Assets.Script.UIView.Template;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class PopupsTests : IDisposable
    {
        readonly GameTestKit.InScene mScene = new GameTestKit.InScene();

        public void Dispose() { mScene.Dispose(); }

        /// <summary>
        /// Taps the child at the given path under the view, then runs five frames.
        /// </summary>
        static void Tap(Component view, string part)
        {
            UICamera.Tap(view.transform.Find(part).gameObject);
            GameTestKit.InScene.Frames(5);
        }

        [Fact]
        public void SellingFromTheBagCountsNoMoreThanTheItemsHeld()
        {
            SharedUIViewData.LoadUIViewRes<CharacterBagView>(界面类型.人物背包界面);
            GameTestKit.InScene.Frames(10);
            mScene.Feed(接收消息类型.刷新背包, s =>
            {
                // A bag of 30 with one record: slot 3 holding 5 of item 4001.
                s.Write((byte)BagType.bag); s.Write((short)30); s.Write((short)1);
                s.Write((short)3); s.Write(4001); s.Write((short)5); s.Write((byte)0); s.Write((byte)0);
            });
            var grid = ItemGridsViewPanel.Inst;
            UICamera.Tap(grid.标签页[(int)背包筛选类型.消耗品].gameObject);
            GameTestKit.InScene.Frames(5);
            UICamera.Tap(grid.格子.GetComponentInChildren<IconViewDynamicItem>().gameObject);
            GameTestKit.InScene.Frames(10);
            UICamera.Tap(UISingleViewFadePanel<BagItemPresentView>.Inst.出售按钮.gameObject);
            GameTestKit.InScene.Frames(5);

            var sell = UnityEngine.Object.FindObjectOfType<ItemBuySellPopupDialog>();
            // The quantity starts at the full count held.
            Assert.Equal("5", sell.数量.value);
            Tap(sell, "加十按钮");
            // Adding ten is capped at the 5 held.
            Assert.Equal("5", sell.数量.value);
            Tap(sell, "减十按钮");
            // Taking ten away stops at 1.
            Assert.Equal("1", sell.数量.value);
            Tap(sell, "加一按钮");
            // The quantity is now 2 and the total 4, so 2 apiece.
            Assert.Equal("4", sell.总价格.text);
            UICamera.Tap(sell.确认按钮.gameObject);
            // The sell request carries the slot index and then the count.
            var sent = mScene.Sent(502);
            Assert.Equal(3, sent.Read(out int index));
            Assert.Equal(2, sent.Read(out int count));
        }

        [Fact]
        public void TheGottenItemsPopupNamesTheMoneyAsTheItems()
        {
            // After 5001 and a count of 2 come two id-amount pairs: item 3001 × 5 and the copper
            // currency × 1000.
            mScene.Feed(接收消息类型.使用礼包反馈, s => { s.Write(5001); s.Write(2); s.Write(3001); s.Write(5); s.Write((int)货币类型.铜钱); s.Write(1000); });
            var names = UnityEngine.Object.FindObjectOfType<GottaItemDialog>().GetComponentsInChildren<IconViewStaticItem>().Select(i => i.物品名.text);
            Assert.Equal(new[] { "玄铁", "铜钱" }, names);
        }

        [Fact]
        public void TheFriendsInputPopupShowsItsTitleAndInvitesTheTypedName()
        {
            var friends = SharedUIViewData.LoadUIViewRes<FriendView>(界面类型.好友界面);
            GameTestKit.InScene.Frames(10);
            Tap(friends, "添加好友按钮");

            var input = UnityEngine.Object.FindObjectOfType<Input1Btn2Dialog>();
            Assert.Equal(SharedShowStrings.添加好友.ToString(), input.标题.text);
            UICamera.Type(input.输入框.gameObject, "八戒", false);
            UICamera.Tap(input.确认按钮.gameObject);
            var sent = mScene.Sent(701);
            // Only a name was typed, so the id field goes out empty.
            Assert.Equal("", sent.Read(out string id));
            Assert.Equal("八戒", sent.Read(out string name));
        }
    }
}
