/*
 * Wraps a stream so that reading starts after a given number of skipped bytes and stops after a
 * limit. The skip happens once in the constructor, and a failed or short skip is stored and thrown
 * on the first read. Read is built on ReadByte, so the limit counter covers both.
 */
using System.IO;

namespace QueryRewriting
{
    // Skips a number of bytes of a wrapped stream, then reads at most a given
    // number of bytes (-1 for no limit).
    internal sealed class LengthLimitedStream : CipherStream
    {
        private CipherStream source;
        private System.IO.IOException pendingError = null;
        private long remaining;
        private bool closeSource = true;

        internal LengthLimitedStream(CipherStream inner, long skip, long limit, bool closeInner)
        {
            this.source = inner;
            try
            {
                // A skip count other than the requested one is stored as an error instead of being
                // thrown from the constructor.
                if (inner.VOe(skip) != skip)
                {
                    pendingError = new System.IO.IOException();
                }
            }
            catch (IOException e)
            {
                pendingError = e;
            }
            remaining = limit;
            this.closeSource = closeInner;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Clamps count to the space left in buffer after offset.
            if ((offset + count) > buffer.Length) count = buffer.Length - offset;
            int i;
            for (i = 0; i < count; i++) 
            {
                int value = ReadByte();
                if (value == -1)
                {
                    break;
                }
                else
                {
                    buffer[offset++] = (byte)value;
                }
            }
            // At the end of input this returns the number of bytes read so far, which is 0 if none
            // were read.
            return i;
        }

        public override int ReadByte()
        {
            if (pendingError != null)
            {
                throw pendingError;
            }
            // -1 means no limit, so the counter is never decremented.
            if (remaining == -1)
            {
                return source.ReadByte();
            }
            else if (remaining > 0)
            {
                remaining--;
                return source.ReadByte();
            }
            else
            {
                return -1;
            }
        }

        /// <exception cref="IOException"/>
        public override void Close()
        {
            // Leaves the wrapped stream open when closeInner was false.
            if (closeSource)
            {
                source.Close();
            }
        }
    }
}
