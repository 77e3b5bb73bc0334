extern alias server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using UnityEngine;
using Xunit;
using S = server::GameServer;
using static Game.Tests.GameTestKit;

namespace Game.Tests
{
    /// <summary>
    /// 游戏（自己的发送与接收）在替身服务器的场景里；另一个玩家bob用裸连接
    /// </summary>
    [Collection("Network")]
    public class GameServerInSceneTests : IDisposable
    {
        readonly S.Server mServer = new S.Server();
        readonly Logic mLogic = new Logic();
        readonly S.Character mHero;
        static TcpIPNetwork Net { get { return AutoSingleT<TcpIPNetwork>.Inst; } }

        public GameServerInSceneTests()
        {
            Tables();
            mServer.Start(0, 0);
            Net.RegisterRecvDelegate(mLogic);
            _ = TcpIPPacketQueue.Inst;

            var info = Register(mServer.LoginPort, "hero");
            Assert.True(Net.ConnectGameServer("127.0.0.1", mServer.GamePort));
            Net.SendMessage(C2S_CreateChara.Create("hero", 0, info, 0));
            Wait<S2C_CharacterList>();
            mHero = mServer.Characters["hero"];
            Net.SendMessage(C2S_EnterGame.Create(mHero.ActorID, 1, info, 0, ""));
            Wait<S2C_ChangeScene>();
            Wait<S2C_UpdateTaskList>();
            Net.SendMessage(C2S_SceneReady.Create());
            Wait<S2C_UpdateTaskList>();
        }

        public void Dispose()
        {
            Net.UnRegisterRecvDelegate(mLogic);
            Net.Close();
            mServer.Stop();
        }

        /// <summary>bob 用裸连接建角、进入游戏并进入场景</summary>
        NetworkStream Bob()
        {
            var k = Register(mServer.LoginPort, "bob");
            Func<S.PacketWriter, S.PacketWriter> keys = w => w.Str(k.UserID).Str(k.SystemKey).Long(k.TStamp).Str(k.SignKeys);
            var g = Connect(mServer.GamePort);
            var list = Ask(g, 发送消息类型.创建角色, w => keys(w).Str("bob").Int(1).Int(1).Int(0));
            list.Int();
            string actor = list.Str();
            Send(g, 发送消息类型.进入游戏, w => keys(w.Str(actor)).Int(1).Int(1).Int(0).Str(""));
            Send(g, 发送消息类型.场景加载完毕, w => w);
            Expect(g, 接收消息类型.刷新任务信息);
            return g;
        }

        T Wait<T>(Func<T, bool> match = null) where T : IS2C_Msg { return mLogic.Await(match); }

        void Set(Action<S.Character> change)
        {
            lock (mServer.Lock) change(mHero);
        }

        [Fact]
        public void MovesJumpsAndHostingReachTheOthersInTheSceneWhoCanBeViewedAndSeenLeaving()
        {
            var bob = Bob();
            var bobInfo = Wait<S2C_CharacterEnterScene>().Players.Single();
            Assert.Equal("bob", bobInfo.Name);

            Net.SendMessage(C2S_LocalPlayerMove.Create(2, new Vector3(5f, -6f, 0f), 0f));
            var moved = Expect(bob, 接收消息类型.生物移动);
            Assert.Equal(mHero.ActorID, moved.Str());
            Assert.Equal(2, moved.Int());
            Assert.Equal(SharedGlobalParams.U3DUnit2Pixel(5f), moved.Double(), 3);

            Send(bob, 发送消息类型.生物跳跃, w => w.Int(BitConverter.ToInt32(BitConverter.GetBytes(450f), 0)).Int(BitConverter.ToInt32(BitConverter.GetBytes(500f), 0)).Int(2));
            var jump = Wait<S2C_CharacterJump>();
            Assert.Equal(bobInfo.actorId, jump.ActorID);
            Assert.True(jump.SecondJump);
            Assert.Equal((float)SharedGlobalParams.PixelUnit2U3D(450), jump.Position.x, 3);

            Net.SendMessage(C2S_FindWayPoint.Create(new Vector3(8f, -6f, 0f)));    // 寻路：走到那里停下
            Assert.Equal(mHero.ActorID, Expect(bob, 接收消息类型.生物移动).Str());
            var stop = Wait<S2C_CharacterMove>(m => m.MoveDir == ActorMoveDir.stop);
            Assert.Equal(8f, stop.Position.x, 2);

            Net.SendMessage(C2S_LocalPlayerHosting.Create(true));
            Assert.True(Wait<S2C_LocalPlayerHosting>().IsStart);
            Assert.Equal(mHero.ActorID, Expect(bob, 接收消息类型.托管).Str());

            Net.SendMessage(C2S_ViewPlayerInfo.Create(bobInfo.actorId));
            Wait<S2C_ViewPlayerInfo>();
            Assert.Equal("bob", AutoSingleT<SharedPlayerInfo>.Inst.LastPlayerInfo.Name);

            bob.Close();
            Assert.Equal(bobInfo.actorId, Wait<S2C_CharacterLeaveScene>().actorId);
        }

