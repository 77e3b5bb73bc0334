/*
 * Defines the typed fight events the client receives. Each event reports one 战斗事件 value through
 * eType and a target through ActorID, and carries raw public fields that are filled elsewhere.
 * Events that move or place something keep server pixel coordinates and speeds as doubles or ints.
 * Their properties convert these to Unity space through SharedGlobalParams on every read, negating
 * y so the pixel axis is mirrored. The subclasses fall into movement events under
 * BeMoveFightEvent, HP changes under ChangeHPFightEvent, and standalone events; only
 * HWReleaseEvent reads itself from a stream.
 */
using UnityEngine;

namespace Assets.Script.Network.Messages
{
    /// <summary>
    /// Base of every event here. actorID is a public field so whoever fills the event can assign it
    /// directly, while ActorID exposes the same value read-only through IFightEvent.
    /// </summary>
    public abstract class FightEventBase : IFightEvent
    {
        // 目标
        public string actorID;

        #region IFightEvent Members

        /// <summary>
        /// Each concrete class returns one fixed constant here, except UnDefineEventBase, whose
        /// value is settable.
        /// </summary>
        public abstract 战斗事件 eType { get; }
        // 目标
        public string ActorID { get { return actorID; } }

        #endregion
    }
    
    public class UnDefineEventBase : FightEventBase
    {
        /// <summary>
        /// Defaults to 战斗事件.max and can be overwritten, so one instance can carry any event kind
        /// without a class of its own; eType returns whatever is stored here.
        /// </summary>
        public 战斗事件 etype = 战斗事件.max;

        public override 战斗事件 eType
        {
            get { return etype; }
        }
    }

    /// <summary>
    /// 带有闪现的事件
    /// </summary>
    public abstract class BeMoveFightEvent : FightEventBase
    {
        /// <summary>
        /// Pixel-space position and horizontal speed. freeDelay is in milliseconds, as the
        /// FreeTimer conversion shows.
        /// </summary>
        public double x, y, spd;
        public int freeDelay;
        public UnityEngine.Vector3 Position
        {
            get
            {
                // Converted on every read, so later changes to x or y are reflected. y is negated
                // to mirror the pixel axis into Unity's, and z is fixed at -1.
                return new UnityEngine.Vector3((float)Shared.SharedGlobalParams.PixelUnit2U3D(x),
                    (float)Shared.SharedGlobalParams.PixelUnit2U3D(-y), -1f);
            }
        }

        public float HSpeed
        {
            get { return Shared.SharedGlobalParams.PixelSpeed2U3D_MS(spd); }
        }

        public float FreeTimer
        {
            // Milliseconds to seconds; for example, freeDelay 1500 gives 1.5f.
            get { return (float)freeDelay * 0.001f; }
        }
    }

    public class AttackFightEvent : BeMoveFightEvent
    {
        public override 战斗事件 eType
        {
            get { return 战斗事件.进击; }
        }
    }

    public class BeAttackFightEvent : BeMoveFightEvent
    {
        public override 战斗事件 eType
        {
            get { return 战斗事件.击退; }
        }
    }

    public class BeClobberFightEvent : BeMoveFightEvent
    {
        // 下滑，这里是加速度，UCR值为负。纯数据无关方向
        public double fs;
        public short comboFly;
        // 攻击者
        public string atkerID;
        // 224 218 248 补充字段，用于区别击飞是于哪个技能，以便界面显示
        public int clobber;
        public override 战斗事件 eType
        {
            get { return 战斗事件.击飞; }
        }

        public float VSpeed
        {
            // fs is negated before conversion, so VSpeed has the opposite sign of the raw field.
            get { return Shared.SharedGlobalParams.PixelSpeed2U3D_MS(-fs); }
        }
    }

    public class RayDragBackFightEvent : BeMoveFightEvent
    {
        // 水平速度，纯数据无关方向
        public double hspd;
        public override 战斗事件 eType
        {
            get { return 战斗事件.射线拉回; }
        }
        public float VHSpeed
        {
            // Applies the same negation to hspd as VSpeed does to fs. The inherited HSpeed still
            // converts spd without negation, so the two properties can differ in sign for equal
            // raw values.
            get { return Shared.SharedGlobalParams.PixelSpeed2U3D_MS(-hspd); }
        }
    }

    // 有射线掉落(横向的拉回)
    public class RayBeClobberFightEvent : RayDragBackFightEvent
    {
        // 射线的半径
        public double r;
        public override 战斗事件 eType
        {
            get { return 战斗事件.射线击飞; }
        }

        public float RSpeed
        {
            // r goes through the speed conversion, not the distance conversion used for positions.
            get { return Shared.SharedGlobalParams.PixelSpeed2U3D_MS(r); }
        }
    }

