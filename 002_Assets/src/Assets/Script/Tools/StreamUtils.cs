/*
 * Reads and writes the wire's values on a stream: integers and floats little-endian, bool as one
 * byte, an enum as its underlying type, a string as a uint16 byte count and its UTF-8 bytes, and
 * an array of IWriteField as a count followed by each item's own fields.
 */
using System;
using System.IO;
using System.Text;

namespace Assets.Script.Tools
{
    /// <summary>
    /// 流读写工具
    /// </summary>
    public static class StreamUtils
    {
        /// <summary>
        /// 读取一个值，同时返回它
        /// </summary>
        public static T Read<T>(this Stream s, out T v)
        {
            // T is fixed at compile time. ReadValue returns a boxed value that the cast unboxes. A
            // nullable or unsupported T throws NotSupportedException.
            v = (T)ReadValue(s, typeof(T));
            return v;
        }

        /// <summary>
        /// 写入一个值
        /// </summary>
        public static void Write<T>(this Stream s, T v)
        {
            // typeof(T) is the static type, so a value passed through an object-typed variable
            // throws even if it holds an int.
            WriteValue(s, typeof(T), v);
        }

        /// <summary>
        /// 写入数组：先写TCount类型的数量，再逐个写入
        /// </summary>
        public static void Write<TCount, TItem>(this Stream s, TItem[] items) where TItem : IWriteField
        {
            // A null array writes a count of 0 and nothing else.
            int count = null == items ? 0 : items.Length;
            // ChangeType turns the int count into TCount and throws OverflowException if it
            // doesn't fit; for example, TCount byte with 300 items throws.
            WriteValue(s, typeof(TCount), Convert.ChangeType(count, typeof(TCount)));
            for (int i = 0; i < count; ++i)
            {
                // No per-item length is written, so a reader must know each item's layout.
                items[i].Write(s);
            }
        }

        static byte[] ReadBytes(Stream s, int len)
        {
            byte[] buff = new byte[len];
            int got = 0;
            // Stream.Read may return fewer bytes than asked for, so the loop runs until len bytes
            // have arrived.
            while (got < len)
            {
                int n = s.Read(buff, got, len - got);
                // A return of 0 means the stream ended. Any bytes already taken are lost with the
                // exception.
                if (n <= 0)
                    throw new EndOfStreamException();
                got += n;
            }
            return buff;
        }

        static object ReadValue(Stream s, Type t)
        {
            // An enum is read as its underlying type and then wrapped; an enum declared over byte
            // uses one byte.
            if (t.IsEnum)
                return Enum.ToObject(t, ReadValue(s, Enum.GetUnderlyingType(t)));

            switch (Type.GetTypeCode(t))
            {
                // Any nonzero byte reads as true.
                case TypeCode.Boolean: return ReadBytes(s, 1)[0] != 0;
                case TypeCode.Byte: return ReadBytes(s, 1)[0];
                case TypeCode.SByte: return (sbyte)ReadBytes(s, 1)[0];
                // BitConverter follows the machine's byte order.
                case TypeCode.Int16: return BitConverter.ToInt16(ReadBytes(s, 2), 0);
                case TypeCode.UInt16: return BitConverter.ToUInt16(ReadBytes(s, 2), 0);
                case TypeCode.Int32: return BitConverter.ToInt32(ReadBytes(s, 4), 0);
                case TypeCode.UInt32: return BitConverter.ToUInt32(ReadBytes(s, 4), 0);
                case TypeCode.Int64: return BitConverter.ToInt64(ReadBytes(s, 8), 0);
                case TypeCode.UInt64: return BitConverter.ToUInt64(ReadBytes(s, 8), 0);
                case TypeCode.Single: return BitConverter.ToSingle(ReadBytes(s, 4), 0);
                case TypeCode.Double: return BitConverter.ToDouble(ReadBytes(s, 8), 0);
                case TypeCode.String:
                    // The prefix counts UTF-8 bytes, not characters; "é" counts as 2.
                    int len = BitConverter.ToUInt16(ReadBytes(s, 2), 0);
                    return Encoding.UTF8.GetString(ReadBytes(s, len));
            }
            // Types such as char, decimal, DateTime and classes end up here.
            throw new NotSupportedException("StreamUtils不支持的类型:" + t);
        }

        static void WriteValue(Stream s, Type t, object v)
        {
            if (t.IsEnum)
            {
                t = Enum.GetUnderlyingType(t);
                // The boxed enum becomes its underlying numeric type, so the casts below unbox the
                // right type.
                v = Convert.ChangeType(v, t);
            }

            byte[] bytes;
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Boolean: bytes = new byte[] { (byte)((bool)v ? 1 : 0) }; break;
                case TypeCode.Byte: bytes = new byte[] { (byte)v }; break;
                case TypeCode.SByte: bytes = new byte[] { (byte)(sbyte)v }; break;
                // Each cast unboxes v as exactly the type t names. This holds because callers pass
                // typeof of the value or a ChangeType result.
                case TypeCode.Int16: bytes = BitConverter.GetBytes((short)v); break;
                case TypeCode.UInt16: bytes = BitConverter.GetBytes((ushort)v); break;
                case TypeCode.Int32: bytes = BitConverter.GetBytes((int)v); break;
                case TypeCode.UInt32: bytes = BitConverter.GetBytes((uint)v); break;
                case TypeCode.Int64: bytes = BitConverter.GetBytes((long)v); break;
                case TypeCode.UInt64: bytes = BitConverter.GetBytes((ulong)v); break;
                case TypeCode.Single: bytes = BitConverter.GetBytes((float)v); break;
                case TypeCode.Double: bytes = BitConverter.GetBytes((double)v); break;
                case TypeCode.String:
                    // A null string is written as an empty one, so it reads back as "".
                    byte[] str = Encoding.UTF8.GetBytes((string)v ?? string.Empty);
                    // The uint16 cast wraps lengths above 65535 while all bytes still follow. For
                    // example, 70000 bytes gives a prefix of 4464.
                    s.Write(BitConverter.GetBytes((ushort)str.Length), 0, 2);
                    bytes = str;
                    break;
                default:
                    // An unsupported type throws before any byte of the value is written.
                    throw new NotSupportedException("StreamUtils不支持的类型:" + t);
            }
            s.Write(bytes, 0, bytes.Length);
        }
    }
}
