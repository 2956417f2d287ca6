/*
 * Lets a DeflateStream inflate raw deflate data that arrives in pieces. Input chunks go into a
 * MemoryStream that the inflater reads from. ContentDecoder calls FeedInput once per chunk, then
 * calls ReadInflated until AvailableBytes is 0.
 */
using QueryRewriting;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
    internal sealed class InflateBuffer
    {
        private System.IO.MemoryStream input = new System.IO.MemoryStream();
        private System.IO.Compression.DeflateStream inflater = null;
        private int lastRead = 0;

        public InflateBuffer()
        {
            this.inflater = new System.IO.Compression.DeflateStream(this.input, System.IO.Compression.CompressionMode.Decompress);
        }

        /// <summary>
        /// Drops the bytes the inflater has already pulled and appends the new ones. It then
        /// rewinds so the inflater reads from the first unread byte, and sets lastRead non-zero so
        /// AvailableBytes reports data.
        /// </summary>
        public void FeedInput(byte[] data, int offset, int count)
        {
            Compact(this.input);
            this.input.Write(data, offset, count);
            this.input.Position = 0L;
            this.lastRead = (int)this.input.Length;
        }

        public int ReadInflated(byte[] buffer, int offset, int count)
        {
            this.lastRead = this.inflater.Read(buffer, offset, count);
            return this.lastRead;
        }

        /// <summary>
        /// Returns 0 once the last read gave 0 bytes; otherwise it returns the whole buffered
        /// length, not only the unread part.
        /// </summary>
        public int AvailableBytes()
        {
            int result;
            if (this.lastRead == 0)
            {
                result = 0;
            }
            else
            {
                result = (int)this.input.Length;
            }
            return result;
        }

        private void Compact(System.IO.MemoryStream stream)
        {
            // If everything was read, the stream is emptied. Otherwise the unread tail moves to
            // the front and Position stays at its end so the next Write appends: 100 bytes with 60
            // read leave 40, with Position at 40.
            if (stream.Length == stream.Position)
            {
                stream.SetLength(0L);
                stream.Position = 0L;
            }
            else
            {
                byte[] buffer = stream.GetBuffer();
                int remaining = (int)(stream.Length - stream.Position);
                System.Array.Copy(buffer, (int)stream.Position, buffer, 0, remaining);
                stream.SetLength(remaining);
                stream.Position = remaining;
            }
        }
    }
}
