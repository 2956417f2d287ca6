/*
 * Keeps a byte window over a stream: position moves forward through a buffer that is refilled from
 * the stream and shifted back when it nears the end. Configure sizes the buffer for the bytes kept
 * before and after position plus a reserve; SetStream and then Reset must follow before MoveNext,
 * GetByte or GetMatchLength are used. posLimit marks how far position may go before MoveNext must
 * shift or read. Once Read returns 0, no more reads happen until Reset.
 */
using System.IO;

namespace JiraConnector
{
    internal class SlidingWindow
    {
        private Stream stream;
        private uint posLimit;
        private bool streamEndWasReached;
        private uint pointerToLastSafePosition;
        public uint bufferStart;
        public uint bufferSize;
        public uint position;
        private uint keepSizeBefore;
        private uint keepSizeAfter;
        public uint availableBytes;
        public byte[] buffer = null;

        public void MoveBlock()
        {
            // Moves the live data to the front of the buffer, keeping keepSizeBefore bytes behind
            // position plus one more. For example, with bufferStart 0, position 100 and
            // keepSizeBefore 30, offset is 69 and bufferStart wraps to 0 minus 69. bufferStart
            // plus position is then 31, and the wrap is harmless because every index is such a
            // sum.
            uint offset = (bufferStart + position) - keepSizeBefore;
            if (offset != 0)
                offset--;
            uint moveBytes = bufferStart + availableBytes - offset;
            for (uint nn = 0; nn < moveBytes; ++nn)
                buffer[nn] = buffer[offset + nn];
            bufferStart -= offset;
        }

        public virtual void ReadInput()
        {
            int size;
            if (streamEndWasReached)
                return;
            while (true)
            {
                // The free room is bufferSize minus the bytes held from bufferStart onward. The
                // loop keeps reading until that room is zero or Read returns 0.
                size = (0 - (int)bufferStart + (int)bufferSize) - (int)availableBytes;
                if (size == 0)
                    break;

                size = stream.Read(buffer, (int)(bufferStart + availableBytes), size);
                if (size == 0)
                {
                    // At stream end, posLimit covers all bytes held but is capped at the safe
                    // point, so MoveNext still shifts the block once position passes it.
                    posLimit = availableBytes;
                    uint pos = bufferStart + posLimit;
                    if (pos > pointerToLastSafePosition)
                        posLimit = (pointerToLastSafePosition - bufferStart);
                    streamEndWasReached = true;
                    break;
                }
                availableBytes += (uint)size;
                // While data keeps arriving, posLimit stays keepSizeAfter bytes short of the data,
                // so that much lookahead is buffered whenever position is within posLimit.
                if (availableBytes >= position + keepSizeAfter)
                    posLimit = availableBytes - keepSizeAfter;
            }
        }

        private void Free()
        {
            buffer = null;
        }

        public void Configure(uint sizeBefore, uint sizeAfter, uint reserve)
        {
            keepSizeBefore = sizeBefore;
            keepSizeAfter = sizeAfter;
            // For example, sizes 4096 and 273 with a reserve of 256 give a 4625-byte buffer whose
            // safe point is 4352. The buffer is reallocated only when this total changes.
            uint blockSize = sizeBefore + sizeAfter + reserve;
            if (buffer == null || bufferSize != blockSize)
            {
                Free();
                bufferSize = blockSize;
                buffer = new byte[bufferSize];
            }
            pointerToLastSafePosition = bufferSize - sizeAfter;
        }

        public void SetStream(Stream inStrm)
        {
            stream = inStrm;
        }

        public void CloseStream()
        {
            stream = null;
        }

        public void Reset()
        {
            bufferStart = 0;
            position = 0;
            availableBytes = 0;
            streamEndWasReached = false;
            ReadInput();
        }

        public void MoveNext()
        {
            ++position;
            // Nothing more happens until position passes posLimit; then the block is shifted if
            // beyond the safe point, and more input is read.
            if (position > posLimit)
            {
                uint pointerToPosition = bufferStart + position;
                if (pointerToPosition > pointerToLastSafePosition)
                    MoveBlock();
                ReadInput();
            }
        }

        public byte GetByte(int index)
        {
            return buffer[bufferStart + position + index];
        }

        public uint GetMatchLength(int index, uint distance, uint limit)
        {
            if (streamEndWasReached)
            {
                // After stream end, limit is cut to the bytes actually held, so the compare stops
                // at the end of the data.
                if (position + index + limit > availableBytes)
                    limit = availableBytes - (uint)(position + index);
            }

            // distance is zero-based, so 0 compares each byte with the one just before it. For
            // example, on "aaaa" with position 0, index 1 and limit 3, the result is 3.
            ++distance;
            uint pby = bufferStart + position + (uint)index;

            uint i;
            for (i = 0; i < limit && buffer[pby + i] == buffer[pby + i - distance]; i++)
                continue;

            return i;
        }

        public uint GetAvailable()
        {
            return availableBytes - position;
        }

        public void Skip(int offset)
        {
            // bufferStart grows by offset while the relative counters shrink by it, so bufferStart
            // plus position and bufferStart plus availableBytes stay the same.
            bufferStart += (uint)offset;
            posLimit -= (uint)offset;
            position -= (uint)offset;
            availableBytes -= (uint)offset;
        }
    }
}
