/*
 * Holds written bytes as a first-in, first-out run of separately allocated chunks and returns them
 * in order. Write appends a chunk and raises count. Read drains from the front chunk, advancing
 * that chunk's Position on a partial read and dropping it once it is used up.
 */
using System;
using System.Collections.Generic;

namespace reo230i
{
    sealed class ByteQueue
    {
        private LinkedNodeList chunks = new LinkedNodeList();
        /// <summary>
        /// Total unread bytes across all chunks; Available reports this value.
        /// </summary>
        private int count = 0;
        private jIa buffer = new jIa();

        public int Available()
        {
            int result = count;
            return result;
        }

        public byte[] Read(int length)
        {
            int remaining = length;
            // buffer is a field shared by every Read, so it is prepared before any bytes are
            // gathered.
            buffer.L();
            LinkedNodeList.Node node = this.chunks.First();
            while (remaining > 0 && node != null)
            {
                ByteQueue.Chunk chunk = (ByteQueue.Chunk)node.Value;
                // Takes whatever is left in this chunk, capped by what the caller still wants.
                // With chunks of 3 and 5 bytes, Read(4) takes all 3 from the first chunk, which is
                // then removed, and 1 from the second, whose Position becomes 1.
                int taken = Math.Min(chunk.Data.Length - chunk.Position, remaining);
                buffer.d(chunk.Data, chunk.Position, chunk.Position + taken);
                chunk.Position += taken;
                remaining -= taken;
                if (chunk.Position == chunk.Data.Length)
                {
                    LinkedNodeList.Node consumed = node;
                    node = node.Next;
                    this.chunks.Remove(consumed);
                }
                else
                {
                    // An unfinished chunk means remaining has reached zero, so later chunks are
                    // left untouched.
                    break;
                }
            }
            // If fewer than length bytes are queued, the result is shorter than requested.
            count -= buffer.s();
            byte[] result;
            if (buffer.d().Length == length)
            {
                result = buffer.J();
            }
            else
            {
                result = buffer.J();
            }
            return result;
        }

        public void Write(byte[] data, int offset, int length)
        {
            ByteQueue.Chunk chunk = new ByteQueue.Chunk();
            chunk.Data = new byte[length];
            jQG.k(data, offset, chunk.Data, 0, length);
            this.chunks.AddLast((object)chunk);
            count += length;
        }

        internal sealed class Chunk
        {
            public byte[] Data;
            public int Position;
        }
    }
}
