// Stands in for the game's server: the bag and the equipment (use, sell, buy, the gamble shop, equip, unequip, intensify, resolve, open a hole, inlay, gem compose), by the game's item, shop, equip and inlay tables.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;
using MoonSharp.Interpreter;

namespace GameServer
{
    public partial class Session
    {
        public const int 元宝 = 100, 铜钱 = 101;      // 货币类型

        #region 背包
        物品 Find(装备背包类型 bag, int index)
        {
            物品 it;
            if (bag == 装备背包类型.身上)
                mChara.Equips.TryGetValue((byte)index, out it);
            else
                mChara.Bag.TryGetValue((short)index, out it);
            return it;
        }

        /// <summary>
        /// 物品格子：索引, ID, 数量, 绑定类型, 已绑定；装备再加 强化, 等级, 孔数, 前后缀与技能(7项), 基础/词缀/词条属性数, 镶嵌
        /// </summary>
        static PacketWriter ItemInfo(PacketWriter w, short index, 物品 it)
        {
            w.Short(index).Int(it.ID).Short((short)it.Count).Byte(0).Byte(0);
            if (!it.IsEquip)
                return w;
            w.Int(it.Strong).Int(it.Row.I(8)).Int(it.Slots);
            for (int i = 0; i < 7; i++)
                w.Int(0);
            var equip = SocietyTables.Row("Equip", it.ID);
            var cols = Enumerable.Range(5, 4).Where(col => 0 != equip.Get(col).Number).ToList();     // 基础属性：装备表里不为0的那几列
            w.Byte((byte)cols.Count);
            foreach (int col in cols)
                w.Byte((byte)Prop(col)).Double(equip.Get(col).Number);
            w.Byte(0).Byte(0).Byte((byte)it.Inlays.Count);
            foreach (var kv in it.Inlays)
                w.Byte(kv.Key).Int(kv.Value).Byte(0);
            return w;
        }

        void SendBag()
        {
            PacketWriter w = new PacketWriter(接收消息类型.刷新背包).Byte((byte)BagType.bag).Short((short)mChara.BagSize).Short((short)mChara.Bag.Count);
            foreach (var kv in mChara.Bag)
                ItemInfo(w, kv.Key, kv.Value);
            Send(w);
            w = new PacketWriter(接收消息类型.刷新背包).Byte((byte)BagType.equip).Short(0).Short((short)mChara.Equips.Count);
            foreach (var kv in mChara.Equips)
                ItemInfo(w, kv.Key, kv.Value);
            Send(w);
        }

        /// <summary>
        /// 更新一个格子（S2C_UpdateItemGrid），数量为0时删除（S2C_DeleteItem）
        /// </summary>
        void SendGrid(BagType bag, short index, bool gained)
        {
            物品 it = Find(bag == BagType.equip ? 装备背包类型.身上 : 装备背包类型.背包, index);
            if (null == it || it.Count <= 0)
                Send(new PacketWriter(接收消息类型.删除物品).Byte((byte)bag).Short(index));
            else
                Send(ItemInfo(new PacketWriter(接收消息类型.更新物品格子).Byte((byte)bag).Byte((byte)(gained ? 1 : 0)), index, it));
        }

        int CountItem(int id)
        {
            return mChara.Bag.Values.Where(it => it.ID == id).Sum(it => it.Count);
        }

        /// <summary>
        /// 放进背包：先叠到同种物品上（堆叠上限），再占空格；放不下时提示
        /// </summary>
        bool AddItem(int id, int num)
        {
            var row = SocietyTables.Row("Item", id);
            if (null == row)
                return false;
            int stack = Math.Max(1, row.I(14));
            int rest = Math.Max(0, num - mChara.Bag.Values.Where(it => it.ID == id).Sum(it => stack - it.Count));
            if (mChara.Bag.Count + (rest + stack - 1) / stack > mChara.BagSize)
            {
                Prompt("背包已满");
                return false;
            }
            foreach (var kv in mChara.Bag.Where(kv => kv.Value.ID == id && kv.Value.Count < stack).ToList())
            {
                if (0 == num)
                    break;
                int n = Math.Min(num, stack - kv.Value.Count);
                kv.Value.Count += n;
                num -= n;
                SendGrid(BagType.bag, kv.Key, true);
            }
            for (short i = 0; num > 0; i++)
                if (!mChara.Bag.ContainsKey(i))
                {
                    int n = Math.Min(num, stack);
                    mChara.Bag[i] = new 物品() { ID = id, Count = n };
                    num -= n;
                    SendGrid(BagType.bag, i, true);
                }
            CollectChanged(id);
            return true;
        }

