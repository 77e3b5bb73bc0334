// Stands in for the game's server: the answers for society and activities (friends, mail, ranking, copy scenes and rooms, PVP, arena, activities, gifts, VIP, offline experience, guide, change line, trans points).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;
using Assets.Script.Text;

namespace GameServer
{
    public class Mail
    {
        public int ID;
        public 邮件分类 分类;
        public string Title, Msg, SenderName;
        public Character Sender;        // 系统邮件为null
        public bool Read;
        public long Date;
        public int Gold, RentGold;
        public long Silver, RentSilver;
        public readonly List<物品> Items = new List<物品>();

        public bool HasAttach { get { return Gold > 0 || Silver > 0 || Items.Count > 0; } }
    }

    public partial class Character
    {
        public readonly List<Character> 好友 = new List<Character>(), 黑名单 = new List<Character>();
        public readonly List<Character> 好友申请 = new List<Character>();   // 待回复的申请人
        public readonly List<Mail> 邮件 = new List<Mail>();
        public byte VipLevel;
        public int VipExp, Recharged, GuideStep;
        public readonly List<int> 已完成引导 = new List<int>();
        public DateTime 下线时间 = DateTime.MinValue;
        public int 离线秒数, VIP离线秒数;
    }

    public partial class Server
    {
        public readonly Dictionary<Character, Session> 在线 = new Dictionary<Character, Session>();
        public int NextMailID = 1;
        public const int 线路数 = 3;
        public const int 排行每页 = 10;
    }

    public partial class Session
    {
        bool HandleSociety(PacketReader p)
        {
            if (null == mChara)
                return false;
            switch ((发送消息类型)p.MessageID)
            {
                case 发送消息类型.申请好友: InviteFriend(p.Str(), p.Str()); break;
                case 发送消息类型.申请好友反馈: AnswerFriend(p.Int(), p.Str()); break;
                case 发送消息类型.移除好友: MoveFriend(p.Int(), p.Str()); break;
                case 发送消息类型.拉黑玩家: ToBlack(FindChara(p.Str())); break;
                case 发送消息类型.写邮件: WriteMail(p); break;
                case 发送消息类型.邮件操作: MailOperate(p.Int(), (邮操作类型)p.Int()); break;
                case 发送消息类型.获取排行: Ranking((排行榜分类)p.Int(), p.Int()); break;
                case 发送消息类型.申请线路列表: LineList(); break;
                case 发送消息类型.换线: ChangeLine(p.Int()); break;
                case 发送消息类型.新手引导步骤:
                    mChara.GuideStep = p.Int();
                    Send(new PacketWriter(接收消息类型.新手引导步骤).Int(mChara.GuideStep));
                    break;
                case 发送消息类型.引导完成通知:
                    {
                        int id = p.Int();
                        if (!mChara.已完成引导.Contains(id))
                            mChara.已完成引导.Add(id);
                        break;
                    }
                case 发送消息类型.获取离线经验: GetOfflineExp(p.Int()); break;
                case 发送消息类型.订单流水号:
                    // 充值订单：平台支付从不回报已支付，VIP等级不变
                    Send(new PacketWriter(接收消息类型.订单流水号).Str(mChara.ActorID + "-" + (mServer.NextID++)));
                    break;
                default:
                    return HandleRooms(p) || HandleActivity(p);
            }
            return true;
        }

        /// <summary>
        /// 进入游戏后：好友、邮件、VIP、离线经验、引导、天天福利与活跃度、在线礼包
        /// </summary>
        void Entered()
        {
            Character ch = mChara;
            mServer.在线[ch] = this;
            if (ch.下线时间 != DateTime.MinValue)
            {
                int max = (int)SocietyTables.Const("OEXP_MAX_HOUR") * 3600, secs = (int)(DateTime.UtcNow - ch.下线时间).TotalSeconds;
                ch.离线秒数 = Math.Min(max, ch.离线秒数 + secs);
                ch.VIP离线秒数 = Math.Min(max, ch.VIP离线秒数 + secs);
            }
            SendFriendList();
            TellFriends();
            SendMails(邮件更新模式.初始化, ch.邮件.ToArray());
            SendVip();
            Send(new PacketWriter(接收消息类型.离线经验信息).Int(ch.离线秒数).Int(ch.VIP离线秒数));
            PacketWriter w = new PacketWriter(接收消息类型.引导提示ID);
            List<int> guides = SocietyTables.Rows("Guide").Select(r => SocietyTables.Int(r, 1)).Where(g => !ch.已完成引导.Contains(g)).ToList();
            w.Int(guides.Count);
            guides.ForEach(g => w.Int(g));
            Send(w);
            SendDay2Day();
            OnlineGift(true);
            SendChapters();
        }