    /// <summary>
    /// Shared base of LostHPFightEvent and AddHPFightEvent. fatal and crit are bytes rather than
    /// bools, so readers compare the values themselves.
    /// </summary>
    public abstract class ChangeHPFightEvent : FightEventBase
    {
        public byte fatal;
        public byte crit;
        public int changedHp, nowHp;
        public int buffId;
    }

    public class LostHPFightEvent : ChangeHPFightEvent
    {
        // 这三项不会每次URL都有
        public int water;
        public int fire;
        public int thund;
        public int skillId;
        // 剑刃舞ID
        public int hwId;
        // 是否是格挡伤害
        public byte isRej;
        public long damage;
        public short combo;

        // 攻击者，可能不存在。攻击者三个字段用于E串技能界面显示黑账单
        public string atkerID = string.Empty;

        public override 战斗事件 eType
        {
            get { return 战斗事件.掉血; }
        }
    }

    public class DodgeFightEvent : FightEventBase
    {
        public override 战斗事件 eType
        {
            get { return 战斗事件.闪避; }
        }
    }

    public class AddHPFightEvent : ChangeHPFightEvent
    {
        // 是否吸血
        public byte suckBlood = 0;

        public override 战斗事件 eType
        {
            get { return 战斗事件.回血; }
        }
    }

    public class AddBuffFightEvent : FightEventBase
    {
        public int buffId;
        /// <summary>
        /// Kept raw: nothing here converts delay or time, unlike the millisecond conversion in
        /// FreeTimer.
        /// </summary>
        public long delay;
        public float time;
        public override 战斗事件 eType
        {
            get { return 战斗事件.增加buff; }
        }
    }

    public class RemoveBuffFightEvent : FightEventBase
    {
        public int buffId;
        public override 战斗事件 eType
        {
            get { return 战斗事件.移除buff; }
        }
    }

    public class ChangeMoveSpeedFightEvent : FightEventBase
    {
        public double spd;
        public override 战斗事件 eType
        {
            get { return 战斗事件.移动速度变化; }
        }

        public float HSpeed
        {
            // Same conversion as BeMoveFightEvent.HSpeed, for an event that carries no position.
            get { return Shared.SharedGlobalParams.PixelSpeed2U3D_MS(spd); }
        }
    }

    public class ChangeHpFightEvent : FightEventBase
    {
        public int hp, maxHp;
        public override 战斗事件 eType
        {
            get { return 战斗事件.生命变化; }
        }
    }

    public class ChangeMpFightEvent : FightEventBase
    {
        public int eng, maxEng;
        public override 战斗事件 eType
        {
            get { return 战斗事件.气力变化; }
        }
    }

    public class ItemGottaFightEvent : FightEventBase
    {
        public int x, y;
        public int itemId, num;
        public override 战斗事件 eType
        {
            get { return 战斗事件.获得道具; }
        }

        public UnityEngine.Vector3 Pos
        {
            get
            {
                // x and y are ints here, unlike the double coordinates of the other events, and
                // are passed to the conversion without a cast; y is negated as elsewhere.
                return new UnityEngine.Vector3(Shared.SharedGlobalParams.PixelUnit2U3D(x),
                    Shared.SharedGlobalParams.PixelUnit2U3D(-y), -1f);
            }
        }
    }

    public class DeathFightEvent : FightEventBase
    {
        // 死亡次数
        public int times;
        // 死亡持续时间
        public int timer;
        // 杀死者，228协议修改，用于E串显示技能死亡黑账
        public string killer;
        public override 战斗事件 eType
        {
            get { return 战斗事件.生物死亡; }
        }
    }

    public class FlyingSwitchEvent : FightEventBase
    {
        public int mode;
        public override 战斗事件 eType
        {
            get { return 战斗事件.变化飞行模式; }
        }
    }

    public class FlyingMoveEvent : FightEventBase
    {
        // 飞行状态则表示移动目标位置
        public double x, y;
        /// <summary>
        /// ox and oy are integer pixel coordinates read by DstPos, while x and y are doubles read
        /// by Pos.
        /// </summary>
        public int ox, oy;

        public override 战斗事件 eType
        {
            get { return 战斗事件.飞行模式移动; }
        }

        /// <summary>
        /// Unity的目标位置
        /// </summary>
        public Vector3 Pos
        {
            get
            {
                return new Vector3((float)Shared.SharedGlobalParams.PixelUnit2U3D(x),
                    (float)Shared.SharedGlobalParams.PixelUnit2U3D(-y), -1.0f);
            }
        }

        public Vector3 DstPos
        {
            get
            {
                return new Vector3((float)Shared.SharedGlobalParams.PixelUnit2U3D(ox),
                    (float)Shared.SharedGlobalParams.PixelUnit2U3D(-oy), -1.0f);
            }
        }
    }

