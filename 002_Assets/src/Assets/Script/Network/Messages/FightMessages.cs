/*
 * Declares the scene, movement, line, guide, offline-work and skill messages exchanged with the
 * server, each identified by a fixed MessageID. Server-to-client classes derive from IS2C_Msg and
 * are built by a static Builder that reads fields from a stream, in wire order, into a fresh
 * instance. Several builders instead hand the stream to a shared singleton that consumes the
 * payload, and they return a message with no data of its own. Client-to-server classes take their
 * values from Builder's params array and write them in WriteFields. Lock-screen requests also name
 * the reply ID that pairs with them through UnLockedID.
 */
using System;
using System.Collections.Generic;

namespace Assets.Script.Network.Messages
{
    /// <summary>
    /// 场景变更
    /// </summary>
    class S2C_ChangeScene : IS2C_Msg
    {
        /// <summary>
        /// Raw wire fields. timer is in milliseconds, and dead, flying and sceneType are bytes that
        /// the properties below interpret.
        /// </summary>
        int mapid;
        int instID;
        int timer;

        int line;
        double x, y;

        int hp;
        int maxHp;
        byte dead;
        byte flying;
        byte sceneType;
        int ringWinNum;
        int offworksTime;
        public S2C_ChangeScene() { }

        public override int MessageID
        {
            get { return 300; }
        }

        /// <summary>
        /// 场景编号
        /// </summary>
        public int InSceneID { get { return mapid; } }

        /// <summary>
        /// 场景实例ID
        /// </summary>
        public int InInstID { get { return instID; } }

        /// <summary>
        /// 在场景中的线路
        /// </summary>
        public int InLineID { get { return line; } }

        /// <summary>
        /// 水平位置
        /// </summary>
        public double PosX { get { return x; } }

        /// <summary>
        /// 垂直位置
        /// </summary>
        public double PosY { get { return y; } }

        /// <summary>
        /// 当前生命
        /// </summary>
        public int HP { get { return hp; } }

        /// <summary>
        /// 最大生命
        /// </summary>
        public int MaxHP { get { return maxHp; } }

        /// <summary>
        /// 死亡状态
        /// </summary>
        public bool Death { get { return dead == 1; } }

        /// <summary>
        /// 飞行状态
        /// </summary>
        public bool Flying { get { return flying == 1; } }

        /// <summary>
        /// 场景倒换计时
        /// </summary>
        public float Timer { get { return timer * 0.001f; } }

        /// <summary>
        /// 副本类型
        /// </summary>
        public LuaSupport.LuaDataTable.场景类型 SceneType
        {
            // The byte is cast straight to the enum with no range check, so any byte value yields
            // an enum value without an error.
            get { return (LuaSupport.LuaDataTable.场景类型)sceneType; }
        }

        /// <summary>
        /// 副本内战士最多击杀成功数
        /// </summary>
        public int RingWinNum { get { return ringWinNum; } }
        public int OfflineWorksTime { get { return offworksTime; } }

        /// <summary>
        /// Fields are read in wire order. ReadMonsterBP consumes its own block from the same stream
        /// between dead and sceneType, so it must stay at that point or every later field is
        /// misread. flying is never read from the stream and is set to 0, so Flying is false on
        /// every message built here. Death is true only for a byte of exactly 1.
        /// </summary>
        public static IS2C_Msg Builder(System.IO.Stream buffer)
        {
            S2C_ChangeScene ret = new S2C_ChangeScene();
            Tools.StreamUtils.Read(buffer, out ret.mapid);
            Tools.StreamUtils.Read(buffer, out ret.instID);
            Tools.StreamUtils.Read(buffer, out ret.timer);
            Tools.StreamUtils.Read(buffer, out ret.line);
            Tools.StreamUtils.Read(buffer, out ret.x);
            Tools.StreamUtils.Read(buffer, out ret.y);
            Tools.StreamUtils.Read(buffer, out ret.hp);
            Tools.StreamUtils.Read(buffer, out ret.maxHp);
            Tools.StreamUtils.Read(buffer, out ret.dead);
            // 默认为非飞行状态
            ret.flying = 0;
            Tools.AutoSingleT<Shared.SharedScenesInfo>.Inst.ReadMonsterBP(buffer);
            Tools.StreamUtils.Read(buffer, out ret.sceneType);
            Tools.StreamUtils.Read(buffer, out ret.ringWinNum);
            Tools.StreamUtils.Read(buffer, out ret.offworksTime);
            return ret;
        }
    }

