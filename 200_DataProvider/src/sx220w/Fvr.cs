/*
 * Reads a window of an FBX source, seeking to offset when constructed and then handing out at most
 * length bytes, or without limit when length is -1. A failed seek does not throw from the
 * constructor; the error is stored and thrown by every later single-byte read. Bulk reads loop
 * over single-byte reads, and closing reaches the source only if requested.
 */
using System.IO;

namespace sx220w
{
    internal sealed class Fvr : FBX
    {
        private FBX inner;
        private long remaining;

        /// <summary>
        /// Set when the seek's return differs from offset or it throws.
        /// </summary>
        private IOException pendingError = null;

        private bool closeInner = true;

        internal Fvr(FBX source, long offset, long length, bool closeSource)
        {
            this.inner = source;


            try
            {
                // Seeking is required
                if (source.Vf(offset) != offset)
                {
                    this.pendingError = new IOException();
                }
            }
            catch (IOException ex)
            {
                this.pendingError = ex;
            }

            // Here -1 means no limit; any other value counts down once per byte read.
            this.remaining = length;
            this.closeInner = closeSource;
        }


        public override int xL(byte[] buffer, int offset, int count)
        {
            // Clamps count to the buffer, e.g. length 10, offset 8, count 5 gives count 2.
            if (offset + count > buffer.Length)
            {
                count = (buffer.Length - offset);
            }

            int result;
            int value;
            // Stops at count or at the first -1, returning the bytes copied.
            for (result = 0; result < count && (value = this.QQ()) != -1; result++)
            {
                buffer[offset++] = (byte)value;
            }

            return result;
        }

        public override int QQ()
        {
            if (this.pendingError != null)
            {
                throw this.pendingError;
            }

            int result;

            if (this.remaining == -1L)
            {
                result = this.inner.QQ();
            }
            else
            {
                if (this.remaining > 0L)
                {
                    // Decremented before the source read, so a source end still uses up one count.
                    this.remaining -= 1L;
                    result = this.inner.QQ();
                }
                else
                {
                    result = -1;
                }
            }

            return result;
        }

        public override void QI()
        {
            if (this.closeInner)
            {
                this.inner.QI();
            }
        }
    }
}
