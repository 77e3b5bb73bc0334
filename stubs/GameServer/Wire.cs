// Stands in for the game's server: the packet format (frames, little-endian values, uint16-counted UTF-8 strings).
using System;
using System.IO;
using System.Text;
using Assets.Script.Network.Messages;

namespace GameServer
{
    /// <summary>
    /// 封包：int32长度(不含自身) + [压缩标志 byte，仅S2C] + int32消息ID + 字段
    /// </summary>
    public class PacketWriter
    {
        readonly MemoryStream mBody = new MemoryStream();
        readonly BinaryWriter w;

        /// <summary>服务器发给客户端的包</summary>
        public PacketWriter(接收消息类型 id) : this((int)id, true) { }

        public PacketWriter(int id, bool s2c)
        {
            w = new BinaryWriter(mBody);
            if (s2c)
                w.Write((byte)0);   // 不压缩
            w.Write(id);
        }

        public PacketWriter Byte(byte v) { w.Write(v); return this; }
        public PacketWriter Short(short v) { w.Write(v); return this; }
        public PacketWriter Int(int v) { w.Write(v); return this; }
        public PacketWriter Long(long v) { w.Write(v); return this; }
        public PacketWriter Double(double v) { w.Write(v); return this; }

        public PacketWriter Str(string v)
        {
            byte[] bs = Encoding.UTF8.GetBytes(v ?? string.Empty);
            w.Write((ushort)bs.Length);
            w.Write(bs);
            return this;
        }

        public byte[] ToFrame()
        {
            w.Flush();
            byte[] body = mBody.ToArray();
            byte[] frame = new byte[4 + body.Length];
            BitConverter.GetBytes(body.Length).CopyTo(frame, 0);
            body.CopyTo(frame, 4);
            return frame;
        }
    }

    /// <summary>
    /// 解包：按字段顺序读出
    /// </summary>
    public class PacketReader
    {
        readonly BinaryReader r;
        public readonly int MessageID;

        /// <param name="skip">包体前跳过的字节数（S2C包的压缩标志为1）</param>
        public PacketReader(byte[] body, int skip = 0)
        {
            r = new BinaryReader(new MemoryStream(body, skip, body.Length - skip));
            MessageID = r.ReadInt32();
        }

        public byte Byte() { return r.ReadByte(); }
        public short Short() { return r.ReadInt16(); }
        public int Int() { return r.ReadInt32(); }
        public long Long() { return r.ReadInt64(); }
        public double Double() { return r.ReadDouble(); }
        public string Str() { return Encoding.UTF8.GetString(r.ReadBytes(r.ReadUInt16())); }

        /// <summary>
        /// 从流中读一个完整包的包体，连接关闭时返回null
        /// </summary>
        public static byte[] ReadFrame(Stream s)
        {
            byte[] head = ReadFull(s, 4);
            return null == head ? null : ReadFull(s, BitConverter.ToInt32(head, 0));
        }

        static byte[] ReadFull(Stream s, int len)
        {
            byte[] buff = new byte[len];
            for (int got = 0; got < len; )
            {
                int n = s.Read(buff, got, len - got);
                if (n <= 0)
                    return null;
                got += n;
            }
            return buff;
        }
    }
}
