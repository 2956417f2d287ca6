/*
 * Queues received bytes first in, first out, as a list of copied chunks. Append links a copy after
 * the tail of the chunk list, and ReadBytes drains chunks from the head. bufferedLength tracks how
 * many unread bytes remain.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
    // Recieve Buffer
    internal sealed class ChunkBuffer
    {
        public ChunkBuffer() { }
        public   int GetBufferedLength()                             { int length = bufferedLength;    return length; }

        /// <summary>
        /// Copies up to count bytes from the oldest chunks. A chunk that is used up is removed, and
        /// a partly read chunk keeps its advanced Offset for the next call. With chunks of 4 and 6
        /// bytes, ReadBytes(7) removes the first chunk, leaves the second at Offset 3 and returns 7
        /// bytes. Asking for more than is buffered returns fewer bytes.
        /// </summary>
        public byte[] ReadBytes(int count) {
            int remaining = count;
            readBuffer.Rewind();
            for (LinkedNodeList.ListNode node = chunks.GetHead(); node != null && remaining > 0; ) {
                ChunkBuffer.Chunk chunk = (ChunkBuffer.Chunk)node.Value;
                int take = Math.Min(chunk.Data.Length - chunk.Offset, remaining);
                readBuffer.AppendRange(chunk.Data, chunk.Offset, chunk.Offset + take);
                chunk.Offset += take;
                remaining -= take;
                if (chunk.Offset == chunk.Data.Length) {
                    LinkedNodeList.ListNode consumed = node;
                    node = node.Next;
                    chunks.Remove(consumed);
                }
                else
                    break;
            }
            // The count drops by what was actually copied. This relies on Rewind leaving the
            // reused readBuffer holding only this call's bytes.
            bufferedLength -= readBuffer.Length();
            byte[] result;
            if (readBuffer.GetRawBuffer().Length == count)
                result = readBuffer.ToArray();
            else
                result = readBuffer.ToArray();
            return result;
        }

        public void Append(byte[] data, int offset, int count) {
            ChunkBuffer.Chunk chunk = new ChunkBuffer.Chunk();
            // The caller's range is copied, so the caller may reuse its array after the call.
            chunk.Data = new byte[count];
            ArrayCopy.Copy(data, offset, chunk.Data, 0, count);
            chunks.AddFirst((object)chunk);
            bufferedLength                    += count;
        }

        private LinkedNodeList chunks = new LinkedNodeList();
        private   int       bufferedLength           = 0;
        private   ByteBuffer readBuffer      = new ByteBuffer();
        
        internal sealed class Chunk   {                        public byte[] Data;         public int Offset = 0; }
    }
}
