/*
 * Interchange messages: the client sends a target ID under 1406, receives a 1406 message holding
 * sender, job, lv and fv, and answers with 1407 carrying accepted or rejected. None of these use
 * the screen-locking base.
 */
using System.IO;
using Assets.Script.Shared;
using Assets.Script.Tools;

namespace Assets.Script.Network.Messages
{
    class C2S_Interchange : C2S_Msg_NoLock<C2S_Interchange>
    {
        string id;
        public override int MessageID
        {
            get { return 1406; }
        }
        protected override void WriteFields(Stream stream)
        {
            StreamUtils.Write(stream, id);
        }
        protected override void Builder(params object[] ps)
        {
            id = ps[0] as string;
        }
    }

    class S2C_Interchange : IS2C_Msg
    {
        public string sender;
        public byte job;
        public int lv;
        public int fv;
        public override int MessageID
        {
            get { return 1406; }
        }

        /// <summary>
        /// Wire order is the sender string, one job byte, then the lv and fv ints; reading them in
        /// another order shifts every later field.
        /// </summary>
        public static IS2C_Msg Builder(Stream buffer)
        {
            S2C_Interchange msg = new S2C_Interchange();
            StreamUtils.Read(buffer, out msg.sender);
            StreamUtils.Read(buffer, out msg.job);
            StreamUtils.Read(buffer, out msg.lv);
            StreamUtils.Read(buffer, out msg.fv);
            return msg;
        }
    }

    class C2S_InterchangeResult : C2S_Msg_NoLock<C2S_InterchangeResult>
    {
        int mode;
        public override int MessageID
        {
            get { return 1407; }
        }
        protected override void WriteFields(Stream stream)
        {
            StreamUtils.Write<int>(stream, mode);
        }
        /// <summary>
        /// ps[0] must be a boxed bool; true sends InterchangeMode.Accepted and false Rejected.
        /// </summary>
        protected override void Builder(params object[] ps)
        {
            bool agree = (bool)(ps[0]);
            mode = agree ? (int)InterchangeMode.Accepted : (int)InterchangeMode.Rejected;
        }
    }
}
