extern alias server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using GS = server::GameServer;
using static Game.Tests.GameTestKit;

// 测试集合按名字依次运行：Engine（数据表的第一次载入由LuaTests检查）在Network之前
[assembly: TestCollectionOrderer("Game.Tests.CollectionsByName", "Game.Tests")]

namespace Game.Tests
{
    public class CollectionsByName : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
        {
            return collections.OrderBy(c => c.DisplayName, StringComparer.Ordinal);
        }
    }

    /// <summary>
    /// 社交与活动：游戏自己的C2S消息经TcpIPNetwork发给替身服务器，应答由游戏自己的读取器读入；另一位玩家走裸连接
    /// </summary>
    [Collection("Network")]
    public class GameServerSocietyTests : IDisposable
    {
        readonly GS.Server mServer = new GS.Server();
        readonly Logic mLogic = new Logic();
        static TcpIPNetwork Net { get { return AutoSingleT<TcpIPNetwork>.Inst; } }

        public GameServerSocietyTests()
        {
            mServer.Start(0, 0);
            Tables();
            Net.RegisterRecvDelegate(mLogic);
            _ = TcpIPPacketQueue.Inst;
        }

        public void Dispose()
        {
            Net.UnRegisterRecvDelegate(mLogic);
            Net.Close();
            mServer.Stop();
        }

        #region 登陆
        /// <summary>注册账号并建角，返回登陆凭证与角色ID</summary>
        CharaLoginInfo NewChara(string name, out string actor, int level, int gold)
        {
            var info = Register(mServer.LoginPort, name);
            var g = Connect(mServer.GamePort);
            Send(g, 发送消息类型.创建角色, w => w.Str(info.UserID).Str(info.SystemKey).Long(info.TStamp).Str(info.SignKeys).Str(name).Int(0).Int(1).Int(0));
            var list = Expect(g, 接收消息类型.角色列表);
            list.Int();
            actor = list.Str();
            g.Close();
            mServer.Characters[name].Level = level;
            mServer.Characters[name].Gold = gold;
            return info;
        }

        /// <summary>游戏自己登入游戏服务器（C2S_EnterGame），等到切换场景</summary>
        GS.Character Play(string name, int level = 1, int gold = 0)
        {
            string actor;
            var info = NewChara(name, out actor, level, gold);
            return Enter(actor, info);
        }

        GS.Character Enter(string actor, CharaLoginInfo info)
        {
            Assert.True(Net.ConnectGameServer("127.0.0.1", mServer.GamePort));
            Net.SendMessage(C2S_Msg_LockScreen<C2S_EnterGame>.Create(actor, 1, info, 0, ""));
            Await<S2C_ChangeScene>();
            Await<S2C_UpdateVitalityInfo>();
            return mServer.Characters.Values.Single(c => c.ActorID == actor);
        }

        /// <summary>另一位玩家：裸连接进入游戏</summary>
        NetworkStream Other(string name, int level = 1, int gold = 0)
        {
            string actor;
            var info = NewChara(name, out actor, level, gold);
            var g = Connect(mServer.GamePort);
            Send(g, 发送消息类型.进入游戏, w => w.Str(actor).Str(info.UserID).Str(info.SystemKey).Long(info.TStamp).Str(info.SignKeys).Int(1).Int(1).Int(0).Str(""));
            Expect(g, 接收消息类型.更新活跃度);
            return g;
        }

        T Await<T>(Func<T, bool> match = null) where T : IS2C_Msg { return mLogic.Await(match); }

        string AwaitPrompt() { return Await<S2C_Prompt>().Hints; }
        #endregion

        [Fact]
        public void FriendsInviteAnswerMoveToBlackAndRemove()
        {
            var ann = Play("ann");
            var bob = Other("bob");
            string bobId = mServer.Characters["bob"].ActorID;

            Net.SendMessage(C2S_InviteFriend.Create(string.Empty, "bob"));       // 按名字加好友
            var invite = Expect(bob, 接收消息类型.申请好友);
            Assert.Equal(1, invite.Byte());
            Assert.Equal(ann.ActorID, invite.Str());
            Send(bob, 发送消息类型.申请好友反馈, w => w.Int(0).Str(ann.ActorID));
            var added = Await<S2C_UpdateFriendInfo>();
            Assert.Equal("bob", added.Name);
            Assert.True(SharedFriendInfo.Inst[好友类型.好友, bobId].Online);
            var upd = Expect(bob, 接收消息类型.更新好友信息);
            Assert.Equal((int)好友类型.好友, upd.Int());
            Assert.Equal(ann.ActorID, upd.Str());

            Net.SendMessage(C2S_MoveFriend.Create(new object[] { true, bobId }));    // 拉黑
            Assert.Equal(好友类型.黑名单, Await<S2C_UpdateFriendInfo>().Type);
            Assert.Empty(SharedFriendInfo.Inst[好友类型.好友]);
            Assert.NotNull(SharedFriendInfo.Inst[好友类型.黑名单, bobId]);

            bob.Close();
            for (int i = 0; i < 200 && mServer.在线.Count > 1; i++) Thread.Sleep(5);
            Net.SendMessage(C2S_InviteFriend.Create(bobId, "bob"));
            Assert.Equal("bob不在线", AwaitPrompt());
            Net.SendMessage(C2S_MoveFriend.Create(new object[] { true, bobId }));    // 移回好友
            Assert.False(Await<S2C_UpdateFriendInfo>(m => m.Type == 好友类型.好友).JustOnline);
            Net.SendMessage(C2S_MoveFriend.Create(new object[] { false, bobId }));   // 删除
            Await<S2C_FriendList>();
            Assert.Empty(SharedFriendInfo.Inst[好友类型.好友]);
        }

        [Fact]
        public void FriendInviteRefusedReachesTheInviter()
        {
            var ann = Play("ann");
            var bob = Other("bob");
            Send(bob, 发送消息类型.申请好友, w => w.Str(ann.ActorID).Str("ann"));
            Await<S2C_InviteFriend>();
            Assert.True(SharedMessageBtns.Inst[消息栈类型.好友].ContainsKey(mServer.Characters["bob"].ActorID));
            Net.SendMessage(C2S_Msg_NoLock<C2S_InviteFriendResult>.Create(false, mServer.Characters["bob"].ActorID));
            var prompt = Expect(bob, 接收消息类型.提示信息);
            prompt.Int();
            Assert.Equal("ann拒绝了你的好友申请", prompt.Str());
            Assert.Empty(ann.好友);
        }

        /// <summary>
        /// 写信附元宝和背包物品，对方删信退回，收信人阅读、提取附件、删除
        /// </summary>
        [Fact]
        public void MailWriteReturnReadTakeAttachmentAndDelete()
        {
            var ann = Play("ann", 10, 100);
            var bob = Other("bob", 10);
            ann.Bag[0] = new GS.物品() { ID = 4001, Count = 5 };

            Net.SendMessage(C2S_WriteMail.Create(mServer.Characters["bob"].ActorID, "你好", "送你", 30, 0L, 0, 0L,
                new List<TwoData<short, byte>> { new TwoData<short, byte>(0, 2) }));
            Assert.True(Await<S2C_WriteMailResult>().Sucessed);
            Assert.Equal(70, ann.Gold);
            Assert.Equal(3, ann.Bag[0].Count);
            var got = Expect(bob, 接收消息类型.邮件列表);
            Assert.Equal((byte)邮件更新模式.新邮件, got.Byte());
            got.Int();
            int sent = got.Int();
            Send(bob, 发送消息类型.邮件操作, w => w.Int(sent).Int((int)邮操作类型.删除));   // 未提取的附件退回

            var back = Await<S2C_MailList>(m => m.Mode == 邮件更新模式.新邮件).UpdateIDs[0];
            Assert.Equal("退信：你好", SharedMailInfo.Inst[back].Title);
            Assert.Equal(2, SharedMailInfo.Inst[back][0].count);
            Net.SendMessage(C2S_ReadMail.Create(back, (int)邮操作类型.阅读));
            Await<S2C_MailList>(m => m.Mode == 邮件更新模式.更新信息);
            Assert.True(SharedMailInfo.Inst[back].Readed);
            Net.SendMessage(C2S_ReadMail.Create(back, (int)邮操作类型.提取附件));
            Await<S2C_MailList>(m => m.Mode == 邮件更新模式.更新信息);
            Assert.False(SharedMailInfo.Inst[back].HasAttach);
            Assert.Equal(100, ann.Gold);
            Assert.Equal(5, ann.Bag[0].Count);

            Net.SendMessage(C2S_ReadMail.Create(back, (int)邮操作类型.删除));
            Await<S2C_MailList>(m => m.Mode == 邮件更新模式.删除);
            Assert.Null(SharedMailInfo.Inst[back]);
            Assert.Empty(ann.邮件);
        }

        [Fact]
        public void MailNeedsTheLevelAndAnExistingReceiver()
        {
            Play("ann", 1, 100);
            Net.SendMessage(C2S_WriteMail.Create("nobody", "t", "m", 0, 0L, 0, 0L));
            Assert.False(Await<S2C_WriteMailResult>().Sucessed);
            mServer.Characters["ann"].Level = 10;
            Net.SendMessage(C2S_WriteMail.Create("nobody", "t", "m", 0, 0L, 0, 0L));
            Assert.False(Await<S2C_WriteMailResult>().Sucessed);
        }

        [Fact]
        public void RankingPageListsEveryCharacterByLevel()
        {
            Play("ann", 5);
            Other("bob", 9);
            string carl;
            NewChara("carl", out carl, 2, 0);
            Net.SendMessage(C2S_Msg_LockScreen<C2S_RequestPageRanking>.Create((int)排行榜分类.等级, 1));
            Assert.True(Net.NetMsgScreenLocked);
            var page = Await<S2C_ResponsePageRanking>();
            Assert.False(Net.NetMsgScreenLocked);
            Assert.Equal(2, page.MyRank);
            Assert.Equal(1, page.MaxPage);
            Assert.Equal(new[] { "bob", "ann", "carl" }, SharedRankingInfo.Inst.RankList.OrderBy(p => p.Key).Select(p => p.Value.Name));
        }

        [Fact]
        public void CopySceneEntersByTheInstanceTableAndTransPointLeads()
        {
            var ann = Play("ann");
            Net.SendMessage(C2S_Msg_LockScreen<C2S_CreateCopyScene>.Create(new object[] { 2 }));
            Assert.Equal("等级不足3级", AwaitPrompt());
            Net.SendMessage(C2S_Msg_LockScreen<C2S_CreateCopyScene>.Create(new object[] { 1 }));
            var scene = Await<S2C_ChangeScene>();
            Assert.Equal(1, scene.InInstID);
            Assert.Equal(场景类型.副本, scene.SceneType);
            Assert.Equal(1, ann.TimesToday(1));
            Assert.Equal(1, Await<S2C_CopySceneChapsInfo>() != null ? SharedCopyScenesInfo.Inst.SceneChaps.GetTimes(1) : 0);
            Assert.Empty(SharedCopyScenesInfo.Inst.CompleteCopySceneID);
            Net.SendMessage(C2S_Msg_LockScreen<C2S_EnterTransPoint>.Create());    // 只有一个场景：通关回城
            scene = Await<S2C_ChangeScene>();
            Assert.Equal(0, scene.InInstID);
            Assert.Equal(场景类型.城镇, scene.SceneType);
            Await<S2C_CopySceneChapsInfo>();
            Assert.Equal(new[] { 1 }, SharedCopyScenesInfo.Inst.CompleteCopySceneID);
        }

        /// <summary>
        /// 副本场景加载完毕时没有怪物即通关：最后一关结算，副本表的产出按掷点分配，离开副本回城
        /// </summary>
        [Fact]
        public void ClearedCopySettlesItsOutputByDice()
        {
            var ann = Play("ann");
            Net.SendMessage(C2S_Msg_LockScreen<C2S_CreateCopyScene>.Create(new object[] { 1 }));
            Await<S2C_ChangeScene>();
            Net.SendMessage(C2S_Msg_NoLock<C2S_SceneReady>.Create());
            Await<S2C_CastDictBalanceAssign>();
            var assets = SharedCopyScenesAssetsInfo.Inst;
            Assert.Equal(3001, assets.Items.Single().id);          // 城外小径的产出：玄铁
            Assert.Equal(new[] { ann.ActorID }, assets.CastDictItems[0].CanCastPlayerIDs);

            Net.SendMessage(C2S_Msg_NoLock<C2S_CastDiceAssigned>.Create((short)0, 掷点选择模式.投掷));
            Await<S2C_CastDictBalanceAssign>();
            Assert.Equal("ann", assets.CastDictItems[0].OwnerName);
            Assert.Contains(ann.Bag.Values, it => it.ID == 3001);
            Net.SendMessage(C2S_Msg_NoLock<C2S_LeaveCopyScene>.Create());
            Assert.Equal(场景类型.城镇, Await<S2C_ChangeScene>().SceneType);
            Assert.Null(ann.结算);
        }

        [Fact]
        public void RoomCreateInviteReadyStartAndTheLeaderAssigns()
        {
            Play("ann");
            var bob = Other("bob");
            Net.SendMessage(C2S_Msg_LockScreen<C2S_CreateCopySceneRoom>.Create(1, ""));
            Await<S2C_EnterCopySceneRoom>();
            Assert.Equal("ann", SharedCopyScenesInfo.Inst.MyRoomData.Players.Single().mName);

            Net.SendMessage(C2S_Msg_NoLock<C2S_InviteJoinOursRoom>.Create(mServer.Characters["bob"].ActorID));
            var invite = Expect(bob, 接收消息类型.邀请进房间);
            Assert.Equal("ann", invite.Str());
            Assert.Equal(1, invite.Int());
            Send(bob, 发送消息类型.回复房间邀请, w => w.Int(0));
            Await<S2C_EnterCopySceneRoom>();
            Assert.Equal(2, SharedCopyScenesInfo.Inst.MyRoomData.Players.Length);

            Net.SendMessage(C2S_Msg_NoLock<C2S_ChangeRoomParam>.Create(房间参数类型.队长开始));
            Assert.Equal("还有队员没有准备", AwaitPrompt());
            Send(bob, 发送消息类型.房间操作, w => w.Int((int)房间参数类型.队员准备).Int(0));
            Await<S2C_EnterCopySceneRoom>();
            Assert.True(SharedCopyScenesInfo.Inst.MyRoomData.Players[1].Ready);
            Net.SendMessage(C2S_Msg_NoLock<C2S_ChangeRoomParam>.Create(房间参数类型.队长更新分配模式, 分配模式.队长分配));
            Await<S2C_EnterCopySceneRoom>();
            Assert.Equal(分配模式.队长分配, SharedCopyScenesInfo.Inst.MyRoomData.Mode);
            Net.SendMessage(C2S_Msg_NoLock<C2S_ChangeRoomParam>.Create(房间参数类型.队长开始));
            Assert.Equal(1, Await<S2C_ChangeScene>().InInstID);
            var bobScene = Expect(bob, 接收消息类型.切换场景);
            bobScene.Int();
            Assert.Equal(1, bobScene.Int());
            Assert.Empty(mServer.房间);

            Net.SendMessage(C2S_Msg_NoLock<C2S_SceneReady>.Create());        // 通关：队长分配副本产出
            Await<S2C_LeaderBalanceAssign>();
            Expect(bob, 接收消息类型.结算队长分配);
            Assert.Equal(2, SharedCopyScenesAssetsInfo.Inst.Players.Length);
            Net.SendMessage(C2S_Msg_NoLock<C2S_LeaderAssigned>.Create((short)0, mServer.Characters["bob"].ActorID));
            Await<S2C_LeaderBalanceAssign>();
            Assert.Equal("bob", SharedCopyScenesAssetsInfo.Inst.LeaderItems[0].OwnerName);
            Assert.Contains(mServer.Characters["bob"].Bag.Values, it => it.ID == 3001);
        }

        [Fact]
        public void RingChallengeAcceptedTakesBothIntoTheRing()
        {
            Play("ann", 20, 100);
            var bob = Other("bob", 20);
            Net.SendMessage(C2S_Msg_LockScreen<C2S_RingStarted>.Create(5, 0, "来"));
            Assert.Equal("押金不在范围内", AwaitPrompt());
            Net.SendMessage(C2S_Msg_LockScreen<C2S_RingStarted>.Create(10, 0, "来"));
            Await<S2C_LocalPlayerRingStartOK>();

            Send(bob, 发送消息类型.挑战擂台, w => w.Str(mServer.Characters["ann"].ActorID));
            var challenge = Await<S2C_Interchange>();
            Assert.Equal("bob", challenge.sender);
            Assert.Equal(20, challenge.lv);
            Net.SendMessage(C2S_Msg_NoLock<C2S_InterchangeResult>.Create(true));
            Assert.Equal(场景类型.擂台, Await<S2C_ChangeScene>().SceneType);
            Expect(bob, 接收消息类型.切换场景);

            Net.SendMessage(C2S_Msg_LockScreen<C2S_RingCanceled>.Create(new object[0]));
            Await<S2C_LocalPlayerRingCancelOK>();
            Assert.False(mServer.Characters["ann"].摆擂);
        }

        [Fact]
        public void ArenaQueueMatchesTwoThenCoolsDownUntilCleared()
        {
            Play("ann", 20);
            var bob = Other("bob", 20);
            Net.SendMessage(C2S_Msg_LockScreen<C2S_ArenaSignup>.Create(true));
            Assert.True(Await<S2C_ArenaSignup>().InQueue);
            Send(bob, 发送消息类型.竞技场报名, w => w.Int((int)ArenaSignup.Start));
            Await<S2C_ArenaTimer>();
            Assert.Equal(场景类型.竞技场, Await<S2C_ChangeScene>().SceneType);
            Expect(bob, 接收消息类型.竞技场倒计时);

            Net.SendMessage(C2S_Msg_LockScreen<C2S_ArenaSignup>.Create(true));
            var again = Await<S2C_ArenaSignup>();
            Assert.False(again.InQueue);
            Assert.True(again.CD > 0);
            Net.SendMessage(C2S_Msg_LockScreen<C2S_ClearArenaCD>.Create());
            Assert.Equal(0, Await<S2C_ArenaSignup>().CD);
            Assert.Equal(1, SharedArenaInfo.Inst.ClearCDTimes);
        }

        [Fact]
        public void ActivityListUnlocksTheScreenAndItsLinkEntersTheActivity()
        {
            var ann = Play("ann", 10);
            Net.SendMessage(C2S_Msg_LockScreen<C2S_GetActivityList>.Create());
            Assert.True(Net.NetMsgScreenLocked);
            Await<S2C_ActivityList>();
            Assert.False(Net.NetMsgScreenLocked);
            Assert.Equal(new[] { 901, 902 }, SharedActivityInfo.Inst[活动类型.每日].Select(a => a.ID));

            Net.SendMessage(C2S_Msg_LockScreen<C2S_GetActivityInfo>.Create(901));
            Assert.Equal(901, Await<S2C_ActivityInfo>().id);
            var info = SharedActivityInfo.Inst[901];
            Assert.Equal(活动绑定功能类型.无尽挑战, info.FuncType);
            Assert.Equal(1, info.MaxTimes);
            Assert.Equal(0, info.Times);

            Net.SendMessage(C2S_Msg_NoLock<C2S_SendLinkCommand>.Create(new object[] { 901, 0 }));
            Assert.Equal(场景类型.无尽挑战, Await<S2C_ChangeScene>().SceneType);
            Net.SendMessage(C2S_Msg_NoLock<C2S_SendLinkCommand>.Create(new object[] { 901, 0 }));
            Assert.Equal("今日进入次数已满", AwaitPrompt());

            Net.SendMessage(C2S_Msg_NoLock<C2S_BuyCopySceneTimes>.Create(901));         // VIP0 不能买
            Assert.Equal("今日可购买次数已经耗尽", AwaitPrompt());
            ann.VipLevel = 1;
            ann.Gold = 10;
            Net.SendMessage(C2S_Msg_NoLock<C2S_BuyCopySceneTimes>.Create(901));         // VIP1 第1次 10元宝
            Await<S2C_CopySceneChapsInfo>();
            Assert.Equal(1, SharedCopyScenesInfo.Inst.SceneChaps.GetABTimes(901));
            Assert.Equal(0, ann.Gold);
            Net.SendMessage(C2S_Msg_NoLock<C2S_SendLinkCommand>.Create(new object[] { 901, 0 }));
            Assert.Equal(901, Await<S2C_ChangeScene>().InInstID);
        }

        [Fact]
        public void DayToDayGiftVitalityAndUnpaidRechargeKeepsVip()
        {
            var ann = Play("ann");
            Assert.Equal(1, SharedDay2DayInfo.Inst.AlreadyLoginDays);
            Assert.Equal(new[] { 1 }, SharedDay2DayInfo.Inst.D2DNotRewardDays);
            Assert.Equal(new[] { 1, 2 }, SharedDay2DayInfo.Inst.Vitalitys.TaskList.Keys.OrderBy(k => k));

            Net.SendMessage(C2S_Msg_LockScreen<C2S_GetD2DLoginAward>.Create(1));
            Await<S2C_UpdateD2DLoginInfo>();
            Assert.Null(SharedDay2DayInfo.Inst.D2DNotRewardDays);
            Assert.False(Net.NetMsgScreenLocked);
            Assert.Equal(5, ann.Bag.Values.Single(it => it.ID == 4001).Count);      // 第1天孙悟空的礼品

            Net.SendMessage(C2S_Msg_LockScreen<C2S_GetVitalityAward>.Create(20));
            Assert.Equal("活跃度不足", AwaitPrompt());
            Await<S2C_UpdateVitalityInfo>();
            Assert.Null(SharedDay2DayInfo.Inst.Vitalitys.Rewardeds);
            ann.活跃度 = 20;
            Net.SendMessage(C2S_Msg_LockScreen<C2S_GetVitalityAward>.Create(20));
            Await<S2C_UpdateVitalityInfo>();
            Assert.Equal(new[] { 20 }, SharedDay2DayInfo.Inst.Vitalitys.Rewardeds);
            Assert.Contains(ann.Bag.Values, it => it.ID == 5001);

            Net.SendMessage(C2S_Msg_LockScreen<C2S_GetPayOrderNumber>.Create());
            Assert.False(string.IsNullOrEmpty(Await<S2C_GetPayOrderNumber>().sid));
            Assert.Equal(0, SharedVipInfo.Inst.VipLv);
            Assert.Equal(0, mServer.Characters["ann"].VipLevel);
        }

        [Fact]
        public void OfflineExpGuideStepAndChangeLine()
        {
            string actor;
            var info = NewChara("ann", out actor, 10, 0);
            var ann = mServer.Characters["ann"];
            ann.下线时间 = DateTime.UtcNow.AddHours(-2);        // 两小时前下线
            SharedOfflineExpInfo.Inst.Clear();
            Enter(actor, info);
            Assert.InRange(SharedOfflineExpInfo.Inst.Time, 7200, 7260);
            Net.SendMessage(C2S_Msg_NoLock<C2S_GetOfflineExp>.Create(0));
            Await<S2C_OfflineExpInfo>();
            Assert.Equal(30 * 120, ann.Exp);           // 角色表：10级离线修为30/分钟
            Assert.Equal(0, ann.离线秒数);

            Assert.Contains((GuideType)6, SharedGuideList.Inst.GuideList);
            Net.SendMessage(C2S_UpdateGuideStep.Create(5));
            Assert.Equal(5, Await<S2C_UpdateGuideStep>().step);

            Net.SendMessage(C2S_Msg_LockScreen<C2S_RequestLineList>.Create());
            var lines = Await<S2C_LineList>();
            Assert.Equal(new[] { 1, 0, 0 }, lines.infos.Select(l => l.Second));
            Net.SendMessage(C2S_Msg_LockScreen<C2S_ChangeLine>.Create(2));
            Assert.Equal(2, Await<S2C_ChangeScene>().InLineID);
        }
    }
}