        void RemoveItem(short index, int num)
        {
            物品 it = mChara.Bag[index];
            it.Count -= num;
            if (it.Count <= 0)
                mChara.Bag.Remove(index);
            SendGrid(BagType.bag, index, false);
            CollectChanged(it.ID);
        }

        /// <summary>
        /// 背包里某物品的数量变了：有收集它的任务时重发任务（收集道具按背包里的数量算）
        /// </summary>
        void CollectChanged(int id)
        {
            if (mChara.Tasks.Any(t => Conditions(t).Any(c => c[0] == (int)事件类型.收集道具 && c[1] == id)))
                SendTasks();
        }

        /// <summary>
        /// 按ID扣除若干个，不够时不扣
        /// </summary>
        bool TakeItems(int id, int num)
        {
            if (CountItem(id) < num)
                return false;
            foreach (var kv in mChara.Bag.Where(kv => kv.Value.ID == id).ToList())
            {
                int n = Math.Min(num, kv.Value.Count);
                RemoveItem(kv.Key, n);
                if (0 == (num -= n))
                    break;
            }
            return true;
        }

        bool Pay(int currency, long cost)
        {
            if (currency == 元宝 ? mChara.Gold < cost : mChara.Money < cost)
                return false;
            if (currency == 元宝)
                mChara.Gold -= (int)cost;
            else
                mChara.Money -= cost;
            return true;
        }

        /// <summary>
        /// 使用：恢复品回满生命（有状态脚本 addBuffD 的加上状态），礼包执行使用脚本（ai 给物品, addMoney 给钱, drop 按掉落规则），装备穿上
        /// </summary>
        void UseItem(short index)
        {
            物品 it = Find(装备背包类型.背包, index);
            if (null == it || 1 != it.Row.I(16))
            {
                Prompt("该物品不能使用");
                return;
            }
            if (it.Row.I(8) > mChara.Level)
            {
                Prompt("等级不足");
                return;
            }
            DateTime cd;
            if (mChara.ItemCD.TryGetValue(it.ID, out cd) && cd > DateTime.UtcNow)
            {
                Prompt("物品冷却中");
                return;
            }
            if (it.Row.I(11) > 0)
            {
                mChara.ItemCD[it.ID] = DateTime.UtcNow.AddSeconds(it.Row.I(11));
                SendItemCD();
            }
            switch (it.Row.I(4))
            {
                case 0: ChangeEquip((int)装备穿戴类型.穿上, index); return;
                case 3:
                    if (AddBuffs(it))
                        break;
                    mChara.HP = mChara.MaxHP;
                    Broadcast(new PacketWriter(接收消息类型.更新实时数值).Str(mChara.ActorID).Int(mChara.Energy).Int(mChara.HP), true);
                    break;
                case 4:
                    {
                        List<int[]> got = new List<int[]>();
                        var scripts = it.Row.T(10);
                        for (int i = 1; i <= scripts.Count(); i++)
                        {
                            string s = scripts.S(i);
                            int[] args = ScriptArgs(s);
                            switch (s.Substring(0, s.IndexOf('(')))
                            {
                                case "ai": got.Add(args); break;
                                case "addMoney":
                                    if (args[0] == 元宝) mChara.Gold += args[1]; else mChara.Money += args[1];
                                    got.Add(args);
                                    break;
                                case "drop": got.AddRange(Drop(args[0])); break;
                            }
                        }
                        RemoveItem(index, 1);
                        foreach (int[] g in got.Where(g => g[0] != 元宝 && g[0] != 铜钱))
                            AddItem(g[0], g[1]);
                        PacketWriter w = new PacketWriter(接收消息类型.使用礼包反馈).Int(it.ID).Int(got.Count);
                        foreach (int[] g in got)
                            w.Int(g[0]).Int(g[1]);
                        Send(w);
                        SendConsume();
                        return;
                    }
                default:
                    Prompt("该物品不能使用");
                    return;
            }
            RemoveItem(index, 1);
        }

