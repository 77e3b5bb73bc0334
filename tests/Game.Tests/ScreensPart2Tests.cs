/*
 * Drives the game's screens end to end through a per-test scene. Each test seeds state by setting
 * LocalPlayer data or by feeding server answers, opens a screen or popup, runs frames, then taps
 * or types on its widgets. It checks both the labels shown and the requests the game sent. Answers
 * are built field by field into a stream, each Write adding one field as wide as its argument
 * (byte, short, int, long or string). Requests are read back with Read(out ...) in field order.
 * Frames are run after loads, taps and answers whose effects appear only over later frames, before
 * their widgets are read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Activity;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.CopyScene;
using Assets.Script.UIView.PVP;
using Assets.Script.UIView.Society;
using Assets.Script.UIView.VIP;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one at a time. These tests share engine-wide singletons
    /// such as LocalPlayer.Inst and the 2D UI root, so running them side by side would let their
    /// state mix.
    /// </summary>
    [Collection("Engine")]
    public class ScreensPart2Tests : IDisposable
    {
        // The game as it opens its screens (GameTestKit.InScene): the screen root under an in-scene logic, the game server's connection to a test listener.
        readonly GameTestKit.InScene mScene = new GameTestKit.InScene();

        /// <summary>
        /// xUnit builds a new instance of this class for each test and calls Dispose after it, so
        /// every test gets its own scene, released here.
        /// </summary>
        public void Dispose() { mScene.Dispose(); }

        /// <summary>
        /// Advances the engine by n frames. Loads, popups and fades are given frames before the
        /// tests read or tap their widgets.
        /// </summary>
        static void Frames(int n) { GameTestKit.InScene.Frames(n); }

        /// <summary>The ids of the requests that the game has sent so far, each with its fields.</summary>
        List<KeyValuePair<int, Stream>> Sent() { return mScene.SentSoFar(); }

        /// <summary>Sends the game an answer (id and fields, unpacked) and runs frames until its handler has run.</summary>
        void Answer(int id, Action<Stream> fields) { mScene.Feed((接收消息类型)id, fields); }

        /// <summary>
        /// Returns the last PopupDialogView under the 2D UI root, or null when none is open
        /// (LastOrDefault). Tests rely on this both to reach the current dialog and to prove that
        /// none appeared.
        /// </summary>
        PopupDialogView Popup() { return SingletonMBT<NGUI2DRootPanel>.Inst.GetComponentsInChildren<PopupDialogView>().LastOrDefault(); }

        [Fact]
        public void AMailWithNoReceiverShowsTheWarningAndSendsNothingAndATappedFriendRowIsTheReceiver()
        {
            // Seeds the friend list before the mail screen opens: a count of 2, then for each of
            // a1 and a2 a type byte, the id, the name (the id again), and the remaining int and
            // byte fields of a friend entry.
            Answer(700, s => { s.Write(2); foreach (var id in new[] { "a1", "a2" }) { s.Write((byte)好友类型.好友); s.Write(id); s.Write(id); s.Write(20); s.Write((byte)0); s.Write(100); s.Write((byte)1); s.Write((byte)0); } });
            var mail = SharedUIViewData.LoadUIViewRes<MailView>(界面类型.邮件界面);
            Frames(10);
            // Only a title is typed and no receiver is chosen, so sending must stop at the warning
            // popup; Assert.Empty then shows that no request left the game.
            UICamera.Type(mail.标题.gameObject, "你好", false);
            UICamera.Tap(mail.发送按钮.gameObject);
            Assert.Equal(SharedShowStrings.选择收件人后才能发送邮件.ToString(), Popup().内容.内容);
            Assert.Empty(Sent());

            var rows = mail.好友列表.Rows.Select(r => r.GetComponent<SendMailFriendItemList>()).ToList();
            // Both rows are tapped in turn. The second tap is expected to leave the first row
            // showing 选中状态 and the second 取消状态, and the send goes to "a2", the last one tapped.
            UICamera.Tap(rows[0].gameObject);
            UICamera.Tap(rows[1].gameObject);
            Assert.True(rows[0].选中状态.activeSelf);
            Assert.True(rows[1].取消状态.activeSelf);
            UICamera.Tap(mail.发送按钮.gameObject);
            var send = Assert.Single(Sent());
            // Only the receiver field is read; the rest of the request is not checked.
            Assert.Equal("a2", send.Value.Read(out string to));
        }

        [Fact]
        public void TheInboxListsTheMailsAndReadingOneShowsItAndReportsItRead()
        {
            // Builds a 2200 answer with the given update mode and two mails. Mail 1 is from 八戒 and
            // carries the caller's read byte; mail 2 is already read (byte 1) and has an empty
            // sender. The trailing long, int and short fields are fixed.
            Action<Stream> mails(邮件更新模式 mode, byte read) => s =>
            {
                s.Write((byte)mode); s.Write(2);
                s.Write(1); s.Write((byte)邮件分类.玩家); s.Write("问候"); s.Write("师兄好"); s.Write(read); s.Write("八戒"); s.Write(0L); s.Write(0); s.Write(0L); s.Write(0); s.Write(0L); s.Write(-1L); s.Write((short)0);
                s.Write(2); s.Write((byte)邮件分类.系统); s.Write("公告"); s.Write("维护"); s.Write((byte)1); s.Write(""); s.Write(0L); s.Write(0); s.Write(0L); s.Write(0); s.Write(0L); s.Write(-1L); s.Write((short)0);
            };
            var view = SharedUIViewData.LoadUIViewRes<MailView>(界面类型.邮件界面);
            Frames(10);
            Answer(2200, mails(邮件更新模式.初始化, 0));
            var rows = view.邮件列表.Rows.Select(r => r.GetComponent<MailItemTemplate>()).ToList();
            // The list shows 公告 before 问候, that is, mail 2 ahead of mail 1, which is not the
            // answer's order. With mail 1 unread (byte 0) and mail 2 read, the unread count is 1.
            Assert.Equal(new[] { "公告", "问候" }, rows.Select(r => r.标题.text));
            Assert.Equal("1", view.未读数量.text);

            // rows[1] is mail 1, the unread one. Tapping it shows its body and sends 2201 with the
            // mail id 1 and the 阅读 operation.
            UICamera.Tap(rows[1].gameObject);
            Assert.Equal("师兄好", view.邮件内容.text);
            var ask = Assert.Single(Sent());
            Assert.Equal(2201, ask.Key);
            Assert.Equal(1, ask.Value.Read(out int id));
            Assert.Equal((int)邮操作类型.阅读, ask.Value.Read(out int mode));
            // The server's update marks mail 1 read (byte 1), taking the unread count from 1 to 0.
            Answer(2200, mails(邮件更新模式.更新信息, 1));
            Assert.Equal("0", view.未读数量.text);
        }

        [Fact]
        public void TheRankingAsksForThePageOfItsTabAndShowsThePageOfTheAnswer()
        {
            var view = SharedUIViewData.LoadUIViewRes<RankingView>(界面类型.排行榜界面);
            Frames(10);
            // Ten frames load the screen; two more let it send its opening request for the default
            // tab, which is checked to be 800 with the 战力 category and page 1.
            Frames(2);
            var ask = Assert.Single(Sent());
            Assert.Equal(800, ask.Key);
            Assert.Equal((int)排行榜分类.战力, ask.Value.Read(out int mode));
            Assert.Equal(1, ask.Value.Read(out int page));

            Answer(800, s =>
            {
                // Header: the category, a second int (0 here, 1 in the ring test), then 1 and 3,
                // which appear on screen as "1/3". The 2 that follows is the entry count.
                s.Write((int)排行榜分类.战力); s.Write(0); s.Write(1); s.Write(3);
                s.Write(2);
                foreach (var p in new[] { "悟空", "八戒" })
                {
                    // Each entry: a rank (悟空 1, 八戒 2), the id, the name, a byte, two ints, a long,
                    // a guild string and a short. The row text joins rank, name and 参数1, giving "1
                    // 悟空 9000".
                    s.Write(p == "悟空" ? 1 : 2); s.Write("id" + p); s.Write(p); s.Write((byte)0); s.Write(30); s.Write(9000); s.Write(9000L); s.Write("帮会"); s.Write((short)0);
                }
            });
            var rows = view.列表.Rows.Select(r => r.GetComponent<RankPlayerItemTemplate>()).ToList();
            Assert.Equal(new[] { "1 悟空 9000", "2 八戒 9000" }, rows.Select(r => r.排名.text + " " + r.玩家名.text + " " + r.参数1.text));
            Assert.Equal("1/3", view.页数.text);
            // With the header's second int 0, 未上榜 is expected to show, and page 1 of 3 leaves the
            // next-page button enabled.
            Assert.True(view.未上榜.activeSelf);
            Assert.True(view.后一页按钮.isEnabled);
        }

        [Fact]
        public void TheRingRankingShowsTheSelectedPlayersWinsAndOffersNoFriendButtonsForOneself()
        {
            // The actor id "id悟空" matches 悟空's entry in the answer, so that row is the local
            // player's own.
            LocalPlayer.Inst.BaseInfo = new BaseCharacterInfo { actorId = "id悟空", Name = "悟空", Lv = 30 };
            var view = SharedUIViewData.LoadUIViewRes<RankingView>(界面类型.排行榜界面);
            Frames(10);
            // Switching to the ring tab is followed by a 擂台胜场 answer; the tab's own request is not
            // checked here.
            UICamera.Tap(view.擂台页签.gameObject);
            Frames(2);
            Answer(800, s =>
            {
                s.Write((int)排行榜分类.擂台胜场); s.Write(1); s.Write(1); s.Write(1);
                s.Write(2);
                foreach (var p in new[] { "八戒", "悟空" })
                {
                    // 八戒 is ranked 1 with the long 7, 悟空 ranked 2 with 3. Selecting a row shows
                    // that long as 选中数值.
                    s.Write(p == "八戒" ? 1 : 2); s.Write("id" + p); s.Write(p); s.Write((byte)0); s.Write(30); s.Write(9000); s.Write(p == "八戒" ? 7L : 3L); s.Write(""); s.Write((short)0);
                }
            });
            var rows = view.列表.Rows.ToList();
            UICamera.Tap(rows[0]);
            Frames(2);
            Assert.Equal("7", view.选中数值.text);
            Assert.True(view.加好友按钮.isEnabled);
            UICamera.Tap(rows[1]);
            Frames(2);
            Assert.Equal("3", view.选中数值.text);
            // On the player's own row the add-friend and private-chat buttons are disabled,
            // whereas on 八戒's row add-friend was enabled.
            Assert.False(view.加好友按钮.isEnabled);
            Assert.False(view.私聊按钮.isEnabled);
        }
    
        [Fact]
        public void TheDayToDayViewMarksTheVitalityGiftsTakenAsTheUpdatesReportThem()
        {
            // Writes a 2500 answer: the current vitality as an int, a byte, the count of taken
            // gifts as a byte, then each taken threshold as an int.
            Action<Stream> vitality(params int[] taken) => s => { s.Write(45); s.Write((byte)0); s.Write((byte)taken.Length); foreach (var v in taken) s.Write(v); };
            // The answer is fed before the screen opens, so the values shown on opening come from
            // state kept from it.
            Answer(2500, vitality(20));
            var view = SharedUIViewData.LoadUIViewRes<Day2DayView>(界面类型.日常界面);
            Frames(10);
            UICamera.Tap(view.活跃度页签.gameObject);
            Assert.True(view.活跃度页.activeSelf);
            Assert.Equal("45", view.当前活跃度.text);
            // 还差 matches the gap to the next threshold above the current value: gifts sit at 20,
            // 40 and 60, and 60 - 45 = 15.
            Assert.Equal("15", view.还差活跃度.text);
            // Maps each gift's threshold label to whether its 已领取 mark is on. The template object
            // is excluded so that only real gift items are counted.
            Dictionary<string, bool> marks() => view.GetComponentsInChildren<D2DVitalityGiftItem>().Where(g => g.gameObject != view.活跃度礼包模板).ToDictionary(g => g.数值.text, g => g.已领取.activeSelf);
            Assert.Equal(new Dictionary<string, bool> { { "20", true }, { "40", false }, { "60", false } }, marks());

            // A second answer listing 20 and 40 marks 40 taken on the screen already open, without
            // reopening it.
            Answer(2500, vitality(20, 40));
            Assert.Equal(new Dictionary<string, bool> { { "20", true }, { "40", true }, { "60", false } }, marks());
        }
    
        [Fact]
        public void AReachedVitalityGiftsDetailsTakeItByTheirTakeButton()
        {
            // Vitality 25 with no gifts taken: the 20 gift is reached but not yet taken.
            Answer(2500, s => { s.Write(25); s.Write((byte)0); s.Write((byte)0); });
            var view = SharedUIViewData.LoadUIViewRes<Day2DayView>(界面类型.日常界面);
            Frames(10);
            UICamera.Tap(view.活跃度页签.gameObject);
            // The first non-template gift item is tapped; the take request below carries 20, its
            // threshold.
            UICamera.Tap(view.GetComponentsInChildren<D2DVitalityGiftItem>().First(g => g.gameObject != view.活跃度礼包模板).gameObject);
            Frames(5);
            var details = (ItemDetailsPopupDialog)Popup();
            // The details popup opened from a gift is expected to hide its 关闭按钮.
            Assert.False(details.关闭按钮.activeSelf);
            var texts = details.内容.Units.OfType<UILabel>().Select(l => l.text).ToList();
            Assert.Contains("1000", texts);     // 新手礼包's 铜钱 and 玄铁
            Assert.Contains("玄铁。", texts);
            UICamera.Tap(details.领取按钮);
            var take = Assert.Single(Sent());
            Assert.Equal(2501, take.Key);
            // Request 2501 carries the threshold of the gift being taken.
            Assert.Equal(20, take.Value.Read(out int vitality));
        }

        [Fact]
        public void ADueLoginGiftIsOfferedAndTakingItAsksTheServerWhoseUpdateWithdrawsIt()
        {
            LocalPlayer.Inst.BaseInfo = new BaseCharacterInfo { Name = "悟空", Lv = 30 };
            // Writes a 2600 answer: a leading int 1, then the count and each due day.
            Action<Stream> login(params int[] due) => s => { s.Write(1); s.Write(due.Length); foreach (var d in due) s.Write(d); };
            Answer(2600, login(1));
            var view = SharedUIViewData.LoadUIViewRes<Day2DayView>(界面类型.日常界面);
            Frames(10);
            D2DLoginItem[] rows() => view.累计登录列表.Rows.Where(r => r.activeSelf).Select(r => r.GetComponent<D2DLoginItem>()).ToArray();
            // rows() keeps only active rows. Days 1 and 2 are shown, and only day 1, the one
            // listed as due, has an enabled take button.
            Assert.Equal(new[] { "1" + SharedShowStrings.天, "2" + SharedShowStrings.天 }, rows().Select(r => r.天数.text));
            Assert.Equal(new[] { true, false }, rows().Select(r => r.领取按钮.isEnabled));
            UICamera.Tap(rows()[0].领取按钮.gameObject);
            var take = Assert.Single(Sent());
            Assert.Equal(2601, take.Key);
            Assert.Equal(1, take.Value.Read(out int day));

            // An answer with no due days removes day 1's row, leaving day 2 alone.
            Answer(2600, login());
            Assert.Equal(new[] { "2" + SharedShowStrings.天 }, rows().Select(r => r.天数.text));
        }

        [Fact]
        public void ARechargeAsksForAnOrderAndThePaymentLeavesItUnpaidWithTheVipLevelAsItWas()
        {
            // Creates the server list with one server and selects it before the recharge screen
            // opens.
            SingletonT<SharedServerList>.Create(new[] { new GameServerInfo { serverId = 1, serverName = "一区" } }).Selected = SingletonT<SharedServerList>.Inst[0];
            new GameObject("PlatformSDKInterface").AddComponent<PlatformSDKInterface>();    // as the scene holds it
            var view = SharedUIViewData.LoadUIViewRes<VIPRechargeView>(界面类型.VIP充值界面);
            Frames(15);
            var rows = view.滚动视图_充值.Rows.Select(r => r.GetComponent<VIPRechargeItem>()).ToList();
            Assert.Equal(SharedShowStrings.仅需 + "6" + SharedShowStrings.元, rows[0].需要人民币.text);
            UICamera.Tap(rows[0].gameObject);
            // Tapping the first recharge row only asks for an order: 204 is the sole request.
            Assert.Equal(new[] { 204 }, Sent().Select(m => m.Key));

            // The order answer carries just the order string. Afterwards no payment is waiting
            // (WaitPayOrderNumberIndex is -1), no popup is open, and the VIP level, its sprite and
            // its progress all stay at level 0.
            Answer(204, s => s.Write("订单1"));
            Assert.Equal(-1, VIPRechargeItem.WaitPayOrderNumberIndex);
            Assert.Null(Popup());
            Assert.Equal(0, AutoSingleT<SharedVipInfo>.Inst.VipLv);
            Assert.Equal(SharedVipInfo.VIP0Yellow, view.当前VIP等级.spriteName);
            Assert.StartsWith("0/", view.VIP进度文本.text);
        }
    
        [Fact]
        public void TheVipPageShowsAChosenLevelsPrivilegesAndItsGiftForEachJobAndOneTapGoesBack()
        {
            var view = SharedUIViewData.LoadUIViewRes<VIPRechargeView>(界面类型.VIP充值界面);
            Frames(15);
            // Switches the recharge screen to its privilege page, whose rows are then used to
            // choose a level.
            UICamera.Tap(view.查看特权按钮);
            Frames(5);
            var rows = view.滚动视图_VIP.Rows.ToList();
            // Each of jobs 0, 1 and 2 is tried in turn. The second row must show item 5002
            // whatever the job, and going back to the first row must restore VIP level 1.
            foreach (int job in new[] { 0, 1, 2 })
            {
                // The player's job is replaced before each tap, so that the row is shown for that
                // job.
                LocalPlayer.Inst.BaseInfo = new BaseCharacterInfo { Name = "悟空", Lv = 1, Job = job };
                UICamera.Tap(rows[1]);
                Frames(3);
                Assert.Equal(5002, view.特权内容.物品ID);
                UICamera.Tap(rows[0]);
                Frames(3);
                Assert.Equal(1, view.特权内容.VIP等级);
            }
            UICamera.Tap(rows[1]);
            Frames(3);
            var texts = view.特权内容.Units.OfType<UILabel>().Select(l => l.text).ToList();
            Assert.Contains("每天可多买两次副本", texts);
            Assert.Contains("随机获得1件:", texts);     // 宝箱's items
        }

        [Fact]
        public void AListedRoomShowsItsMembersAndTappingItAsksToJoinIt()
        {
            LocalPlayer.Inst.BaseInfo = new BaseCharacterInfo { Name = "悟空", Lv = 30 };
            var view = SharedUIViewData.LoadUIViewRes<MultiCopySceneView>(界面类型.多人副本界面);
            Frames(15);
            // After loading, two more frames let the screen send 1003 for its chosen copy scene's
            // rooms.
            Frames(2);
            Assert.Equal(new[] { 1003 }, Sent().Select(m => m.Key));
            Answer(1003, s =>
            {
                // Header: the copy-scene id 3, a short, the room name 房间9, the room number 9, an
                // int and two bytes. It is followed by one member: a byte 1, a byte 0, the name
                // 八戒, then a short, bytes and an int.
                s.Write(3); s.Write((short)1); s.Write("房间9"); s.Write(9); s.Write(0); s.Write((byte)0); s.Write((byte)0);
                s.Write((byte)1); s.Write((byte)0); s.Write("八戒"); s.Write((short)30); s.Write((byte)1); s.Write((byte)0); s.Write(900); s.Write((byte)0);
            });
            var row = view.房间列表.Rows.Single().GetComponent<Assets.Script.Logic.ViewModels.MultiCopySceneRoomItem>();
            Assert.Equal("9", row.房间序号.text);
            Assert.Equal("八戒", row.名字[0].text);
            // Only the first of three member slots is filled, matching the single member. The
            // empty-room label is hidden because a room is listed.
            Assert.Equal(new[] { true, false, false }, row.有人信息.Select(g => g.activeSelf));
            Assert.False(view.暂无房间标签.gameObject.activeSelf);

            // Tapping the row sends 1006 with the copy-scene id 3 and the room name, not the room
            // number.
            UICamera.Tap(row.gameObject);
            var join = Assert.Single(Sent());
            Assert.Equal(1006, join.Key);
            Assert.Equal(3, join.Value.Read(out int inst));
            Assert.Equal("房间9", join.Value.Read(out string room));
        }

        [Fact]
        public void CreatingAMultiPlayerRoomSendsItsRequestAndTheRoomsUpdateShowsItsMembers()
        {
            LocalPlayer.Inst.BaseInfo = new BaseCharacterInfo { Name = "悟空", Lv = 30 };
            var view = SharedUIViewData.LoadUIViewRes<MultiCopySceneView>(界面类型.多人副本界面);
            Frames(15);
            Frames(2);
            Assert.Equal("妖洞深处", view.副本列表.Rows.Single().GetComponent<MultiCopySceneItem>().副本名称.text);
            Assert.Equal(new[] { 1003 }, Sent().Select(m => m.Key));    // the chosen chapter's rooms

            // Create opens an Input1Btn2Dialog; frames run before typing into its input box.
            UICamera.Tap(view.创建房间按钮.gameObject);
            var create = Assert.IsType<Input1Btn2Dialog>(Popup());
            Frames(10);
            UICamera.Type(create.输入框.gameObject, "123", false);
            UICamera.Tap(create.确认按钮.gameObject);
            var ask = Assert.Single(Sent());
            Assert.Equal(1004, ask.Key);
            Assert.Equal(3, ask.Value.Read(out int inst));
            // 1004 carries the copy-scene id 3 and the password typed into the dialog.
            Assert.Equal("123", ask.Value.Read(out string psd));

            Answer(1004, s =>
            {
                // Room answer: the name, the room number 7, an int, the copy-scene id 3, the
                // password and a byte. Then come the member count 2 and, for each member, a slot
                // byte (悟空 0, 八戒 1), the name and the remaining fields.
                s.Write("房间1"); s.Write(7); s.Write(0); s.Write(3); s.Write("123"); s.Write((byte)0);
                s.Write((byte)2);
                foreach (var p in new[] { "悟空", "八戒" })
                {
                    s.Write((byte)(p == "悟空" ? 0 : 1)); s.Write(p); s.Write((short)30); s.Write((byte)0); s.Write((byte)0); s.Write(900); s.Write((byte)0); s.Write((byte)0);
                }
            });
            Frames(15);
            // The 1004 answer opens the room screen, reached as the single instance of
            // UISingleViewFadePanel.
            var room = UISingleViewFadePanel<CopySceneRoomView>.Inst;
            Assert.Equal("7", room.房间编号.text);
            Assert.Equal("妖洞深处", room.副本名称.text);
            // Members are sorted by UI slot. Empty slots hide their name label, so only active
            // names are compared.
            var members = room.GetComponentsInChildren<MultiRoomMansterItem>().OrderBy(m => m.玩家UI序号).ToList();
            Assert.Equal(new[] { "悟空", "八戒" }, members.Where(m => m.玩家名字.gameObject.activeSelf).Select(m => m.玩家名字.text));
            Assert.True(room.开始按钮.activeSelf);

            UICamera.Tap(room.transform.Find("分配模式按钮").gameObject);    // the owner switches to the leader's assigning
            var mode = Assert.IsType<AssignModeDialog>(Popup());
            Frames(10);
            // Choosing the leader's assigning sends 1005 with 队长更新分配模式 as its first field.
            UICamera.Tap(mode.队长分配按钮.gameObject);
            var change = Assert.Single(Sent());
            Assert.Equal(1005, change.Key);
            Assert.Equal((int)房间参数类型.队长更新分配模式, change.Value.Read(out int what));
            Frames(10);

            UICamera.Tap(room.开始按钮);    // two of three: the owner confirms starting anyway
            Frames(10);
            // Only after the confirmation popup is accepted is 1005 sent with 队长开始.
            UICamera.Tap(Popup().确认按钮.gameObject);
            var start = Assert.Single(Sent());
            Assert.Equal(1005, start.Key);
            Assert.Equal((int)房间参数类型.队长开始, start.Value.Read(out int param));
        }
    
        [Fact]
        public void ARoomsUpdateShowsItsNewPasswordAndANewCaptainsMemberButtonsGoBackHome()
        {
            LocalPlayer.Inst.BaseInfo = new BaseCharacterInfo { Name = "八戒", Lv = 30 };
            // Builds a 1004 answer whose slot bytes follow the order of the names given, so the
            // first name is in slot 0 and the third in slot 2.
            Action<Stream> room(string psd, params string[] players) => s =>
            {
                s.Write("房间1"); s.Write(7); s.Write(0); s.Write(3); s.Write(psd); s.Write((byte)0);
                s.Write((byte)players.Length);
                for (int i = 0; i < players.Length; i++)
                {
                    s.Write((byte)i); s.Write(players[i]); s.Write((short)30); s.Write((byte)0); s.Write((byte)0); s.Write(900); s.Write((byte)0); s.Write((byte)0);
                }
            };
            // Changes the room screen's loaded prefab at 玩家2 before the room opens, so the two
            // positions set next are where that member row starts from.
            var prefab = SingletonMBT<Assets.Script.UIView.Loader.UIResourceManager>.Inst.GetUIPrefab(界面类型.副本房间界面.ToString()).transform.Find("玩家2");
            prefab.Find("踢出房间按钮").localPosition = new Vector3(100, 0, 0);     // the prefab's places: kick, then add-friend beside it
            prefab.Find("加为好友按钮").localPosition = new Vector3(160, 0, 0);
            Answer(1004, room("", "悟空", "八戒", "沙僧"));     // a member of an open room: add-friend takes the kick button's place
            Frames(15);
            var view = UISingleViewFadePanel<CopySceneRoomView>.Inst;
            // Finds the third member, 沙僧, by UI slot 2; inactive items are included in the search.
            var third = view.GetComponentsInChildren<MultiRoomPlayerItem>(true).Single(m => m.玩家UI序号 == 2);
            // With an empty password, the parent of the password label stays hidden.
            Assert.False(view.房间密码.transform.parent.gameObject.activeSelf);
            // Positions are compared, rather than visibility alone, because the prefab gave the
            // two buttons distinct places.
            Assert.Equal(new Vector3(100, 0, 0), third.加为好友按钮.transform.localPosition);

            Answer(1004, room("123", "八戒", "悟空", "沙僧"));  // 悟空 moved down: 八戒 leads, the room now locked
            Frames(15);
            Assert.True(view.房间密码.transform.parent.gameObject.activeSelf);
            Assert.Equal("123", view.房间密码.text);
            // With 八戒 now in slot 0, 沙僧's kick button is shown and the add-friend button returns
            // to its own place at 160.
            Assert.True(third.踢出房间按钮.gameObject.activeSelf);
            Assert.Equal(new Vector3(160, 0, 0), third.加为好友按钮.transform.localPosition);
        }

        [Fact]
        public void TheFriendsScreenShowsEachPageOfTheFriendListAndAnUpdateMovesAFriendToTheBlackList()
        {
            // Writes one friend entry: type byte, id, name and the fixed further fields. It is
            // used three times after the count 3 in the 700 answer.
            Action<Stream> friend(好友类型 t, string id, string name) => s => { s.Write((byte)t); s.Write(id); s.Write(name); s.Write(20); s.Write((byte)0); s.Write(100); s.Write((byte)1); s.Write((byte)0); };
            Answer(700, s => { s.Write(3); friend(好友类型.好友, "a1", "甲")(s); friend(好友类型.好友, "a2", "乙")(s); friend(好友类型.黑名单, "a3", "丙")(s); });
            var view = SharedUIViewData.LoadUIViewRes<FriendView>(界面类型.好友界面);
            Frames(10);
            string[] shown() => view.列表.Rows.Where(r => r.activeSelf).Select(r => r.GetComponent<FriendItemTemplate>().玩家名.text).OrderBy(n => n).ToArray();
            // The friend tab shows the two entries of type 好友, sorted by name for the comparison.
            // 联系人数量 reads "(3/50)", counting all three entries including the black-listed one.
            Assert.Equal(new[] { "乙", "甲" }, shown());
            Assert.Equal("2", view.好友数量.text);
            Assert.Equal("(3/50)", view.联系人数量.text);
            UICamera.Tap(view.黑名单页签.gameObject);
            Assert.Equal(new[] { "丙" }, shown());

            // 704 writes the new type as an int, unlike the byte in 700, then the same fields. a2
            // becomes 黑名单, so the black list grows from 丙 to 丙 and 乙, and its count becomes 2.
            Answer(704, s => { s.Write((int)好友类型.黑名单); s.Write("a2"); s.Write("乙"); s.Write(20); s.Write((byte)0); s.Write(100); s.Write((byte)1); s.Write((byte)0); });
            Assert.Equal(new[] { "丙", "乙" }, shown());
            Assert.Equal("2", view.黑名单数量.text);
        }
    
        [Fact]
        public void SettingUpARingOpensTheRingRoomWithTheOwnersInfoAndCancellingItClosesIt()
        {
            // Fills the data the ring room shows. The expected name label "悟空\n10" plus 级 takes
            // its 10 from the ConsumeInfo level, since BaseInfo sets no level.
            LocalPlayer.Inst.BaseInfo = new BaseCharacterInfo { Name = "悟空" };
            LocalPlayer.Inst.ConsumeInfo = new PlayerConsumeInfo { Level = 10 };
            LocalPlayer.Inst.CombatInfo = new PlayerCombatInfo(new MemoryStream(new byte[1024]));     // all zero, as a new character's
            LocalPlayer.Inst.Controller = new GameObject("本地玩家");     // the player's object in the scene
            // Opens the ring setting dialog directly by its popup type rather than through a
            // screen.
            var setting = Assert.IsType<RingSettingDialog>(PopupDialogView.Popup(弹框类型.擂台设置));
            Frames(10);
            UICamera.Type(setting.元宝数量.gameObject, "100", false);
            UICamera.Tap(setting.transform.Find("开始按钮").gameObject);
            var ask = Assert.Single(Sent());
            Assert.Equal(2700, ask.Key);
            // 2700 carries the amount typed into 元宝数量.
            Assert.Equal(100, ask.Value.Read(out int gold));

            // An empty 2700 answer is enough to open the ring room and close the setting dialog.
            Answer(2700, s => { });
            var room = UISingleViewFadePanel<RingRoomView>.Inst;
            Frames(10);
            Assert.Equal("悟空\n10" + SharedShowStrings.级, room.玩家名.text);
            Assert.True(room.取消摆擂按钮.gameObject.activeSelf);
            Assert.False(room.开始打擂按钮.gameObject.activeSelf);
            Assert.False(room.私聊按钮.isEnabled);
            // Unity's overloaded == treats a destroyed object as null, so this checks that the
            // setting dialog was destroyed.
            Assert.True(setting == null);

            UICamera.Tap(room.取消摆擂按钮.gameObject);
            Frames(10);
            // Cancelling asks for confirmation. Only after confirming is 2701 sent, and its empty
            // answer followed by frames destroys the room screen.
            UICamera.Tap(Popup().确认按钮.gameObject);
            Assert.Equal(new[] { 2701 }, Sent().Select(m => m.Key));
            Answer(2701, s => { });
            Frames(20);
            Assert.True(room == null);
        }
    
        [Fact]
        public void TheSingleCopySceneShowsTheChaptersOfItsEntryAndEnteringAStageSendsItsRequest()
        {
            LocalPlayer.Inst.BaseInfo = new BaseCharacterInfo { Name = "悟空", Lv = 30, Job = 0 };
            Answer(1000, s => { s.Write((short)2); s.Write(1); s.Write(0); s.Write(11); s.Write(1); s.Write((short)0); s.Write((short)0); s.Write((short)0); s.Write((short)0); s.Write(0); });
            var view = SharedUIViewData.LoadUIViewRes<SingledCopySceneView>(界面类型.单人副本界面);
            // The entry id is set right after loading and before frames run, so the chapters shown
            // come from entry 1.
            view.章节入口ID = 1;
            Frames(15);
            var chapters = view.章节列表.Rows.Select(r => r.GetComponent<SingledChapterItem>()).ToList();
            Assert.Equal(new[] { 1, 11 }, chapters.Select(c => c.章节ID));     // the chapter open to every job, and the job's own
            UICamera.Tap(chapters[1].gameObject);
            var stages = view.副本列表.Rows.Select(r => r.GetComponent<SingledChapterClipItem>()).ToList();
            // Tapping chapter 11 lists its two stages; entering the second sends 1001 with stage
            // id 5.
            Assert.Equal(new[] { "城外密林", "密林深处" }, stages.Select(c => c.副本名.text));

            UICamera.Tap(stages[1].进入按钮.gameObject);
            var ask = Assert.Single(Sent());
            Assert.Equal(1001, ask.Key);
            Assert.Equal(5, ask.Value.Read(out int inst));
        }
    
        [Fact]
        public void ADailyActivityAsksForItsDetailShowsItAndGoesToItsRoomScreen()
        {
            LocalPlayer.Inst.BaseInfo = new BaseCharacterInfo { Name = "悟空", Lv = 30 };
            // Seeds one daily activity: count 1, id 1, the name, the 每日 type, four empty strings
            // and a byte.
            Answer(3600, s => { s.Write(1); s.Write(1); s.Write("无尽挑战"); s.Write((byte)活动类型.每日); s.Write(""); s.Write(""); s.Write(""); s.Write(""); s.Write((byte)0); });
            var view = SharedUIViewData.LoadUIViewRes<ActivityView>(界面类型.活动界面);
            Frames(10);
            var row = view.每日列表.Rows.Single().GetComponent<ActivityD2DItem>();
            Assert.Equal("无尽挑战", row.活动名.text);
            // Opening the screen asks for the activity's detail with 3601 and its id 1.
            var ask = Assert.Single(Sent());
            Assert.Equal(3601, ask.Key);
            Assert.Equal(1, ask.Value.Read(out int id));

            // The detail answer adds the summary, a count shown as "2" and the bound function
            // type, after which the go button is enabled.
            Answer(3601, s => { s.Write(1); s.Write("无尽挑战"); s.Write("一直打下去"); s.Write((byte)活动类型.每日); s.Write(10); s.Write((byte)1); s.Write((byte)1); s.Write((byte)3); s.Write(""); s.Write("无尽"); s.Write((byte)活动绑定功能类型.无尽挑战); });
            Assert.Equal("一直打下去", row.活动简介.text);
            Assert.Equal("2", row.可前往次数.text);
            Assert.True(row.前往按钮.isEnabled);

            // Going opens MultiActivityCopySceneView with copy scene 901 and the activity's bound
            // type.
            UICamera.Tap(row.前往按钮.gameObject);
            var rooms = UISingleViewFadePanel<MultiActivityCopySceneView>.Inst;
            Assert.Equal(901, rooms.副本ID);
            Assert.Equal(活动绑定功能类型.无尽挑战, rooms.类型);
        }
    
        /// <summary>A copy scene's settlement by dice: victory, the first of the players (of 悟空 p1, 八戒 p2) leads, one 金创药 to cast for.</summary>
        static Action<Stream> Settlement(int players, params string[] casts) => s =>
        {
            s.Write(30000); s.Write(60000); s.Write((byte)1); s.Write("p1");
            // Player count, then id and name pairs: p1 悟空 always, p2 八戒 only when players is above
            // 1.
            s.Write((byte)players); s.Write("p1"); s.Write("悟空"); if (players > 1) { s.Write("p2"); s.Write("八戒"); }
            // One item block with id 4001, then one assignment entry whose owner flag is 0 and
            // whose owner is empty.
            s.Write((short)1); s.Write((short)0); s.Write(4001); s.Write((short)1); s.Write((byte)0); s.Write((byte)0);
            s.Write((short)1); s.Write((short)0); s.Write((byte)0); s.Write("");
            s.Write((byte)1); s.Write("p1");
            // Each cast is "name roll": the name is written as a string and the roll parsed to a
            // byte, so "悟空 80" writes 悟空 and then 80.
            s.Write((byte)casts.Length); foreach (var c in casts) { s.Write(c.Split(' ')[0]); s.Write(byte.Parse(c.Split(' ')[1])); }
        };

        [Fact]
        public void AOnePlayerSettlementShowsTheVictoryAndLeavingSendsTheLeaveRequest()
        {
            LocalPlayer.Inst.BaseInfo = new BaseCharacterInfo { actorId = "p1", Name = "悟空", Lv = 30 };
            // Settlement answers are fed with the scene type set to 副本.
            mScene.Model.SceneType = 场景类型.副本;
            // With one player the settlement opens SingledCSWinnerView, whereas two players open
            // the dice view in the next test.
            Answer(1012, Settlement(1));
            var view = UISingleViewFadePanel<SingledCSWinnerView>.Inst;
            Frames(10);
            Assert.Equal("战斗胜利文字", view.标题.spriteName);
            Assert.False(view.失败提示.activeSelf);
            Assert.Equal("01:00", view.倒计时.text);
            UICamera.Tap(view.transform.Find("关闭按钮").gameObject);
            // Closing the winner view sends only 1002.
            Assert.Equal(new[] { 1002 }, Sent().Select(m => m.Key));
        }

        [Fact]
        public void TheCopySceneSettlementOpensTheDiceWhereTheLocalPlayerCastsAndTheWinnerIsShown()
        {
            LocalPlayer.Inst.BaseInfo = new BaseCharacterInfo { actorId = "p1", Name = "悟空", Lv = 30 };
            mScene.Model.SceneType = 场景类型.副本;     // as the copy scene's map set it
            Action<Stream> dice(params string[] casts) => Settlement(2, casts);
            Answer(1012, dice());
            var view = UISingleViewFadePanel<ItemAssigningCastDiceView>.Inst;
            Frames(10);
            var row = view.表格.Rows.Single().GetComponent<ItemAssigningCastItem>();
            // With no casts yet, the row offers 关联按钮1; tapping it sends 1014 with the item index 0
            // as a short.
            Assert.True(row.关联按钮1.gameObject.activeSelf);
            UICamera.Tap(row.关联按钮1.gameObject);
            var cast = Assert.Single(Sent());
            Assert.Equal(1014, cast.Key);
            Assert.Equal((short)0, cast.Value.Read(out short idx));

            // A repeated 1012 answer with 悟空's roll of 80 updates the same row. It also fills 分配结果
            // with the winner, 获得了 and the item name 金创药.
            Answer(1012, dice("悟空 80"));
            Assert.Equal("悟空 80", row.玩家1信息.text);
            Assert.Equal(new[] { "悟空", SharedShowStrings.获得了.ToString(), "金创药" }, view.分配结果.Units.OfType<UILabel>().Select(l => l.text));
        }
    
        [Fact]
        public void TheLeaderAssignsAnItemToThePlayerHeChoosesAndTheOwnerIsShown()
        {
            LocalPlayer.Inst.BaseInfo = new BaseCharacterInfo { actorId = "p1", Name = "悟空", Lv = 30 };
            mScene.Model.SceneType = 场景类型.副本;
            Action<Stream> leader(string owner) => s =>
            {
                s.Write(30000); s.Write(60000); s.Write((byte)1); s.Write("p1");
                // Unlike Settlement, each player carries a long after the name: 300 for 悟空 and 100
                // for 八戒. The choice dialog shows these as 300/400 = 75% and 100/400 = 25%.
                s.Write((byte)2); s.Write("p1"); s.Write("悟空"); s.Write(300L); s.Write("p2"); s.Write("八戒"); s.Write(100L);
                s.Write((short)1); s.Write((short)0); s.Write(4001); s.Write((short)1); s.Write((byte)0); s.Write((byte)0);
                // The owner flag is 1 only when an owner name is given.
                s.Write((short)1); s.Write((short)0); s.Write((byte)(owner == "" ? 0 : 1)); s.Write(owner);
            };
            Answer(1013, leader(""));
            var view = UISingleViewFadePanel<ItemAssigningLeaderView>.Inst;
            Frames(10);
            var row = view.列表.Rows.Single().GetComponent<ItemAssigningLeaderItem>();
            UICamera.Tap(row.分配按钮);
            var choose = Assert.IsType<LeaderAssignDialog>(Popup());
            Frames(10);
            Assert.Equal(new[] { "悟空", "八戒" }, choose.玩家名.Take(2).Select(l => l.text));
            Assert.Equal(new[] { "75%", "25%" }, choose.伤害输出.Take(2).Select(l => l.text));
            // The dialog holds a third player slot, which stays hidden when there are two players.
            Assert.False(choose.玩家名[2].transform.parent.gameObject.activeSelf);
            // 选择2 picks the second player, so 1015 carries item index 0 and p2.
            UICamera.Tap(choose.transform.Find("选择2").gameObject);
            var assign = Assert.Single(Sent());
            Assert.Equal(1015, assign.Key);
            Assert.Equal((short)0, assign.Value.Read(out short idx));
            Assert.Equal("p2", assign.Value.Read(out string to));

            // Once the answer names 八戒 as owner, the row shows that name and hides its assign
            // button.
            Answer(1013, leader("八戒"));
            Assert.Equal("八戒", row.玩家名字.text);
            Assert.False(row.分配按钮.activeSelf);
        }

        [Fact]
        public void TheLeaderAssignChoiceSharesTheDamageEquallyWhenNoOneDealtAny()
        {
            LocalPlayer.Inst.BaseInfo = new BaseCharacterInfo { actorId = "p1", Name = "悟空", Lv = 30 };
            mScene.Model.SceneType = 场景类型.副本;
            Answer(1013, s =>
            {
                s.Write(30000); s.Write(60000); s.Write((byte)1); s.Write("p1");
                s.Write((byte)2); s.Write("p1"); s.Write("悟空"); s.Write(0L); s.Write("p2"); s.Write("八戒"); s.Write(0L);
                s.Write((short)1); s.Write((short)0); s.Write(4001); s.Write((short)1); s.Write((byte)0); s.Write((byte)0);
                s.Write((short)1); s.Write((short)0); s.Write((byte)0); s.Write("");
            });
            Frames(10);
            UICamera.Tap(UISingleViewFadePanel<ItemAssigningLeaderView>.Inst.列表.Rows.Single().GetComponent<ItemAssigningLeaderItem>().分配按钮);
            var choose = Assert.IsType<LeaderAssignDialog>(Popup());
            Frames(10);
            // With both longs 0 the total is 0, and the dialog splits evenly, showing 50% each.
            Assert.Equal(new[] { "50%", "50%" }, choose.伤害输出.Take(2).Select(l => l.text));
        }
    
        [Fact]
        public void SigningUpForTheArenaQueuesAndTheAnswerTurnsTheButtonToCancel()
        {
            // Resets the static queued flag so that the screen opens not queued, with the sign-up
            // button showing.
            SharedArenaInfo.LastSignedInQueue = false;
            var view = SharedUIViewData.LoadUIViewRes<ArenaMainView>(界面类型.竞技场界面);
            Frames(10);
            Assert.True(view.报名按钮.gameObject.activeSelf);
            UICamera.Tap(view.报名按钮.gameObject);
            var ask = Assert.Single(Sent());
            Assert.Equal(1401, ask.Key);
            Assert.Equal((int)ArenaSignup.Start, ask.Value.Read(out int mode));

            // The answer repeats Start, then an int 0 and 2. The screen swaps to the cancel button
            // and shows 2 as 清除冷却次数.
            Answer(1401, s => { s.Write((int)ArenaSignup.Start); s.Write(0); s.Write(2); });
            Assert.False(view.报名按钮.gameObject.activeSelf);
            Assert.True(view.取消报名按钮.gameObject.activeSelf);
            Assert.Equal("2", view.清除冷却次数.text);
        }
    }
}
