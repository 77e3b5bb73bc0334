/*
 * Mail view tests. Each feeds a mail list through InScene, loads the mail view and taps it, then
 * checks the C2S the game sent or the text it shows. One test takes an attachment and feeds the
 * bag-slot update that follows it. The other deletes the mail being read and checks that the list
 * row now showing the next mail opens it with one tap.
 */
using System;
using System.Linq;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Society;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class MailTests : IDisposable
    {
        readonly GameTestKit.InScene mScene = new GameTestKit.InScene();

        public void Dispose() { mScene.Dispose(); }

        [Fact]
        public void TakingTheAttachmentOfTheMailBeingReadBringsItsItemIntoTheBag()
        {
            mScene.Feed(接收消息类型.邮件列表, s =>
            {
                // Initial list with one mail; its fields follow, ending with the attachment count
                // and the attachment.
                s.Write((byte)邮件更新模式.初始化); s.Write(1);
                s.Write(7); s.Write((byte)邮件分类.玩家); s.Write("礼物"); s.Write("送你"); s.Write((byte)1); s.Write("八戒"); s.Write(0L); s.Write(0); s.Write(0L); s.Write(0); s.Write(0L); s.Write(-1L);
                // One attachment: item 4001, count 2, which the view shows as 金创药x2.
                s.Write((short)1); s.Write((short)0); s.Write(4001); s.Write((short)2); s.Write((byte)0); s.Write((byte)0);
            });
            var view = SharedUIViewData.LoadUIViewRes<MailView>(界面类型.邮件界面);
            GameTestKit.InScene.Frames(10);
            UICamera.Tap(view.邮件列表.Rows.Single());
            Assert.Equal("金创药x2", view.附件.text);

            UICamera.Tap(view.transform.Find("提取附件按钮").gameObject);
            // Skips any other C2S sent first; the fields are the mail ID, then the operation.
            var sent = mScene.Sent(2201);
            Assert.Equal(7, sent.Read(out int id));
            Assert.Equal((int)邮操作类型.提取附件, sent.Read(out int mode));

            // Bag slot 0 gets item 4001 with count 2.
            mScene.Feed(接收消息类型.更新物品格子, s => { s.Write((byte)BagType.bag); s.Write((byte)1); s.Write((short)0); s.Write(4001); s.Write((short)2); s.Write((byte)0); s.Write((byte)0); });
            Assert.Equal(2, AutoSingleT<SharedItemBag>.Inst[(short)0].count);
        }

        /// <summary>
        /// Writes one mail with no attachment: the trailing short is the attachment count.
        /// </summary>
        static void Mail(System.IO.Stream s, int id, string text)
        {
            s.Write(id); s.Write((byte)邮件分类.玩家); s.Write("信"); s.Write(text); s.Write((byte)1); s.Write("八戒"); s.Write(0L); s.Write(0); s.Write(0L); s.Write(0); s.Write(0L); s.Write(-1L); s.Write((short)0);
        }

        [Fact]
        public void AfterTheMailBeingReadIsDeletedOneTapOnTheNextReadsIt()
        {
            mScene.Feed(接收消息类型.邮件列表, s => { s.Write((byte)邮件更新模式.初始化); s.Write(2); Mail(s, 7, "送你"); Mail(s, 8, "再送你"); });
            var view = SharedUIViewData.LoadUIViewRes<MailView>(界面类型.邮件界面);
            GameTestKit.InScene.Frames(10);
            UICamera.Tap(view.邮件列表.Rows[0]);
            // Deletes mail 7, the one being read.
            mScene.Feed(接收消息类型.邮件列表, s => { s.Write((byte)邮件更新模式.删除); s.Write(1); Mail(s, 7, "送你"); });

            // After the deletion one row stays active and now shows mail 8.
            UICamera.Tap(view.邮件列表.Rows.Single(r => r.activeSelf));     // the row that showed the deleted mail, now the next one's
            Assert.Equal("再送你", view.邮件内容.text);
        }
    }
}