    public class FlyingStopMoveEvent : FightEventBase
    {
        // 飞行状态则表示停止位置
        public double x;
        public double y;

        #region overrides

        public override 战斗事件 eType { get { return 战斗事件.飞行模式停止移动; } }

        /// <summary>
        /// Unity的目标位置
        /// </summary>
        public Vector3 Pos
        {
            get
            {
                return new Vector3((float)Shared.SharedGlobalParams.PixelUnit2U3D(x),
                    (float)Shared.SharedGlobalParams.PixelUnit2U3D(-y), -1.0f);
            }
        }
        #endregion
    }

    public class GotoPointEvent : FightEventBase
    {
        public double x, y;

        public override 战斗事件 eType
        {
            get { return 战斗事件.瞬移; }
        }

        /// <summary>
        /// Unity的目标位置
        /// </summary>
        public Vector3 Pos
        {
            get
            {
                return new Vector3((float)Shared.SharedGlobalParams.PixelUnit2U3D(x),
                    (float)Shared.SharedGlobalParams.PixelUnit2U3D(-y), -1.0f);
            }
        }
    }

    public class HWReleaseEvent : FightEventBase
    {
        private string hwId;
        private int hwModelId;
        private int level;
        private double x, y;
        private double vs;
        private double hs;
        private double fs;

        /// <summary>
        /// The read order here is the wire layout. Swapping or dropping one read shifts every later
        /// field onto the wrong bytes.
        /// </summary>
        public HWReleaseEvent(System.IO.Stream s)
        {
            Tools.StreamUtils.Read(s, out hwId);
            Tools.StreamUtils.Read(s, out hwModelId);
            Tools.StreamUtils.Read(s, out level);
            Tools.StreamUtils.Read(s, out x);
            Tools.StreamUtils.Read(s, out y);
            Tools.StreamUtils.Read(s, out vs);
            Tools.StreamUtils.Read(s, out hs);
            Tools.StreamUtils.Read(s, out fs);
        }

        /// <summary>
        /// 放出暗器
        /// </summary>
        public override 战斗事件 eType
        {
            get { return 战斗事件.发暗器; }
        }

        public string DynamicID { get { return hwId; } }
        public int ModelID { get { return hwModelId; } }
        public int Lvl { get { return level; } }

        // [183.48,-124.27]
        public Vector3 StartPos
        {
            // Uses z 0 rather than the -1 given to the other event positions.
            get
            {
                // 注意y轴的像素和Unity的镜像关系
                return new Vector3((float)Shared.SharedGlobalParams.PixelUnit2U3D(x),
                    (float)Shared.SharedGlobalParams.PixelUnit2U3D(-y), 0f);
            }
        }

        // [6.74, 0.00]
        public Vector3 Speed
        {
            get
            {
                // vs becomes the x component and negated hs the y component, so hs follows the
                // same y mirroring as positions.
                return new Vector3(Shared.SharedGlobalParams.PixelSpeed2U3D_MS(vs), -Shared.SharedGlobalParams.PixelSpeed2U3D_MS(hs), 0f);
            }
        }

        // [188.22,-124.27]
        public Vector3 EndPos
        {
            get
            {
                return new Vector3((float)Shared.SharedGlobalParams.PixelUnit2U3D(vs),
                    -(float)Shared.SharedGlobalParams.PixelUnit2U3D(hs), 0f);
            }
        }

        // 0.00
        public float StartSpeedY
        {
            // fs is negated before conversion, as in BeClobberFightEvent.VSpeed.
            get { return Shared.SharedGlobalParams.PixelSpeed2U3D_MS(-fs); }
        }
    }

    public class HWDisappearEvent : FightEventBase
    {
        public string hwId;
        public override 战斗事件 eType
        {
            get { return 战斗事件.暗器消失; }
        }
    }

    public class FightLvupEvent : FightEventBase
    {
        public int level;
        public override 战斗事件 eType
        {
            get { return 战斗事件.升级; }
        }
    }

    public class FightTimerEvent : FightEventBase
    {
        public string msg;
        public int countTime;

        public override 战斗事件 eType
        {
            get { return 战斗事件.倒计时事件; }
        }
    }

    public class BPDisappearedEvent : FightEventBase
    {
        public int id;
        public override 战斗事件 eType
        {
            get { return 战斗事件.怪物出生点消失; }
        }
    }

    public class OnSlowMotionEvent : FightEventBase
    {
        public override 战斗事件 eType
        {
            get { return 战斗事件.播放慢动作; }
        }
    }

    public class OnRelifeEvent : FightEventBase
    {
        public override 战斗事件 eType
        {
            get { return 战斗事件.复活; }
        }
    }
}
