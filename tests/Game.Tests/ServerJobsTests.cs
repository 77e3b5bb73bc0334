extern alias server;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Script.Logic.Models;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.CopyScene;
using Assets.Script.UIView.Login;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Popup;
using UnityEngine;
using Xunit;
using S = server::GameServer;

namespace Game.Tests
{
    /// <summary>The stand-in server's jobs as a player walks them through the start: changing line, a second sign-in, a copy's end, its countdowns and a teammate's disconnect, a refused locking request, a timed activity, the endless challenge's waves, a collecting task, an inlaid gem, a refused mail and a friend's level, a room and the arena with players from two lines.</summary>
    [Collection("Engine")]
    public class ServerJobsTests : IDisposable
    {
        readonly StartFlowTests mStart = new StartFlowTests();
        S.Server Server { get { return mStart.mServer; } }
        S.Character Me { get { return Server.Characters[LocalPlayer.Inst.ActorName]; } }

        public void Dispose()
        {
            S.Server.分配时间 = 30000;
            S.Server.离开时间 = 60000;
            mStart.Dispose();
        }

        const string CopyScreen = "tap 非战斗主界面/寻路按钮\nframes 30\ntap 寻路追踪/列表/表格/=长安城外\nframes 300";
        // 城外密林, one stage with 小妖 and 妖头目 before the player, the first fight's guide tapped away
        const string Forest = CopyScreen + "\ntap 单人副本界面/章节列表/表格/1\nframes 20\ntap 单人副本界面/副本列表/表格/0/进入按钮\nframes 200\n"
            + "tap 战前指导界面/指导图片\nframes 40\ntap 战前指导界面/指导图片\nframes 10";

        static void Run(string commands) { StartFlowTests.Run(commands); }

        void Enter()
        {
            StartFlowTests.UntilUpdated();
            Run(StartFlowTests.Enter);
        }

        static void Until(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++) Run("frames 10");
            Assert.True(done());
        }

        /// <summary>Line 2 by the main screen's 换线按钮, its town loaded.</summary>
        static void OtherLine()
        {
            Run("tap 非战斗主界面/换线按钮\nframes 30\ntap 换线列表/列表/表格/1\nframes 30");
            Until(() => 2 == LocalPlayer.Inst.InLineID && Loaded());
            Run("tap 欢迎/确认按钮\nframes 10");
        }

        static bool Loaded() { return UISingleViewFadePanel<LoadingSceneUIView>.Inst == null; }

        /// <summary>The scene's monsters have one HP left (one hit kills them).</summary>
        void Weaken(int scene) { lock (Server.Lock) foreach (var ms in Server.Monsters.Where(k => k.Key.Item1 == scene)) ms.Value.ForEach(m => m.HP = 1); }

        [Fact]
        public void ChangingLineLeavesTheOldLinesPlayers()
        {
            Enter();
            var bot = new Bot(Server, "沙僧");
            Until(Seen);

            OtherLine();
            Assert.Contains(LocalPlayer.Inst.ActorID, bot.Got(接收消息类型.离开场景).Select(r => r.Str()));     // line 1 saw him go
            Assert.False(Seen());
        }

        static bool Seen() { return null != GameObject.Find("CharaRootNode/沙僧"); }

        [Fact]
        public void AnOldConnectionClosingAfterASecondSignInLeavesThePlayerInTheScene()
        {
            Enter();
            var bot = new Bot(Server, "沙僧");
            Until(Seen);
            bot.Again();
            bot.Close();
            Run("frames 30");
            Assert.True(Seen());
        }

        [Fact]
        public void ACopyFailsWhenNoneOfTheDeadCanReviveElseTheRevivedGoOnToTheVictory()
        {
            Enter();
            Run(Forest);
            lock (Server.Lock) Me.HP = 1;                       // no relife item, no gold
            Until(() => UISingleViewFadePanel<SingledCSWinnerView>.Inst != null);
            Assert.True(UISingleViewFadePanel<SingledCSWinnerView>.Inst.失败提示.activeSelf);
            Assert.Equal(0, Me.活跃度);                          // 通关任意副本 counts no failed copy
            Run("tap 单人副本结算/关闭按钮\nframes 200");

            // day 1's login gift: five 金创药, the relife item
            Run("tap 非战斗主界面/日常按钮\nframes 30\ntap 日常界面/累计登录列表/表格/0/领取按钮\nframes 30\ntap 日常界面/关闭按钮\nframes 10\n" + Forest);
            lock (Server.Lock) Me.HP = 1;
            Until(() => DeathPopupDialog.Inst != null);
            Run("frames 60");
            Assert.True(UISingleViewFadePanel<SingledCSWinnerView>.Inst == null);
            Weaken(104);
            Run("tap 死亡复活/复活按钮\nframes 30\ntap 战斗主界面/攻击按钮/普攻按钮");
            Until(() => UISingleViewFadePanel<SingledCSWinnerView>.Inst != null);
            Assert.False(UISingleViewFadePanel<SingledCSWinnerView>.Inst.失败提示.activeSelf);
            Assert.Equal(10, Me.活跃度);
        }

