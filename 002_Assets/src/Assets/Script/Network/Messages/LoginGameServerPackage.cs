/*
 * Game-server login flow: the client requests its character list with credentials from a
 * CharaLoginInfo, can create a character, enters the game with an actor ID, sends a field-less
 * heartbeat and asks for a pay order number. The list request and character creation both unlock
 * on 200, the ID S2C_CharacterList is parsed under, while entering the game unlocks on 300. Each
 * credential-carrying request dereferences its CharaLoginInfo while writing, so a missing or
 * wrongly typed info object fails at write time rather than in Builder.
 */
using System.IO;
using Assets.Script.Shared;
using Assets.Script.Tools;
using System;

namespace Assets.Script.Network.Messages
{
    //客户端请求获取该角色的角色信息
    class C2S_GetCharaList : C2S_Msg_LockScreen<C2S_GetCharaList>
    {
        /// <summary>
        /// The initializer 1 is replaced by ps[0] in Builder, so it lasts only if Builder is never
        /// called.
        /// </summary>
        private int version = 1;
        CharaLoginInfo info;
        int sdkType;
        public override int MessageID
        {
            get { return 200; }
        }
        public override int UnLockedID
        {
            get{ return 200; }
        }
        /// <summary>
        /// Layout: version, userID, sysID, time, sign, serverID as int, sdkType; info must be
        /// non-null here or the first info access throws NullReferenceException.
        /// </summary>
        protected override void WriteFields(Stream stream)
        {
            StreamUtils.Write(stream, version);
            StreamUtils.Write(stream, info.userID);
            StreamUtils.Write(stream, info.sysID);
            StreamUtils.Write(stream, info.time);
            StreamUtils.Write(stream, info.sign);
            StreamUtils.Write<int>(stream, info.serverID);
            StreamUtils.Write(stream, sdkType);
        }
        /// <summary>
        /// ps is version (boxed int), a CharaLoginInfo, then sdkType (boxed int); a second item of
        /// any other type leaves info null.
        /// </summary>
        protected override void Builder(params object[] ps)
        {
            this.version = (int)(ps[0]);
            this.info = ps[1] as CharaLoginInfo;
            this.sdkType = (int)ps[2];
        }
    }

    //角色列表下面的创建角色按钮的点击事件
    class C2S_CreateChara : C2S_Msg_LockScreen<C2S_CreateChara>
    {
        CharaLoginInfo info;
        string name;
        int job;
        int sdkType;
        public override int MessageID
        {
            get { return 201; }
        }
        public override int UnLockedID
        {
            get{ return 200; }
        }
        /// <summary>
        /// Same credential fields as the list request but without a version, with name and job
        /// inserted between sign and serverID.
        /// </summary>
        protected override void WriteFields(Stream stream)
        {
            StreamUtils.Write(stream, info.userID);
            StreamUtils.Write(stream, info.sysID);
            StreamUtils.Write(stream, info.time);
            StreamUtils.Write(stream, info.sign);
            StreamUtils.Write(stream, name);
            StreamUtils.Write(stream, job);
            StreamUtils.Write<int>(stream, info.serverID);
            StreamUtils.Write(stream, sdkType);
        }
        /// <summary>
        /// Argument order differs from wire order: name, job, info, sdkType.
        /// </summary>
        protected override void Builder(params object[] ps)
        {
            name = ps[0] as string;
            job = (int)ps[1];
            info = ps[2] as CharaLoginInfo;
            sdkType = (int)ps[3];
        }
    }

    //客户端获取到了指定角色的角色信息
    class S2C_CharacterList : IS2C_Msg
    {
        CharaInfoBase[] charaList;

        #region IS2C_Msg

        public override int MessageID
        {
            get { return 200; }
        }

        #endregion

        public CharaInfoBase[] CharaList
        {
            get { return charaList; }
        }

