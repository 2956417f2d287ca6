/*
 * Finds repeated byte sequences in an input stream for a dictionary compressor. It keeps a hash
 * table of recent positions and a binary search tree stored in a cyclic buffer over the history
 * window. The caller runs SetLevel, then SetupBuffers, attaches a stream and calls ResetMatcher
 * before any search. GetOptimumFast reports candidate matches at the current position, while
 * GetOptimumNormal only updates the structures for bytes being skipped; both advance one byte at a
 * time through AdvanceByte. Byte storage and positions come from the SlidingWindow base, and
 * Normalize rebases every stored position before Pos can overflow.
 */
using System;
using System.IO;

namespace App.Interop
{
  internal sealed class BtMatchFinder : SlidingWindow, IMatchFinder, IRangeEncoder
  {
    /// <summary>
    /// Slot of the current position in the cyclic tree; it moves in step with Pos and wraps to 0 at
    /// cyclicBufferSize.
    /// </summary>
    private uint cyclicBufferPos;
    private uint matchMaxLen;
    /// <summary>
    /// Tree links, two per cyclic slot: index 2*slot holds the child on the smaller side and
    /// 2*slot+1 the child on the larger side, with 0 meaning no child.
    /// </summary>
    private uint[] son;
    /// <summary>
    /// Heads of the hash chains, each the last position seen for a hash value; in four-byte mode
    /// the first 1024 entries serve two-byte hashes, the next 65536 serve three-byte hashes, and
    /// the main hash starts at fixHashSize.
    /// </summary>
    private uint[] hash;
    private uint hashMask;
    private uint cyclicBufferSize = 0;
    private uint cutValue = 0xFF;
    private uint hashSizeSum = 0;
    /// <summary>
    /// True selects layered two-, three- and four-byte hashing; false indexes the main table
    /// directly by the first two bytes.
    /// </summary>
    private bool hashArray = true;
    private uint numHashDirectBytes = 0;
    private uint minMatchCheck = 4;
    /// <summary>
    /// 66560 is 1024 + 65536, the room the two- and three-byte tables take ahead of the main hash.
    /// </summary>
    private uint fixHashSize = 66560;

    /// <summary>
    /// Levels above 2 choose four-byte hashing with a 4-byte minimum, and lower levels hash two
    /// bytes directly and accept 3. This must run before SetupBuffers, which sizes the hash from
    /// these fields.
    /// </summary>
    public void SetLevel(int level)
    {
      hashArray = level > 2;
      if (hashArray)
      {
        numHashDirectBytes = 0;
        minMatchCheck = 4;
        fixHashSize = 66560;
      }
      else
      {
        numHashDirectBytes = 2;
        minMatchCheck = 3;
        fixHashSize = 0;
      }
    }

    public void Attach(Stream inStream)
    {
      SetStream(inStream);
    }

    public void Detach()
    {
      ReleaseStream();
    }

    /// <summary>
    /// Init reads the first block and clearing the hash sets every head to 0. Skip(-1) then moves
    /// Pos up to 1 without changing the buffer index, so 0 is never a real position and always ends
    /// a chain through the curMatch &lt;= matchMinPos test.
    /// </summary>
    public void ResetMatcher()
    {
      Init();
      Array.Clear(hash, 0, (int)hashSizeSum);
      cyclicBufferPos = 0;
      Skip(-1);
    }

    /// <summary>
    /// Once Pos reaches int.MaxValue, Normalize rebases all positions so the uint arithmetic on
    /// them stays in range.
    /// </summary>
    public void AdvanceByte()
    {
      if (++cyclicBufferPos >= cyclicBufferSize)
        cyclicBufferPos = 0;
      MovePos();
      if (Pos == 0x7FFFFFFF)
        Normalize();
    }

    public byte GetByteAt(int index)
    {
      return GetByte(index);
    }