        /// <summary>
        /// 使用脚本的参数：ai(3001,2) -> {3001, 2}
        /// </summary>
        static int[] ScriptArgs(string s)
        {
            return s.Substring(s.IndexOf('(') + 1).TrimEnd(')').Split(',').Select(a => int.Parse(a.Trim())).ToArray();
        }

        /// <summary>
        /// 冷却中的物品：物品ID, 剩余毫秒
        /// </summary>
        void SendItemCD()
        {
            var cds = mChara.ItemCD.Where(kv => kv.Value > DateTime.UtcNow).ToList();
            PacketWriter w = new PacketWriter(接收消息类型.更新道具CD).Int(cds.Count);
            foreach (var kv in cds)
                w.Int(kv.Key).Int((int)(kv.Value - DateTime.UtcNow).TotalMilliseconds);
            Send(w);
        }

        void SellItem(short index, int num)
        {
            物品 it = Find(装备背包类型.背包, index);
            if (null == it || 1 != it.Row.I(15) || num <= 0 || num > it.Count)
            {
                Prompt("该物品不能出售");
                return;
            }
            mChara.Money += (long)it.Row.I(13) * num;
            RemoveItem(index, num);
            SendConsume();
        }

        /// <summary>
        /// 商城的商品：商店表的每一行（名称与描述取物品表），没有折扣
        /// </summary>
        void SendMall()
        {
            var rows = SocietyTables.Rows("Shop");
            PacketWriter w = new PacketWriter(接收消息类型.刷新商城物品).Int(rows.Count);
            foreach (var row in rows)
            {
                var item = SocietyTables.Row("Item", row.I(6));
                w.Int(row.I(1)).Str(item.S(2)).Str(item.S(3)).Int(row.I(6)).Int(row.I(7)).Int(row.I(5)).Int(row.I(8)).Double(0).Int(0);
            }
            Send(w);
        }

        /// <summary>
        /// 商城购买：按商店表的货币与价格，赠送时放进在线好友的背包
        /// </summary>
        void BuyItem(int goodsId, int num, string friendId)
        {
            var row = SocietyTables.Row("Shop", goodsId);
            if (null == row || num <= 0)
            {
                Prompt("商品不存在");
                return;
            }
            Session to = this;
            if (!string.IsNullOrEmpty(friendId))
            {
                Character c = mServer.在线.Keys.FirstOrDefault(k => k.ActorID == friendId);
                to = null == c ? null : mServer.在线[c];
            }
            if (null == to)
            {
                Prompt("好友不在线");
                return;
            }
            if (!Pay(row.I(5), (long)row.I(8) * num))
            {
                Prompt(row.I(5) == 元宝 ? "元宝不足" : "铜钱不足");
                return;
            }
            to.AddItem(row.I(6), row.I(7) * num);
            SendConsume();
            TaskEvent(事件类型.购买商城道具, 0);
        }
        #endregion

        #region 赌博商店
        public const int 赌博价格倍数 = 3;

        /// <summary>
        /// 物品表里本职业能穿的某部位装备
        /// </summary>
        List<Table> GambleEquips(int part)
        {
            return SocietyTables.Rows("Item").FindAll(r => 0 == r.I(4) && part == r.I(5) && (3 == r.I(9) || mChara.Job == r.I(9)));
        }

