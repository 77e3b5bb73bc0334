/*
 * Movement, jump, attack and hosting sync for the local player and other characters. Outgoing
 * requests convert Unity positions to server pixels with SharedGlobalParams.U3DUnit2Pixel after
 * flipping y, and broadcasts convert back with PixelUnit2U3D, flip y again and place the result at
 * z = -1. Requests and broadcasts share IDs 303, 304, 305 and 316, except the attack confirmation,
 * which arrives as 323. Only hosting goes through the screen-locking base.
 */
using System.IO;
using Assets.Script.Shared;
using Assets.Script.Tools;
using UnityEngine;

namespace Assets.Script.Network.Messages
{
    //客户端同步位移数据
    class C2S_LocalPlayerMove : C2S_Msg_NoLock<C2S_LocalPlayerMove>
    {
        int dir;
        float x, y;
        double speed;
        public override int MessageID
        {
            get { return 303; }
        }
        /// <summary>
        /// Wire layout is int dir, float x, float y, double speed, in that order.
        /// </summary>
        protected override void WriteFields(Stream stream)
        {
            StreamUtils.Write(stream, dir);
            StreamUtils.Write(stream, x);
            StreamUtils.Write(stream, y);
            StreamUtils.Write(stream, speed);
        }
        /// <summary>
        /// ps must hold a boxed int direction, a boxed Vector3 and a boxed float speed; any other
        /// boxed type throws on unbox.
        /// </summary>
        protected override void Builder(params object[] ps)
        {
            dir = (int)ps[0];

            Vector3 pos = (Vector3)ps[1];
            x = SharedGlobalParams.U3DUnit2Pixel(pos.x);
            // y is negated before conversion, so Unity's y and the server's y run in opposite
            // directions; the broadcast side negates it back.
            y = SharedGlobalParams.U3DUnit2Pixel(-pos.y);

            // The speed is negated and divided by 1000 with no pixel conversion, so 2500 is sent
            // as -2.5.
            speed = -((float)ps[2]) * 1e-3;
        }
    }

    //服务器广播其他客户端的位移结果
    class S2C_CharacterMove : IS2C_Msg
    {
        string actorId;
        int dir;
        /// <summary>
        /// Received as doubles, unlike the floats the local player sends.
        /// </summary>
        double x, y, speed;

        #region IS2C_Msg

        public override int MessageID
        {
            get { return 303; }
        }
        #endregion

        public string ActorID
        {
            get { return actorId; }
        }
        public ActorMoveDir MoveDir
        {
            // Casts the wire int directly, so values outside the enum come through as unnamed
            // ActorMoveDir values.
            get { return (ActorMoveDir)dir; }
        }
        public Vector3 Position
        {
            get 
            {
                // Both axes go through PixelUnit2U3D, y is negated back, and z is fixed at -1 for
                // every moved character.
                return new Vector3(
                    (float)SharedGlobalParams.PixelUnit2U3D(x),
                    (float)SharedGlobalParams.PixelUnit2U3D(-y),
                    -1f
                    ); 
            }
        }
        public double VerticalSpeed
        {
            // Reverses the request's scaling: a wire speed of -2.5 becomes 2500 before the
            // pixel-to-Unity conversion.
            get { return SharedGlobalParams.PixelUnit2U3D(-speed * 1e3); }
        }

        /// <summary>
        /// Read order must match the broadcast layout: actor ID, dir, x, y, speed.
        /// </summary>
        public static IS2C_Msg Builder(Stream buffer)
        {
            S2C_CharacterMove msg = new S2C_CharacterMove();
            StreamUtils.Read(buffer, out msg.actorId);
            StreamUtils.Read(buffer, out msg.dir);
            StreamUtils.Read(buffer, out msg.x);
            StreamUtils.Read(buffer, out msg.y);
            StreamUtils.Read(buffer, out msg.speed);
            return msg;
        }
    }

    //客户端发送跳跃请求
    class C2S_LocalPlayerJump : C2S_Msg_NoLock<C2S_LocalPlayerJump>
    {
        float x, y;
        int step;
        public override int MessageID
        {
            get { return 304; }
        }
        protected override void WriteFields(Stream stream)
        {
            StreamUtils.Write(stream, x);
            StreamUtils.Write(stream, y);
            StreamUtils.Write(stream, step);
        }
        /// <summary>
        /// ps[0] is the Vector3 position and ps[1] the boxed int step, which is sent unchanged.
        /// </summary>
        protected override void Builder(params object[] ps)
        {
            Vector3 pos = (Vector3)ps[0];
            x = SharedGlobalParams.U3DUnit2Pixel(pos.x);
            y = SharedGlobalParams.U3DUnit2Pixel(-pos.y);

            step = (int)ps[1];
        }
    }

    //服务器处理并广播客户端发送的跳跃结果
    class S2C_CharacterJump : IS2C_Msg
    {
        string actorId;
        double x, y;
        int step;
        public override int MessageID
        {
            get { return 304; }
        }