    /// <summary>
    /// distance is zero-based: 0 compares each byte with the one just before it.
    /// </summary>
    public uint FindMatch(int index, uint distance, uint limit)
    {
      return GetMatchLen(index, distance, limit);
    }

    public uint CountRemaining()
    {
      return GetAvailable();
    }

    /// <summary>
    /// Example: maxMatchLen 273 gives cutValue 16 + 136 = 152. The cyclic buffer has historySize +
    /// 1 slots, and the arrays are reallocated only when their size changes.
    /// </summary>
    public void SetupBuffers(uint historySize, uint keepAddBufferBefore, uint maxMatchLen, uint keepAddBufferAfter)
    {
      if (historySize > 2147483391u)
        throw new Exception();
      cutValue = 16 + (maxMatchLen >> 1);
      uint reserveSize = (historySize + keepAddBufferBefore + maxMatchLen + keepAddBufferAfter) / 2 + 256;
      Create(historySize + keepAddBufferBefore, maxMatchLen + keepAddBufferAfter, reserveSize);
      matchMaxLen = maxMatchLen;

      uint newCyclicBufferSize = historySize + 1;
      if (cyclicBufferSize != newCyclicBufferSize)
        son = new uint[(cyclicBufferSize = newCyclicBufferSize) * 2];

      // In two-byte mode the table has exactly 65536 entries, one for each possible two-byte
      // value.
      uint hashSize = 65536;
      if (hashArray)
      {
        // Rounds historySize - 1 up to an all-ones mask, halves it and keeps at least 16 bits. For
        // historySize 1048576, the value 1048575 spreads to 0xFFFFF and halves to 0x7FFFF, and the
        // 0xFFFF floor changes nothing. That gives a hashMask of 524287 and a table of 524288 +
        // 66560 = 590848 entries.
        hashSize = historySize - 1;
        hashSize |= hashSize >> 1;
        hashSize |= hashSize >> 2;
        hashSize |= hashSize >> 4;
        hashSize |= hashSize >> 8;
        hashSize >>= 1;
        hashSize |= 0xFFFF;
        if (hashSize > 16777216)
          hashSize >>= 1;
        hashMask = hashSize;
        hashSize++;
        hashSize += fixHashSize;
      }
      if (hashSize != hashSizeSum)
        hash = new uint[hashSizeSum = hashSize];
    }

