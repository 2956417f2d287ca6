/*
 * Wraps a SeekableStream as a window that reads at most a given number of bytes, one byte at a
 * time from the base stream. The constructor calls fm with the start offset; a mismatching result
 * or an IOException is stored and rethrown on the first read instead of at construction. Read
 * loops over ReadByte, so the limit and the deferred error govern both read paths.
 */
using System.IO;

namespace App.Items
{
	internal sealed class LengthLimitedStream : SeekableStream
	{
		private IOException pendingException = null;
		private SeekableStream baseStream;
		/// <summary>
		/// Bytes still allowed; -1 means no limit. For example, length 3 yields three bytes, then
		/// -1 even if the base stream has more.
		/// </summary>
		private long remaining;
		private bool propagateFlush = true;
		internal static int[] LookupTable;
        internal LengthLimitedStream(SeekableStream stream, long offset, long length, bool flushBase)
        {
            this.baseStream = stream;
            try
            {
                bool flag = stream.fm(offset) == offset;
                if (!flag)
                {
                    this.pendingException = new IOException();
                }
            }
            catch (IOException ex)
            {
                this.pendingException = ex;
            }
            this.remaining = length;
            this.propagateFlush = flushBase;
        }
        public override int Read(byte[] buffer, int offset, int count)
        {
            // If offset plus count passes the buffer end, count is cut to fit: buffer 10, offset
            // 8, count 5 reads at most 2 bytes.
            bool flag = offset + count <= buffer.Length;
            if (!flag)
            {
                count = buffer.Length - offset;
            }
            int num = 0;
            while (num < count)
            {
                int num2 = this.ReadByte();
                bool flag2 = num2 == -1;
                if (flag2)
                {
                    break;
                }
                buffer[offset++] = (byte)num2;
                num++;
            }
            return num;
        }
        public override int ReadByte()
        {
            bool flag = this.pendingException != null;
            if (flag)
            {
                throw this.pendingException;
            }
            int result;
            bool flag2 = this.remaining == -1L;
            if (flag2)
            {
                result = this.baseStream.ReadByte();
            }
            else
            {
                bool flag3 = this.remaining > 0L;
                if (flag3)
                {
                    this.remaining -= 1L;
                    result = this.baseStream.ReadByte();
                }
                else
                {
                    result = -1;
                }
            }
            return result;
        }
        public override void Flush()
        {
            // Flush reaches the base stream only when flushBase was true at construction.
            bool flag = !this.propagateFlush;
            if (!flag)
            {
                this.baseStream.Flush();
            }
        }
    }
}
