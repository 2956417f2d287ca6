/*
 * Buffers an input stream so a match finder can see history behind Pos and lookahead after it.
 * Create sizes the buffer, Init reads the first block, and MovePos advances one byte, reading more
 * or shifting the block down when the data runs low. BufferStart + Pos is the buffer index of the
 * current byte, and Skip rebases positions without moving any bytes.
 */
using System;
using System.IO;

namespace App.Interop
{
  internal class SlidingWindow
  {
    private Stream stream;
    /// <summary>
    /// Moving Pos past this triggers the next read, which keeps keepSizeAfter bytes of lookahead
    /// available.
    /// </summary>
    private uint posLimit;
    private bool streamEndReached;
    /// <summary>
    /// Largest BufferStart + Pos allowed before the block is shifted down.
    /// </summary>
    private uint lastSafePosition;
    public uint BufferStart;
    public uint BufferSize;
    public uint Pos;
    private uint keepSizeBefore;
    private uint keepSizeAfter;
    public uint StreamEnd;
    public byte[] Buffer = null;

    public void MoveBlock()
    {
      // Keeps keepSizeBefore bytes of history behind the current byte, plus one more when
      // possible, and moves everything up to StreamEnd to the front.
      uint offset = BufferStart + Pos - keepSizeBefore;
      if (offset != 0)
        offset--;
      uint numBytes = BufferStart + StreamEnd - offset;
      for (uint i = 0; i < numBytes; i++)
        Buffer[i] = Buffer[offset + i];
      BufferStart -= offset;
    }

    public virtual void ReadBlock()
    {
      if (streamEndReached)
        return;
      while (true)
      {
        // Reads until the buffer is full or the stream returns 0 bytes. At end of stream, posLimit
        // becomes StreamEnd, capped so BufferStart + posLimit does not pass lastSafePosition.
        int size = (int)BufferSize - (int)BufferStart - (int)StreamEnd;
        if (size == 0)
          return;
        int numReadBytes = stream.Read(Buffer, (int)(BufferStart + StreamEnd), size);
        if (numReadBytes == 0)
        {
          posLimit = StreamEnd;
          if (BufferStart + posLimit > lastSafePosition)
            posLimit = lastSafePosition - BufferStart;
          streamEndReached = true;
          return;
        }
        StreamEnd += (uint)numReadBytes;
        if (StreamEnd >= Pos + keepSizeAfter)
          posLimit = StreamEnd - keepSizeAfter;
      }
    }

    private void FreeBuffer()
    {
      Buffer = null;
    }

    public void Create(uint sizeBefore, uint sizeAfter, uint sizeReserve)
    {
      keepSizeBefore = sizeBefore;
      keepSizeAfter = sizeAfter;
      uint blockSize = sizeBefore + sizeAfter + sizeReserve;
      if (Buffer == null || BufferSize != blockSize)
      {
        FreeBuffer();
        BufferSize = blockSize;
        Buffer = new byte[BufferSize];
      }
      lastSafePosition = BufferSize - sizeAfter;
    }

    public void SetStream(Stream inStream)
    {
      stream = inStream;
    }

    public void ReleaseStream()
    {
      stream = null;
    }

    public void Init()
    {
      BufferStart = 0;
      Pos = 0;
      StreamEnd = 0;
      streamEndReached = false;
      ReadBlock();
    }

    public void MovePos()
    {
      Pos++;
      if (Pos > posLimit)
      {
        if (BufferStart + Pos > lastSafePosition)
          MoveBlock();
        ReadBlock();
      }
    }

    public byte GetByte(int index)
    {
      return Buffer[BufferStart + Pos + index];
    }

    public uint GetMatchLen(int index, uint distance, uint limit)
    {
      if (streamEndReached)
      {
        if (Pos + index + limit > StreamEnd)
          limit = StreamEnd - (uint)(Pos + index);
      }
      distance++;
      // Compares each byte with the one distance + 1 back; at stream end the limit is cut to the
      // bytes that exist.
      uint start = BufferStart + Pos + (uint)index;
      uint i;
      for (i = 0; i < limit && Buffer[start + i] == Buffer[start + i - distance]; i++)
      {
      }
      return i;
    }

    public uint GetAvailable()
    {
      return StreamEnd - Pos;
    }

    /// <summary>
    /// Negative values wrap through uint, so Skip(-1) moves BufferStart down one and moves Pos,
    /// posLimit and StreamEnd up one, leaving BufferStart + Pos unchanged.
    /// </summary>
    public void Skip(int subValue)
    {
      BufferStart += (uint)subValue;
      posLimit -= (uint)subValue;
      Pos -= (uint)subValue;
      StreamEnd -= (uint)subValue;
    }
  }
}
