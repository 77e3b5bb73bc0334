// Stand-in for ComponentAce's zlib ZOutputStream (inflating mode), over System.IO.Compression.DeflateStream.
using System.IO;
using System.IO.Compression;

namespace ComponentAce.Compression.Libs.zlib
{
    /// <summary>
    /// Takes zlib data (2-byte header, deflate data, adler32) through Write and writes the inflated
    /// bytes to the stream given at construction on Flush or Close.
    /// </summary>
    public class ZOutputStream : Stream
    {
        readonly Stream mOut;
        readonly MemoryStream mIn = new MemoryStream();

        public ZOutputStream(Stream output)
        {
            mOut = output;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            mIn.Write(buffer, offset, count);
        }

        public override void Flush()
        {
            if (mIn.Length <= 2)
                return;
            mIn.Position = 2;   // zlib header
            using (DeflateStream inflate = new DeflateStream(mIn, CompressionMode.Decompress, true))
                inflate.CopyTo(mOut);
            mIn.SetLength(0);
            mOut.Flush();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Flush();
            base.Dispose(disposing);
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new System.NotSupportedException(); } }
        public override long Position { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
        public override int Read(byte[] buffer, int offset, int count) { throw new System.NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new System.NotSupportedException(); }
        public override void SetLength(long value) { throw new System.NotSupportedException(); }
    }
}