        /// <summary>
        /// S2C_UpdateGambleShopBag：已买次数, 商品(序号, 物品类型, 装备部位, 货币, 价格)；
        /// 第一次时每个本职业有装备的部位一件，价格为该部位装备最高售价的倍数，铜钱
        /// </summary>
        void SendGamble()
        {
            Character ch = mChara;
            if (!ch.赌博商品已生成)
            {
                ch.赌博商品已生成 = true;
                foreach (int part in SocietyTables.Rows("Item").Where(r => 0 == r.I(4)).Select(r => r.I(5)).Distinct())
                    if (GambleEquips(part).Count > 0)
                        ch.赌博商品.Add(new[] { ch.赌博商品.Count, part, 赌博价格倍数 * GambleEquips(part).Max(r => r.I(13)) });
            }
            PacketWriter w = new PacketWriter(接收消息类型.刷新赌博商店).Int(ch.赌博次数).Int(ch.赌博商品.Count);
            foreach (int[] g in ch.赌博商品)
                w.Int(g[0]).Int((int)物品类型.装备).Int(g[1]).Int(铜钱).Int(g[2]);
            Send(w);
        }

        /// <summary>
        /// 购买赌博物品：付铜钱，随机得到一件该部位本职业能穿的装备，商品下架
        /// </summary>
        void BuyGamble(int index)
        {
            int[] g = mChara.赌博商品.Find(x => x[0] == index);
            bool bag = mChara.Bag.Count > 0;     // 拒绝时送回任一格子解锁
            if (null == g || mChara.Money < g[2] || mChara.Bag.Count >= mChara.BagSize)
                Fail(null == g ? "商品不存在" : mChara.Money < g[2] ? "铜钱不足" : "背包已满", bag ? 装备背包类型.背包 : 装备背包类型.身上,
                    bag ? mChara.Bag.Keys.First() : mChara.Equips.Keys.FirstOrDefault());
            else
            {
                var equips = GambleEquips(g[1]);
                AddItem(equips[mServer.Rand.Next(equips.Count)].I(1), 1);
                Pay(铜钱, g[2]);
                mChara.赌博商品.Remove(g);
                mChara.赌博次数++;
                SendConsume();
                TaskEvent(事件类型.赌博, 0);
            }
            SendGamble();
        }
        #endregion

        #region 装备
        /// <summary>
        /// 穿上背包里的装备（原来那件换到该格），或卸下某部位的装备到背包空格
        /// </summary>
        void ChangeEquip(int mode, int index)
        {
            Character ch = mChara;
            if (mode == (int)装备穿戴类型.穿上)
            {
                物品 it = Find(装备背包类型.背包, index);
                if (null == it || !it.IsEquip)
                {
                    Prompt("该物品不能装备");
                    return;
                }
                int job = it.Row.I(9);
                if (it.Row.I(8) > ch.Level || (job != 3 && job != ch.Job))
                {
                    Prompt("不能装备该物品");
                    return;
                }
                byte part = (byte)it.Row.I(5);
                物品 old;
                ch.Bag.Remove((short)index);
                if (ch.Equips.TryGetValue(part, out old))
                    ch.Bag[(short)index] = old;
                ch.Equips[part] = it;
                SendGrid(BagType.bag, (short)index, false);
                SendGrid(BagType.equip, part, false);
                Send(CombatInfo(new PacketWriter(接收消息类型.更新战斗属性), ch));
            }
            else
            {
                物品 it = Find(装备背包类型.身上, index);
                short free = 0;
                while (ch.Bag.ContainsKey(free))
                    free++;
                if (null == it || free >= ch.BagSize)
                {
                    Prompt(null == it ? "该部位没有装备" : "背包已满");
                    return;
                }
                ch.Equips.Remove((byte)index);
                ch.Bag[free] = it;
                SendGrid(BagType.equip, (short)index, false);
                SendGrid(BagType.bag, free, true);
                Send(CombatInfo(new PacketWriter(接收消息类型.更新战斗属性), ch));
            }
        }

