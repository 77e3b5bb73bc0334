/*
 * Frames a request: Packet.HeaderSize bytes giving the length of the rest, the message ID
 * (Packet.MsgIDSize bytes), then the request's fields.
 */
using System.IO;
using Assets.Script.Network.Messages;
using Assets.Script.Tools;

namespace Assets.Script.Network.TcpIP.IO.Writer
{
    public static class PacketWriter
    {
        public static byte[] Write(C2S_Msg msg)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(0);
                ms.Write(msg.MessageID);
                msg.Write(ms);
                ms.Seek(0, SeekOrigin.Begin);
                ms.Write((int)ms.Length - Packet.HeaderSize);
                return ms.ToArray();
            }
        }
    }
}