    /// <summary>
    /// Fills distances with (length, distance - 1) pairs of strictly rising length and returns the
    /// number of entries written, which is always even. A result of 0 means no match, or fewer than
    /// minMatchCheck bytes left; the position still advances in that case.
    /// </summary>
    public uint GetOptimumFast(uint[] distances)
    {
      uint lenLimit;
      if (Pos + matchMaxLen <= StreamEnd)
      {
        lenLimit = matchMaxLen;
      }
      else
      {
        lenLimit = StreamEnd - Pos;
        if (lenLimit < minMatchCheck)
        {
          AdvanceByte();
          return 0;
        }
      }

      uint offset = 0;
      // Candidates at or below matchMinPos lie outside the history window and end the search.
      uint matchMinPos = Pos > cyclicBufferSize ? Pos - cyclicBufferSize : 0;
      uint cur = BufferStart + Pos;
      uint maxLen = 1;
      uint hash2Value = 0;
      uint hash3Value = 0;
      uint hashValue;

      if (hashArray)
      {
        uint temp = Crc32.crcTable[Buffer[cur]] ^ Buffer[cur + 1];
        hash2Value = temp & 1023;
        temp ^= (uint)Buffer[cur + 2] << 8;
        hash3Value = temp & 65535;
        hashValue = (temp ^ (Crc32.crcTable[Buffer[cur + 3]] << 5)) & hashMask;
      }
      else
      {
        hashValue = Buffer[cur] ^ ((uint)Buffer[cur + 1] << 8);
      }

      uint curMatch = hash[fixHashSize + hashValue];
      if (hashArray)
      {
        uint curMatch2 = hash[hash2Value];
        uint curMatch3 = hash[1024 + hash3Value];
        hash[hash2Value] = Pos;
        hash[1024 + hash3Value] = Pos;
        // Only the first byte is compared here; the remaining bytes are assumed from the matching
        // hash value.
        if (curMatch2 > matchMinPos && Buffer[BufferStart + curMatch2] == Buffer[cur])
        {
          distances[offset++] = maxLen = 2;
          distances[offset++] = Pos - curMatch2 - 1;
        }
        if (curMatch3 > matchMinPos && Buffer[BufferStart + curMatch3] == Buffer[cur])
        {
          // When both short hashes reach the same position, the length-3 pair overwrites the
          // length-2 pair.
          if (curMatch3 == curMatch2)
            offset -= 2;
          distances[offset++] = maxLen = 3;
          distances[offset++] = Pos - curMatch3 - 1;
          curMatch2 = curMatch3;
        }
        // If the best short candidate is also the main hash head, its pair is dropped and maxLen
        // is reset, so the tree walk reports that candidate with its full length.
        if (offset != 0 && curMatch2 == curMatch)
        {
          offset -= 2;
          maxLen = 1;
        }
      }

      hash[fixHashSize + hashValue] = Pos;

      // ptr1 and ptr0 are the still-open child slots for candidates that sort before and after the
      // current bytes; the current position becomes the new root for its hash.
      uint ptr0 = (cyclicBufferPos << 1) + 1;
      uint ptr1 = cyclicBufferPos << 1;
      uint len0, len1;
      // len0 and len1 are the prefix lengths already known to match on each side, so each
      // comparison can start at the smaller of the two.
      len0 = len1 = numHashDirectBytes;

      if (numHashDirectBytes != 0)
      {
        if (curMatch > matchMinPos && Buffer[BufferStart + curMatch + numHashDirectBytes] != Buffer[cur + numHashDirectBytes])
        {
          distances[offset++] = maxLen = numHashDirectBytes;
          distances[offset++] = Pos - curMatch - 1;
        }
      }

      uint count = cutValue;
      while (true)
      {
        if (curMatch <= matchMinPos || count-- == 0)
        {
          son[ptr0] = son[ptr1] = 0;
          break;
        }
        uint delta = Pos - curMatch;
        // Steps back delta slots in the cyclic buffer. Example: with size 8, current slot 2 and
        // delta 5, the slot is 2 - 5 + 8 = 5, which doubles to link index 10.
        uint cyclicPos = (delta <= cyclicBufferPos ? cyclicBufferPos - delta : cyclicBufferPos - delta + cyclicBufferSize) << 1;
        uint matchStart = BufferStart + curMatch;
        uint len = Math.Min(len0, len1);
        if (Buffer[matchStart + len] == Buffer[cur + len])
        {
          while (++len != lenLimit)
          {
            if (Buffer[matchStart + len] != Buffer[cur + len])
              break;
          }
          if (maxLen < len)
          {
            distances[offset++] = maxLen = len;
            distances[offset++] = delta - 1;
            // On a match of the full lenLimit, the current node takes over the old node's two
            // children and so replaces it in the tree.
            if (len == lenLimit)
            {
              son[ptr1] = son[cyclicPos];
              son[ptr0] = son[cyclicPos + 1];
              break;
            }
          }
        }
        // The first differing byte decides the side. A smaller candidate hangs on ptr1 and the
        // walk continues into its larger-side child; a larger candidate does the reverse.
        if (Buffer[matchStart + len] < Buffer[cur + len])
        {
          son[ptr1] = curMatch;
          ptr1 = cyclicPos + 1;
          curMatch = son[ptr1];
          len1 = len;
        }
        else
        {
          son[ptr0] = curMatch;
          ptr0 = cyclicPos;
          curMatch = son[ptr0];
          len0 = len;
        }
      }
      AdvanceByte();
      return offset;
    }

