/*
 * A growing byte buffer for the socket's stream: data is appended at the end and whole packets
 * are taken from the front.
 */
using System;

namespace Assets.Script.Network.TcpIP.IO
{
    public class PacketBuffer
    {
        byte[] mBuff = new byte[4096];
        int mLength;

        public int Length
        {
            get { return mLength; }
        }

        public void Append(byte[] data)
        {
            if (mLength + data.Length > mBuff.Length)
                Array.Resize(ref mBuff, Math.Max(mBuff.Length * 2, mLength + data.Length));
            Buffer.BlockCopy(data, 0, mBuff, mLength, data.Length);
            mLength += data.Length;
        }

        public int PeekInt32(int offset)
        {
            return BitConverter.ToInt32(mBuff, offset);
        }

        /// <summary>
        /// 取出从offset开始的count个字节，并丢弃offset+count之前的数据
        /// </summary>
        public byte[] Take(int offset, int count)
        {
            byte[] res = new byte[count];
            Buffer.BlockCopy(mBuff, offset, res, 0, count);
            mLength -= offset + count;
            Buffer.BlockCopy(mBuff, offset + count, mBuff, 0, mLength);
            return res;
        }

        public void Clear()
        {
            mLength = 0;
        }
    }
}
