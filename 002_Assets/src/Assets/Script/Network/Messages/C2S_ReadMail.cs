/*
 * Encodes a mail read request as an int mail id followed by an int mode.
 */
using System.IO;
using Assets.Script.Shared;
using Assets.Script.Tools;


namespace Assets.Script.Network.Messages
{
    /// <summary>
    /// C->S 阅读邮件
    /// </summary>
    internal class C2S_ReadMail : C2S_Msg_NoLock<C2S_ReadMail>
    {
        public override int MessageID { get { return 2201; } }

        private int mailId;

        private int mode;

        protected override void WriteFields(Stream stream)
        {
            stream.Write(mailId);
            stream.Write(mode);
        }

        protected override void Builder(params object[] ps)
        {
            // Both arguments must be boxed ints. A boxed long or short throws InvalidCastException
            // when unboxed.
            mailId = (int)ps[0];
            mode = (int)ps[1];
        }
    }
}