    /// <summary>
    /// 角色进入场景通知
    /// </summary>
    public class S2C_CharacterEnterScene : IS2C_Msg
    {
        BaseCharacterInfo[] charas;
        int[][] buffs;

        public S2C_CharacterEnterScene() { }

        public override int MessageID
        {
            get { return 301; }
        }

        public BaseCharacterInfo[] Players
        {
            get { return charas; }
        }

        public int[][] Buffs
        {
            get { return buffs; }
        }

        /// <summary>
        /// Wraps characters already in hand instead of parsing. buffs gets one slot per character,
        /// but every slot is left null; a null or empty cs leaves buffs null.
        /// </summary>
        public static IS2C_Msg Builder(BaseCharacterInfo[] cs)
        {
            var ret = new S2C_CharacterEnterScene();
            ret.packed = 0;
            ret.charas = cs;
            if (cs != null && cs.Length > 0)
            {
                ret.buffs = new int[cs.Length][];
            }
            return ret;
        }

        public static IS2C_Msg Builder(System.IO.Stream buffer)
        {
            var ret = new S2C_CharacterEnterScene();
            var r = CommonBuilder(buffer, ret);
            return r;
        }

        /// <summary>
        /// Reads a count, then one BaseCharacterInfo per entry. info.Read both fills the info and
        /// returns that character's buff array, so charas[i] and buffs[i] stay paired by index. A
        /// count of zero or less leaves both arrays null rather than empty. S2C_StartOfflineWorks
        /// reuses this method.
        /// </summary>
        protected static IS2C_Msg CommonBuilder(System.IO.Stream buffer, S2C_CharacterEnterScene msg)
        {
            int len = 0;
            Tools.StreamUtils.Read(buffer, out len);
            if (len > 0)
            {
                msg.charas = new BaseCharacterInfo[len];
                msg.buffs = new int[len][];
                for (int i = 0; i < len; i++)
                {
                    var info = new BaseCharacterInfo();
                    msg.buffs[i] = info.Read(buffer);
                    msg.charas[i] = info;
                }
            }
            return msg;
        }
    }

    /// <summary>
    /// 角色退出场景通知
    /// </summary>
    public class S2C_CharacterLeaveScene : IS2C_Msg
    {
        /*
        玩家拥有唯一ID
         */
        public string actorId;
        public S2C_CharacterLeaveScene() { }

        public override int MessageID
        {
            get { return 302; }
        }

        public static IS2C_Msg Builder(System.IO.Stream buffer)
        {
            var ret = new S2C_CharacterLeaveScene();
            var r = CommonBuilder(buffer, ret);
            return r;
        }

        /// <summary>
        /// Also used by S2C_EndOfflineWorks, whose payload is likewise a single actor ID string.
        /// </summary>
        protected static IS2C_Msg CommonBuilder(System.IO.Stream buffer, S2C_CharacterLeaveScene msg)
        {
            Tools.StreamUtils.Read(buffer, out msg.actorId);
            return msg;
        }
    }

    /// <summary>
    /// 强制纠正移动位置
    /// </summary>
    class S2C_ForceFixedPos : IS2C_Msg
    {
        double x, y;
        double speed;
        public S2C_ForceFixedPos() { }

        public override int MessageID
        {
            get { return 310; }
        }

        public UnityEngine.Vector3 Position
        {
            get
            {
                return new UnityEngine.Vector3((float)Shared.SharedGlobalParams.PixelUnit2U3D(x),
                    (float)Shared.SharedGlobalParams.PixelUnit2U3D(-y), -1f);
            }
        }

        /// <summary>
        /// speed is negated for the y mirror and multiplied by 1000 before the pixel-to-Unity
        /// distance conversion. For example, a speed of -0.5 is passed on as 500 pixels.
        /// </summary>
        public double VerticalSpeed
        {
            get { return Assets.Script.Shared.SharedGlobalParams.PixelUnit2U3D(-speed * 1000.0); }
        }

        public static IS2C_Msg Builder(System.IO.Stream buffer)
        {
            S2C_ForceFixedPos ret = new S2C_ForceFixedPos();
            Tools.StreamUtils.Read(buffer, out ret.x);
            Tools.StreamUtils.Read(buffer, out ret.y);
            Tools.StreamUtils.Read(buffer, out ret.speed);
            return ret;
        }
    }

    /// <summary>
    /// Shares ID 310 with S2C_ForceFixedPos and overrides neither WriteFields nor Builder, so it
    /// declares no fields of its own.
    /// </summary>
    class C2S_BackFixedPos : C2S_Msg_NoLock<C2S_BackFixedPos>
    {
        public C2S_BackFixedPos() { }