        /// <summary>
        /// 锁屏的装备操作失败时：提示，再送回原格子解锁
        /// </summary>
        void Fail(string hints, 装备背包类型 bag, int index)
        {
            Prompt(hints);
            if (null != Find(bag, index))
                SendGrid(bag == 装备背包类型.身上 ? BagType.equip : BagType.bag, (short)index, false);
        }

        void SendEquip(装备背包类型 bag, int index)
        {
            SendGrid(bag == 装备背包类型.身上 ? BagType.equip : BagType.bag, (short)index, false);
            SendConsume();
            if (bag == 装备背包类型.身上)
                Send(CombatInfo(new PacketWriter(接收消息类型.更新战斗属性), mChara));
        }

        /// <summary>
        /// 强化：按装备升级表当前强化等级的一行，扣铜钱、物品和选中的材料装备
        /// </summary>
        void Intensify(int mode, int index, int[] mats)
        {
            装备背包类型 bag = (装备背包类型)mode;
            物品 it = Find(bag, index);
            var equip = null == it ? null : SocietyTables.Row("Equip", it.ID);
            var up = null == equip ? null : SocietyTables.Rows("EquipUpgrade").Find(r => r.I(1) == it.ID && r.I(2) == it.Strong);
            if (null == up || it.Strong >= equip.I(2))
            {
                Fail("该装备不能再强化", bag, index);
                return;
            }
            List<物品> used = mats.Select(i => Find(装备背包类型.背包, i)).ToList();
            var needEquips = up.T(5);
            var needItems = up.T(6);
            for (int i = 1; i <= needEquips.Count(); i++)
            {
                var e = needEquips.T(i);
                if (used.Count(u => null != u && u != it && u.ID == e.I(1) && u.Strong == e.I(2)) < e.I(3))
                {
                    Fail("材料装备不足", bag, index);
                    return;
                }
            }
            for (int i = 1; i <= needItems.Count(); i++)
                if (CountItem(needItems.T(i).I(1)) < needItems.T(i).I(2))
                {
                    Fail("材料不足", bag, index);
                    return;
                }
            if (!Pay(铜钱, up.I(4)))
            {
                Fail("铜钱不足", bag, index);
                return;
            }
            for (int i = 1; i <= needItems.Count(); i++)
                TakeItems(needItems.T(i).I(1), needItems.T(i).I(2));
            foreach (int i in mats.Where(i => null != Find(装备背包类型.背包, i) && Find(装备背包类型.背包, i) != it))
                RemoveItem((short)i, 1);
            it.Strong++;
            SendEquip(bag, index);
        }

        /// <summary>
        /// 分解背包里的装备：得到从它现在的强化等级强化所需的物品（装备升级表），镶嵌的宝石随之消失
        /// </summary>
        void Resolve(short index)
        {
            物品 it = Find(装备背包类型.背包, index);
            if (null == it || !it.IsEquip)
            {
                Prompt("该物品不能分解");
                return;
            }
            var up = SocietyTables.Rows("EquipUpgrade").Find(r => r.I(1) == it.ID && r.I(2) == it.Strong);
            RemoveItem(index, it.Count);
            var items = null == up ? null : up.T(6);
            for (int i = 1; null != items && i <= items.Count(); i++)
                AddItem(items.T(i).I(1), items.T(i).I(2));
            TaskEvent(事件类型.分解指定品质装备, it.Row.I(7));
        }

        /// <summary>
        /// 打孔：按装备表开下一个孔所需的物品和铜钱
        /// </summary>
        void OpenSlot(int mode, int index)
        {
            装备背包类型 bag = (装备背包类型)mode;
            物品 it = Find(bag, index);
            var equip = null == it ? null : SocietyTables.Row("Equip", it.ID);
            if (null == equip || it.Slots >= equip.I(3))
            {
                Fail("该装备不能再打孔", bag, index);
                return;
            }
            var needs = equip.T(34 + it.Slots);
            for (int i = 1; i <= needs.Count(); i++)
                if (CountItem(needs.T(i).I(1)) < needs.T(i).I(2))
                {
                    Fail("材料不足", bag, index);
                    return;
                }
            if (!Pay(铜钱, equip.T(42).I(it.Slots + 1)))
            {
                Fail("铜钱不足", bag, index);
                return;
            }
            for (int i = 1; i <= needs.Count(); i++)
                TakeItems(needs.T(i).I(1), needs.T(i).I(2));
            it.Slots++;
            SendEquip(bag, index);
        }

