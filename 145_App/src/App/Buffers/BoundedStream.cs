/*
 * Limits reads from a SeekableStream to a window that starts at a given offset and, unless the
 * length is -1, holds at most that many bytes. The constructor positions the source and keeps any
 * failure, which every later read throws. Read copies byte by byte through ReadByte, so both the
 * limit and that failure apply to it.
 */
namespace App.Buffers
{
    using System.IO;

    internal sealed class BoundedStream : SeekableStream
    {
        private SeekableStream inner;
        private long remaining;
        private System.IO.IOException pendingException = null;
        private bool closeInner = true;

        internal BoundedStream(SeekableStream source, long offset, long length, bool closeSource)
        {
            this.inner = source;

            try
            {
                // If this call does not return offset, a new IOException is stored rather than
                // thrown.
                if (source.ON(offset) != offset)
                {
                    this.pendingException = new System.IO.IOException();
                }
            }
            catch (System.IO.IOException ex)
            {
                this.pendingException = ex;
            }

            this.remaining = length;
            this.closeInner = closeSource;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Clamps count to the buffer's end: with length 10, offset 8 and count 5, at most 2
            // bytes are read.
            if (offset + count > buffer.Length)
            {
                count = buffer.Length - offset;
            }

            int num = 0;
            while (num < count)
            {
                int num2 = ReadByte();
                if (num2 == -1)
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
            int num;

            if (this.pendingException != null)
            {
                throw this.pendingException;
            }

            if (this.remaining == -1L)
            {
                num = this.inner.ReadByte();
            }
            else if (this.remaining > 0L)
            {
                // The budget drops before the inner read, so a byte is counted even if the source
                // returns -1.
                this.remaining -= 1L;
                num = this.inner.ReadByte();
            }
            else
            {
                num = -1;
            }

            return num;
        }

        public override void Close()
        {
            // When closeSource was false, the source stays open for the caller.
            if (this.closeInner)
            {
                this.inner.Close();
            }
        }
    }
}