        public override int MessageID
        {
            get { return 310; }
        }
    }

    /// <summary>
    /// 自动移动返回折线列表
    /// </summary>
    class S2C_MoveToPoint : IS2C_Msg
    {
        internal string actorId;
        MoveToPoint[] points;
        public S2C_MoveToPoint() { }

        public override int MessageID
        {
            get { return 311; }
        }

        public MoveToPoint[] Points
        {
            get { return points; }
        }

        /// <summary>
        /// Reads actorId, then a count, then eight fields per point in the order type, sx, sy, ex,
        /// ey, fs, dx, time. A count of zero or less leaves Points null.
        /// </summary>
        public static IS2C_Msg Builder(System.IO.Stream buffer)
        {
            S2C_MoveToPoint ret = new S2C_MoveToPoint();
            int len = 0;
            Tools.StreamUtils.Read(buffer, out ret.actorId);
            Tools.StreamUtils.Read(buffer, out len);
            if (len > 0)
            {
                ret.points = new MoveToPoint[len];
                for (int i = 0; i < len; i++)
                {
                    var item = new MoveToPoint();
                    Tools.StreamUtils.Read(buffer, out item.type);
                    Tools.StreamUtils.Read(buffer, out item.sx);
                    Tools.StreamUtils.Read(buffer, out item.sy);
                    Tools.StreamUtils.Read(buffer, out item.ex);
                    Tools.StreamUtils.Read(buffer, out item.ey);
                    Tools.StreamUtils.Read(buffer, out item.fs);
                    Tools.StreamUtils.Read(buffer, out item.dx);
                    Tools.StreamUtils.Read(buffer, out item.time);
                    ret.points[i] = item;
                }
            }
            return ret;
        }
    }

    /// <summary>
    /// 请求寻路
    /// </summary>
    class C2S_FindWayPoint : C2S_Msg_NoLock<C2S_FindWayPoint>
    {
        // 地图坐标
        int x, y;
        public C2S_FindWayPoint() { }

        public override int MessageID
        {
            get { return 317; }
        }

        protected override void WriteFields(System.IO.Stream stream)
        {
            Tools.StreamUtils.Write(stream, x);
            Tools.StreamUtils.Write(stream, y);
        }

        /// <summary>
        /// ps[0] must be a boxed Vector3, or the cast throws. Unity units are converted back to
        /// pixels, with y negated to undo the mirroring. The int casts truncate toward zero, so a
        /// converted 12.9 is sent as 12.
        /// </summary>
        protected override void Builder(params object[] ps)
        {
            var vec = (UnityEngine.Vector3)ps[0];
            x = (int)Shared.SharedGlobalParams.U3DUnit2Pixel(vec.x);
            y = (int)Shared.SharedGlobalParams.U3DUnit2Pixel(-vec.y);
        }
    }

    class C2S_RequestLineList : C2S_Msg_LockScreen<C2S_RequestLineList>
    {
        public C2S_RequestLineList() { }

        public override int MessageID
        {
            get { return 318; }
        }

        /// <summary>
        /// Equals S2C_LineList's MessageID, the reply that answers this request.
        /// </summary>
        public override int UnLockedID
        {
            get { return 318; }
        }
    }

    class S2C_LineList : IS2C_Msg
    {
        public List<Tools.TwoData<int, int>> infos = new List<Tools.TwoData<int, int>>();
        public int maxNum;
        public S2C_LineList() { }

        public override int MessageID
        {
            get { return 318; }
        }

        static Comparison<Tools.TwoData<int, int>> mo;
        /// <summary>
        /// Reads maxNum, then count pairs of line ID and number, then sorts them ascending by line
        /// ID. For example, received pairs (3,10),(1,5) end as (1,5),(3,10). Equal IDs compare as
        /// 0, and List.Sort is not stable, so their relative order may change.
        /// </summary>
        public static IS2C_Msg Builder(System.IO.Stream buffer)
        {
            var ret = new S2C_LineList();
            int count = 0;
            Tools.StreamUtils.Read(buffer, out ret.maxNum);
            Tools.StreamUtils.Read(buffer, out count);
            for (int i = 0; i < count; i++)
            {
                int id = 0, num = 0;
                Tools.StreamUtils.Read(buffer, out id);
                Tools.StreamUtils.Read(buffer, out num);
                ret.infos.Add(new Tools.TwoData<int, int>(id, num));
            }
            ret.infos.Sort((id1, id2) =>
            {
                if (id1.First < id2.First)
                    return -1;
                if (id1.First > id2.First)
                    return 1;
                return 0;
            });
            return ret;
        }
    }