        public string ActorID
        {
            get { return actorId; }
        }
        public Vector3 Position
        {
            get
            {
                return new Vector3(
                    (float)SharedGlobalParams.PixelUnit2U3D(x),
                    (float)SharedGlobalParams.PixelUnit2U3D(-y),
                    -1f
                    );
            }
        }
        /// <summary>
        /// Only a step of exactly 2 counts as the second jump.
        /// </summary>
        public bool SecondJump { get { return step == 2; } }

        public static IS2C_Msg Builder(Stream buffer)
        {
            S2C_CharacterJump msg = new S2C_CharacterJump();
            StreamUtils.Read(buffer, out msg.actorId);
            StreamUtils.Read(buffer, out msg.x);
            StreamUtils.Read(buffer, out msg.y);
            StreamUtils.Read(buffer, out msg.step);
            return msg;
        }
    }

    //客户端发送攻击请求
    class C2S_LocalPlayerAttack : C2S_Msg_NoLock<C2S_LocalPlayerAttack>
    {
        int face;
        int id, code;
        public override int MessageID
        {
            get { return 305; }
        }
        /// <summary>
        /// Wire layout is face, id and code, all ints, taken from ps positions 0 to 2.
        /// </summary>
        protected override void WriteFields(Stream stream)
        {
            StreamUtils.Write<int>(stream, face);
            StreamUtils.Write<int>(stream, id);
            StreamUtils.Write<int>(stream, code);
        }
        protected override void Builder(params object[] ps)
        {
            face = (int)ps[0];
            id = (int)ps[1];
            code = (int)ps[2];
        }
    }

    //LocalPlayer尝试攻击的服务器确认结果
    class S2C_LocalPlayerAttackResult : IS2C_Msg
    {
        int code;
        byte ret;//try succeed
        #region IS2C_Msg

        /// <summary>
        /// The confirmation uses 323, not the request's 305, so it is told apart from the
        /// S2C_CharacterAttack broadcast.
        /// </summary>
        public override int MessageID
        {
            get { return 323; }
        }

        #endregion

        public int Code
        {
            get { return code;}
        }
        public bool Successed
        {
            // Only a byte of 1 counts as success; 0 or any other value reads as failure.
            get { return ret == 1;}
        }
        public static IS2C_Msg Builder(Stream buffer)
        {
            S2C_LocalPlayerAttackResult msg = new S2C_LocalPlayerAttackResult();
            StreamUtils.Read<int>(buffer, out msg.code);
            StreamUtils.Read<byte>(buffer, out msg.ret);
            return msg;
        }
    }

    //服务器通知其他角色的攻击结果
    class S2C_CharacterAttack : IS2C_Msg
    {
        /// <summary>
        /// Builder assigns every field through out parameters, so these defaults (empty ID, facing
        /// right, id -1) apply only to instances not built from a stream.
        /// </summary>
        string actorId = string.Empty;
        int face = (int)ActorFaceRight.Right, id = -1;
        int lv;
        #region IS2C_Msg

        public override int MessageID
        {
            get { return 305; }
        }

        #endregion
      
        public string ActorID { get { return actorId; } }
        /// <summary>
        /// An id of 0 is a normal attack; any other value is reported as a skill ID together with
        /// lv.
        /// </summary>
        public bool IsNormalAttack { get { return id == 0; } }
        public int SkillID { get { return id; } }
        public int SkillLv { get { return lv; } }
        public bool IsFaceRight { get { return face == (int)ActorFaceRight.Right; } }
        public static IS2C_Msg Builder(Stream buffer)
        {
            S2C_CharacterAttack msg = new S2C_CharacterAttack();
            StreamUtils.Read(buffer, out msg.actorId);
            StreamUtils.Read<int>(buffer, out msg.face);
            StreamUtils.Read<int>(buffer, out msg.id);
            StreamUtils.Read<int>(buffer, out msg.lv);
            return msg;
        }
    }

    //客户端请求启动/停止野外挂机
    class C2S_LocalPlayerHosting : C2S_Msg_LockScreen<C2S_LocalPlayerHosting>
    {
        int mode;
        public override int MessageID
        {
            get { return 316; }
        }
        public override int UnLockedID
        {
            get { return 316; }
        }
        protected override void WriteFields(Stream stream)
        {
            StreamUtils.Write<int>(stream, mode);
        }
        /// <summary>
        /// ps[0] must be a boxed bool; true requests HostingMode.Start and false Stop, and the lock
        /// is released by 316, the ID of S2C_LocalPlayerHosting.
        /// </summary>
        protected override void Builder(params object[] ps)
        {
            bool enable = (bool)(ps[0]);
            mode = enable ? (int)HostingMode.Start : (int)HostingMode.Stop;
        }
    }

    //服务器处理挂机客户端的状态改变
    class S2C_LocalPlayerHosting : IS2C_Msg
    {
        string actorId;
        int mode;
        public override int MessageID
        {
            get { return 316; }
        }
        public string ActorID { get { return actorId; } }
        public bool IsStart { get { return mode == (int)HostingMode.Start; } }
        public static IS2C_Msg Builder(Stream buffer)
        {
            S2C_LocalPlayerHosting msg = new S2C_LocalPlayerHosting();
            StreamUtils.Read(buffer, out msg.actorId);
            StreamUtils.Read(buffer, out msg.mode);
            return msg;
        }
    }   
}
