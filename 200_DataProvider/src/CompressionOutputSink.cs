/*
 * Collects compressed bytes from an encoder in a 131072-byte buffer and passes it to the owning
 * packet's WriteChunked when it is full and on flush or close.
 */
using System;

namespace DataProvider
{
    /// <summary>
    /// Buffers compressed output and hands it to the owning packet.
    /// </summary>
    internal sealed class CompressionOutputSink : StreamWrapper
    {
        private CompressedDataPacket owner = null;
        protected internal byte[] ChunkBuffer = new byte[131072];
        protected internal int BufferCount = 0;

        /// <summary>
        /// Creates a CompressionOutputSink
        /// </summary>
        /// <param name="a">owning packet</param>
        internal CompressionOutputSink(CompressedDataPacket a) { this.owner = a; }

        /// <summary>
        /// The buffer is emptied only when a byte arrives while it is full, so a flush can find it
        /// exactly full.
        /// </summary>
        public override void Write(int a) { bool Q = BufferCount == 131072; if (Q) { this.FlushToOwner(); } ChunkBuffer[BufferCount++] = (byte)(a & 0xff); }

        public override void Write(byte[] a) { this.WriteRange(a, 0, a.Length); }

        public override void WriteRange(byte[] a, int b, int c)
        {
            bool Q;
            Q = !(a == null);
            if (!Q)
            {
                throw new NullReferenceException();
            }

            // Rejects negative values and ranges past the end of a; the last test catches b + c
            // overflowing int.
            Q = b >= 0 && b <= a.Length && c >= 0 && b + c <= a.Length && !(b + c < 0);
            if (!Q)
            {
                throw new Exception();
            }

            Q = c != 0;
            if (Q)
            {
                int d;
                for (d = 0; d < c; d++)
                {
                    Write((int)(a[b + d]));
                }
            }
        }

        public override void Write(string a) { this.Write(StringHelper.GetBytes(a)); }

        /// <summary>
        /// Write(long) and Write(char) keep only the low byte, through Write(int).
        /// </summary>
        public override void Write(long a) { Write((int)a); }

        public override void Write(char a) { Write((int)a); }

        public override void FlushStream() { FlushToOwner(); }

        /// <summary>
        /// Close only flushes; the sink can still be written afterwards.
        /// </summary>
        public override void CloseStream() { this.FlushToOwner(); }

        protected internal void FlushToOwner()
        {
            bool Q;
            Q = !(owner == null);
            if (!Q)
            {
                throw new ArchiveException(106, PgpUtility.GetErrorMessage(106));
            }
            // Runs even with nothing buffered, which still lets WriteChunked emit the packet
            // header on its first call.
            owner.WriteChunked(ChunkBuffer, BufferCount);
            BufferCount = 0;
        }
    }
}