    class C2S_ChangeLine : C2S_Msg_LockScreen<C2S_ChangeLine>
    {
        int lineId;
        public C2S_ChangeLine() { }

        public override int MessageID
        {
            get { return 319; }
        }

        /// <summary>
        /// Differs from MessageID 319: it equals S2C_ChangeScene's ID, so this request pairs with a
        /// scene-change message.
        /// </summary>
        public override int UnLockedID
        {
            get { return 300; }
        }

        protected override void WriteFields(System.IO.Stream stream)
        {
            Tools.StreamUtils.Write(stream, lineId);
        }

        /// <summary>
        /// ps[0] must be a boxed int; unboxing a boxed long or short as int throws
        /// InvalidCastException.
        /// </summary>
        protected override void Builder(params object[] ps)
        {
            lineId = (int)ps[0];
        }
    }

    class S2C_CharaChangeModel : IS2C_Msg
    {
        public string actorID;
        public int enemyID;
        public S2C_CharaChangeModel() { }

        public override int MessageID
        {
            get { return 320; }
        }

        /// <summary>
        /// Reads the actor ID first, then the enemy ID, matching the wire order.
        /// </summary>
        public static IS2C_Msg Builder(System.IO.Stream buffer)
        {
            var ret = new S2C_CharaChangeModel();
            Tools.StreamUtils.Read(buffer, out ret.actorID);
            Tools.StreamUtils.Read(buffer, out ret.enemyID);
            return ret;
        }
    }

    class S2C_CharacterChat : IS2C_Msg
    {
        public string actorID;
        public int talkID;
        public int delay;
        public S2C_CharacterChat() { }

        public override int MessageID
        {
            get { return 321; }
        }

        /// <summary>
        /// Reads actorID, talkID and delay in wire order.
        /// </summary>
        public static IS2C_Msg Builder(System.IO.Stream buffer)
        {
            var ret = new S2C_CharacterChat();
            Tools.StreamUtils.Read(buffer, out ret.actorID);
            Tools.StreamUtils.Read(buffer, out ret.talkID);
            Tools.StreamUtils.Read(buffer, out ret.delay);
            return ret;
        }
    }

    /// <summary>
    /// Shares ID 324 with S2C_SceneReady and declares no fields to write.
    /// </summary>
    class C2S_SceneReady : C2S_Msg_NoLock<C2S_SceneReady>
    {
        public C2S_SceneReady() { }

        public override int MessageID
        {
            get { return 324; }
        }
    }

    class S2C_SceneReady : IS2C_Msg
    {
        int timer;

        public S2C_SceneReady() { }

        public override int MessageID
        {
            get { return 324; }
        }

        /// <summary>
        /// Milliseconds to seconds; for example, 2500 gives 2.5f.
        /// </summary>
        public float Timer
        {
            get { return timer * 0.001f; }
        }

        public static IS2C_Msg Builder(System.IO.Stream buffer)
        {
            var ret = new S2C_SceneReady();
            Tools.StreamUtils.Read(buffer, out ret.timer);
            return ret;
        }
    }

    class S2C_PushGuideID : IS2C_Msg
    {
        public S2C_PushGuideID() { }

        public override int MessageID
        {
            get { return 325; }
        }

        /// <summary>
        /// The payload is consumed by SharedGuideList's OnReadGuideID. The returned message holds
        /// no data of its own.
        /// </summary>
        public static IS2C_Msg Builder(System.IO.Stream buffer)
        {
            var ret = new S2C_PushGuideID();
            Tools.AutoSingleT<Shared.SharedGuideList>.Inst.OnReadGuideID(buffer);
            return ret;
        }
    }

    class S2C_OfflineExpInfo : IS2C_Msg
    {
        public S2C_OfflineExpInfo() { }

        public override int MessageID
        {
            get { return 326; }
        }

        /// <summary>
        /// The payload is read into the SharedOfflineExpInfo singleton, so the returned message is
        /// empty.
        /// </summary>
        public static IS2C_Msg Builder(System.IO.Stream buffer)
        {
            var ret = new S2C_OfflineExpInfo();
            Tools.AutoSingleT<Shared.SharedOfflineExpInfo>.Inst.OnReadInfo(buffer);
            return ret;
        }
    }

    /// <summary>
    /// 请求获得离线经验
    /// </summary>
    class C2S_GetOfflineExp : C2S_Msg_NoLock<C2S_GetOfflineExp>
    {
        int mode;
        public C2S_GetOfflineExp() { }