        [Fact]
        public void AttacksHurtAndKillAMonsterWhoseDropGoesToTheBagAndSkillsWaitTheirCooldown()
        {
            Net.SendMessage(C2S_Chat.Create((int)聊天频道.当前, "", "", "@g 101", "", null));
            Assert.Equal(101, Wait<S2C_ChangeScene>().InSceneID);
            Net.SendMessage(C2S_SceneReady.Create());
            var monster = Wait<S2C_CharacterEnterScene>(e => e.Players[0].actorId != mHero.ActorID).Players.First();
            Assert.Equal(1, monster.EnemyID);

            Net.SendMessage(C2S_LocalPlayerAttack.Create((int)ActorFaceRight.Right, 999, 1));
            Assert.False(Wait<S2C_LocalPlayerAttackResult>().Successed);      // 没学会的技能

            var events = new List<IFightEvent>();
            for (int code = 2; !events.OfType<DeathFightEvent>().Any(); code++)
            {
                Net.SendMessage(C2S_LocalPlayerAttack.Create((int)ActorFaceRight.Right, 0, code));
                Assert.True(Wait<S2C_LocalPlayerAttackResult>(r => r.Code == code).Successed);
                events.AddRange(Wait<S2C_FightingEvent>().Infos);
            }
            var hurt = events.OfType<LostHPFightEvent>().ToList();
            Assert.All(hurt, e => Assert.Equal(monster.actorId, e.actorID));
            Assert.Equal(monster.MaxHP, hurt.Sum(e => e.changedHp));
            Assert.Equal(20, Wait<S2C_UpdatePlayerConsumeInfo>().ConsumeInfo.Exp);
            var drop = events.OfType<ItemGottaFightEvent>().Single();
            Assert.Equal(mHero.ActorID, drop.actorID);
            Assert.Equal(drop.itemId, AutoSingleT<SharedItemBag>.Inst[(short)0].id);

            Set(h => h.SkillLv[102] = 1);                                       // 筋斗云 冷却5秒
            Net.SendMessage(C2S_LocalPlayerAttack.Create((int)ActorFaceRight.Right, 102, 100));
            Assert.True(Wait<S2C_LocalPlayerAttackResult>().Successed);
            Net.SendMessage(C2S_LocalPlayerAttack.Create((int)ActorFaceRight.Right, 102, 101));
            Assert.False(Wait<S2C_LocalPlayerAttackResult>().Successed);
        }

        [Fact]
        public void NpcDialogueFinishesTheTaskWhoseRewardsComeWithTheNextTask()
        {
            var tasks = AutoSingleT<SharedTaskInfo>.Inst;
            Assert.False(tasks[1].Compleate);
            Net.SendMessage(C2S_CompleateTask.Create(1));
            Assert.Equal("任务还没有完成", Wait<S2C_Prompt>().Hints);

            Net.SendMessage(C2S_TackEvent.Create(任务事件类型.对话, 10));
            Wait<S2C_UpdateTaskList>();
            Assert.True(tasks[1].Compleate);

            Net.SendMessage(C2S_CompleateTask.Create(1));
            Wait<S2C_UpdateTaskList>();
            Assert.Null(tasks[1]);
            Assert.False(tasks[2].Compleate);
            Assert.Equal(100, Wait<S2C_UpdatePlayerConsumeInfo>().ConsumeInfo.Money);
            Assert.Equal(1001, AutoSingleT<SharedItemBag>.Inst[(short)0].id);      // 孙悟空的奖励
        }

