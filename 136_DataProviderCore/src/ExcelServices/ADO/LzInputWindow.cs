/*
 * Keeps a sliding byte window over an input stream for LZ-style match finding, with history behind
 * the current position and look-ahead bytes after it. Call Create to size the buffer, then
 * SetStream and Init to fill it, then MovePos to advance. Once the position passes the loaded
 * look-ahead, the block is shifted to the buffer start and refilled. Positions are relative to
 * BufferOffset, so a byte's index in BufferBase is BufferOffset plus Pos.
 */
using System.IO;

namespace ExcelServices.ADO
{
  internal class LzInputWindow
  {
    private Stream stream;
    private uint posLimit;
    private bool streamEndReached;
    private uint pointerToLastSafePosition;
    public uint BufferOffset;
    public uint BlockSize;
    public uint Pos;
    private uint keepSizeBefore;
    private uint keepSizeAfter;
    public uint StreamPos;
    public byte[] BufferBase = null;

    public void MoveBlock()
    {
      // Keeps keepSizeBefore bytes of history plus one more, copies everything up to the loaded
      // end to the buffer start, and lowers BufferOffset so each relative position still names the
      // same byte.
      uint moveOffset = BufferOffset + Pos - keepSizeBefore;
      if (moveOffset != 0)
        moveOffset--;

      uint numBytes = BufferOffset + StreamPos - moveOffset;
      for (uint i = 0; i < numBytes; i++)
        BufferBase[i] = BufferBase[moveOffset + i];
      BufferOffset -= moveOffset;
    }

    public virtual void ReadBlock()
    {
      if (streamEndReached)
        return;

      while (true)
      {
        // The free space left at the end of the block.
        int size = -(int)BufferOffset + (int)BlockSize - (int)StreamPos;
        if (size == 0)
          return;

        int numRead = stream.Read(BufferBase, (int)(BufferOffset + StreamPos), size);
        if (numRead == 0)
        {
          // At stream end the limit becomes the last loaded byte, held back so the position stays
          // below the safe point.
          posLimit = StreamPos;
          uint lastPosition = BufferOffset + posLimit;
          if (lastPosition > pointerToLastSafePosition)
            posLimit = pointerToLastSafePosition - BufferOffset;
          streamEndReached = true;
          return;
        }
        StreamPos += (uint)numRead;
        if (StreamPos >= Pos + keepSizeAfter)
          posLimit = StreamPos - keepSizeAfter;
      }
    }

    private void Free()
    {
      BufferBase = null;
    }

    public void Create(uint sizeBefore, uint sizeAfter, uint sizeReserve)
    {
      keepSizeBefore = sizeBefore;
      keepSizeAfter = sizeAfter;
      uint size = sizeBefore + sizeAfter + sizeReserve;
      if (BufferBase == null || BlockSize != size)
      {
        Free();
        BlockSize = size;
        BufferBase = new byte[BlockSize];
      }
      // Beyond this point a full look-ahead no longer fits, so MovePos shifts the block.
      pointerToLastSafePosition = BlockSize - sizeAfter;
    }

    public void SetStream(Stream input)
    {
      stream = input;
    }

    public void ReleaseStream()
    {
      stream = null;
    }

    public void Init()
    {
      BufferOffset = 0;
      Pos = 0;
      StreamPos = 0;
      streamEndReached = false;
      ReadBlock();
    }

    public void MovePos()
    {
      Pos++;
      if (Pos > posLimit)
      {
        uint position = BufferOffset + Pos;
        if (position > pointerToLastSafePosition)
          MoveBlock();
        ReadBlock();
      }
    }

    public byte GetIndexByte(int index)
    {
      return BufferBase[BufferOffset + Pos + index];
    }

    public uint GetMatchLen(int index, uint distance, uint limit)
    {
      if (streamEndReached && (Pos + index) + limit > StreamPos)
        limit = StreamPos - (uint)(Pos + index);

      // distance is zero-based, so 0 compares each byte with the one just before it.
      distance++;
      uint start = BufferOffset + Pos + (uint)index;
      uint length = 0;
      while (length < limit && BufferBase[start + length] == BufferBase[start + length - distance])
        length++;
      return length;
    }

    public uint GetNumAvailableBytes()
    {
      return StreamPos - Pos;
    }

    public void ReduceOffsets(int subValue)
    {
      // Lowers the position counters by subValue while raising BufferOffset by the same amount, so
      // absolute buffer indices stay the same.
      BufferOffset += (uint)subValue;
      posLimit -= (uint)subValue;
      Pos -= (uint)subValue;
      StreamPos -= (uint)subValue;
    }
  }
}
