/*
 * Round-trips every value type StreamUtils handles through one MemoryStream, checks the byte
 * layout at two fixed offsets, then reads each value back in write order until the stream runs
 * out.
 */
using System.IO;
using System.Linq;
using Assets.Script.Network.Messages;
using Assets.Script.Tools;
using Xunit;

namespace Game.Tests
{
    public class NetworkTests
    {
        /// <summary>
        /// A field list of a short then a string, used to test writing a counted array.
        /// </summary>
        class Pair : IWriteField
        {
            public short a; public string b;
            public void Write(Stream s) { s.Write(a); s.Write(b); }
        }

        [Fact]
        public void StreamUtilsWritesAndReadsBackEachValueType()
        {
            var ms = new MemoryStream();
            ms.Write(true); ms.Write((byte)200); ms.Write((sbyte)-5); ms.Write((short)-300); ms.Write((ushort)60000);
            ms.Write(0x01020304); ms.Write(4000000000u); ms.Write(-1234567890123L); ms.Write(ulong.MaxValue);
            // A null string is written so that it reads back as an empty string.
            ms.Write(1.5f); ms.Write(-2.25); ms.Write("斗战ab"); StreamUtils.Write<string>(ms, null);
            ms.Write(战斗事件.复活);
            // Writes a byte count of 2, then each Pair's fields in order.
            ms.Write<byte, Pair>(new[] { new Pair { a = 7, b = "x" }, new Pair { a = 8, b = "" } });

            var bytes = ms.ToArray();
            // Offset 7 is bool 1 + byte 1 + sbyte 1 + short 2 + ushort 2. The int's least
            // significant byte comes first.
            Assert.Equal(new byte[] { 4, 3, 2, 1 }, bytes.Skip(7).Take(4));     // little-endian
            // Offset 43 adds int 4, uint 4, long 8, ulong 8, float 4 and double 8 to 7. "斗战ab" is
            // two 3-byte UTF-8 characters plus two ASCII bytes, so the count is 8.
            Assert.Equal(new byte[] { 8, 0 }, bytes.Skip(43).Take(2));        // uint16 UTF-8 byte count

            ms.Position = 0;
            Assert.True(ms.Read(out bool b0)); Assert.Equal(200, ms.Read(out byte b1)); Assert.Equal(-5, ms.Read(out sbyte b2));
            Assert.Equal(-300, ms.Read(out short b3)); Assert.Equal(60000, ms.Read(out ushort b4));
            Assert.Equal(0x01020304, ms.Read(out int b5)); Assert.Equal(4000000000u, ms.Read(out uint b6));
            Assert.Equal(-1234567890123L, ms.Read(out long b7)); Assert.Equal(ulong.MaxValue, ms.Read(out ulong b8));
            Assert.Equal(1.5f, ms.Read(out float b9)); Assert.Equal(-2.25, ms.Read(out double b10));
            Assert.Equal("斗战ab", ms.Read(out string s1)); Assert.Equal("", ms.Read(out string s2));
            Assert.Equal(战斗事件.复活, ms.Read(out 战斗事件 e));
            Assert.Equal(2, ms.Read(out byte n)); Assert.Equal(7, ms.Read(out short a1)); Assert.Equal("x", ms.Read(out string x1));
            Assert.Equal(8, ms.Read(out short a2)); Assert.Equal("", ms.Read(out string x2));
            // Reading past the end throws rather than yielding a default value.
            Assert.Throws<EndOfStreamException>(() => ms.Read(out int past));
        }
    }
}
