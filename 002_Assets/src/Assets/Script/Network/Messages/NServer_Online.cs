/*
 * Defines the online-gift and activity messages and pairs client requests with server replies by
 * message ID. Server-side Builders read fields from the stream in wire order. The activity replies
 * hand the stream to the shared SharedActivityInfo instance, which parses and keeps the data, so
 * the returned message objects carry little or none of it. Activity requests declare an UnLockedID
 * equal to their reply's ID.
 */
using Assets.Script.Shared;
using Assets.Script.Tools;
using System.IO;

namespace Assets.Script.Network.Messages
{
    /// <summary>
    /// 在线奖励-更新
    /// </summary>
    class S2C_UpdateOnlineGift : IS2C_Msg
    {
        public int giftID;  //id
        private int delay;      //间隔

        /// <summary>
        /// The wire value is multiplied by 0.001, so 1500 gives 1.5.
        /// </summary>
        public float Delay { get { return delay * 0.001f; } }

        public override int MessageID { get { return 2400; } }

        public static IS2C_Msg Builder(Stream buffer)
        {
            var msg = new S2C_UpdateOnlineGift();
            // giftID is read before delay; this order must match the layout the server sends.
            StreamUtils.Read(buffer, out msg.giftID);
            StreamUtils.Read(buffer, out msg.delay);
            return msg;
        }
    }

    /// <summary>
    /// 在线奖励-领取
    /// </summary>
    class C2S_GetOnlineGift : C2S_Msg_NoLock<C2S_GetOnlineGift>
    {
        /// <summary>
        /// Carries no fields, only the message ID.
        /// </summary>
        public override int MessageID { get { return 2401; } }
    }

    /// <summary>
    /// 活动列表
    /// </summary>
    class C2S_GetActivityList : C2S_Msg_LockScreen<C2S_GetActivityList>
    {
        public override int MessageID { get { return 3600; } }

        public override int UnLockedID { get { return 3600; } }
    }

    /// <summary>
    /// 接收活动列表
    /// </summary>
    class S2C_ActivityList : IS2C_Msg
    {
        public override int MessageID { get { return 3600; } }

        public static IS2C_Msg Builder(Stream buffer)
        {
            var msg = new S2C_ActivityList();
            // Parsing fills the shared activity data; the returned message itself is empty.
            AutoSingleT<SharedActivityInfo>.Inst.ReadActivityList(buffer);
            return msg;
        }
    }

    /// <summary>
    /// 活动内容
    /// </summary>
    class C2S_GetActivityInfo : C2S_Msg_LockScreen<C2S_GetActivityInfo>
    {
        private int actId;

        public override int MessageID { get { return 3601; } }

        public override int UnLockedID { get { return 3601; } }

        protected override void WriteFields(Stream stream)
        {
            StreamUtils.Write(stream, actId);
        }

        protected override void Builder(params object[] ps)
        {
            // ps[0] must be a boxed int; any other boxed type throws InvalidCastException on
            // unboxing.
            actId = (int)ps[0];
        }
    }

    /// <summary>
    /// 接收活动内容
    /// </summary>
    class S2C_ActivityInfo : IS2C_Msg
    {
        public int id = -1;

        public override int MessageID { get { return 3601; } }

        public static IS2C_Msg Builder(Stream buffer)
        {
            // id is whatever ReadActivityInfo returns, which replaces the default -1.
            return new S2C_ActivityInfo()
            {
                id = AutoSingleT<SharedActivityInfo>.Inst.ReadActivityInfo(buffer),
            };
        }
    }

    /// <summary>
    /// 发送链接
    /// </summary>
    class C2S_SendLinkCommand : C2S_Msg_NoLock<C2S_SendLinkCommand>
    {
        private int id;
        private int idx;

        public override int MessageID { get { return 3602; } }

        protected override void WriteFields(Stream stream)
        {
            // id is written before idx, the same order in which Builder takes them from its
            // arguments.
            StreamUtils.Write(stream, id);
            StreamUtils.Write(stream, idx);
        }

        protected override void Builder(params object[] ps)
        {
            id = (int)ps[0];
            idx = (int)ps[1];
        }
    }
}