        /// <summary>
        /// 连接断开：离线并通知在线的好友；如离开副本，留下的队友再看是否全队失败
        /// </summary>
        public void Closed()
        {
            lock (mServer.Lock)
            {
                if (null == mChara || !mServer.在线.ContainsKey(mChara) || mServer.在线[mChara] != this)
                    return;
                List<Character> rest = Team(mChara).FindAll(c => c != mChara);
                LeaveRoom();
                LeaveSettlement();
                QuitMatch();
                mServer.竞技场队列.Remove(mChara);
                mServer.在线.Remove(mChara);
                if (rest.Count > 0)
                    With(rest[0], s => s.CopyDeath());
                mChara.下线时间 = DateTime.UtcNow;
                TellFriends();
            }
        }

        /// <summary>
        /// 在线的好友收到自己的好友信息（上线、下线、等级）
        /// </summary>
        void TellFriends()
        {
            foreach (Character c in mServer.在线.Keys.Where(c => c.好友.Contains(mChara)).ToList())
                SendTo(c, FriendUpdate(好友类型.好友, mChara));
        }

        void SendTo(Character c, PacketWriter w)
        {
            Session s;
            if (!mServer.在线.TryGetValue(c, out s))
                return;
            try { s.Send(w); }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        static PacketWriter PromptOf(string hints)
        {
            return new PacketWriter(接收消息类型.提示信息).Int((int)S2CPromptMode.错误信息).Str(hints);
        }

        Character FindChara(string actorId)
        {
            return mServer.Characters.Values.FirstOrDefault(c => c.ActorID == actorId);
        }

        void SendConsume()
        {
            Character ch = mChara;
            Send(new PacketWriter(接收消息类型.更新消耗性数值).Int(ch.Level).Long(ch.Exp).Int(ch.Gold).Long(ch.Money)
                .Int(ch.SkillExp).Int(ch.被动技能点).Byte(ch.进阶点).Int(ch.荣誉));
        }

        #region 好友
        PacketWriter FriendInfo(PacketWriter w, Character c)
        {
            return w.Str(c.ActorID).Str(c.Name).Int(c.Level).Byte((byte)c.Job).Int(FightValue(c))
                .Byte((byte)(mServer.在线.ContainsKey(c) ? 1 : 0)).Byte(c.VipLevel);
        }

        PacketWriter FriendUpdate(好友类型 t, Character c)
        {
            return FriendInfo(new PacketWriter(接收消息类型.更新好友信息).Int((int)t), c);
        }

        void SendFriendList()
        {
            PacketWriter w = new PacketWriter(接收消息类型.好友列表).Int(mChara.好友.Count + mChara.黑名单.Count);
            mChara.好友.ForEach(c => FriendInfo(w.Byte((byte)好友类型.好友), c));
            mChara.黑名单.ForEach(c => FriendInfo(w.Byte((byte)好友类型.黑名单), c));
            Send(w);
        }

        /// <summary>
        /// 申请好友：按ID，ID为空时按名字找到在线的对方，由对方回复
        /// </summary>
        void InviteFriend(string actorId, string name)
        {
            Character c = string.IsNullOrEmpty(actorId) ? (mServer.Characters.ContainsKey(name ?? "") ? mServer.Characters[name] : null) : FindChara(actorId);
            if (null == c)
                Prompt("玩家不存在");
            else if (c == mChara)
                Prompt("不能添加自己为好友");
            else if (mChara.好友.Contains(c))
                Prompt(c.Name + "已是你的好友");
            else if (mChara.好友.Count >= SocietyTables.Const("MAX_FRIEND_NUM"))
                Prompt("好友数量已满");
            else if (!mServer.在线.ContainsKey(c))
                Prompt(c.Name + "不在线");
            else if (c.黑名单.Contains(mChara))
                Prompt(c.Name + "拒绝了你的好友申请");
            else
            {
                if (!c.好友申请.Contains(mChara))
                    c.好友申请.Add(mChara);
                SendTo(c, new PacketWriter(接收消息类型.申请好友).Byte(1).Str(mChara.ActorID).Str(mChara.Name).Int(mChara.Level));
            }
        }

        /// <summary>
        /// 回复好友申请：0同意，双方互为好友
        /// </summary>
        void AnswerFriend(int mode, string actorId)
        {
            Character c = mChara.好友申请.Find(x => x.ActorID == actorId);
            if (null == c)
                return;
            mChara.好友申请.Remove(c);
            if (0 != mode)
            {
                SendTo(c, PromptOf(mChara.Name + "拒绝了你的好友申请"));
                return;
            }
            MakeFriend(mChara, c);
            MakeFriend(c, mChara);
        }

        void MakeFriend(Character a, Character b)
        {
            a.黑名单.Remove(b);
            if (!a.好友.Contains(b))
                a.好友.Add(b);
            SendTo(a, FriendUpdate(好友类型.好友, b));
        }

        /// <summary>
        /// 移动好友：0 好友拉黑／黑名单移回好友，1 删除好友
        /// </summary>
        void MoveFriend(int type, string actorId)
        {
            Character c = mChara.好友.Concat(mChara.黑名单).FirstOrDefault(x => x.ActorID == actorId);
            if (null == c)
                return;
            if (0 != type)
            {
                mChara.好友.Remove(c);
                SendFriendList();
            }
            else if (mChara.好友.Contains(c))
                ToBlack(c);
            else
                MakeFriend(mChara, c);
        }

        void ToBlack(Character c)
        {
            if (null == c || c == mChara)
                return;
            mChara.好友.Remove(c);
            if (!mChara.黑名单.Contains(c))
                mChara.黑名单.Add(c);
            Send(FriendUpdate(好友类型.黑名单, c));
        }
        #endregion

        #region 邮件
        static PacketWriter MailInfo(PacketWriter w, Mail m)
        {
            w.Int(m.ID).Byte((byte)m.分类).Str(m.Title).Str(m.Msg).Byte((byte)(m.Read ? 1 : 0)).Str(m.SenderName).Long(m.Date)
                .Int(m.Gold).Long(m.Silver).Int(m.RentGold).Long(m.RentSilver).Long(-1).Short((short)m.Items.Count);   // 无时限
            for (int i = 0; i < m.Items.Count; i++)
                ItemInfo(w, (short)i, m.Items[i]);
            return w;
        }

        void SendMails(邮件更新模式 mode, params Mail[] mails)
        {
            PacketWriter w = new PacketWriter(接收消息类型.邮件列表).Byte((byte)mode).Int(mails.Length);
            foreach (Mail m in mails)
                MailInfo(w, m);
            Send(w);
        }

        /// <summary>
        /// 投递：对方在线时推送新邮件
        /// </summary>
        void Deliver(Character to, Mail m)
        {
            m.ID = mServer.NextMailID++;
            m.Date = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
            to.邮件.Add(m);
            Session s;
            if (mServer.在线.TryGetValue(to, out s))
                s.SendMails(邮件更新模式.新邮件, m);
        }

        /// <summary>
        /// 写邮件：附带的元宝、银两和背包物品（格子, 数量）从发件人扣除；结果0为成功，不成时提示原因（写邮件界面对失败的结果不作声）
        /// </summary>
        void WriteMail(PacketReader p)
        {
            Character to = FindChara(p.Str());
            Mail m = new Mail() { 分类 = 邮件分类.玩家, Title = p.Str(), Msg = p.Str(), Gold = p.Int(), Silver = p.Long(), RentGold = p.Int(), RentSilver = p.Long(), Sender = mChara, SenderName = mChara.Name };
            int[][] items = new int[p.Int()][];
            for (int i = 0; i < items.Length; i++)
                items[i] = new[] { p.Int(), p.Int() };
            int error = 0;
            if (mChara.Level < SocietyTables.Const("WRITE_MAIL_LEVEL"))
                error = 1;
            else if (null == to || to == mChara)
                error = 2;
            else if (m.Gold < 0 || m.Silver < 0 || m.Gold > mChara.Gold || m.Silver > mChara.Money)
                error = 3;
            else if (items.Any(a => !mChara.Bag.ContainsKey((short)a[0]) || a[1] <= 0 || a[1] > mChara.Bag[(short)a[0]].Count)
                || items.Select(a => a[0]).Distinct().Count() < items.Length)
                error = 4;
            if (0 == error)
            {
                mChara.Gold -= m.Gold;
                mChara.Money -= m.Silver;
                foreach (int[] a in items)
                {
                    物品 it = mChara.Bag[(short)a[0]];
                    物品 sent = a[1] == it.Count ? it : new 物品() { ID = it.ID };      // 整组连同强化、镶嵌
                    RemoveItem((short)a[0], a[1]);
                    sent.Count = a[1];
                    m.Items.Add(sent);
                }
                if (m.HasAttach)
                    SendConsume();
                Deliver(to, m);
            }
            else
                Prompt(new[] { "", "等级需要达到" + SocietyTables.Const("WRITE_MAIL_LEVEL") + "级才能发送邮件", "收件人不存在", "元宝或银两不足", "附件物品不足" }[error]);
            Send(new PacketWriter(接收消息类型.写邮件结果).Int(error));
        }

        void MailOperate(int id, 邮操作类型 mode)
        {
            Mail m = mChara.邮件.Find(x => x.ID == id);
            if (null == m)
                return;
            switch (mode)
            {
                case 邮操作类型.阅读:
                    m.Read = true;
                    SendMails(邮件更新模式.更新信息, m);
                    break;
                case 邮操作类型.提取附件:
                    if (m.RentGold > mChara.Gold || m.RentSilver > mChara.Money)
                    {
                        Prompt("元宝或银两不足，不能提取附件");
                        return;
                    }
                    mChara.Gold += m.Gold - m.RentGold;
                    mChara.Money += m.Silver - m.RentSilver;
                    m.Items.RemoveAll(it => AddItem(it.ID, it.Count));     // 背包放不下的留在邮件里
                    if (null != m.Sender && (m.RentGold > 0 || m.RentSilver > 0))
                        Deliver(m.Sender, new Mail() { 分类 = 邮件分类.系统, Title = "付费邮件", Msg = mChara.Name + "提取了附件", SenderName = "系统", Gold = m.RentGold, Silver = m.RentSilver });
                    m.Gold = m.RentGold = 0;
                    m.Silver = m.RentSilver = 0;
                    m.Read = true;
                    SendConsume();
                    SendMails(邮件更新模式.更新信息, m);
                    break;
                case 邮操作类型.删除:
                    mChara.邮件.Remove(m);
                    SendMails(邮件更新模式.删除, m);
                    // 未提取附件的玩家邮件退回发件人
                    if (null != m.Sender && m.HasAttach)
                    {
                        Mail back = new Mail() { 分类 = 邮件分类.玩家, Title = "退信：" + m.Title, Msg = m.Msg, SenderName = mChara.Name, Gold = m.Gold, Silver = m.Silver };
                        back.Items.AddRange(m.Items);
                        Deliver(m.Sender, back);
                    }
                    break;
            }
        }
        #endregion

        #region 排行榜
        static int RankValue(Character c, 排行榜分类 t)
        {
            switch (t)
            {
                case 排行榜分类.等级: return c.Level;
                case 排行榜分类.战力: return FightValue(c);
                case 排行榜分类.擂台胜场: return c.擂台胜场;
                default: return c.荣誉;
            }
        }

        /// <summary>
        /// 排行榜一页（页码从1起）：模式、我的名次、页码、总页数、本页各名次
        /// </summary>
        void Ranking(排行榜分类 t, int page)
        {
            List<Character> all = mServer.Characters.Values.OrderByDescending(c => RankValue(c, t)).ThenByDescending(c => c.Exp).ToList();
            int maxPage = Math.Max(1, (all.Count + Server.排行每页 - 1) / Server.排行每页);
            page = Math.Max(1, Math.Min(page, maxPage));
            List<Character> rows = all.Skip((page - 1) * Server.排行每页).Take(Server.排行每页).ToList();
            PacketWriter w = new PacketWriter(接收消息类型.获取排行).Int((int)t).Int(all.IndexOf(mChara) + 1).Int(page).Int(maxPage).Int(rows.Count);
            foreach (Character c in rows)
            {
                w.Int(all.IndexOf(c) + 1).Str(c.ActorID).Str(c.Name).Byte((byte)c.Job).Int(c.Level).Int(FightValue(c)).Long(RankValue(c, t))
                    .Str("").Short((short)c.Equips.Count);  // 帮派名, 穿着的装备
                foreach (var kv in c.Equips)
                    ItemInfo(w, kv.Key, kv.Value);
            }
            Send(w);
        }
        #endregion

        #region 线路, VIP, 离线经验
        void LineList()
        {
            PacketWriter w = new PacketWriter(接收消息类型.线路列表).Int(Server.线路数).Int(Server.线路数);
            for (int i = 1; i <= Server.线路数; i++)
                w.Int(i).Int(mServer.在线.Keys.Count(c => c.SceneID == mChara.SceneID && c.Line == i));
            Send(w);
        }

        void ChangeLine(int line)
        {
            if (line < 1 || line > Server.线路数)
            {
                Stay("线路不存在");
                return;
            }
            ChangeScene(mChara.SceneID, 0, Assets.Script.LuaSupport.LuaDataTable.场景类型.城镇, line);
        }

        void SendVip()
        {
            Send(new PacketWriter(接收消息类型.更新VIP信息).Byte(mChara.VipLevel).Int(mChara.VipExp).Int(mChara.Recharged));
        }

        /// <summary>
        /// 领取离线经验：0 普通（角色表的离线修为×分钟），1 VIP额外（VIP倍率，按小时花元宝）；经验如击杀所得，够了就升级
        /// </summary>
        void GetOfflineExp(int mode)
        {
            Character ch = mChara;
            if (ch.Level < SocietyTables.Const("OEXP_OPEN_LEVEL"))
            {
                Prompt("等级不足，不能领取离线经验");
                return;
            }
            var role = SocietyTables.Rows("Role").Find(r => SocietyTables.Int(r, 1) == ch.Job && SocietyTables.Int(r, 2) == ch.Level);
            int secs = 0 == mode ? ch.离线秒数 : ch.VIP离线秒数;
            long exp = (null == role ? 0 : SocietyTables.Int(role, 6)) * (secs / 60);
            if (0 != mode)
            {
                var vip = SocietyTables.Row("VIP", ch.VipLevel);
                double rate = null == vip ? 0 : vip.Get(6).Number;
                int hours = secs / 3600 + (secs % 3600 > 60 ? 1 : 0), gold = (null == vip ? 0 : SocietyTables.Int(vip, 7)) * Math.Max(1, hours);
                if (rate <= 0 || gold > ch.Gold)
                {
                    Prompt(rate <= 0 ? "VIP等级不足" : "元宝不足");
                    return;
                }
                exp = (long)(exp * rate);
                ch.Gold -= gold;
                ch.VIP离线秒数 = 0;
            }
            else
                ch.离线秒数 = 0;
            AddExp(exp);
            Send(new PacketWriter(接收消息类型.离线经验信息).Int(ch.离线秒数).Int(ch.VIP离线秒数));
        }
        #endregion
    }
}
