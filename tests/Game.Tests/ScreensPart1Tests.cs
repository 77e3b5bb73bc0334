/*
 * Tests the login, bag, skill, task, chat, character, equipment and settings screens end to end:
 * each test sets up the scene, feeds server messages and checks both the screen and the requests
 * it sends. The register test builds the login scene itself and points the login host at a
 * loopback TcpListener, whose socket then replaces the scene's message queue. Every other test
 * calls InScene first, which creates the scene. Sent and Dispose choose their path by whether
 * mScene is set, so the two set-ups must not be mixed in one test. Helpers build the raw streams
 * for consume info, combat values and a bag holding one piece of equipment, a material and a gem.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Assets.Script.Logic.Models;
using Assets.Script.Network.TcpIP;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Login;
using Assets.Script.UIView.Loader;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.Item;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Objects.Characters;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Template;
using Assets.Script.UIView.Skill;
using Assets.Script.UIView.Task;
using Assets.Script.UIView.Chat;
using Assets.Script.UIView.Chara;
using Assets.Script.UIView.Setting;
using Assets.Script.LuaSupport;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ScreensPart1Tests : IDisposable
    {
        // The game as it opens these screens (GameTestKit.InScene); the register test's login server is a test listener of its own.
        readonly TcpListener mListener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// The socket the game opened to the listener; it exists only after Accept.
        /// </summary>
        Socket mServer;
        /// <summary>
        /// Null in the register test, which never builds the scene; Dispose and Sent use that to
        /// tell the two set-ups apart.
        /// </summary>
        GameTestKit.InScene mScene;

        public void Dispose()
        {
            // A scene's own Dispose does all its cleanup, so the login-only teardown below is
            // skipped.
            if (null != mScene) { mScene.Dispose(); return; }
            AutoSingleT<TcpIPNetwork>.Inst.Close();
            if (null != mServer) mServer.Close();
            mListener.Stop();
            PopupDialogView.CloseDialogs();
            // Back to login resets the player state that the login scene's flow left behind.
            LocalPlayer.Inst.BackToLogin();
            GameTestKit.InScene.Clear();
        }

        static void Frames(int n) { GameTestKit.InScene.Frames(n); }

        // the login scene as the start builds it: its logic loads the start's data and opens the login screen
        static LoginUIView LoginScene()
        {
            // Streaming assets point at the test data so the login logic can load its tables from
            // there.
            Application.streamingAssetsPath = GameTestKit.StreamingAssets();
            StreamAssetHelper.WWWAssetPath = Application.streamingAssetsPath + "/";
            Program.Indexes();
            GameTestKit.InScene.Clear();
            // Marks the application's focus as first gained, which the login logic model reads
            // when it starts.
            LogicModelBase<LogicModel>.ApplicationFocusFirst = true;
            EngineLoop.FillEditorFields(new GameObject("LoginLogicModel").AddComponent<LoginLogicModel>());
            // Runs up to 300 frames until the data tables are loaded and the login view exists,
            // and returns whatever view is there at that point.
            for (int i = 0; i < 300 && !(LuaDataTableProxy.Loaded && null != UISingleViewFadePanel<LoginUIView>.Inst); i++) EngineLoop.RunFrame();
            return UISingleViewFadePanel<LoginUIView>.Inst;
        }

        void Accept()
        {
            // Polls for up to about one second, 100 waits of 10 ms, for the game's connection.
            for (int i = 0; i < 100 && !mListener.Pending(); i++) Thread.Sleep(10);
            Assert.True(mListener.Pending());
            mServer = mListener.AcceptSocket();
        }

        NGUI2DRootPanel InScene()
        {
            mScene = new GameTestKit.InScene();
            return SingletonMBT<NGUI2DRootPanel>.Inst;
        }

        void Feed(接收消息类型 id, Action<Stream> fields) { mScene.Feed(id, fields); }

        /// <summary>
        /// Reads the next request from the scene's queue, or straight from the accepted socket in
        /// the register test.
        /// </summary>
        Stream Sent(out int id) { return null != mScene ? mScene.Sent(out id) : GameTestKit.Sent(mServer, out id); }

        /// <summary>
        /// LastOrDefault gives null when there is no popup.
        /// </summary>
        PopupDialogView LastPopup() { return SingletonMBT<NGUI2DRootPanel>.Inst.GetComponentsInChildren<PopupDialogView>().LastOrDefault(); }

        [Fact]
        public void RegisteringWithUnlikePasswordsShowsTheErrorAndSendsNothingElseSendsTheAccount()
        {
            LoginScene();
            mListener.Start();
            SharedGlobalParams.LoginHost = "127.0.0.1";
            // The listener was bound to port 0, so the operating system picked a free port and the
            // game is pointed at it.
            SharedGlobalParams.LoginPort = ((IPEndPoint)mListener.LocalEndpoint).Port;
            // Closes the dialogs left by the login scene, so LastPopup later finds only the error.
            PopupDialogView.CloseDialogs();
            var dialog = (RegisterPopupDialog)PopupDialogView.Popup(弹框类型.注册账号);
            Frames(10);
            UICamera.Type(dialog.账号输入框.gameObject, "悟空", false);
            UICamera.Type(dialog.密码输入框.gameObject, "123456", false);
            UICamera.Type(dialog.重复密码输入框.gameObject, "654321", false);
            UICamera.Tap(dialog.确认按钮.gameObject);
            Assert.Equal(SharedShowStrings.两次输入的密码不同.ToString(), LastPopup().内容.内容);
            // No connection is pending, so the mismatch stopped registration before anything was
            // sent.
            Assert.False(mListener.Pending());

            // Emptied first so the field ends up holding only the matching password.
            dialog.重复密码输入框.value = "";
            UICamera.Type(dialog.重复密码输入框.gameObject, "123456", false);
            UICamera.Tap(dialog.确认按钮.gameObject);
            Accept();
            var sent = Sent(out int id);
            Assert.Equal(100, id);
            Assert.Equal("悟空", sent.Read(out string account));
            Assert.Equal("123456", sent.Read(out string password));
        }

        [Fact]
        public void BagShowsTheItemsOfABagUpdateAndUsingOneSendsIt()
        {
            InScene();
            var bag = SharedUIViewData.LoadUIViewRes<CharacterBagView>(界面类型.人物背包界面);
            Frames(10);
            Feed(接收消息类型.刷新背包, s =>
            {
                s.Write((byte)BagType.bag); s.Write((short)30); s.Write((short)1);
                // One entry: grid 3, item 4001, count 5.
                s.Write((short)3); s.Write(4001); s.Write((short)5); s.Write((byte)0); s.Write((byte)0);
            });
            // Used slots over capacity: one entry in a bag of 30.
            Assert.Equal("1/30", bag.数量.text);
            var grid = ItemGridsViewPanel.Inst;
            UICamera.Tap(grid.标签页[(int)背包筛选类型.消耗品].gameObject);
            Frames(5);
            var icon = Assert.Single(grid.格子.GetComponentsInChildren<IconViewDynamicItem>());
            Assert.Equal(4001, icon.ItemData.id);
            Assert.Equal(5, icon.ItemCount);

            UICamera.Tap(icon.gameObject);
            Frames(10);
            UICamera.Tap(UISingleViewFadePanel<BagItemPresentView>.Inst.使用按钮.gameObject);
            Assert.Equal(3, Sent(out int id).Read(out int index));
            // Using the item sends message 501 with its grid index, 3.
            Assert.Equal(501, id);
        }

        // the player's consume info (level, experience, gold, money, skill experience, skill points, upgrade points, honour)
        static void Consume(Stream s) { s.Write(1); s.Write(0L); s.Write(100); s.Write(5000L); s.Write(500); s.Write(0); s.Write((byte)0); s.Write(0); }

        [Fact]
        public void TheSkillScreenUpgradesASkillAndShowsTheLevelOfTheUpdate()
        {
            InScene();
            Feed(接收消息类型.更新消耗性数值, Consume);
            // One skill, 101, with lv in both level fields, so each feed sets the level the screen
            // shows.
            Action<Stream> skills(int lv) => s => { s.Write(1); s.Write(101); s.Write(lv); s.Write(lv); s.Write(0); };
            Feed(接收消息类型.更新技能信息, skills(1));
            var view = SharedUIViewData.LoadUIViewRes<SkillUIView>(界面类型.技能界面);
            Frames(10);
            var attack = view.主动技能格[0];
            Assert.Equal("棍击", attack.技能名.text);
            Assert.Equal("1", attack.技能等级.text);

            UICamera.Tap(attack.选中按钮.gameObject);
            // The upgrade needs a selected skill, so its slot is tapped first.
            UICamera.Tap(view.主动技能升级需求.按钮.gameObject);
            var sent = Sent(out int id);
            Assert.Equal(902, id);
            Assert.Equal((int)技能强化类型.升级, sent.Read(out int mode));
            // Message 902 holds the strengthen mode, then the skill id.
            Assert.Equal(101, sent.Read(out int skill));

            Feed(接收消息类型.更新技能信息, skills(2));
            Frames(2);
            // Only the update changes the label; sending the request did not.
            Assert.Equal("2", attack.技能等级.text);
        }

        [Fact]
        public void TheSkillScreenShowsASkillsAdvanceNeedsAndSendsTheAdvance()
        {
            InScene();
            // Level 2, 5000 money, and one advance point in the byte field.
            Feed(接收消息类型.更新消耗性数值, s => { s.Write(2); s.Write(0L); s.Write(0); s.Write(5000L); s.Write(500); s.Write(0); s.Write((byte)1); s.Write(0); });  // an advance point
            Action<Stream> skill(int id) => s => { s.Write(1); s.Write(id); s.Write(1); s.Write(1); s.Write(0); };
            Feed(接收消息类型.更新技能信息, skill(102));     // 筋斗云, whose row names its advanced skill
            var view = SharedUIViewData.LoadUIViewRes<SkillUIView>(界面类型.技能界面);
            Frames(10);
            UICamera.Tap(view.主动技能格[1].选中按钮.gameObject);
            Assert.True(view.主动技能进阶需求.gameObject.activeSelf);
            Assert.Equal("1000", view.主动技能进阶需求.消耗铜钱.text);     // the first advance's cost (SKILL_RANKUP_COST)

            UICamera.Tap(view.主动技能进阶需求.按钮.gameObject);
            var sent = Sent(out int id);
            Assert.Equal(902, id);
            Assert.Equal((int)技能强化类型.进阶, sent.Read(out int mode));
            // The advance request names the current skill, 102, not the skill it becomes.
            Assert.Equal(102, sent.Read(out int advanced));

            Feed(接收消息类型.更新技能信息, skill(104));     // the slot now holds the advanced skill
            Frames(2);
            UICamera.Tap(view.主动技能格[0].选中按钮.gameObject);
            // Choosing the other slot and then this one again refreshes the requirements for the
            // skill that is now in it.
            UICamera.Tap(view.主动技能格[1].选中按钮.gameObject);
            Assert.False(view.主动技能进阶需求.gameObject.activeSelf);
            Assert.True(view.已进阶提示.activeSelf);
        }

        [Fact]
        public void TheTaskScreenListsTheTasksOfATaskUpdate()
        {
            InScene();
            Feed(接收消息类型.刷新任务信息, s =>
            {
                // Two tasks, each with an id, a state byte and a 0 byte.
                s.Write((byte)2);
                s.Write(1); s.Write((byte)任务状态.已完成); s.Write((byte)0);
                s.Write(2); s.Write((byte)任务状态.进行中); s.Write((byte)0);
            });
            Feed(接收消息类型.更新消耗性数值, Consume);
            var main = SharedUIViewData.LoadUIViewRes<NoFightMainView>(界面类型.非战斗主界面);
            Frames(10);
            UICamera.Tap(main.任务按钮);
            Frames(10);
            var view = UISingleViewFadePanel<TaskMainUIView>.Inst;
            Assert.True(view != null);
            var tasks = view.列表.GetComponentsInChildren<TaskItemUIView>();
            // Each row's name with its state sprite: task 1 is done and task 2 is still open.
            Assert.Equal(new[] { "拜见土地 已完成", "除妖 未完成" }, tasks.Select(t => t.任务名.text + " " + t.完成状态.spriteName));

            // a chosen task's content: its name, description and rewards, as the task template lays them out
            UICamera.Tap(tasks[1].gameObject);
            Frames(3);
            var shown = view.任务内容.GetComponentsInChildren<UILabel>().Select(l => l.text).ToList();
            // Picks out just these two labels, so other labels on the template can't break the
            // check.
            Assert.Equal(new[] { "除妖", "奖励经验" }, shown.Where(t => t == "除妖" || t == "奖励经验"));
        }

        [Fact]
        public void TheChatScreenSendsALineOnItsChannelAndNamesAPrivateChatsTargetOnce()
        {
            InScene();
            var view = SharedUIViewData.LoadUIViewRes<ChatMainView>(界面类型.聊天界面);
            Frames(10);
            // Tapping the world channel sets the channel the line is sent on.
            UICamera.Tap(view.transform.Find("世界频道").gameObject);
            UICamera.Type(view.聊天输入.gameObject, "大家好", false);
            UICamera.Tap(view.聊天输入.transform.Find("发送按钮").gameObject);
            var sent = Sent(out int id);
            Assert.Equal(400, id);
            // The channel byte must equal the chosen channel held in SharedChatMessages.
            Assert.Equal((byte)SharedChatMessages.选中发言频道, sent.Read(out byte channel));
            // Actor id and name come before the text and are read only to reach it.
            sent.Read(out string actor); sent.Read(out string name);
            Assert.Equal("大家好", sent.Read(out string line));
            // Sending clears the input.
            Assert.Equal("", view.聊天输入.GetComponent<UIInput>().value);

            AutoSingleT<PlayerManager>.Inst.NewPlayer("7", new BaseCharacterInfo { actorId = "7", Name = "八戒" }, false);
            view.OnSendChannelChanged(聊天频道.私聊, "7", "");      // a private chat by the player's ID alone
            // Given only the id "7", the screen looks up the name from the player manager and
            // writes the target once, as "/八戒 ".
            Assert.Equal("/八戒 ", view.聊天输入.GetComponent<UIInput>().value);
        }

        // the combat values: HP, energy, attack, defence, hit, dodge, fatal, crit, the element attacks and defences, the effects, speed and the fight value
        static Action<Stream> Combat(int hp, int def) => s =>
        {
            // hp goes first and def fifth, which matches the "生命" and "普通防御" labels that are
            // checked.
            foreach (var v in new[] { hp, 100, 10, 20, def, 5, 5, 0 }) s.Write(v);
            s.Write(0d); s.Write(0); s.Write(0d); s.Write(0d);
            for (int i = 0; i < 9; i++) s.Write(0);
            for (int i = 0; i < 9; i++) s.Write(0d);
            s.Write(300);
        };

        [Fact]
        public void TheCharacterScreenShowsTheCombatValuesOfAnUpdate()
        {
            InScene();
            Feed(接收消息类型.更新消耗性数值, Consume);
            Feed(接收消息类型.更新战斗属性, Combat(1000, 50));
            var view = SharedUIViewData.LoadUIViewRes<CharacterAttributeView>(界面类型.人物属性界面);
            Func<string, string> label = n => view.transform.Find("属性面板/" + n).GetComponent<UILabel>().text;
            // Waits up to 200 frames for the fade-in to fill "生命".
            for (int i = 0; i < 200 && "" == label("生命"); i++) EngineLoop.RunFrame();     // it shows them once it has faded in
            Assert.Equal(new[] { "1000", "50" }, new[] { label("生命"), label("普通防御") });

            Feed(接收消息类型.更新消耗性数值, Consume);                                  // the prices change before the equipment page ever showed its bag
            Feed(接收消息类型.更新战斗属性, Combat(1200, 80));
            // The second update shows without any frames in between.
            Assert.Equal(new[] { "1200", "80" }, new[] { label("生命"), label("普通防御") });
        }

        [Fact]
        public void AnotherPlayersWeaponGridShowsHisWeapon()
        {
            InScene();
            Feed(接收消息类型.信息查询, s =>     // the player viewed (玩家功能列表/查看): his name, level, job, experiences, ring wins, guild, combat values and 九齿钉耙
            {
                s.Write("八戒"); s.Write(3); s.Write((byte)1); s.Write(0L); s.Write(0); s.Write(0); s.Write("");
                // The combat block, then a short count of 1 worn item.
                Combat(100, 5)(s); s.Write((short)1);
                // his worn weapon: its grid, ID, count, binding; intensify level, level, holes, prefixes and skills, attribute and inlay counts
                s.Write((short)装备物品类型.武器); s.Write(1002); s.Write((short)1); s.Write((byte)0); s.Write((byte)0);
                s.Write(0); s.Write(1); s.Write(0); for (int i = 0; i < 7; i++) s.Write(0); for (int i = 0; i < 4; i++) s.Write((byte)0);
            });
            Frames(60);
            UICamera.Tap(UISingleViewFadePanel<CharacterAttributeView>.Inst.transform.Find("武器格").gameObject);
            Frames(10);
            // The name ends with "九齿钉耙"; EndsWith is used because the quality colour comes before
            // it.
            Assert.EndsWith("九齿钉耙", ((EquipItemDetailDialog)LastPopup()).标题面板.装备名.text);     // in its quality colour
        }

        // a bag of one equipment (its level, intensify level, holes, prefixes and skills, base attributes 最小攻击 10 and 最大攻击 20, prefix and suffix counts, inlays), the material that intensifying it needs and a gem
        static Action<Stream> EquipBag(int lv, int holes = 0) => s =>
        {
            // Three entries: equipment 1001 at grid 0, material 3001 ×5 at grid 1, gem 7001 ×3 at
            // grid 2.
            s.Write((byte)BagType.bag); s.Write((short)30); s.Write((short)3);
            s.Write((short)0); s.Write(1001); s.Write((short)1); s.Write((byte)0); s.Write((byte)0);
            // The lv argument drives the intensify label: 1 shows "+1" and 2 shows "+2".
            s.Write(lv); s.Write(1); s.Write(holes);
            for (int i = 0; i < 7; i++) s.Write(0);
            // Two base attributes, as pairs of a byte key and a double: 10.0 and 20.0.
            s.Write((byte)2); s.Write((byte)34); s.Write(10.0); s.Write((byte)35); s.Write(20.0);
            for (int i = 0; i < 3; i++) s.Write((byte)0);
            s.Write((short)1); s.Write(3001); s.Write((short)5); s.Write((byte)0); s.Write((byte)0);
            s.Write((short)2); s.Write(7001); s.Write((short)3); s.Write((byte)0); s.Write((byte)0);
        };

        // the player's money and the bag of EquipBag, then the screen that the player opens
        T Opened<T>(int holes, Action open) where T : UISingleViewFadePanel<T>
        {
            // Consume info and the bag are fed before the screen opens, so it opens already
            // filled.
            Feed(接收消息类型.更新消耗性数值, Consume);
            Feed(接收消息类型.刷新背包, EquipBag(1, holes));
            open();
            // Thirty frames for the screen to load and fade in before its Inst is read.
            Frames(30);
            return UISingleViewFadePanel<T>.Inst;
        }

        // the bag's go-to-inlay button opens the inlay screen, where the equipment is chosen
        EquipInlayView InlayScreen(int holes)
        {
            Opened<CharacterBagView>(holes, () => SharedUIViewData.LoadUIViewRes<CharacterBagView>(界面类型.人物背包界面));
            UICamera.Tap(ItemGridsViewPanel.Inst.去镶嵌.gameObject);
            Frames(30);
            var view = UISingleViewFadePanel<EquipInlayView>.Inst;
            // Choosing the equipment on the inlay screen goes through its details dialog and that
            // dialog's select button.
            UICamera.Tap(view.背包面板.GetComponentsInChildren<IconViewDynamicItem>().First(i => i.ItemData.id == 1001).gameObject);
            Frames(10);
            UICamera.Tap(SingletonMBT<NGUI2DRootPanel>.Inst.GetComponentInChildren<EquipItemDetailDialog>().选中按钮);
            Frames(30);
            return view;
        }

        [Fact]
        public void TheItemDetailsShowTheEquipmentsAttackAndTheGemsAttributesByPartFromTheirTemplates()
        {
            var root = InScene();
            Opened<CharacterBagView>(0, () => SharedUIViewData.LoadUIViewRes<CharacterBagView>(界面类型.人物背包界面));
            Func<int, string[]> details = id =>     // the bag item's details, opened by its picture as the bag's item view does
            {
                UICamera.Tap(ItemGridsViewPanel.Inst.格子.GetComponentsInChildren<IconViewDynamicItem>().First(i => i.ItemData.id == id).gameObject);
                Frames(10);
                UICamera.Tap(UISingleViewFadePanel<BagItemPresentView>.Inst.物品图标);
                Frames(10);
                return LastPopup().内容.Units.OfType<UILabel>().Select(l => l.text).ToArray();
            };
            // 10 and 20 times 1.1 give 11 and 22.
            Assert.Contains("攻击：11~22", details(1001));     // the base attributes times the ratio of the intensify level +1 (1.1)
            PopupDialogView.CloseDialogs();
            UICamera.Tap(ItemGridsViewPanel.Inst.标签页[(int)背包筛选类型.宝石].gameObject);
            Frames(5);
            // Skip(1) passes over the first label; then each body part is followed by its
            // attribute.
            Assert.Equal(new[] { "武器 ", "最小攻击+5", "头部 ", "防御+5" }, details(7001).Skip(1).Take(4));
        }

        [Fact]
        public void TheInlayScreenInlaysTheChosenGemInTheEquipmentsFreeHole()
        {
            var root = InScene();
            var view = InlayScreen(1);
            Assert.Equal("+1", view.强化等级.text);
            UICamera.Tap(view.背包面板.GetComponentsInChildren<IconViewDynamicItem>().First(i => i.ItemData.id == 7001).gameObject);
            Frames(10);
            UICamera.Tap(root.GetComponentInChildren<InlayItemDetailDialog>().镶嵌按钮);
            var sent = Sent(out int id);
            Assert.Equal(507, id);
            // Bag type, gem grid 2, equipment grid 0, hole 0.
            Assert.Equal(new[] { (int)装备背包类型.背包, 2, 0, 0 }, new[] { sent.Read(out int bag), sent.Read(out int gem), sent.Read(out int equip), sent.Read(out int hole) });
        }

        [Fact]
        public void TheIntensifyScreenSendsTheEquipmentAndShowsTheLevelOfTheUpdate()
        {
            var root = InScene();
            var view = Opened<EquipIntensifyView>(0, () => NpcFunctionDialog.OnExcuteNpcFunction(Npc功能类型.装备加工));     // the smith NPC's function
            var equip = view.背包面板.GetComponentsInChildren<IconViewDynamicItem>().First(i => i.ItemData.id == 1001);
            UICamera.Tap(equip.gameObject);
            Frames(10);
            UICamera.Tap(root.GetComponentInChildren<EquipIntensifyMaterialDialog>().装备按钮.gameObject);
            Frames(30);
            Assert.Equal("+1", view.强化等级.text);

            UICamera.Tap(view.强化按钮.gameObject);
            var sent = Sent(out int id);
            Assert.Equal(505, id);
            Assert.Equal((int)装备背包类型.背包, sent.Read(out int bag));
            // Intensifying sends message 505 with the bag type and the equipment's grid, 0.
            Assert.Equal(0, sent.Read(out int index));

            Feed(接收消息类型.刷新背包, EquipBag(2));
            Frames(30);
            Assert.Equal("+2", view.强化等级.text);
        }

        [Fact]
        public void ALockedHoleOfTheInlayScreenOpensItsUnlockingAndSendsIt()
        {
            var root = InScene();
            var view = InlayScreen(0);
            // With no holes, the first slot shows a lock button, and tapping it opens the unlock
            // dialog.
            UICamera.Tap(view.装备槽[0].GetComponentInChildren<EquipSlotLockButton>().gameObject);
            Frames(10);
            var dialog = root.GetComponentInChildren<UnlockEquipSlotDialog>();
            Assert.Equal("100", dialog.需求游戏币.text);
            UICamera.Tap(dialog.确定按钮.gameObject);
            var sent = Sent(out int id);
            Assert.Equal(511, id);
            // Unlocking sends message 511 with the bag type and the equipment's grid.
            Assert.Equal(new[] { (int)装备背包类型.背包, 0 }, new[] { sent.Read(out int bag), sent.Read(out int equip) });
        }

        [Fact]
        public void TheGemComposeScreenComposesTheChosenGem()
        {
            var root = InScene();
            var view = Opened<GemComposeView>(0, () => NpcFunctionDialog.OnExcuteNpcFunction(Npc功能类型.镶嵌工匠));     // the inlay craftsman's
            UICamera.Tap(ItemGridsViewPanel.Inst.标签页[(int)背包筛选类型.宝石].gameObject);
            Frames(5);
            UICamera.Tap(view.背包面板.GetComponentsInChildren<IconViewDynamicItem>().First(i => i.ItemData.id == 7001).gameObject);
            Frames(10);
            UICamera.Tap(root.GetComponentInChildren<InlayItemDetailDialog>().合成按钮);
            Frames(30);
            Assert.Equal("100", view.合成消耗货币.text);
            UICamera.Tap(view.合成按钮.gameObject);
            var sent = Sent(out int id);
            Assert.Equal(509, id);
            // Message 509 holds the compose mode, then the gem id 7001.
            Assert.Equal(new[] { (int)宝石合成类型.单个, 7001 }, new[] { sent.Read(out int mode), sent.Read(out int gem) });
        }

        [Fact]
        public void TheVoiceSettingsShowTheUsersChoiceAndApplyTheChangedOne()
        {
            var root = InScene();
            var config = AutoSingleT<SharedUserConfig>.Inst;
            // The setting starts on so the dialog's toggle can be checked against it.
            config[UserConfigType.music] = true;
            var system = SharedUIViewData.LoadUIViewRes<SystemMainUIView>(界面类型.系统界面);
            Frames(10);
            UICamera.Tap(system.transform.Find("音乐设置按钮").gameObject);
            Frames(10);
            var dialog = root.GetComponentInChildren<VoicesSettingDialog>();
            Assert.True(dialog.音乐.value);

            UICamera.Tap(dialog.音乐.gameObject);
            UICamera.Tap(dialog.transform.Find("应用按钮").gameObject);
            // Tapping the toggle flips it off, and apply writes that to the config and closes the
            // dialog.
            Assert.False((bool)config[UserConfigType.music]);
            Assert.True(dialog.IsClosed);
        }
    }
}
