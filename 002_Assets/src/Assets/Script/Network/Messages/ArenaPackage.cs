/*
 * Arena messages: server pushes for the open state, honour and records are parsed straight into
 * the shared SharedArenaInfo.Inst singleton and returned as empty markers, while the signup reply
 * and the timer keep their own fields. Client requests use the screen-locking base, whose
 * UnLockedID equals the ID of a reply message. Signup and CD clearing both unlock on 1401, so
 * S2C_ArenaSignup answers either request.
 */
using System.IO;
using Assets.Script.Shared;
using Assets.Script.Tools;

namespace Assets.Script.Network.Messages
{
    //同步竞技开放信息
    class S2C_UpdateArenaOpened : IS2C_Msg
    {
        public override int MessageID
        {
            get { return 1400; }
        }

        public static IS2C_Msg Builder(Stream buffer)
        {
            // The singleton consumes the whole payload, so the returned message has no fields and
            // handlers must read arena state from SharedArenaInfo.Inst.
            SharedArenaInfo.Inst.ReadArenaOpened(buffer);
            return new S2C_UpdateArenaOpened();
        }
    }
    class C2S_ArenaSignup : C2S_Msg_LockScreen<C2S_ArenaSignup>
    {
        int mode;
        public override int MessageID
        {
            get { return 1401; }
        }
        public override int UnLockedID
        {
            get { return 1401; }
        }
        protected override void WriteFields(Stream stream)
        {
            StreamUtils.Write<int>(stream, mode);
        }
        /// <summary>
        /// ps[0] must be a boxed bool or the unbox throws; true maps to ArenaSignup.Start and false
        /// to Stop.
        /// </summary>
        protected override void Builder(params object[] ps)
        {
            bool enable = (bool)(ps[0]);
            mode = enable ? (int)ArenaSignup.Start : (int)ArenaSignup.Stop;
        }
    }

    class S2C_ArenaSignup : IS2C_Msg
    {
        int mode;
        int cd;
        public override int MessageID
        {
            get { return 1401; }
        }
        public bool InQueue { get { return mode == (int)ArenaSignup.Start; } }
        /// <summary>
        /// Scales the wire integer by one thousandth, so 4500 gives 4.5.
        /// </summary>
        public float CD { get { return cd * 1e-3f; } }
        public static IS2C_Msg Builder(Stream buffer)
        {
            S2C_ArenaSignup msg = new S2C_ArenaSignup();
            StreamUtils.Read(buffer, out msg.mode);
            StreamUtils.Read(buffer, out msg.cd);
            // The trailing int after mode and cd is written to SharedArenaInfo.Inst.ClearCDTimes
            // as a side effect of parsing rather than kept on the message.
            int cdTimes = 0;
            StreamUtils.Read(buffer, out cdTimes);
            SharedArenaInfo.Inst.ClearCDTimes = cdTimes;
            return msg;
        }
    }

    class S2C_ArenaHonourInfo : IS2C_Msg
    {
        public override int MessageID
        {
            get { return 1402; }
        }

        public static IS2C_Msg Builder(Stream buffer)
        {
            var ret = new S2C_ArenaHonourInfo();
            SharedArenaInfo.Inst.ReadHonourInfo(buffer);
            return ret;
        }
    }

    class S2C_ArenaTimer : IS2C_Msg
    {
        int time;
        int readyDelay;
        public override int MessageID
        {
            get { return 1403; }
        }
        /// <summary>
        /// Unlike CD, these return the wire ints unscaled, only widened to float.
        /// </summary>
        public float StayTime { get { return time; } }
        public float ReadyDelay { get { return readyDelay; } }

        public static IS2C_Msg Builder(Stream buffer)
        {
            S2C_ArenaTimer msg = new S2C_ArenaTimer();
            StreamUtils.Read<int>(buffer, out msg.time);
            StreamUtils.Read<int>(buffer, out msg.readyDelay);
            return msg;
        }
    }

    class S2C_ArenaRecordInfo : IS2C_Msg
    {
        public override int MessageID
        {
            get { return 1404; }
        }
        public static IS2C_Msg Builder(Stream buffer)
        {
            SharedArenaInfo.Inst.ReadRecordInfo(buffer);
            return new S2C_ArenaRecordInfo();
        }
    }

    class C2S_ClearArenaCD : C2S_Msg_LockScreen<C2S_ClearArenaCD>
    {
        public override int MessageID
        {
            get { return 1405; }
        }
        public override int UnLockedID
        {
            // Overrides neither WriteFields nor Builder, so the request adds no fields of its own;
            // its lock ends on the signup reply ID rather than its own 1405.
            get { return 1401; }
        }
    }
}
