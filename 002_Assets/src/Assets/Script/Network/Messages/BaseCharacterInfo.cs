/*
 * Holds one creature's full state as decoded from a server packet, and raises OnInfoChanded
 * whenever a property setter changes a value. The event carries the attribute kind plus the old
 * and new values. Read fills the fields straight from a stream in a fixed wire order and returns
 * the optional id list carried in the packet. Because Read writes fields rather than properties,
 * no per-field events fire there except for the weapon attribute list. SetTo pushes every value
 * into another instance through that instance's properties, so its listeners hear each difference.
 * The SetX methods and the Pos setter also write fields without raising anything.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using Assets.Script.Shared;
using Assets.Script.LuaSupport;
using LuaDataTable = Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Tools;

namespace Assets.Script.Network.Messages
{
    /// <summary>
    /// 完整的生物信息, 若扩张这个包,所有用到的地图, 及一些假角色(指某些界面的 角色系统, 排行榜界面的感觉 也是用 )用到的脚本都要相应的充改,可以自己去找一遍看.
    /// </summary>
    public class BaseCharacterInfo
    {
        /// <summary>
        /// Handlers get the old and new values boxed as object, and the runtime type depends on the
        /// attribute kind: int, double, long, string, byte, bool or a list. Handlers must therefore
        /// cast per kind rather than assume one type.
        /// </summary>
        public delegate void EventHandler(LuaDataTable.属性项类型 t, object o, object n);
        /// <summary>
        /// Stays null until something subscribes, and every setter checks for null before raising
        /// it. It fires only when the stored value actually differs.
        /// </summary>
        public event EventHandler OnInfoChanded;

        public string actorId;	    // 生物ID
        private string name;		// 昵称 or 怪物名字
        private int job;		    // 职业
        private int enemyId;	   // 怪物组ID
        private int level;	       // 级别
        private double x;		   // 位置
        private double y;		
        private byte isF;		  //是否正在飞行
        private double fspeed;	 //垂直方向飞行速度
        private byte isM;	    //是否正在移动
        private int hp;		   // 生命值
        private int maxHp;		// 生命值(max)
        private int energy;		 //气力值
        private int maxEnergy;	  //气力值(max)
        private byte dead;	    // 是否阵亡
        private byte flying;	    // 是否飞行
        // 武器基础属性(强化等级)
        public List<TwoData<byte,double>> weaponBaseAttrs = new List<TwoData<byte,double>>();
        /// <summary>
        /// Stored as distance per second, because Read multiplies the server's per-millisecond
        /// value by 1000.
        /// </summary>
        private double moveSpeed;   // 移动速度
        private int fv;			// 战斗力
        private long damage;		//总伤害
        private byte autoFight;		//是否托管
        private byte vipLv;			//VIP等级

        //Ring START
        //是否摆擂
        private byte inRing;

        //摆擂的相关信息
        private int ringMoney;
        private int ringGold;
        private string ringTips;

        //摆擂胜利的局数
        private int ringWinNum;
        //Ring END

        public string Name
        {
            get { return name; }
            set
            {
                // Strings compare by content, so assigning an equal string raises nothing. On the
                // first assignment old may be null.
                if (name != value)
                {
                    string old = name;
                    name = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.名字, old, name);
                }
            }
        }
        public int Job
        {
            get { return job; }
            set
            {
                if (job != value)
                {
                    int old = job;
                    job = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.职业, old, job);
                }
            }
        }
        public int Lv
        {
            get { return level; }
            set
            {
                if (level != value)
                {
                    int old = level;
                    level = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.等级, old, level);
                }
            }
        }
        public int EnemyID{
            get { return enemyId; }
            set
            {
                if (enemyId != value)
                {
                    int old = enemyId;
                    enemyId = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.怪物ID, old, enemyId);
                }
            }
        }
        /// <summary>
        /// HP and MaxHP each raise only their own kind. To change both with a guaranteed pair of
        /// events, use ChangeHP.
        /// </summary>
        public int HP
		{
			get { return hp;}
			set{
                if (hp != value)
                {
                    int old = hp;
                    hp = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.当前生命, old, hp);
				}
			}
		}
		public int MaxHP
		{
			get { return maxHp;}
			set{
                if (maxHp != value)
                {
                    int old = maxHp;
                    maxHp = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.生命, old, maxHp);
				}
			}
		}
		public int MP
		{
			get { return energy;}
			set{
                if (energy != value)
                {
                    int old = energy;
                    energy = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.当前气力, old, energy);
				}
			}
		}
		public int MaxMP
		{
			get { return maxEnergy;}
			set{
                if (maxEnergy != value)
                {
                    int old = maxEnergy;
                    maxEnergy = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.气力, old, maxEnergy);
				}
			}
		}
        /// <summary>
        /// 转为Unity坐标
        /// </summary>
        public Vector3 Pos
        {
            // Pixel coordinates are converted to Unity units with y negated, so pixel y and Unity
            // y run in opposite directions. z is not stored; it always comes from ControllerDetph.
            get { return new Vector3((float)SharedGlobalParams.PixelUnit2U3D(x), (float)SharedGlobalParams.PixelUnit2U3D(-y),SharedGlobalParams.Inst.ControllerDetph); }
			// Writes x and y directly, without raising OnInfoChanded, and ignores value.z. The
			// same negation of y is applied in reverse, so setting then getting gives back the
			// same x and y.
			set{
				x = SharedGlobalParams.U3DUnit2Pixel(value.x);
				y = SharedGlobalParams.U3DUnit2Pixel(-value.y);
			}
        }
        public double X
        {
            get { return x; }
            set
            {
                // Compares doubles exactly, so even a tiny difference in position counts as a
                // change and raises an event.
                if (x != value)
                {
                    double old = x;
                    x = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.坐标X, old, x);
                }
            }
        }
        public double Y
        {
            get { return y; }
            set
            {
                if (y != value)
                {
                    double old = y;
                    y = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.坐标Y, old, y);
                }
            }
        }
		/// <summary>
		/// Kept as a raw byte and passed to handlers unchanged, unlike Death and Flying, which
		/// normalise to 1 or 0.
		/// </summary>
		public byte IsFly
		{
			
			get { return isF;}
			set{
                if (isF != value)
                {
                    byte old = isF;
                    isF = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.是否落体, old, isF);
				}
			}
		}
        public double FSpeed
		{
            get { return fspeed; }
			set{
                if (fspeed != value)
                {
                    double old = fspeed;
                    fspeed = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.落体速度, old, fspeed);
				}
			}
		}
		public byte IsMove
		{
			
			get { return isM;}
			set{
                if (isM != value)
                {
                    byte old = isM;
                    isM = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.是否移动, old, isM);
				}
			}
		}	
		/// <summary>
		/// Only a stored 1 reads as true. The setter stores 1 or 0, and the event carries these
		/// byte values rather than bools.
		/// </summary>
		public bool Death
        {
            get { return dead == 1; }
            set
            {
                byte tmp = (byte)(value ? 1 : 0);
                if (dead != tmp)
                {
                    byte old = dead;
                    dead = tmp;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.是否死亡, old, dead);
                }
            }
        }
		/// <summary>
		/// Same byte handling as Death. The event passes the new byte through tmp, which equals the
		/// stored field.
		/// </summary>
		public bool Flying
        {
            get { return flying == 1; }
            set
            {
                byte tmp = (byte)(value ? 1 : 0);
                if (flying != tmp)
                {
                    byte old = flying;
                    flying = tmp;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.是否飞行, old, tmp);
                }
            }
        }
		public double MoveSpeed
		{
            get { return moveSpeed; }
            set
            {
                if (moveSpeed != value)
                {
                    double old = moveSpeed;
                    moveSpeed = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.移动速度, old, moveSpeed);
                }
            }
		}
		public int FightValue{
			get { return fv;}
			set{
                if (fv != value)
                {
                    int old = fv;
                    fv = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.战斗力, old, fv);
				}
			}
		}	
		/// <summary>
		/// The old and new values reach handlers boxed as long, not int.
		/// </summary>
		public long Damage{
			get { return damage;}
			set{
                if (damage != value)
                {
                    long old = damage;
                    damage = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.总伤害, old, damage);
				}
			}
		}
		/// <summary>
		/// Unlike Death and Flying, the event carries bools here. Because it fires only on a real
		/// change, the old value is simply !value.
		/// </summary>
		public bool AutoFight{
			get { return autoFight == 1;}
			set{
                byte tmp = (byte)(value ? 1 : 0);
                if (autoFight != tmp)
                {
                    autoFight = tmp;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.托管中, !value, value);

				}
			}
		}
		public byte VipLv{
			get { return vipLv;}
			set{
                if (vipLv != value)
                {
                    byte old = vipLv;
                    vipLv = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.VIP等级, old, vipLv);
				}
			}
		}	

        //Ring Start
        public bool InRing
        {
            // The old value is read through the property before the byte is rewritten, so handlers
            // receive the bool state before and after.
            get { return inRing == 1; }
            set
            {
                if (inRing != (value ? (byte)1 : (byte)0))
                {
                    bool old = InRing;
                    inRing = (value ? (byte)1 : (byte)0);
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.摆擂状态, old, InRing);
                }
            }
        }

        public int RingMoney
        {
            get { return ringMoney; }
            set
            {
                if (ringMoney != value)
                {
                    int old = ringMoney;
                    ringMoney = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.摆擂铜钱, old, ringMoney);
                }
            }
        }

        public int RingGold
        {
            get { return ringGold; }
            set
            {
                if (ringGold != value)
                {
                    int old = ringGold;
                    ringGold = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.摆擂元宝, old, ringGold);
                }
            }
        }

        public string RingTips
        {
            get { return ringTips; }
            set
            {
                if (ringTips != value)
                {
                    string old = ringTips;
                    ringTips = value;
                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.摆擂宣言, old, ringTips);
                }
            }
        }

        public int RingWinNum
        {
            get { return ringWinNum; }
            set
            {
                if (ringWinNum != value)
                {
                    int old = ringWinNum;
                    ringWinNum = value;

                    if (OnInfoChanded != null)
                        OnInfoChanded(LuaDataTable.属性项类型.擂台胜利场次, old, ringWinNum);
                }
            }
        }


        //Ring End

		
		public void SetName(string n){
			// SetName, SetJob, SetLv and SetEnemyID write the field directly and never raise
			// OnInfoChanded.
			this.name = n;
		}
		public void SetJob(int j){
			this.job = j;
		}
		public void SetLv(int v){
			this.level = v;
		}
        public void SetEnemyID(int id)
        {
            this.enemyId = id;
        }
		
		/// <summary>
		/// If either number differs, both are stored and both events fire, current HP first and
		/// then max. For example, going from 50/100 to 50/120 still raises 当前生命 with 50 → 50,
		/// alongside 生命 with 100 → 120.
		/// </summary>
		public void ChangeHP(int now, int max)
		{
			if(this.hp != now || max != this.maxHp)
			{
                int oldhp = this.hp;
                int oldmaxhp = this.maxHp;

				this.hp = now;
				this.maxHp = max;

                if (OnInfoChanded != null)
                {
                    OnInfoChanded(LuaDataTable.属性项类型.当前生命, oldhp, hp);
                    OnInfoChanded(LuaDataTable.属性项类型.生命, oldmaxhp, maxHp);
                }
			}
		}
		
		/// <summary>
		/// Same rule as ChangeHP, applied to energy. Both 当前气力 and 气力 fire whenever either value
		/// differs.
		/// </summary>
		public void ChangeMP(int now, int max)
		{
			if(this.energy != now || max != this.maxEnergy)
			{
                int oldenergy = this.energy;
                int oldmaxenergy = this.maxEnergy;

				this.energy = now;
				this.maxEnergy = max;

                if (OnInfoChanded != null)
                {
                    OnInfoChanded(LuaDataTable.属性项类型.当前气力, oldenergy, energy);
                    OnInfoChanded(LuaDataTable.属性项类型.气力, oldmaxenergy, maxEnergy);
                }
			}
		}


        /// <summary>
        /// Fields are read in exactly this order, which must match the sender's layout byte for
        /// byte. A new wire field needs its read inserted at the matching position, or every later
        /// field will decode wrongly.
        /// </summary>
        public int[] Read(Stream buffer)
        {
			Script.Tools.StreamUtils.Read(buffer, out actorId);
			Script.Tools.StreamUtils.Read(buffer, out name);
			Script.Tools.StreamUtils.Read(buffer, out job);
			Script.Tools.StreamUtils.Read(buffer, out enemyId);
			Script.Tools.StreamUtils.Read(buffer, out level);
			Script.Tools.StreamUtils.Read(buffer, out x);
			Script.Tools.StreamUtils.Read(buffer, out y);
            Script.Tools.StreamUtils.Read(buffer, out isF);
            Script.Tools.StreamUtils.Read(buffer, out fspeed);
            Script.Tools.StreamUtils.Read(buffer, out isM); 
            Script.Tools.StreamUtils.Read(buffer, out hp);
			Script.Tools.StreamUtils.Read(buffer, out maxHp);
			Script.Tools.StreamUtils.Read(buffer, out energy);
			Script.Tools.StreamUtils.Read(buffer, out maxEnergy);
			Script.Tools.StreamUtils.Read(buffer, out dead);
			Script.Tools.StreamUtils.Read(buffer, out flying);

            // The wire holds a count byte followed by that many (type byte, double value) pairs.
            // The list is rebuilt even when the count is zero, in which case it ends up empty.
            byte weaponBaseAttrCount = 0;
            Script.Tools.StreamUtils.Read(buffer,out weaponBaseAttrCount);
            List<TwoData<byte, double>> newWeaponBaseAttrs = new List<TwoData<byte, double>>();
            if (weaponBaseAttrCount > 0)
            {
                for (int i = 0; i < weaponBaseAttrCount; i++)
                {
                    byte type = 0;
                    double value = 0;
                    Script.Tools.StreamUtils.Read(buffer,out type);
                    Script.Tools.StreamUtils.Read(buffer,out value);
                    newWeaponBaseAttrs.Add(new TwoData<byte, double>(type, value));
                }
            }
            // Handlers get the previous list and the new one before the field is swapped. During
            // the callback, weaponBaseAttrs therefore still holds the old list.
            if (!this.weaponBaseAttrs.Equals(newWeaponBaseAttrs))
            {
                if (OnInfoChanded != null)
                    OnInfoChanded(LuaDataTable.属性项类型.武器镶嵌属性, this.weaponBaseAttrs, newWeaponBaseAttrs);
                this.weaponBaseAttrs = newWeaponBaseAttrs;
            }

			//移动速度, 服务器发来的是路程/毫秒 
            Script.Tools.StreamUtils.Read(buffer, out moveSpeed);

            // A speed of zero or below is only logged; the value is still kept and scaled below.
            if (moveSpeed <= 0)
            {
                Debug.LogError("生物" + actorId + "[" + name + "]的移动速度为非法值:" + moveSpeed);
            }
            //得到的时候, 转成  路程/秒
            moveSpeed *= 1000;
			
			Script.Tools.StreamUtils.Read(buffer, out fv);
			Script.Tools.StreamUtils.Read(buffer, out damage);
			Script.Tools.StreamUtils.Read(buffer, out autoFight);
			Script.Tools.StreamUtils.Read(buffer, out vipLv);

			//摄魂pks列表
			byte pkCount = 0;
			Script.Tools.StreamUtils.Read(buffer, out pkCount);

			// ids stays null when the count byte is 0, so callers must handle a null return rather
			// than an empty array.
			int[] ids = null;
			if(pkCount > 0){
				ids = new int[pkCount];
				for(int i = 0; i < pkCount; ++i)
				{
					Script.Tools.StreamUtils.Read(buffer, out ids[i]);
				}
			}

            // The previous ring state is captured before the byte is overwritten, only so a start
            // or cancel can be logged.
            bool oldInRing = InRing;
            Script.Tools.StreamUtils.Read(buffer, out inRing);
            // Gold, money and tips are on the wire only while the flag is 1, and gold is read
            // before money. When the flag is 0, the old ring values stay in the fields.
            if (InRing)
            {
                Script.Tools.StreamUtils.Read(buffer, out ringGold);
                Script.Tools.StreamUtils.Read(buffer, out ringMoney);
                Script.Tools.StreamUtils.Read(buffer, out ringTips);
            }
            if (oldInRing != InRing)
            {
                if (InRing)
                {
                    Debug.LogWarning("玩家[" + name + "]开始摆擂！！！");
                }
                else
                {
                    Debug.LogWarning("玩家[" + name + "]取消摆擂！！！");
                }
            }
            // The win count is read whatever the ring flag says, and it is always the last field.
            Script.Tools.StreamUtils.Read(buffer, out ringWinNum);
			return ids;
        }

		/// <summary>
		/// Copies this instance into oth through oth's property setters, so oth raises one event
		/// for each differing value, in the order listed. actorId and the weapon list are plain
		/// assignments: they raise nothing, and both instances end up sharing one list.
		/// </summary>
		public void SetTo(BaseCharacterInfo oth)
		{
			oth.actorId = this.actorId;
			oth.Name = this.Name;	
			oth.Job = this.Job;	
			oth.EnemyID = this.EnemyID;
			oth.Lv = this.Lv;	
			oth.X = this.X;
			oth.Y = this.Y;	
			oth.IsFly = this.IsFly;	
            oth.FSpeed = this.FSpeed;
			oth.IsMove = this.IsMove;	
			// HP and MaxHP go through separate setters, so each raises an event only if its own
			// value differs, unlike ChangeHP.
			oth.HP = this.HP;	
			oth.MaxHP = this.MaxHP;	
			oth.MP = this.MP;	
			oth.MaxMP = this.MaxMP;	
			oth.Death = this.Death;	
			oth.Flying = this.Flying;
            oth.weaponBaseAttrs = this.weaponBaseAttrs;
			oth.MoveSpeed = this.MoveSpeed;	
			oth.FightValue = this.FightValue;	
			oth.Damage = this.Damage;	
			oth.AutoFight = this.AutoFight;	
			oth.VipLv = this.VipLv;
            oth.InRing = this.InRing;
            oth.RingMoney = this.RingMoney;
            oth.RingGold = this.RingGold;
            oth.RingTips = this.RingTips;
            oth.RingWinNum = this.RingWinNum;
		}
    }
}
