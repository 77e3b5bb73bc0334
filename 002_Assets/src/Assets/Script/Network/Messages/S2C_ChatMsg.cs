/*
 * Holds the player's resource and combat attribute models and the messages that carry them, plus
 * the player-view and chat messages. PlayerConsumeInfo and PlayerCombatInfo keep each value in a
 * private field behind a setter. The setter raises OnInfoChanded with a 属性项类型 tag, the old value
 * and the new one, but only when the value actually changes. Stream decoding (Read and the
 * PlayerCombatInfo constructor) writes the fields directly and raises no events. SetTo instead
 * copies through the target's setters, so the target's subscribers hear about each changed value.
 * The S2C update messages build fresh instances from the buffer, and the chat request and reply
 * share id 400.
 */
using System;
using System.IO;
using Assets.Script.Tools;
using Assets.Script.Shared;
using Assets.Script.LuaSupport;
using LuaDataTable = Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.Network.Messages {
    public class PlayerConsumeInfo {
        public delegate void EventHandler(LuaDataTable.属性项类型 t, object o, object n);
        /// <summary>
        /// Handlers get boxed values, so o and n must be unboxed to the property's own type: int
        /// for most, Int64 for Exp and Money, byte for ActiveSkillPt.
        /// </summary>
        public event EventHandler OnInfoChanded;

        /// <summary>
        /// Assigns through oth's setters, so oth raises one event per value that differs and none
        /// for equal ones. Example: if oth.Level is 5 and this Level is 7, oth fires (等级, 5, 7); if
        /// both are 7, nothing fires for Level.
        /// </summary>
        public void SetTo(PlayerConsumeInfo oth) {
            oth.Level = Level;
            oth.Exp = Exp;
            oth.Gold = Gold;
            oth.Money = Money;
            oth.SkillExp = SkillExp;
            oth.PassiveSkillPt = PassiveSkillPt;
            oth.ActiveSkillPt = ActiveSkillPt;
            oth.Honour = Honour;
        }

        private int level;
        public int Level {
            get { return level; }
            set {
                // The equality check keeps repeated assignments of the same value silent. The old
                // value is captured before the store so handlers receive both.
                if (level != value) {
                    var oldval = level;
                    level = value;
                    if (OnInfoChanded != null)
                    OnInfoChanded(LuaDataTable.属性项类型.等级, oldval, level);
                }
            }
        }

        private Int64 exp;
        /// <summary>
        /// Exp is Int64, so handlers get boxed Int64 values, not int.
        /// </summary>
        public Int64 Exp {
            get { return exp; }
            set {
                if (exp != value) {
                    var oldval = exp;
                    exp = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.角色经验, oldval, exp);
                }
            }
        }

        private int gold;
        public int Gold  {
            get { return gold; }
            set { 
                if (gold != value)
                {
                    var oldval = gold;
                    gold = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.元宝, oldval, gold);
                }
            }
        }

        private Int64 coin;
        /// <summary>
        /// Money is backed by the field named coin and is tagged 铜钱, while Gold is tagged 元宝; Read
        /// fills coin as the fourth value.
        /// </summary>
        public Int64 Money { 
            get { return coin; }
            set {
                if (coin != value) {
                    var oldval = coin;
                    coin = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.铜钱, oldval, coin);
                }
            }
        }

        private int skexp;
        public int SkillExp {
            get { return skexp; }
            set {
                if (skexp != value) {
                    var oldval = skexp;
                    skexp = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.技能经验, oldval, skexp);
                }
            }
        }

        private int skpt;
        public int PassiveSkillPt {
            get { return skpt; }
            set {
                if (skpt != value) {
                    var oldval = skpt;
                    skpt = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.被动技能点, oldval, skpt);
                }
            }
        }

        private byte skupt;
        /// <summary>
        /// A byte holds 0 to 255, so a caller that casts a larger int keeps only the low eight
        /// bits; e.g. 260 becomes 4.
        /// </summary>
        public byte ActiveSkillPt {
            get { return skupt; }
            set {
                if (skupt != value)
                {
                    var oldval = skupt;
                    skupt = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.技能进阶点, oldval, skupt);
                }
            }
        }

        private int honour;
        public int Honour {
            get { return honour; }
            set {
                if (honour != value) {
                    var oldval = honour;
                    honour = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.荣誉, oldval, honour);
                }
            }
        }

        /// <summary>
        /// Reads eight values straight into the backing fields in a fixed order: level, exp, gold,
        /// coin, skexp, skpt, skupt, honour. The setters are bypassed, so no OnInfoChanded event
        /// fires, and reordering the reads would shift every later value into the wrong field.
        /// </summary>
        public void Read(Stream s) {
            s.Read(out level);
            s.Read(out exp);
            s.Read(out gold);
            s.Read(out coin);
            s.Read(out skexp);
            s.Read(out skpt);
            s.Read(out skupt);
            s.Read(out honour);
        }
    }

    /// <summary>
    /// Has no parameterless constructor, so an instance can only be made by decoding a stream.
    /// </summary>
    public class PlayerCombatInfo {
        public delegate void EventHandler(LuaDataTable.属性项类型 t, object o, object n);
        public event EventHandler OnInfoChanded;
        /// <summary>
        /// Copies in a different order from the constructor's stream order and goes through oth's
        /// setters, so oth raises one event per attribute that differs. MoveSpeed is copied with
        /// its scaling already applied.
        /// </summary>
        public void SetTo(PlayerCombatInfo oth) {
            oth.MaxHP = MaxHP;
            oth.MaxEnergy = MaxEnergy;
            oth.MinATK = MinATK;
            oth.MaxATK = MaxATK;
            oth.Defense = Defense;

            oth.MinWaterATK = MinWaterATK;
            oth.MaxWaterATK = MaxWaterATK;
            oth.WaterDef = WaterDef;
            oth.MinFireATK = MinFireATK;
            oth.MaxFireATK = MaxFireATK;
            oth.FireDef = FireDef;
            oth.MinThundATK = MinThundATK;
            oth.MaxThundATK = MaxThundATK;
            oth.ThundDef = ThundDef;

            oth.Hit = Hit;
            oth.Dodge = Dodge;
            oth.Fatal = Fatal;
            oth.Crit = Crit;
            oth.CritRank = CritRank;
            oth.CritItst = CritItst;
            oth.Blood = Blood;

            oth.ClobberRate = ClobberRate;
            oth.ClobberResistRate = ClobberResistRate;
            oth.ReduceRate = ReduceRate;
            oth.ReduceResistRate = ReduceResistRate;
            oth.FiringRate = FiringRate;
            oth.FiringResistRate = FiringResistRate;
            oth.BlindRate = BlindRate;
            oth.BlindResistRate = BlindResistRate;
            oth.MoveSpeed = MoveSpeed;
            oth.FightValue = FightValue;
        }

        /// <summary>
        /// Reads in stream order: base stats, then hit through blood, then min, max and resist for
        /// water, fire and thunder, then the four rate/resist pairs, speed and fight value. Fields
        /// are assigned directly, so no events fire during construction, and a change in this order
        /// shifts every later value.
        /// </summary>
        public PlayerCombatInfo(Stream s) {
            s.Read(out maxHp);
            s.Read(out maxEnergy);
            s.Read(out minAtk);
            s.Read(out maxAtk);
            s.Read(out def);

            s.Read(out hit);
            s.Read(out evade);
            s.Read(out fatal);
            s.Read(out crit);
            s.Read(out critRank);
            s.Read(out critItst);
            s.Read(out blood);

            s.Read(out minWater);
            s.Read(out maxWater);
            s.Read(out waterResist);
            s.Read(out minFire);
            s.Read(out maxFire);
            s.Read(out fireResist);
            s.Read(out minThund);
            s.Read(out maxThund);
            s.Read(out thundResist);
            s.Read(out fly);
            s.Read(out flyResist);
            s.Read(out reduce);
            s.Read(out reduceResist);
            s.Read(out firing);
            s.Read(out firingResist);
            s.Read(out blind);
            s.Read(out blindResist);
            s.Read(out speed);
            // Only the decoded speed is multiplied by 1000, e.g. a stream value of 0.35 is kept as
            // 350. The MoveSpeed setter stores what it is given unchanged.
            speed *= 1000;

            s.Read(out fv);
        }

        private int maxHp;
        /// <summary>
        /// Combat properties follow the consume pattern: the event fires only on a real change,
        /// with the old value captured first.
        /// </summary>
        public int MaxHP {
            get { return maxHp; }
            set {
                if (maxHp != value) {
                    var oldval = maxHp;
                    maxHp = value;
                    if (OnInfoChanded != null)
                    OnInfoChanded(LuaDataTable.属性项类型.生命, oldval, maxHp);
                }
            }
        }

        private int maxEnergy;
        public int MaxEnergy {
            get { return maxEnergy; }
            set {
                if (maxEnergy != value) {
                    var oldval = maxEnergy;
                    maxEnergy = value;
                    if (OnInfoChanded != null)
                    OnInfoChanded(LuaDataTable.属性项类型.气力, oldval, maxEnergy);
                }
            }
        }

        private int minAtk;
        public int MinATK {
            get { return minAtk; }
            set {
                if (minAtk != value) {
                    var oldval = minAtk;
                    minAtk = value;
                    if (OnInfoChanded != null)
                    OnInfoChanded(LuaDataTable.属性项类型.最小攻击, oldval, minAtk);
                }
            }
        }

        private int maxAtk;
        public int MaxATK {
            get { return maxAtk; }
            set {
                if (maxAtk != value) {
                    var oldval = maxAtk;
                    maxAtk = value;
                    if (OnInfoChanded != null)
                    OnInfoChanded(LuaDataTable.属性项类型.最大攻击, oldval, maxAtk);
                }
            }
        }

        private int def;
        public int Defense {
            get { return def; }
            set {
                if (def != value) {
                    var oldval = def;
                    def = value;
                    if (OnInfoChanded != null)
                    OnInfoChanded(LuaDataTable.属性项类型.防御, oldval, def);
                }
            }
        }

        private int minWater;
        /// <summary>
        /// Each element has a min attack, a max attack and a resist. Setting one never checks it
        /// against the others, so min can be set above max.
        /// </summary>
        public int MinWaterATK {
            get { return minWater; }
            set {
                if (minWater != value) {
                    var oldval = minWater;
                    minWater = value;
                    if (OnInfoChanded != null)
                    OnInfoChanded(LuaDataTable.属性项类型.最小水攻, oldval, minWater);
                }
            }
        }

        private int maxWater;
        public int MaxWaterATK {
            get { return maxWater; }
            set
            {
                if (maxWater != value) {
                    var oldval = maxWater;
                    maxWater = value;
                    if (OnInfoChanded != null)
                    OnInfoChanded(LuaDataTable.属性项类型.最大水攻, oldval, maxWater);
                }
            }
        }

        private int waterResist;
        public int WaterDef {
            get { return waterResist; }
            set {
                if (waterResist != value) {
                    var oldval = waterResist;
                    waterResist = value;
                    if (OnInfoChanded != null)
                    OnInfoChanded(LuaDataTable.属性项类型.水抗, oldval, waterResist);
                }
            }
        }

        private int minFire;
        public int MinFireATK {
            get { return minFire; }
            set
            {
                if (minFire != value) {
                    var oldval = minFire;
                    minFire = value;
                    if (OnInfoChanded != null)
                    OnInfoChanded(LuaDataTable.属性项类型.最小火攻, oldval, minFire);
                }
            }
        }

        private int maxFire;
        public int MaxFireATK {
            get { return maxFire; }
            set
            {
                if (maxFire != value) {
                    var oldval = maxFire;
                    maxFire = value;
                    if (OnInfoChanded != null)
                    OnInfoChanded(LuaDataTable.属性项类型.最大火攻, oldval, maxFire);
                }
            }
        }

        private int fireResist;
        public int FireDef {
            get { return fireResist; }
            set {
                if (fireResist != value) {
                    var oldval = fireResist;
                    fireResist = value;
                    if (OnInfoChanded != null)
                    OnInfoChanded(LuaDataTable.属性项类型.火抗, oldval, fireResist);
                }
            }
        }

        private int minThund;
        public int MinThundATK {
            get { return minThund; }
            set {
                if (minThund != value) {
                    var oldval = minThund;
                    minThund = value;
                    if (OnInfoChanded != null)
                    OnInfoChanded(LuaDataTable.属性项类型.最小雷攻, oldval, minThund);
                }
            }
        }

        private int maxThund;
        public int MaxThundATK {
            get { return maxThund; }
            set {
                if (maxThund != value) {
                    var oldval = maxThund;
                    maxThund = value;
                    if (OnInfoChanded != null)
                    OnInfoChanded(LuaDataTable.属性项类型.最大雷攻, oldval, maxThund);
                }
            }
        }

        private int thundResist;
        public int ThundDef {
            get { return thundResist; }
            set {
                if (thundResist != value) {
                    var oldval = thundResist;
                    thundResist = value;
                    if (OnInfoChanded != null)
                    OnInfoChanded(LuaDataTable.属性项类型.雷抗, oldval, thundResist);
                }
            }
        }

        private int hit;
        public int Hit {
            get { return hit; }
            set {
                if (hit != value) {
                    var oldval = hit;
                    hit = value;
                    if (OnInfoChanded != null)
                    OnInfoChanded(LuaDataTable.属性项类型.命中, oldval, hit);
                }
            }
        }

        private int evade;
        public int Dodge {
            get { return evade; }
            set {
                if (evade != value) {
                    var oldval = evade;
                    evade = value;
                    if (OnInfoChanded != null)
                    OnInfoChanded(LuaDataTable.属性项类型.闪避, oldval, evade);
                }
            }
        }

        private int fatal;
        public int Fatal {
            get { return fatal; }
            set {
                if (fatal != value) {
                    var oldval = fatal;
                    fatal = value;
                    if (OnInfoChanded != null)
                    OnInfoChanded(LuaDataTable.属性项类型.致命, oldval, fatal);
                }
            }
        }

        private double crit;
        /// <summary>
        /// Double properties compare with exact !=, so any difference, however small, raises an
        /// event. NaN never equals itself, so assigning NaN raises an event every time.
        /// </summary>
        public double Crit {
            get { return crit; }
            set {
                if (crit != value) {
                    var oldval = crit;
                    crit = value;
                    if (OnInfoChanded != null)
                    OnInfoChanded(LuaDataTable.属性项类型.暴击率, oldval, crit);
                }
            }
        }

        private int critRank;
        /// <summary>
        /// CritRank is an int, unlike the neighbouring Crit and CritItst, which are doubles; the
        /// stream reads it between them.
        /// </summary>
        public int CritRank {
            get { return critRank; }
            set
            {
                if (critRank != value) {
                    var oldval = critRank;
                    critRank = value;
                    if (OnInfoChanded != null)
                    OnInfoChanded(LuaDataTable.属性项类型.暴击等级, oldval, critRank);
                }
            }
        }

        private double critItst;
        public double CritItst {
            get { return critItst; }
            set {
                if (critItst != value) {
                    var oldval = critItst;
                    critItst = value;
                    if (OnInfoChanded != null) OnInfoChanded(LuaDataTable.属性项类型.暴击强度, oldval, critItst);
                }
            }
        }

        private double blood;
        public double Blood {
            get { return blood; }
            set {
                if (blood != value) {
                    var oldval = blood;
                    blood = value;
                    if (OnInfoChanded != null) OnInfoChanded(LuaDataTable.属性项类型.吸血率, oldval, blood);
                }
            }
        }

        private double fly;
        /// <summary>
        /// ClobberRate is backed by fly and tagged 击飞率. It is read right after thundResist, with
        /// flyResist next.
        /// </summary>
        public double ClobberRate {
            get { return fly; }
            set {
                if (fly != value) {
                    var oldval = fly;
                    fly = value;
                    if (OnInfoChanded != null) OnInfoChanded(LuaDataTable.属性项类型.击飞率, oldval, fly);
                }
            }
        }

        private double flyResist;
        public double ClobberResistRate {
            get { return flyResist; }
            set {
                if (flyResist != value) {
                    var oldval = flyResist;
                    flyResist = value;
                    if (OnInfoChanded != null) OnInfoChanded(LuaDataTable.属性项类型.抗击飞率, oldval, flyResist);
                }
            }
        }

        private double reduce;
        public double ReduceRate {
            get { return reduce; }
            set {
                if (reduce != value) {
                    var oldval = reduce;
                    reduce = value;
                    if (OnInfoChanded != null) OnInfoChanded(LuaDataTable.属性项类型.减速触发率, oldval, reduce);
                }
            }
        }

        private double reduceResist;
        public double ReduceResistRate {
            get { return reduceResist; }
            set {
                if (reduceResist != value) {
                    var oldval = reduceResist;
                    reduceResist = value;
                    if (OnInfoChanded != null) OnInfoChanded(LuaDataTable.属性项类型.减速抵抗率, oldval, reduceResist);
                }
            }
        }

        private double firing;
        public double FiringRate {
            get { return firing; }
            set {
                if (firing != value) {
                    var oldval = firing;
                    firing = value;
                    if (OnInfoChanded != null) OnInfoChanded(LuaDataTable.属性项类型.灼烧触发率, oldval, firing);
                }
            }
        }

        private double firingResist;
        public double FiringResistRate {
            get { return firingResist; }
            set {
                if (firingResist != value) {
                    var oldval = firingResist;
                    firingResist = value;
                    if (OnInfoChanded != null) OnInfoChanded(LuaDataTable.属性项类型.灼烧抵抗率, oldval, firingResist);
                }
            }
        }

        private double blind;
        public double BlindRate {
            get { return blind; }
            set {
                if (blind != value) {
                    var oldval = blind;
                    blind = value;
                    if (OnInfoChanded != null) OnInfoChanded(LuaDataTable.属性项类型.致盲触发率, oldval, blind);
                }
            }
        }

        private double blindResist;
        public double BlindResistRate {
            get { return blindResist; }
            set {
                if (blindResist != value) {
                    var oldval = blindResist;
                    blindResist = value;
                    if (OnInfoChanded != null) OnInfoChanded(LuaDataTable.属性项类型.致盲抵抗率, oldval, blindResist);
                }
            }
        }

        private double speed;
        public double MoveSpeed {
            get { return speed; }
            set {
                if (speed != value) {
                    var oldval = speed;
                    speed = value;
                    if (OnInfoChanded != null)
                    OnInfoChanded(LuaDataTable.属性项类型.移动速度, oldval, speed);
                }
            }
        }

        private int fv;
        /// <summary>
        /// Read last in the constructor, after speed, and tagged 战斗力.
        /// </summary>
        public int FightValue {
            get { return fv; }
            set {
                if (fv != value) {
                    var oldval = fv;
                    fv = value;
                    if (OnInfoChanded != null) 
                        OnInfoChanded(LuaDataTable.属性项类型.战斗力, oldval, fv);
                }
            }
        }
    }

    class S2C_UpdateCharacterDynamicInfo : IS2C_Msg {
        override public int MessageID {
            // 268 + 39 gives 307; the next two update messages use 308 and 309.
            get { return (268) + 39; }
        }

        /// <summary>
        /// The values are exposed through get-only properties, so only Builder fills them.
        /// </summary>
        private string actorId;
        public string ActorID {
            get { return actorId; }
        }

        private int hp;
        public int HP {
            get { return hp; }
        }

        private int energy;
        public int Energy {
            get { return energy; }
        }

        /// <summary>
        /// The stream order is actorId, energy, hp, which is not the order the properties are
        /// declared in. Swapping the two int reads would exchange HP and Energy.
        /// </summary>
        public static IS2C_Msg Builder(Stream buffer) {
            var ret = new S2C_UpdateCharacterDynamicInfo();
            buffer.Read(out ret.actorId);
            buffer.Read(out ret.energy);
            buffer.Read(out ret.hp);
            return ret;
        }
    }

    class S2C_UpdatePlayerConsumeInfo : IS2C_Msg {
        override public int MessageID {
            get { return (268) + 40; }
        }

        private PlayerConsumeInfo info;
        public PlayerConsumeInfo ConsumeInfo {
            get { return info; }
        }

        /// <summary>
        /// A fresh PlayerConsumeInfo has no subscribers, so Read fills it silently. Copying it with
        /// SetTo onto an instance that has handlers raises an event for each value that changed.
        /// </summary>
        public static IS2C_Msg Builder(Stream buffer) {
            var ret = new S2C_UpdatePlayerConsumeInfo();
            ret.info = new PlayerConsumeInfo();
            ret.info.Read(buffer);
            return ret;
        }
    }

    class S2C_UpdatePlayerCombatInfo : IS2C_Msg {
        override public int MessageID {
            get { return (268) + 41; }
        }

        private PlayerCombatInfo info;
        public PlayerCombatInfo CombatInfo {
            get { return info; }
        }

        /// <summary>
        /// All decoding happens in the PlayerCombatInfo constructor, so the message is only as
        /// complete as that read sequence.
        /// </summary>
        public static IS2C_Msg Builder(Stream buffer) {
            var ret = new S2C_UpdatePlayerCombatInfo();
            ret.info = new PlayerCombatInfo(buffer);
            return ret;
        }
    }

    class C2S_ViewPlayerInfo : C2S_Msg_LockScreen<C2S_ViewPlayerInfo> {
        /// <summary>
        /// 268 + 47 = 315 serves as both ids here and is also the id of S2C_ViewPlayerInfo.
        /// </summary>
        override public int MessageID { get { return 268 + 47; } }
        override public int UnLockedID { get { return 268 + 47; } }

        string actorId;

        override protected void WriteFields(Stream stream) {
            stream.Write(actorId);
        }

        /// <summary>
        /// (string) is a direct cast: a non-string argument throws InvalidCastException, while null
        /// passes through.
        /// </summary>
        override protected void Builder(params object[] ps) {
            actorId = (string)ps[0];
        }
    }

    class S2C_ViewPlayerInfo : IS2C_Msg {
        override public int MessageID {
            get { return (268) + 47; }
        }

        /// <summary>
        /// Decoding runs before the message is created and goes into the SharedPlayerInfo
        /// singleton; the returned message holds no data.
        /// </summary>
        public static IS2C_Msg Builder(Stream buffer) {
            AutoSingleT<SharedPlayerInfo>.Inst.ReadPlayerInfo(buffer);
            var ret = new S2C_ViewPlayerInfo();
            return ret;
        }
    }

    class C2S_Chat : C2S_Msg_NoLock<C2S_Chat> {
        public override int MessageID {
            get { return 400; }
        }

        /// <summary>
        /// Written as a single byte; Builder narrows the caller's int to fit.
        /// </summary>
        private byte chanel;
        private string actorId;
        private string name;
        private string msg;
        private string faceString;
        private ChatItem[] items;

        /// <summary>
        /// Writes channel, actor id, name, text and face string, then a one-byte item count, then
        /// each item's own Write. A null items array sends a count of 0 and no items. The count
        /// cast keeps only the low eight bits of Length, e.g. 3 items send 3.
        /// </summary>
        protected override void WriteFields(Stream stream) {
            stream.Write(chanel);
            stream.Write(actorId);
            stream.Write(name);
            stream.Write(msg);
            stream.Write(faceString);

            if (items == null) {
                stream.Write((byte)0);
            } else {
                stream.Write((byte)items.Length);
                for (int i = 0; i < items.Length; i++) {
                    items[i].Write(stream);
                }
            }
        }

        /// <summary>
        /// ps[0] must be a boxed int, which is then narrowed to byte by keeping the low eight bits
        /// (2 stays 2, 258 becomes 2). The other arguments go through as, so a wrong type becomes
        /// null.
        /// </summary>
        protected override void Builder(params object[] ps) {
            chanel = (byte)(int)ps[0];
            actorId = ps[1] as string;
            name = ps[2] as string;
            msg = ps[3] as string;
            // Text longer than SharedChatMessages.SendMsgCharLimit is cut to its first
            // SendMsgCharLimit UTF-16 code units. msg must be a non-null string here, because as
            // returns null for anything else and .Length would then throw.
            if (msg.Length > SharedChatMessages.SendMsgCharLimit) {
                msg = msg.Substring(0, SharedChatMessages.SendMsgCharLimit);
            }
            faceString = ps[4] as string;
            items = ps[5] as ChatItem[];
        }
    }

    class S2C_Chat : IS2C_Msg {
        /// <summary>
        /// A public field that Builder fills; it is the only data the reply carries.
        /// </summary>
        public ChatMessage msg;

        override public int MessageID {
            get { return 400; }
        }

        /// <summary>
        /// ReadChatMsg decodes the message body into the new ChatMessage before the reply is
        /// returned.
        /// </summary>
        public static IS2C_Msg Builder(Stream buffer) {
            S2C_Chat ret = new S2C_Chat();
            ret.msg = new ChatMessage();
            ret.msg.ReadChatMsg(buffer);
            return ret;
        }
    }
}