    /// <summary>
    /// Updates the hashes and the tree for num positions without reporting matches. The do-while
    /// needs num to be at least 1, because 0 wraps on the first decrement; the short-tail continue
    /// still counts toward num.
    /// </summary>
    public void GetOptimumNormal(uint num)
    {
      do
      {
        uint lenLimit;
        if (Pos + matchMaxLen <= StreamEnd)
        {
          lenLimit = matchMaxLen;
        }
        else
        {
          lenLimit = StreamEnd - Pos;
          if (lenLimit < minMatchCheck)
          {
            AdvanceByte();
            continue;
          }
        }

        uint matchMinPos = Pos > cyclicBufferSize ? Pos - cyclicBufferSize : 0;
        uint cur = BufferStart + Pos;
        uint hashValue;

        if (hashArray)
        {
          uint temp = Crc32.crcTable[Buffer[cur]] ^ Buffer[cur + 1];
          uint hash2Value = temp & 1023;
          hash[hash2Value] = Pos;
          temp ^= (uint)Buffer[cur + 2] << 8;
          uint hash3Value = temp & 65535;
          hash[1024 + hash3Value] = Pos;
          hashValue = (temp ^ (Crc32.crcTable[Buffer[cur + 3]] << 5)) & hashMask;
        }
        else
        {
          hashValue = Buffer[cur] ^ ((uint)Buffer[cur + 1] << 8);
        }

        uint curMatch = hash[fixHashSize + hashValue];
        hash[fixHashSize + hashValue] = Pos;

        uint ptr0 = (cyclicBufferPos << 1) + 1;
        uint ptr1 = cyclicBufferPos << 1;
        uint len0, len1;
        len0 = len1 = numHashDirectBytes;

        uint count = cutValue;
        while (true)
        {
          if (curMatch <= matchMinPos || count-- == 0)
          {
            son[ptr0] = son[ptr1] = 0;
            break;
          }
          uint delta = Pos - curMatch;
          uint cyclicPos = (delta <= cyclicBufferPos ? cyclicBufferPos - delta : cyclicBufferPos - delta + cyclicBufferSize) << 1;
          uint matchStart = BufferStart + curMatch;
          uint len = Math.Min(len0, len1);
          if (Buffer[matchStart + len] == Buffer[cur + len])
          {
            while (++len != lenLimit)
            {
              if (Buffer[matchStart + len] != Buffer[cur + len])
                break;
            }
            if (len == lenLimit)
            {
              son[ptr1] = son[cyclicPos];
              son[ptr0] = son[cyclicPos + 1];
              break;
            }
          }
          if (Buffer[matchStart + len] < Buffer[cur + len])
          {
            son[ptr1] = curMatch;
            ptr1 = cyclicPos + 1;
            curMatch = son[ptr1];
            len1 = len;
          }
          else
          {
            son[ptr0] = curMatch;
            ptr0 = cyclicPos;
            curMatch = son[ptr0];
            len0 = len;
          }
        }
        AdvanceByte();
      }
      while (--num != 0);
    }

    /// <summary>
    /// Positions at or below subValue fall out of the window and become 0, the empty marker; all
    /// others shift down by subValue.
    /// </summary>
    private void NormalizeLinks(uint[] items, uint numItems, uint subValue)
    {
      for (uint i = 0; i < numItems; i++)
      {
        uint value = items[i];
        if (value <= subValue)
          value = 0;
        else
          value -= subValue;
        items[i] = value;
      }
    }

    private void Normalize()
    {
      // After the shift Pos equals cyclicBufferSize and every surviving link is above 0. Skip
      // raises BufferStart by the same amount, so buffer indices stay where they were.
      uint subValue = Pos - cyclicBufferSize;
      NormalizeLinks(son, cyclicBufferSize * 2, subValue);
      NormalizeLinks(hash, hashSizeSum, subValue);
      Skip((int)subValue);
    }
  }
}