        [Fact]
        public void ChatGoesToTheWorldTheRoomAndPrivatelyToTheNamedPlayerOnly()
        {
            var bob = Bob();
            Net.SendMessage(C2S_Chat.Create((int)聊天频道.世界, "", "", "大家好", "", null));
            var heard = Expect(bob, 接收消息类型.接收聊天);
            Assert.Equal((byte)聊天频道.世界, heard.Byte());
            Assert.Equal(mHero.ActorID, heard.Str());
            Assert.Equal("hero", heard.Str());
            heard.Str(); heard.Byte(); heard.Byte();
            Assert.Equal("大家好", heard.Str());
            Assert.Equal("大家好", Wait<S2C_Chat>().msg.msg);

            Send(bob, 发送消息类型.发起聊天, w => w.Byte((byte)聊天频道.私聊).Str(mHero.ActorID).Str("hero").Str("悄悄话").Str("").Byte(0));
            var whisper = Wait<S2C_Chat>().msg;
            Assert.Equal("bob", whisper.name);
            Assert.Equal("悄悄话", whisper.msg);

            Net.SendMessage(C2S_Chat.Create((int)聊天频道.私聊, "", "nobody", "在吗", "", null));
            Assert.Equal("nobody不在线", Wait<S2C_Prompt>().Hints);

            Net.SendMessage(C2S_Chat.Create((int)聊天频道.组队, "", "", "出发", "", null));
            Assert.Equal("你还没有队伍", Wait<S2C_Prompt>().Hints);
            Set(h => { h.房间 = new S.Room(); h.房间.Players.Add(h); h.房间.Players.Add(mServer.Characters["bob"]); });
            Net.SendMessage(C2S_Chat.Create((int)聊天频道.组队, "", "", "出发", "", null));
            Assert.Equal((byte)聊天频道.私聊, Expect(bob, 接收消息类型.接收聊天).Byte());       // bob 自己悄悄话的回显
            Assert.Equal((byte)聊天频道.组队, Expect(bob, 接收消息类型.接收聊天).Byte());
        }

        [Fact]
        public void BagBuysUsesWithCooldownSellsEquipsAndUnequips()
        {
            var bag = AutoSingleT<SharedItemBag>.Inst;
            Assert.Equal(new[] { 1, 2, 3 }, AutoSingleT<SharedShopBag>.Inst.ItemMallList.Select(g => g.GoodsID));   // 商店表
            Set(h => h.Money = 50);
            Net.SendMessage(C2S_BuyItemMall.Create(1, 2, ""));      // 金创药 20铜钱一个
            Wait<S2C_UpdateItemGrid>();
            Assert.Equal(2, bag[(short)0].count);
            Assert.Equal(10, Wait<S2C_UpdatePlayerConsumeInfo>().ConsumeInfo.Money);
            Net.SendMessage(C2S_BuyItemMall.Create(1, 1, ""));
            Assert.Equal("铜钱不足", Wait<S2C_Prompt>().Hints);

            Set(h => h.HP = 1);
            Net.SendMessage(C2S_UseItem.Create(0));
            Assert.Equal(4001, Wait<S2C_UpdateItemCD>().cds.Single().First);
            Assert.Equal(mHero.MaxHP, Wait<S2C_UpdateCharacterDynamicInfo>().HP);
            Wait<S2C_UpdateItemGrid>();
            Assert.Equal(1, bag[(short)0].count);
            Net.SendMessage(C2S_UseItem.Create(0));
            Assert.Equal("物品冷却中", Wait<S2C_Prompt>().Hints);
            Net.SendMessage(C2S_SellItem.Create(0, 1));
            Wait<S2C_DeleteItem>();
            Assert.Null(bag[(short)0]);
            Assert.Equal(12, Wait<S2C_UpdatePlayerConsumeInfo>().ConsumeInfo.Money);

            Set(h => h.Bag[3] = new S.物品 { ID = 1001, Count = 1 });
            Net.SendMessage(C2S_EnOrUnEquip.Create(装备穿戴类型.穿上, 3));
            Assert.Equal(1001, Wait<S2C_UpdateItemGrid>(g => g.Item is EquipItemData).Item.id);
            Assert.Equal(1001, bag[装备物品类型.武器].id);
            Assert.Equal(10 + 10, Wait<S2C_UpdatePlayerCombatInfo>().CombatInfo.MinATK);    // 金箍棒的最小攻击
            Net.SendMessage(C2S_EnOrUnEquip.Create(装备穿戴类型.卸下, 0));
            Assert.Equal(BagType.equip, Wait<S2C_DeleteItem>().Bag);
            Wait<S2C_UpdateItemGrid>();
            Assert.Equal(1001, bag[(short)0].id);
        }

