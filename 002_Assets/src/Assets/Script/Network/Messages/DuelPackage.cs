/*
 * Ring requests and their confirmations: the client starts a ring with gold, money and a tip text,
 * cancels it, or sends an actor ID for fighting, and the server confirms start and cancel with
 * replies whose IDs 2700 and 2701 equal the requests' UnLockedID values.
 */
using System.IO;
using Assets.Script.Shared;
using Assets.Script.Tools;

namespace Assets.Script.Network.Messages
{
    class C2S_RingStarted : C2S_Msg_LockScreen<C2S_RingStarted>
    {
        int gold;
        int money;
        string tips;
        public override int MessageID
        {
            get { return 2700; }
        }
        public override int UnLockedID
        {
            get { return 2700; }
        }
        /// <summary>
        /// Wire order is gold, money, then tips; Builder fills them from ps in the same positions.
        /// </summary>
        protected override void WriteFields(Stream stream)
        {
            StreamUtils.Write<int>(stream, gold);
            StreamUtils.Write<int>(stream, money);
            StreamUtils.Write(stream, tips);
        }
        /// <summary>
        /// ps[0] and ps[1] must be boxed ints or the unbox throws; ps[2] becomes null when it is
        /// not a string.
        /// </summary>
        protected override void Builder(params object[] ps)
        {
            gold = (int)ps[0];
            money = (int)ps[1];
            tips = ps[2] as string;
        }
    }
    class C2S_RingCanceled : C2S_Msg_LockScreen<C2S_RingCanceled>
    {
        public override int MessageID
        {
            get { return 2701; }
        }
        public override int UnLockedID
        {
            get { return 2701; }
        }
    }
    /// <summary>
    /// Uses the no-lock base and has no UnLockedID; its only field is the actor ID, null when ps[0]
    /// is not a string.
    /// </summary>
    class C2S_RingFighting : C2S_Msg_NoLock<C2S_RingFighting>
    {
        string actorID;
        public override int MessageID
        {
            get { return 2702; }
        }
        protected override void WriteFields(Stream stream)
        {
            StreamUtils.Write(stream, actorID);
        }
        protected override void Builder(params object[] ps)
        {
            actorID = ps[0] as string;
        }
    }
    class S2C_LocalPlayerRingStartOK : IS2C_Msg
    {
        public override int MessageID
        {
            get { return 2700; }
        }

        /// <summary>
        /// Reads nothing from the buffer; the message ID alone carries the confirmation.
        /// </summary>
        public static IS2C_Msg Builder(Stream buffer)
        {
            S2C_LocalPlayerRingStartOK msg = new S2C_LocalPlayerRingStartOK();
            return msg;
        }
    }
    class S2C_LocalPlayerRingCancelOK : IS2C_Msg
    {
        public override int MessageID
        {
            get { return 2701; }
        }

        public static IS2C_Msg Builder(Stream buffer)
        {
            S2C_LocalPlayerRingCancelOK msg = new S2C_LocalPlayerRingCancelOK();
            return msg;
        }
    }
}