        /// <summary>
        /// Reads the first entry, so it needs at least one character; with a non-positive count
        /// charaList stays null and this throws.
        /// </summary>
        public string ActorID
        {
            get
            {
                return charaList[0].actorID;
            }
        }

        public static IS2C_Msg Builder(Stream buffer)
        {
            S2C_CharacterList msg = new S2C_CharacterList();
            int length;
            length = StreamUtils.Read(buffer, out length);
            // A count of zero or less skips allocation, leaving CharaList null rather than an
            // empty array.
            if (length > 0)
            {
                msg.charaList = new CharaInfoBase[length];
                for (int i = 0; i < length; i++)
                {
                    // Each entry is read as actorID, job, name, lv, avatarID; this order must
                    // match the server's layout exactly.
                    CharaInfoBase pior = new CharaInfoBase();
                    StreamUtils.Read(buffer, out pior.actorID);
                    StreamUtils.Read(buffer, out pior.job);
                    StreamUtils.Read(buffer, out pior.name);
                    StreamUtils.Read(buffer, out pior.lv);
                    StreamUtils.Read(buffer, out pior.avatarID);
                    msg.charaList[i] = pior;
                }
            }
            return msg;
        }
    }

    //客户端请求投入游戏
    class C2S_EnterGame : C2S_Msg_LockScreen<C2S_EnterGame>
    {
        string actorId;
        CharaLoginInfo info;
        int isAdult;
        int sdkType;
        string devInfo;
        public override int MessageID
        {
            get { return 202; }
        }
        public override int UnLockedID
        {
            get { return 300; }
        }
        /// <summary>
        /// actorId comes first, then the credentials, serverID, isAdult, sdkType and the devInfo
        /// string.
        /// </summary>
        protected override void WriteFields(Stream stream)
        {
            StreamUtils.Write<string>(stream, actorId);
            StreamUtils.Write<string>(stream, info.userID);
            StreamUtils.Write<string>(stream, info.sysID);
            StreamUtils.Write<long>(stream, info.time);
            StreamUtils.Write<string>(stream, info.sign);
            StreamUtils.Write<int>(stream, info.serverID);
            StreamUtils.Write(stream, isAdult);
            StreamUtils.Write(stream, sdkType);
            StreamUtils.Write(stream, devInfo);
        }
        /// <summary>
        /// ps order is actorId, isAdult, info, sdkType, devInfo; the two strings become null when
        /// given non-strings.
        /// </summary>
        protected override void Builder(params object[] ps)
        {
            actorId = ps[0] as string;
            isAdult = (int)ps[1];
            info = ps[2] as CharaLoginInfo;
            sdkType = (int)ps[3];
            devInfo = ps[4] as String;
        }
    }

    //客户端连接服务器，定时发包，维系连接可用
    class C2S_HeartTicker : C2S_Msg_NoLock<C2S_HeartTicker>
    {
        /// <summary>
        /// Adds no fields and has no UnLockedID; the message ID alone makes up the request.
        /// </summary>
        public override int MessageID
        {
            get { return 203; }
        }
    }

    //get pay order number, once request for pay
    class C2S_GetPayOrderNumber : C2S_Msg_LockScreen<C2S_GetPayOrderNumber>
    {
        public override int MessageID
        {
            get { return 204; }
        }
        /// <summary>
        /// Unlocked by 204, the same ID under which S2C_GetPayOrderNumber reads the returned sid.
        /// </summary>
        public override int UnLockedID
        {
            get { return 204; }
        }
    }

    //pay order number
    class S2C_GetPayOrderNumber : IS2C_Msg
    {
        public string sid;

        public override int MessageID
        {
            get { return 204; }
        }

        /// <summary>
        /// The reply body is a single string, kept in the public sid field.
        /// </summary>
        public static IS2C_Msg Builder(Stream buffer)
        {
            S2C_GetPayOrderNumber msg = new S2C_GetPayOrderNumber();
            StreamUtils.Read(buffer, out msg.sid);
            return msg;
        }
    }
}