        public override int MessageID
        {
            get { return 327; }
        }

        protected override void WriteFields(System.IO.Stream stream)
        {
            Tools.StreamUtils.Write(stream, mode);
        }

        /// <summary>
        /// ps[0] must be a boxed int, or the unboxing cast throws.
        /// </summary>
        protected override void Builder(params object[] ps)
        {
            mode = (int)ps[0];
        }
    }

    /// <summary>
    /// 开始挂机打工
    /// </summary>
    class S2C_StartOfflineWorks : S2C_CharacterEnterScene
    {
        public S2C_StartOfflineWorks() { }

        public override int MessageID
        {
            get { return 329; }
        }

        /// <summary>
        /// new hides the inherited static Builder, so the instance created is an
        /// S2C_StartOfflineWorks reporting ID 329. Parsing is the same as for
        /// S2C_CharacterEnterScene.
        /// </summary>
        public static new IS2C_Msg Builder(System.IO.Stream buffer)
        {
            var ret = new S2C_StartOfflineWorks();
            var r = CommonBuilder(buffer, ret);
            return r;
        }
    }

    class S2C_EndOfflineWorks : S2C_CharacterLeaveScene
    {
        public S2C_EndOfflineWorks() { }

        public override int MessageID
        {
            get { return 330; }
        }
        /// <summary>
        /// Hides the base Builder in the same way, producing an S2C_EndOfflineWorks with ID 330
        /// from the same single-string payload.
        /// </summary>
        public static new IS2C_Msg Builder(System.IO.Stream buffer)
        {
            var ret = new S2C_EndOfflineWorks();
            var r = CommonBuilder(buffer, ret);
            return r;
        }
    }

    class C2S_SendGuideOvered : C2S_Msg_NoLock<C2S_SendGuideOvered>
    {
        int id;
        public C2S_SendGuideOvered() { }

        public override int MessageID
        {
            get { return 328; }
        }

        protected override void WriteFields(System.IO.Stream stream)
        {
            Tools.StreamUtils.Write(stream, id);
        }

        /// <summary>
        /// ps[0] must be a boxed int, or the unboxing cast throws.
        /// </summary>
        protected override void Builder(params object[] ps)
        {
            id = (int)ps[0];
        }
    }

    class S2C_UpdateSkillList : IS2C_Msg
    {
        public S2C_UpdateSkillList() { }

        public override int MessageID
        {
            get { return 900; }
        }

        /// <summary>
        /// The skill list is read into the SharedPlayerSkillList singleton before the empty message
        /// is created, so the stream is consumed here.
        /// </summary>
        public static IS2C_Msg Builder(System.IO.Stream buffer)
        {
            Tools.AutoSingleT<Shared.SharedPlayerSkillList>.Inst.ReadSkillList(buffer);
            return new S2C_UpdateSkillList();
        }
    }

    class S2C_GottaATempSkill : IS2C_Msg
    {
        public S2C_GottaATempSkill() { }

        public override int MessageID
        {
            get { return 901; }
        }

        Shared.TempSkillInfo info;
        public Shared.TempSkillInfo Info
        {
            get { return info; }
        }

        /// <summary>
        /// TempSkillInfo's constructor reads its own fields from the stream.
        /// </summary>
        public static IS2C_Msg Builder(System.IO.Stream buffer)
        {
            var ret = new S2C_GottaATempSkill();
            ret.info = new Shared.TempSkillInfo(buffer);
            return ret;
        }
    }

    class C2S_SkillIntensify : C2S_Msg_NoLock<C2S_SkillIntensify>
    {
        int mode;
        int skillId;
        public C2S_SkillIntensify() { }

        public override int MessageID
        {
            get { return 902; }
        }

        protected override void WriteFields(System.IO.Stream stream)
        {
            Tools.StreamUtils.Write(stream, mode);
            Tools.StreamUtils.Write(stream, skillId);
        }

        /// <summary>
        /// ps[0] is the mode and ps[1] the skill ID, each a boxed int. WriteFields sends them in
        /// that same order.
        /// </summary>
        protected override void Builder(params object[] ps)
        {
            mode = (int)ps[0];
            skillId = (int)ps[1];
        }
    }

    /// <summary>
    /// Declares no fields to write and overrides no Builder.
    /// </summary>
    class C2S_ClearWeakBuffer : C2S_Msg_NoLock<C2S_ClearWeakBuffer>
    {
        public C2S_ClearWeakBuffer() { }

        public override int MessageID
        {
            get { return 903; }
        }
    }
}