        [Fact]
        public void EquipIsIntensifiedHoledAndInlaidAndGemsCompose()
        {
            var bag = AutoSingleT<SharedItemBag>.Inst;
            Set(h => { h.Money = 1000; h.Equips[0] = new S.物品 { ID = 1001, Count = 1, Strong = 1 }; h.Bag[0] = new S.物品 { ID = 3001, Count = 5 }; h.Bag[1] = new S.物品 { ID = 7001, Count = 4 }; });
            Net.SendMessage(C2S_EquipIntensify.Create(装备背包类型.身上, 0, new WriteInt32List[0]));
            Assert.Equal(2, ((EquipItemData)Wait<S2C_UpdateItemGrid>(g => g.Item is EquipItemData).Item).Lv);   // +1 强化到 +2
            Assert.Equal(800, Wait<S2C_UpdatePlayerConsumeInfo>().ConsumeInfo.Money);

            Net.SendMessage(C2S_EquipInlay.Create(装备背包类型.身上, 1, 0, 0));
            Assert.Equal("不能镶嵌", Wait<S2C_Prompt>().Hints);           // 还没有开孔
            Wait<S2C_UpdateItemGrid>();
            Net.SendMessage(C2S_EquipOpenSolt.Create(装备背包类型.身上, 0));
            Assert.Equal(1, ((EquipItemData)Wait<S2C_UpdateItemGrid>(g => g.Item is EquipItemData).Item).SlotNum);
            Net.SendMessage(C2S_EquipInlay.Create(装备背包类型.身上, 1, 0, 0));
            Assert.Equal(7001, ((EquipItemData)Wait<S2C_UpdateItemGrid>(g => g.Item is EquipItemData).Item).slotAttrs[0].itemId);

            Net.SendMessage(C2S_GemCompose.Create(宝石合成类型.单个, 7001));
            Wait<S2C_DeleteItem>();                                     // 剩下的3颗合成了一颗
            Wait<S2C_UpdateItemGrid>(g => g.Item.id == 7002);
            Assert.Equal(7002, bag[(short)1].id);
        }

        static int SkillLv(int id)
        {
            var l = AutoSingleT<SharedPlayerSkillList>.Inst;
            return l.PassiveSkillList.Concat(Enum.GetValues(typeof(技能槽位)).Cast<技能槽位>().SelectMany(s => l[s] ?? new PlayerSkillInfo[0])).First(i => i.ID == id).Lv;
        }

        [Fact]
        public void SkillUpgradeSpendsSkillExpAndMoney()
        {
            Assert.Equal(1, SkillLv(101));
            Net.SendMessage(C2S_SkillIntensify.Create((int)技能强化类型.升级, 101));
            Assert.Equal("技能经验不足", Wait<S2C_Prompt>().Hints);

            Set(h => { h.SkillExp = 15; h.Money = 150; });
            Net.SendMessage(C2S_SkillIntensify.Create((int)技能强化类型.升级, 101));
            Wait<S2C_UpdateSkillList>();
            Assert.Equal(2, SkillLv(101));
            var consume = Wait<S2C_UpdatePlayerConsumeInfo>().ConsumeInfo;
            Assert.Equal(5, consume.SkillExp);
            Assert.Equal(50, consume.Money);
        }
    }
}
