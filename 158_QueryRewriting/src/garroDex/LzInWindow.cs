/*
 * Keeps a sliding byte window over an input stream so that the bytes around a cursor can be read
 * and compared. CreateWindow sizes the buffer as before + after + reserve bytes, SetStream and
 * Init load it, and MovePos advances the cursor, refilling past positionLimit and sliding kept
 * bytes to the front past lastSafePosition. CursorPos and StreamPos count from BlockStart, so the
 * cursor's buffer index is BlockStart + CursorPos. GetIndexByte and GetMatchLen read relative to
 * that index, and ReduceOffsets rebases the counters.
 */
using System.IO;

namespace garroDex
{
  internal class LzInWindow
  {

    public byte[] Buffer = null;

    private Stream stream = null;
    /// <summary>
    /// Highest cursor position that still has keepAfter bytes of lookahead loaded, or the end of
    /// the data once the stream has ended.
    /// </summary>
    private uint positionLimit;
    private bool streamEnded;

    /// <summary>
    /// Buffer index beyond which MovePos slides the window; it equals WindowSize - after, so sizes
    /// 4, 2 and 2 give 8 - 2 = 6.
    /// </summary>
    private uint lastSafePosition;
    public uint BlockStart = 0u;
    public uint WindowSize;
    public uint CursorPos;
    private uint keepBefore;
    private uint keepAfter;
    public uint StreamPos;

    public void MoveBlock()
    {
      // Slides the window so the oldest byte still needed (keepBefore behind the cursor, plus one
      // more when possible) moves to index 0; the buffer base BlockStart shrinks by the same offset so
      // absolute cursor positions stay valid.
      uint offset = BlockStart + this.CursorPos - keepBefore;
      if (offset != 0)
      {
        offset--;
      }

      uint count = (BlockStart + StreamPos) - offset;
      uint i = 0;

      for (; i < count; i++)
      {
        Buffer[i] = Buffer[offset + i];
      }

      BlockStart -= offset;
    }

    public virtual void ReadBlock()
    {
      if (streamEnded)
      {
        return;
      }

      while (true)
      {
        // Free space left in the buffer after the bytes already loaded: WindowSize - (BlockStart + StreamPos). The loop
        // keeps reading until this reaches zero or the stream ends.
        int size = ((0 - (int) BlockStart) + (int) this.WindowSize) - (int) StreamPos;

        if (size == 0)
        {
          break;
        }

        int read = stream.Read(Buffer, (int) (BlockStart + StreamPos), size);

        if (read == 0)
        {
          positionLimit = StreamPos;

          uint end = BlockStart + positionLimit;
          if (end > lastSafePosition)
          {
            positionLimit = lastSafePosition - BlockStart;
          }

          streamEnded = true;
          break;
        }

        StreamPos += (uint) read;

        // For example, with keepAfter 2, CursorPos 5 and StreamPos 10, positionLimit becomes 8.
        if (StreamPos >= (this.CursorPos + keepAfter))
        {
          positionLimit = StreamPos - keepAfter;
        }
      }
    }

    private void FreeBuffer()
    {
      Buffer = null;
    }

    public void CreateWindow(uint before, uint after, uint reserve)
    {
      keepBefore = before;
      keepAfter = after;

      uint size = before + after + reserve;
      // The buffer is reused when its size already matches; otherwise it is replaced and its
      // contents are discarded.
      if (Buffer == null || this.WindowSize != size)
      {
        FreeBuffer();
        this.WindowSize = size;
        Buffer = new byte[this.WindowSize];
      }
      lastSafePosition = this.WindowSize - after;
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
      BlockStart = 0;
      this.CursorPos = 0;
      StreamPos = 0;
      streamEnded = false;

      ReadBlock();
    }

    public void MovePos()
    {
      this.CursorPos++;

      if (this.CursorPos > positionLimit)
      {
        uint position = BlockStart + this.CursorPos;
        if (position > lastSafePosition)
        {
          MoveBlock();
        }

        ReadBlock();
      }
    }

    public byte GetIndexByte(int index)
    {
      return Buffer[BlockStart + this.CursorPos + index];
    }

    /// <summary>
    /// distance is incremented first, so distance 0 compares each byte with the one just before it.
    /// Once the stream has ended, limit is clipped to the data left: StreamPos 20, CursorPos 15,
    /// index 1 and limit 10 give a limit of 4.
    /// </summary>
    public uint GetMatchLen(int index, uint distance, uint limit)
    {
      if (streamEnded)
      {
        if ((this.CursorPos + index + limit) > StreamPos)
        {
          limit = StreamPos - (uint) (this.CursorPos + index);
        }
      }

      uint length = 0;

      distance++;

      uint start = BlockStart + this.CursorPos + (uint) index;
      while (length < limit && Buffer[start + length] == Buffer[start + length - distance])
      {
        length++;
      }

      return length;
    }

    public uint GetNumAvailableBytes()
    {
      return StreamPos - this.CursorPos;
    }

    /// <summary>
    /// BlockStart grows by amount while the other counters shrink by the same amount, so the buffer
    /// index BlockStart + CursorPos does not change.
    /// </summary>
    public void ReduceOffsets(int amount)
    {
      BlockStart += (uint) amount;
      positionLimit -= (uint) amount;
      this.CursorPos -= (uint) amount;
      StreamPos -= (uint) amount;
    }
  }
}
