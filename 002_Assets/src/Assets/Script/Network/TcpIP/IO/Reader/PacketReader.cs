/*
 * Splits the bytes that arrive on the socket into packets: each starts with Packet.HeaderSize
 * bytes giving the length of the rest; the rest (compression flag, message ID, fields) is handed on.
 */
using System.Collections.Generic;
using Assets.Script.Network.Messages;

namespace Assets.Script.Network.TcpIP.IO.Reader
{
    public class PacketReader
    {
        readonly PacketBuffer mBuffer = new PacketBuffer();

        /// <summary>
        /// 收到数据，返回其中完整的包体
        /// </summary>
        public List<byte[]> Feed(byte[] data)
        {
            List<byte[]> packets = new List<byte[]>();
            mBuffer.Append(data);
            while (mBuffer.Length >= Packet.HeaderSize)
            {
                int len = mBuffer.PeekInt32(0);
                if (mBuffer.Length < Packet.HeaderSize + len)
                    break;
                packets.Add(mBuffer.Take(Packet.HeaderSize, len));
            }
            return packets;
        }

        public void Clear()
        {
            mBuffer.Clear();
        }
    }
}