        /// <summary>
        /// 装备表某一列属性（从第5列起：最小攻击 最大攻击 生命 防御）的属性项（属性表）
        /// </summary>
        static int Prop(int col)
        {
            return SocietyTables.Rows("Prop").Find(r => r.S(2) == new[] { "最小攻击", "最大攻击", "生命", "防御" }[col - 5]).I(1);
        }

        /// <summary>
        /// 装备上镶嵌的宝石给装备表某一列属性的加成：镶嵌物品表里镶在该部位上的该属性项
        /// </summary>
        static double Gems(物品 it, int col)
        {
            int prop = Prop(col);
            return it.Inlays.Values.Sum(gem =>
            {
                var attrs = SocietyTables.Row("InlayItem", gem).T(9 + it.Row.I(5));
                return Enumerable.Range(1, attrs.Count()).Where(i => attrs.T(i).I(1) == prop).Sum(i => attrs.T(i).Get(2).Number);
            });
        }

        /// <summary>
        /// 镶嵌：宝石放进已开的空孔，按镶嵌物品表扣铜钱
        /// </summary>
        void Inlay(int mode, short gemIndex, int index, int slot)
        {
            装备背包类型 bag = (装备背包类型)mode;
            物品 it = Find(bag, index), gem = Find(装备背包类型.背包, gemIndex);
            var inlay = null == gem ? null : SocietyTables.Row("InlayItem", gem.ID);
            if (null == it || null == inlay || slot < 0 || slot >= it.Slots || it.Inlays.ContainsKey((byte)slot))
            {
                Fail("不能镶嵌", bag, index);
                return;
            }
            if (!Pay(铜钱, inlay.I(6)))
            {
                Fail("铜钱不足", bag, index);
                return;
            }
            it.Inlays[(byte)slot] = gem.ID;
            RemoveItem(gemIndex, 1);
            SendEquip(bag, index);
        }

        void UnInlay(int mode, int index, int slot)
        {
            装备背包类型 bag = (装备背包类型)mode;
            物品 it = Find(bag, index);
            int gemId = 0;
            if (null == it || !it.Inlays.TryGetValue((byte)slot, out gemId) || mChara.Bag.Count >= mChara.BagSize)
            {
                Fail("不能摘除", bag, index);
                return;
            }
            if (!Pay(铜钱, SocietyTables.Row("InlayItem", gemId).I(7)))
            {
                Fail("铜钱不足", bag, index);
                return;
            }
            it.Inlays.Remove((byte)slot);
            AddItem(gemId, 1);
            SendEquip(bag, index);
        }

        /// <summary>
        /// 宝石合成：所需数量的宝石加铜钱合成一个高一级的，多个时合成到材料或铜钱不够为止
        /// </summary>
        void ComposeGem(int mode, int gemId)
        {
            var row = SocietyTables.Row("InlayItem", gemId);
            int have = CountItem(gemId);
            if (null == row || have < row.I(3))
            {
                Fail("宝石数量不足", 装备背包类型.背包, mChara.Bag.FirstOrDefault(kv => kv.Value.ID == gemId).Key);
                return;
            }
            int times = mode == (int)宝石合成类型.单个 ? 1 : Math.Min(have / row.I(3), (int)Math.Min(int.MaxValue, mChara.Money / Math.Max(1, row.I(5))));
            if (times < 1 || !Pay(铜钱, (long)row.I(5) * times))
            {
                Fail("铜钱不足", 装备背包类型.背包, mChara.Bag.First(kv => kv.Value.ID == gemId).Key);
                return;
            }
            TakeItems(gemId, row.I(3) * times);
            AddItem(row.I(4), times);
            SendConsume();
        }
        #endregion
    }
}
