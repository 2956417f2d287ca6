/*
 * Buffers a stream so a reader can look up to _keepSizeBefore bytes behind Pos and _keepSizeAfter
 * bytes ahead of it. Byte Pos lives at BufferBase[BufferOffset + Pos]. MoveBlock slides the kept
 * bytes to the front and lowers BufferOffset; ReduceOffsets rebases positions without moving data.
 * Callers run Create, SetStream and Init, then MovePos once per byte, which reads from the stream
 * when Pos passes _posLimit.
 */
using System.IO;

namespace ixberia
{
    internal class InputWindow
    {
        private Stream _stream;
        /// <summary>
        /// The last Pos that still has _keepSizeAfter bytes read ahead of it, or the last data
        /// position once the stream has ended.
        /// </summary>
        private uint _posLimit;
        private bool _streamEndWasReached;
        /// <summary>
        /// Buffer index beyond which Pos cannot move without MoveBlock, leaving _keepSizeAfter
        /// bytes of room.
        /// </summary>
        private uint _pointerToLastSafePosition;
        public uint BufferOffset;
        public uint BlockSize;
        public uint Pos;
        private uint _keepSizeBefore;
        private uint _keepSizeAfter;
        public uint StreamPos;

        public void MoveBlock()
        {
            // Keeps _keepSizeBefore bytes behind Pos, plus one more when offset is nonzero. For
            // example, BufferOffset 0, Pos 1000 and keep 600 give offset 399. BufferOffset then
            // wraps below zero as a uint, but the sum BufferOffset + Pos still lands on the moved
            // byte.
            uint offset = BufferOffset + Pos - _keepSizeBefore;
            if (offset != 0u)
            {
                offset--;
            }
            uint numBytes = BufferOffset + StreamPos - offset;
            for (uint i = 0; i < numBytes; i++)
            {
                BufferBase[i] = BufferBase[offset + i];
            }
            BufferOffset -= offset;
        }

        public virtual void ReadBlock()
        {
            if (_streamEndWasReached)
            {
                return;
            }
            while (true)
            {
                // The free tail of the buffer is filled until it is full, signalled by size 0, or
                // until the stream ends.
                int size = (int)BlockSize - (int)BufferOffset - (int)StreamPos;
                if (size == 0)
                {
                    return;
                }
                int numRead = _stream.Read(BufferBase, (int)(BufferOffset + StreamPos), size);
                if (numRead == 0)
                {
                    // At end of stream the limit becomes the last byte read, lowered if needed so
                    // it stays within the safe position.
                    _posLimit = StreamPos;
                    if (BufferOffset + _posLimit > _pointerToLastSafePosition)
                    {
                        _posLimit = _pointerToLastSafePosition - BufferOffset;
                    }
                    _streamEndWasReached = true;
                    return;
                }
                StreamPos += (uint)numRead;
                // _posLimit advances only once _keepSizeAfter bytes have been read past Pos.
                if (StreamPos >= Pos + _keepSizeAfter)
                {
                    _posLimit = StreamPos - _keepSizeAfter;
                }
            }
        }

        private void Free()
        {
            BufferBase = null;
        }

        public void Create(uint keepSizeBefore, uint keepSizeAfter, uint keepSizeReserve)
        {
            _keepSizeBefore = keepSizeBefore;
            _keepSizeAfter = keepSizeAfter;
            uint blockSize = keepSizeBefore + keepSizeAfter + keepSizeReserve;
            // The buffer is reused when the block size is unchanged, and reallocated otherwise.
            if (BufferBase == null || BlockSize != blockSize)
            {
                Free();
                BlockSize = blockSize;
                BufferBase = new byte[BlockSize];
            }
            _pointerToLastSafePosition = BlockSize - keepSizeAfter;
        }

        public void SetStream(Stream stream)
        {
            _stream = stream;
        }

        public void ReleaseStream()
        {
            _stream = null;
        }

        public void Init()
        {
            BufferOffset = 0u;
            Pos = 0u;
            StreamPos = 0u;
            _streamEndWasReached = false;
            // SetStream must have been called first, since ReadBlock reads from _stream unless end
            // of stream was already flagged.
            ReadBlock();
        }

        public void MovePos()
        {
            Pos++;
            // Passing _posLimit means look-ahead is short. The block is moved when Pos is near the
            // buffer end, then more data is read.
            if (Pos > _posLimit)
            {
                if (BufferOffset + Pos > _pointerToLastSafePosition)
                {
                    MoveBlock();
                }
                ReadBlock();
            }
        }

        public byte GetIndexByte(int index)
        {
            return BufferBase[BufferOffset + Pos + index];
        }

        public uint GetMatchLen(int index, uint distance, uint limit)
        {
            // After end of stream, limit is cut so the comparison stays within the bytes read.
            if (_streamEndWasReached && Pos + index + limit > StreamPos)
            {
                limit = StreamPos - (uint)(Pos + index);
            }
            // Distance 0 compares each byte with the one just before it, since the stored distance
            // is one less than the real gap.
            distance++;
            uint position = BufferOffset + Pos + (uint)index;
            uint length = 0u;
            while (length < limit && BufferBase[position + length] == BufferBase[position + length - distance])
            {
                length++;
            }
            return length;
        }

        public uint GetNumAvailableBytes()
        {
            return StreamPos - Pos;
        }

        public void ReduceOffsets(int subValue)
        {
            // Adding to BufferOffset while subtracting from the positions keeps every position's
            // buffer index the same.
            BufferOffset += (uint)subValue;
            _posLimit -= (uint)subValue;
            Pos -= (uint)subValue;
            StreamPos -= (uint)subValue;
        }

        public byte[] BufferBase = null;
    }
}
