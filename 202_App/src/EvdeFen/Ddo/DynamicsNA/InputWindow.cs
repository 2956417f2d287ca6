/*
 * Keeps a block of stream bytes in one buffer so a compressor can look back keepBefore bytes and
 * ahead keepAfter bytes from the current position. Create sizes the buffer, SetStream attaches the
 * source and Init fills the first block, in that order. MovePosition advances one byte and, once
 * past positionLimit, slides the kept bytes to the front with MoveBlock and reads more. Position,
 * StreamPosition and positionLimit count from BufferOffset, so only their sums with it index
 * Buffer.
 */
namespace EvdeFen.Ddo.DynamicsNA {
  using System;
  using System.Collections.Concurrent;
  using System.Data.Common;
  using System.IO;
  using System.ComponentModel.Design;
  using System.Diagnostics.CodeAnalysis;
  using System.Security.Permissions;
  using System.Security.Principal;
  using System.Windows.Forms;
  using System.Data.SqlTypes;
  using EvdeFen.Ddo.DynamicsNA.Utilities;

  // Sliding window over an input stream, used when compressing
  class InputWindow {
    private Stream stream;
    private uint positionLimit;
    private bool streamEnded;
    private uint lastSafePosition;
    public uint BufferOffset;
    public uint BlockSize;
    public uint Position;
    private uint keepBefore;
    private uint keepAfter;
    public uint StreamPosition;
    public byte[] Buffer = null;

    public void MoveBlock() {
      // Keeps keepBefore bytes before Position plus one more. Example: BufferOffset 0, Position
      // 10, StreamPosition 16 and keepBefore 4 give offset 5, so 11 bytes are copied from index 5
      // to index 0; BufferOffset wraps to 0 - 5 in uint arithmetic, so BufferOffset + Position is
      // now 5.
      uint offset = BufferOffset + Position - keepBefore;
      if (offset != 0) {
        offset--;
      }
      uint count = BufferOffset + StreamPosition - offset;
      for (uint i = 0; i < count; i++) {
        Buffer[i] = Buffer[offset + i];
      }
      BufferOffset -= offset;
    }

    public virtual void ReadBlock() {
      if (streamEnded) {
        return;
      }
      while (true) {
        int size = (int)BlockSize - (int)BufferOffset - (int)StreamPosition;
        if (size == 0) {
          return;
        }
        int read = stream.Read(Buffer, (int)(BufferOffset + StreamPosition), size);
        if (read == 0) {
          positionLimit = StreamPosition;
          // At end of stream the limit stops at the data read but never past lastSafePosition, so
          // MovePosition still compacts the buffer when needed.
          if (BufferOffset + positionLimit > lastSafePosition) {
            positionLimit = lastSafePosition - BufferOffset;
          }
          streamEnded = true;
          return;
        }
        StreamPosition += (uint)read;
        // positionLimit moves up only once keepAfter bytes are buffered beyond Position.
        if (StreamPosition >= Position + keepAfter) {
          positionLimit = StreamPosition - keepAfter;
        }
      }
    }

    private void Free() {
      Buffer = null;
    }

    public void Create(uint keepBefore, uint keepAfter, uint reserve) {
      this.keepBefore = keepBefore;
      this.keepAfter = keepAfter;
      uint size = keepBefore + keepAfter + reserve;
      if (Buffer == null || BlockSize != size) {
        Free();
        BlockSize = size;
        Buffer = new byte[BlockSize];
      }
      lastSafePosition = BlockSize - keepAfter;
    }

    public void SetStream(Stream stream) {
      this.stream = stream;
    }

    public void ReleaseStream() {
      stream = null;
    }

    public void Init() {
      BufferOffset = 0;
      Position = 0;
      StreamPosition = 0;
      streamEnded = false;
      ReadBlock();
    }

    public void MovePosition() {
      Position++;
      if (Position > positionLimit) {
        if (BufferOffset + Position > lastSafePosition) {
          MoveBlock();
        }
        ReadBlock();
      }
    }

    public byte GetIndexByte(int index) {
      return Buffer[BufferOffset + Position + index];
    }

    /// <summary>
    /// distance is zero-based, so 0 compares each byte with the one just before it; after the
    /// stream has ended, limit is cut so the scan never passes StreamPosition.
    /// </summary>
    public uint GetMatchLength(int index, uint distance, uint limit) {
      if (streamEnded) {
        if (Position + index + limit > StreamPosition) {
          limit = StreamPosition - (uint)(Position + index);
        }
      }
      distance++;
      uint start = BufferOffset + Position + (uint)index;
      uint length = 0;
      while (length < limit && Buffer[start + length] == Buffer[start + length - distance]) {
        length++;
      }
      return length;
    }

    public uint GetAvailableBytes() {
      return StreamPosition - Position;
    }

    public void ReduceOffsets(int subValue) {
      // Adding to BufferOffset while subtracting the same amount from the relative counters leaves
      // every absolute buffer index unchanged.
      BufferOffset += (uint)subValue;
      positionLimit -= (uint)subValue;
      Position -= (uint)subValue;
      StreamPosition -= (uint)subValue;
    }
  }
}