        [Fact]
        public void ATeammateWhoDisconnectsLeavesTheDeadWhoCannotReviveToFail()
        {
            var bot = CopyWithBot();
            lock (Server.Lock) { bot.Chara.HP = 100000; Me.HP = 1; }
            Until(() => DeathPopupDialog.Inst != null);
            bot.Close();
            Until(() => UISingleViewFadePanel<SingledCSWinnerView>.Inst != null);
            Assert.True(UISingleViewFadePanel<SingledCSWinnerView>.Inst.失败提示.activeSelf);
        }

        /// <summary>妖洞深处 (by dice) with 沙僧, whose room the player joins (沙僧 is its owner and starts it), the first fight's guide tapped away.</summary>
        Bot CopyWithBot()
        {
            Enter();
            var bot = new Bot(Server, "沙僧");
            bot.Do(发送消息类型.创建多人房间, w => w.Int(3).Str(""));
            Run("tap 非战斗主界面/副本按钮\nframes 30\ntap 多人副本界面/房间列表/表格/0\nframes 30\ntap 副本房间界面/准备按钮组/准备按钮\nframes 10");
            bot.Do(发送消息类型.房间操作, w => w.Int((int)房间参数类型.队长开始).Int(0));
            bot.Do(发送消息类型.场景加载完毕, w => w);
            Run("frames 30");
            Until(() => 103 == LocalPlayer.Inst.InSceneID && Loaded());
            Run("tap 战前指导界面/指导图片\nframes 40\ntap 战前指导界面/指导图片\nframes 10");
            return bot;
        }

        [Fact]
        public void AnEndedAssignmentTimeRollsForThoseWhoDidNotAndTheLeaveTimeSendsAllToTheTown()
        {
            S.Server.分配时间 = 300;
            S.Server.离开时间 = 1000;
            var bot = CopyWithBot();
            Weaken(103);
            Run("tap 战斗主界面/攻击按钮/普攻按钮\nframes 30");
            Assert.NotNull(UISingleViewFadePanel<ItemAssigningCastDiceView>.Inst);

            Until(() => AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.CastDictItems.All(i => i.IsAssigned));     // none rolled
            Until(() => UISingleViewFadePanel<NoFightMainView>.Inst != null);
            Assert.Equal(100, LocalPlayer.Inst.InSceneID);
            Assert.Equal(0, bot.Chara.副本ID);
            // the last settlement had leave time left (none left: the leader screen's leave countdown would restart itself at once, endlessly)
            Assert.NotEqual(0f, AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.KickoutTimer);
        }

        [Fact]
        public void ARefusedCopyEntryUnlocksTheScreenAndItsPromptShowsInTheReloadedTown()
        {
            Enter();
            lock (Server.Lock) Me.副本次数[1] = 5;      // 城外小径's entries of the day are used up
            Run(CopyScreen + "\ntap 单人副本界面/副本列表/表格/0/进入按钮");
            Assert.True(AutoSingleT<TcpIPNetwork>.Inst.NetMsgScreenLocked);
            Until(() => !AutoSingleT<TcpIPNetwork>.Inst.NetMsgScreenLocked);

            Until(() => GameObject.Find("错误提示") != null);
            Assert.Equal("今日进入次数已满", GameObject.Find("错误提示").GetComponent<PopupDialogView>().内容.内容);
            Assert.Equal(100, LocalPlayer.Inst.InSceneID);
        }

        static string Label(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

        [Fact]
        public void AnActivityWithNoDatesShowsNoneAndItsLinkIsRefusedOutsideItsHours()
        {
            Enter();
            var hours = S.SocietyTables.Row("Activity", 902);     // 天降财神, closed all day for the test
            object from = hours[5], to = hours[6];
            hours[5] = hours[6] = "00:00";
            try
            {
                Run("tap 非战斗主界面/活动按钮\nframes 30\ntap 活动界面/限时活动页签\nframes 30\ntap 活动界面/限时列表/限时活动模板(Clone)\nframes 30");
                Assert.Equal(SharedShowStrings.无期限.ToString(), Label("活动界面/限时列表/限时活动模板(Clone)/开放日期"));
                Run("tap 活动界面/限时列表/限时活动模板(Clone)/描述/底板/前往\nframes 60");
                Assert.Equal("活动未开放", GameObject.Find("错误提示").GetComponent<PopupDialogView>().内容.内容);
                Assert.Equal(100, LocalPlayer.Inst.InSceneID);
            }
            finally { hours[5] = from; hours[6] = to; }
        }

        [Fact]
        public void TheEndlessChallengeShowsItsWavesFromTheFirst()
        {
            Enter();
            Run("tap 非战斗主界面/活动按钮\nframes 30\ntap 活动界面/每日列表/表格/0/前往按钮\nframes 30\ntap 多人活动界面/创建房间按钮\nframes 30\n"
                + "tap 创建房间/确认按钮\nframes 30\ntap 副本房间界面/开始按钮\nframes 30\ntap 确认提示/确认按钮\nframes 30");
            Until(() => 901 == LocalPlayer.Inst.InCopySceneID && Loaded() && GameObject.Find("战斗主界面/场景数量") != null);
            Assert.Equal("(第1波)", Label("战斗主界面/场景数量"));
            Weaken(105);
            Run("tap 战斗主界面/未托管组/未托管");
            Until(() => "(第2波)" == Label("战斗主界面/场景数量"));
        }

        // the first task done (its 100 铜钱, level 6) and the task screen closed
        const string FirstTask = "tap 非战斗主界面/任务按钮\nframes 30\ntap 任务界面/按钮\nframes 300\ntap 非战斗主界面/NPC对话气泡/翻转面板\nframes 30\n"
            + "tap 非战斗主界面/NPC对话气泡/翻转面板\nframes 30\ntap 任务界面/按钮\nframes 60\ntap 任务界面/关闭按钮\nframes 20\n";

        [Fact]
        public void APassiveSkillRisesFromLevel0ForAPassivePointAndTheCostsItsScreenShows()
        {
            Enter();
            lock (Server.Lock) { Me.SkillExp = 10; Me.被动技能点 = 1; }
            Run(FirstTask + "tap 非战斗主界面/技能按钮\nframes 30\ntap 技能界面/被动技能页标按钮\nframes 10\ntap 技能界面/被动技能格0/选中按钮\nframes 10");
            Assert.Equal("0", Label("技能界面/被动技能格0/技能等级"));       // learnt at level 5, with no point spent yet
            Assert.Equal("10", Label("技能界面/被动技能升级需求/技能经验"));
            Run("tap 技能界面/被动技能升级需求/按钮\nframes 30");
            Assert.Equal("1", Label("技能界面/被动技能格0/技能等级"));
            lock (Server.Lock) Assert.Equal(new long[] { 0, 0, 0 }, new long[] { Me.SkillExp, Me.Money, Me.被动技能点 });     // 10, 100 and the point
        }

        [Fact]
        public void AnItemBoughtCountsAtOnceForTheTaskThatCollectsItAndForTheVitality()
        {
            Enter();
            // the first task's 100 铜钱, then five 玄铁 from the mall, which the vitality task 购买商城道具 goes to; 收集玄铁 (a day-to-day task) wants three
            Run(FirstTask + "tap 非战斗主界面/日常按钮\nframes 30\ntap 日常界面/活跃度页签\nframes 10\ntap 日常界面/活跃度列表/表格/=购买商城道具/前往按钮\nframes 30\n"
                + "tap 商城界面/材料页签\nframes 20\ntap 商城界面/列表/表格/0/购买按钮\nframes 30\n"
                + "tap 买卖物品/确认按钮\nframes 30\ntap 商城界面/关闭按钮\nframes 20\n"
                + "tap 非战斗主界面/任务按钮\nframes 30\ntap 任务界面/列表/任务类型模板(Clone)#2/任务容器/任务条目模板(Clone)\nframes 20");
            Assert.Equal("收集玄铁", Label("任务界面/任务内容/底板/收集玄铁"));
            Assert.Contains(GameObject.Find("任务界面/任务内容/底板").GetComponentsInChildren<UILabel>(), l => l.text == "3/3");
            lock (Server.Lock) Assert.Equal(10, Me.活跃度);
        }

        [Fact]
        public void AGemInlaidInTheWeaponAddsItsAttackOnceWorn()
        {
            Enter();
            lock (Server.Lock)
            {
                Me.Bag[0] = new S.物品 { ID = 1002, Count = 1, Slots = 1 };     // 九齿钉耙 (12-18) with a hole
                Me.Bag[1] = new S.物品 { ID = 7001, Count = 1 };                // 红宝石: +5 最小攻击 in a weapon
                Me.Money = 50;
            }
            // entering the scene again (another line) sends the bag; the inlay screen from the bag, then the weapon worn
            OtherLine();
            Run("tap 非战斗主界面/背包按钮\nframes 30\ntap 人物背包界面/底板/物品栏模板/去镶嵌\nframes 30\n"
                + "tap 装备镶嵌界面/背包面板/物品栏模板/格子/滚动相机/滚动容器/0/IconViewDynamicItem\nframes 20\ntap 装备物品详情/选中按钮\nframes 30\n"
                + "tap 装备镶嵌界面/背包面板/物品栏模板/标签页2\nframes 20\ntap 装备镶嵌界面/背包面板/物品栏模板/格子/滚动相机/滚动容器/0/IconViewDynamicItem\nframes 20\n"
                + "tap 镶嵌物品详情/镶嵌按钮\nframes 30\ntap 装备镶嵌界面/关闭按钮\nframes 20\n"
                + "tap 非战斗主界面/背包按钮\nframes 30\ntap 人物背包界面/底板/物品栏模板/格子/滚动相机/滚动容器/0/IconViewDynamicItem\nframes 20\n"
                + "tap 背包物品介绍界面/物品图标\nframes 20\ntap 装备物品详情/装备按钮\nframes 20\ntap 人物背包界面/关闭按钮\nframes 20\ntap 非战斗主界面/角色按钮\nframes 40");
            Assert.Equal("27-33", Label("人物属性界面/属性面板/普通攻击"));    // 10 + 12 + 5 - 15 + 18 at level 1
        }

        [Fact]
        public void AMailRefusedSaysWhyAndALevelUpReachesTheFriendsList()
        {
            Enter();
            var bot = new Bot(Server, "沙僧");
            bot.Do(发送消息类型.申请好友, w => w.Str("").Str(LocalPlayer.Inst.ActorName));
            Run("frames 30\ntap 非战斗主界面/消息栈模板(Clone)\nframes 20\ntap 更多玩家列表/列表/表格/0\nframes 20\ntap 确认提示/确认按钮\nframes 30\n"
                + "tap 非战斗主界面/邮件按钮\nframes 30\ntap 邮件界面/好友列表/表格/0\nframes 10\ntap 邮件界面/发送按钮\nframes 30");
            Assert.Equal("等级需要达到10级才能发送邮件", GameObject.Find("错误提示").GetComponent<PopupDialogView>().内容.内容);     // level 1, below WRITE_MAIL_LEVEL

            // the first task's experience: the friend hears of the new level
            Run("tap 错误提示/确认按钮\ntap 邮件界面/关闭按钮\nframes 20\ntap 非战斗主界面/任务按钮\nframes 30\ntap 任务界面/按钮\nframes 300\n"
                + "tap 非战斗主界面/NPC对话气泡/翻转面板\nframes 30\ntap 非战斗主界面/NPC对话气泡/翻转面板\nframes 30\ntap 任务界面/按钮\nframes 60");
            var told = bot.Got(接收消息类型.更新好友信息).Last();
            told.Int(); told.Str(); told.Str();
            Assert.Equal(LocalPlayer.Inst.Lvl, told.Int());
            Assert.True(LocalPlayer.Inst.Lvl > 1);
        }

        [Fact]
        public void ARoomsOwnerInvitesAMemberAsFriendAndTheTeamFromTwoLinesMeetsInTheCopy()
        {
            Enter();
            OtherLine();                                    // the owner on line 2, the member on line 1
            var bot = new Bot(Server, "沙僧");
            Run("tap 非战斗主界面/副本按钮\nframes 30\ntap 多人副本界面/创建房间按钮\nframes 30\ntap 创建房间/确认按钮\nframes 30");
            bot.Do(发送消息类型.申请进入房间, w => w.Int(3).Str("").Str(""));      // 妖洞深处's open room
            Run("frames 30\ntap 副本房间界面/玩家1/加为好友按钮\nframes 10");
            Assert.Contains(LocalPlayer.Inst.ActorName, bot.Got(接收消息类型.申请好友).Select(r => { r.Byte(); r.Str(); return r.Str(); }));

            bot.Do(发送消息类型.房间操作, w => w.Int((int)房间参数类型.队员准备).Int(0));
            Run("frames 30\ntap 副本房间界面/开始按钮\nframes 20\ntap 确认提示/确认按钮\nframes 30");
            bot.Do(发送消息类型.场景加载完毕, w => w);
            Until(() => 103 == LocalPlayer.Inst.InSceneID && Loaded());
            Until(() => null != GameObject.Find("CharaRootNode/沙僧"));
        }

        [Fact]
        public void TheArenasKillIsToldByTheKillersNameAndAfterTheMatchBothMaySignUpAgain()
        {
            Enter();
            var bot = new Bot(Server, "沙僧");
            lock (Server.Lock) { Me.Level = bot.Chara.Level = 20; }     // the arena's level, sent on entering the scene again
            OtherLine();                                                // the two from two lines meet in the match
            SharedArenaInfo.LastSignedInQueue = false;                  // a new game's (an earlier test signed up)
            Run("tap 非战斗主界面/竞技场按钮\nframes 30\ntap 竞技场界面/报名按钮\nframes 30");
            bot.Do(发送消息类型.竞技场报名, w => w.Int((int)ArenaSignup.Start));
            bot.Do(发送消息类型.场景加载完毕, w => w);
            Until(() => 场景类型.竞技场 == InSceneLogicModel.Inst.SceneType && Loaded());
            lock (Server.Lock) bot.Chara.HP = 1;
            Run("tap 战前指导界面/指导图片\nframes 40\ntap 战前指导界面/指导图片\nframes 10\ntap 战斗主界面/攻击按钮/普攻按钮\nframes 30");
            Until(() => Label("提示信息模板/左侧锚点/左侧提示/文字") == "[00ff00]" + LocalPlayer.Inst.ActorName + "[-]击杀了[00ff00]沙僧[-]");

            Until(() => 场景类型.城镇 == InSceneLogicModel.Inst.SceneType && Loaded());
            Run("tap 非战斗主界面/竞技场按钮\nframes 30");
            Assert.NotNull(GameObject.Find("竞技场界面/报名按钮"));
            Assert.Equal(ArenaSignup.Stop, (ArenaSignup)bot.Got(接收消息类型.竞技场报名).Last().Int());
        }

        /// <summary>A second player with no client: a session of the stand-in server fed the requests that the game sends, keeping what it is sent (named 沙僧, which the random names never propose: the player's may be 八戒).</summary>
        sealed class Bot
        {
            readonly S.Server mServer;
            readonly MemoryStream mGot = new MemoryStream();
            readonly S.Session mSession;
            public readonly S.Character Chara;

            public Bot(S.Server server, string name) : this(server, name, null) { }

            Bot(S.Server server, string name, S.Character chara)
            {
                mServer = server;
                mSession = new S.Session(server, mGot);
                if (null == chara)
                {
                    var account = new S.Account { Name = name, UserID = name };
                    lock (server.Lock) server.Tickets[name] = new S.Ticket { Account = account, SysID = "1" };
                    Do(发送消息类型.创建角色, w => w.Str(name).Str("1").Long(0).Str(name).Str(name).Int(1));
                    chara = account.Characters.Single();
                }
                Chara = chara;
                Do(发送消息类型.进入游戏, w => w.Str(Chara.ActorID).Str(name).Str("1").Long(0).Str(name));
                Do(发送消息类型.场景加载完毕, w => w);
            }

            /// <summary>The same user signed in again on a new connection, entering the game with the same character.</summary>
            public Bot Again() { return new Bot(mServer, Chara.Name, Chara); }

            /// <summary>Its connection closed, as the server ends a connection.</summary>
            public void Close() { mSession.LeftScene(); mSession.Closed(); }

            public void Do(发送消息类型 id, Func<S.PacketWriter, S.PacketWriter> fields)
            {
                mSession.Handle(new S.PacketReader(fields(new S.PacketWriter((int)id, false)).ToFrame(), 4));
            }

            /// <summary>The messages of that id that it was sent, each to be read from its first field.</summary>
            public List<S.PacketReader> Got(接收消息类型 id)
            {
                byte[] all;
                lock (mServer.Lock) all = mGot.ToArray();
                var got = new List<S.PacketReader>();
                for (int at = 0; at < all.Length; at += 4 + BitConverter.ToInt32(all, at))
                {
                    var r = new S.PacketReader(all.Skip(at + 4).Take(BitConverter.ToInt32(all, at)).ToArray(), 1);
                    if (r.MessageID == (int)id) got.Add(r);
                }
                return got;
            }
        }
    }
}
