/*
 * Finds earlier occurrences of the bytes at the current window position, one position per call, on
 * top of the sliding buffer it inherits. Hash tables give the newest earlier position with the
 * same first two, three or four bytes. A binary search tree kept in _son, one node per window
 * slot, orders earlier positions by the bytes that follow them. Call UZ first (gD reads the mode
 * it picks), then gD to size the buffers, Uq to attach a stream and DZ to reset, before UM or UY.
 * Both of those insert the current position into the tree and then call Advance, which rebases
 * every stored position through Normalize when Pos reaches int.MaxValue.
 */
using System;
using System.IO;

namespace ixberia
{
    internal sealed class BinaryTreeMatchFinder : InputWindow, IjP, IjE
    {
        /// <summary>
        /// Tree slot of the current position. It moves with Pos and wraps to 0 at
        /// _cyclicBufferSize, so each slot is reused for the position exactly _cyclicBufferSize
        /// later.
        /// </summary>
        private uint _cyclicBufferPos;
        private uint _matchMaxLen;
        /// <summary>
        /// Two links per slot: index 2k holds the child whose following bytes compare smaller, and
        /// 2k+1 the larger one. Links are absolute positions, and 0 means no child, because 0 is
        /// never above matchMinPos.
        /// </summary>
        private uint[] _son;
        /// <summary>
        /// In four-byte mode the layout is 1024 two-byte heads, then 65536 three-byte heads from
        /// index 1024, then the main heads from _fixHashSize. Each entry is the last position whose
        /// prefix hashed there.
        /// </summary>
        private uint[] _hash;
        private uint _hashMask;

        public void UZ(int numHashBytes)
        {
            // More than two hash bytes selects the four-byte mode with two extra tables. Otherwise
            // the first two bytes index the main table directly, so they are already known to
            // match and comparisons start at offset 2.
            _hashArray = numHashBytes > 2;
            if (_hashArray)
            {
                _numHashDirectBytes = 0u;
                // _minMatchCheck is the fewest bytes that must remain before hashing. The
                // four-byte hash reads cur..cur+3, and the direct mode reads cur, cur+1 and cur+2.
                _minMatchCheck = 4u;
                // 66560 is 1024 + 65536, the space taken by the two-byte and three-byte tables
                // ahead of the main heads.
                _fixHashSize = 66560u;
            }
            else
            {
                _numHashDirectBytes = 2u;
                _minMatchCheck = 3u;
                _fixHashSize = 0u;
            }
        }

        public void Uq(Stream stream)
        {
            SetStream(stream);
        }

        public void qs()
        {
            ReleaseStream();
        }

        public void DZ()
        {
            // ReduceOffsets(-1) raises Pos, StreamPos and _posLimit by one and lowers BufferOffset
            // by one. The first byte then sits at Pos 1 with the same buffer index, leaving 0 free
            // as the empty link.
            Init();
            Array.Clear(_hash, 0, (int)_hashSizeSum);
            _cyclicBufferPos = 0u;
            ReduceOffsets(-1);
        }

        public void Advance()
        {
            // The slot wraps together with the position, so writing a node here replaces the one
            // for the position that has just left the window.
            if (++_cyclicBufferPos >= _cyclicBufferSize)
            {
                _cyclicBufferPos = 0u;
            }
            MovePos();
            // Normalize casts the subtraction amount to int, so rebasing is triggered at
            // int.MaxValue.
            if (Pos == 2147483647u)
            {
                Normalize();
            }
        }

        public byte Ul(int index)
        {
            return GetIndexByte(index);
        }

        public uint wf(int index, uint distance, uint limit)
        {
            return GetMatchLen(index, distance, limit);
        }

        public uint qR()
        {
            return GetNumAvailableBytes();
        }

        public void gD(uint historySize, uint keepAddBufferBefore, uint matchMaxLen, uint keepAddBufferAfter)
        {
            if (historySize > 2147483391u)
            {
                throw new Exception();
            }
            // _cutValue caps the tree nodes one search visits; for example, matchMaxLen 273 gives
            // 16 + 136 = 152.
            _cutValue = 16u + (matchMaxLen >> 1);
            // The buffer holds history plus keepAddBufferBefore behind Pos and matchMaxLen plus
            // keepAddBufferAfter ahead. It also reserves half of their sum plus 256 as free room
            // that can be filled before MoveBlock must shift data.
            uint windowReserveSize = (historySize + keepAddBufferBefore + matchMaxLen + keepAddBufferAfter) / 2u + 256u;
            Create(historySize + keepAddBufferBefore, matchMaxLen + keepAddBufferAfter, windowReserveSize);
            _matchMaxLen = matchMaxLen;
            // One slot more than historySize holds the current position along with the whole
            // history. _son is reallocated only when this size changes.
            uint cyclicBufferSize = historySize + 1u;
            if (_cyclicBufferSize != cyclicBufferSize)
            {
                _son = new uint[(_cyclicBufferSize = cyclicBufferSize) * 2u];
            }
            uint hashSize = 65536u;
            if (_hashArray)
            {
                // Spreads the top set bit of historySize-1 into the lower bits, halves the result,
                // and forces at least 16 one-bits. For example, historySize 2^22 gives 0x3FFFFF,
                // then 0x1FFFFF, so the mask is 2^21-1 and the main table gets 2^21 entries after
                // the 66560.
                hashSize = historySize - 1u;
                hashSize |= hashSize >> 1;
                hashSize |= hashSize >> 2;
                hashSize |= hashSize >> 4;
                hashSize |= hashSize >> 8;
                hashSize >>= 1;
                hashSize |= 65535u;
                if (hashSize > 16777216u)
                {
                    hashSize >>= 1;
                }
                _hashMask = hashSize;
                hashSize++;
                hashSize += _fixHashSize;
            }
            // The hash array is replaced only when the total size changes, so a repeated call with
            // the same sizes keeps the old array and its contents.
            if (hashSize != _hashSizeSum)
            {
                _hash = new uint[_hashSizeSum = hashSize];
            }
        }

        /// <summary>
        /// Writes (length, distance-1) pairs into distances and returns the number of uint entries
        /// written, which is twice the pair count. The position always advances, even when 0 is
        /// returned.
        /// </summary>
        public uint UM(uint[] distances)
        {
            uint lenLimit;
            // Matches are limited to matchMaxLen or to the bytes already read. For example, 10
            // bytes left with matchMaxLen 273 gives lenLimit 10, and fewer than _minMatchCheck
            // bytes skip the search because hashing would read past the data.
            if (Pos + _matchMaxLen <= StreamPos)
            {
                lenLimit = _matchMaxLen;
            }
            else
            {
                lenLimit = StreamPos - Pos;
                if (lenLimit < _minMatchCheck)
                {
                    Advance();
                    return 0u;
                }
            }

            uint offset = 0u;
            // Candidates at or below matchMinPos have left the window, or are the empty link 0, so
            // they end the search.
            uint matchMinPos = (Pos > _cyclicBufferSize) ? (Pos - _cyclicBufferSize) : 0u;
            uint cur = BufferOffset + Pos;
            // Starting at 1 lets any candidate of length 2 or more be reported.
            uint maxLen = 1u;
            uint hash2Value = 0u;
            uint hash3Value = 0u;
            uint hashValue;
            if (_hashArray)
            {
                // The two-, three- and four-byte hashes share one running value built from the CRC
                // table. The two-byte hash keeps 10 bits, the three-byte hash 16 bits, and the
                // main hash the bits in _hashMask.
                uint temp = Crc32Calculator.Table[BufferBase[cur]] ^ BufferBase[cur + 1u];
                hash2Value = temp & 1023u;
                temp ^= (uint)BufferBase[cur + 2u] << 8;
                hash3Value = temp & 65535u;
                hashValue = (temp ^ (Crc32Calculator.Table[BufferBase[cur + 3u]] << 5)) & _hashMask;
            }
            else
            {
                // The index is the first two bytes, 0 to 65535, so any head found there already
                // matches in those two bytes.
                hashValue = BufferBase[cur] ^ ((uint)BufferBase[cur + 1u] << 8);
            }

            uint curMatch = _hash[_fixHashSize + hashValue];
            if (_hashArray)
            {
                // The old heads are read before Pos overwrites them, so they name the nearest
                // earlier positions with the same prefix.
                uint curMatch2 = _hash[hash2Value];
                uint curMatch3 = _hash[1024u + hash3Value];
                _hash[hash2Value] = Pos;
                _hash[1024u + hash3Value] = Pos;
                // Only the first byte is compared here, so a pair is reported when the hashes
                // agree and that one byte is equal.
                if (curMatch2 > matchMinPos && BufferBase[BufferOffset + curMatch2] == BufferBase[cur])
                {
                    distances[offset++] = maxLen = 2u;
                    distances[offset++] = Pos - curMatch2 - 1u;
                }
                if (curMatch3 > matchMinPos && BufferBase[BufferOffset + curMatch3] == BufferBase[cur])
                {
                    // When both tables point at the same position, the length-2 pair is
                    // overwritten by the length-3 pair.
                    if (curMatch3 == curMatch2)
                    {
                        offset -= 2u;
                    }
                    distances[offset++] = maxLen = 3u;
                    distances[offset++] = Pos - curMatch3 - 1u;
                    curMatch2 = curMatch3;
                }
                // A hash pair whose position equals the main head is dropped, because the tree
                // walk starts at that head and measures its real length. Resetting maxLen to 1
                // lets the walk add it back.
                if (offset != 0u && curMatch2 == curMatch)
                {
                    offset -= 2u;
                    maxLen = 1u;
                }
            }

            _hash[_fixHashSize + hashValue] = Pos;

            // The current position becomes the new root, and the old tree is split beneath it
            // during the walk. ptr1 is the open link for smaller subtrees and ptr0 the one for
            // larger subtrees.
            uint ptr0 = (_cyclicBufferPos << 1) + 1u;
            uint ptr1 = _cyclicBufferPos << 1;
            uint len0, len1;
            // len1 and len0 are the prefix lengths already shared with the smaller and larger
            // sides. Any node between them shares at least the minimum of the two, so comparison
            // can start there.
            len0 = len1 = _numHashDirectBytes;

            // In direct mode, a length-2 pair is reported here only when byte 2 differs. If byte 2
            // is equal, the tree walk reports the same candidate with a longer length.
            if (_numHashDirectBytes != 0u)
            {
                if (curMatch > matchMinPos)
                {
                    if (BufferBase[BufferOffset + curMatch + _numHashDirectBytes] != BufferBase[cur + _numHashDirectBytes])
                    {
                        distances[offset++] = maxLen = _numHashDirectBytes;
                        distances[offset++] = Pos - curMatch - 1u;
                    }
                }
            }

            uint count = _cutValue;
            while (true)
            {
                // Running out of count or candidates closes both open links with 0, which drops
                // whatever lay deeper in the old tree.
                if (curMatch <= matchMinPos || count-- == 0u)
                {
                    _son[ptr0] = _son[ptr1] = 0u;
                    break;
                }
                uint delta = Pos - curMatch;
                // The candidate's slot is delta slots back from the current slot, with wraparound,
                // then doubled to index its link pair. For example, slot 3, delta 5 and size 100
                // give slot 98, index 196.
                uint cyclicPos = ((delta <= _cyclicBufferPos) ?
                    (_cyclicBufferPos - delta) :
                    (_cyclicBufferPos - delta + _cyclicBufferSize)) << 1;
                uint pby1 = BufferOffset + curMatch;
                uint len = Math.Min(len0, len1);
                if (BufferBase[pby1 + len] == BufferBase[cur + len])
                {
                    while (++len != lenLimit)
                    {
                        if (BufferBase[pby1 + len] != BufferBase[cur + len])
                        {
                            break;
                        }
                    }
                    if (maxLen < len)
                    {
                        distances[offset++] = maxLen = len;
                        distances[offset++] = delta - 1u;
                        // A match that reaches lenLimit equals the current bytes as far as they
                        // can be compared. The candidate's two subtrees are adopted directly, and
                        // the candidate drops out of the tree in favor of the current position.
                        if (len == lenLimit)
                        {
                            _son[ptr1] = _son[cyclicPos];
                            _son[ptr0] = _son[cyclicPos + 1u];
                            break;
                        }
                    }
                }
                // The first differing byte decides the side. A smaller candidate goes on the
                // smaller side and the walk continues into its larger child; a larger candidate
                // does the reverse.
                if (BufferBase[pby1 + len] < BufferBase[cur + len])
                {
                    _son[ptr1] = curMatch;
                    ptr1 = cyclicPos + 1u;
                    curMatch = _son[ptr1];
                    len1 = len;
                }
                else
                {
                    _son[ptr0] = curMatch;
                    ptr0 = cyclicPos;
                    curMatch = _son[ptr0];
                    len0 = len;
                }
            }
            Advance();
            return offset;
        }

        /// <summary>
        /// Inserts num consecutive positions into the heads and the tree without reporting matches,
        /// advancing once per position.
        /// </summary>
        public void UY(uint num)
        {
            do
            {
                uint lenLimit;
                if (Pos + _matchMaxLen <= StreamPos)
                {
                    lenLimit = _matchMaxLen;
                }
                else
                {
                    lenLimit = StreamPos - Pos;
                    if (lenLimit < _minMatchCheck)
                    {
                        Advance();
                        // In a do-while, continue jumps to the loop test, so a position skipped
                        // near the end of data still counts against num.
                        continue;
                    }
                }

                uint matchMinPos = (Pos > _cyclicBufferSize) ? (Pos - _cyclicBufferSize) : 0u;
                uint cur = BufferOffset + Pos;

                uint hashValue;
                if (_hashArray)
                {
                    uint temp = Crc32Calculator.Table[BufferBase[cur]] ^ BufferBase[cur + 1u];
                    uint hash2Value = temp & 1023u;
                    // All heads are overwritten at once here, because no match list has to be read
                    // from them.
                    _hash[hash2Value] = Pos;
                    temp ^= (uint)BufferBase[cur + 2u] << 8;
                    uint hash3Value = temp & 65535u;
                    _hash[1024u + hash3Value] = Pos;
                    hashValue = (temp ^ (Crc32Calculator.Table[BufferBase[cur + 3u]] << 5)) & _hashMask;
                }
                else
                {
                    hashValue = BufferBase[cur] ^ ((uint)BufferBase[cur + 1u] << 8);
                }

                uint curMatch = _hash[_fixHashSize + hashValue];
                _hash[_fixHashSize + hashValue] = Pos;

                uint ptr0 = (_cyclicBufferPos << 1) + 1u;
                uint ptr1 = _cyclicBufferPos << 1;
                uint len0, len1;
                len0 = len1 = _numHashDirectBytes;

                uint count = _cutValue;
                while (true)
                {
                    if (curMatch <= matchMinPos || count-- == 0u)
                    {
                        _son[ptr0] = _son[ptr1] = 0u;
                        break;
                    }
                    uint delta = Pos - curMatch;
                    uint cyclicPos = ((delta <= _cyclicBufferPos) ?
                        (_cyclicBufferPos - delta) :
                        (_cyclicBufferPos - delta + _cyclicBufferSize)) << 1;
                    uint pby1 = BufferOffset + curMatch;
                    uint len = Math.Min(len0, len1);
                    if (BufferBase[pby1 + len] == BufferBase[cur + len])
                    {
                        while (++len != lenLimit)
                        {
                            if (BufferBase[pby1 + len] != BufferBase[cur + len])
                            {
                                break;
                            }
                        }
                        // Any match reaching lenLimit replaces the candidate, since no maxLen
                        // check applies when nothing is reported.
                        if (len == lenLimit)
                        {
                            _son[ptr1] = _son[cyclicPos];
                            _son[ptr0] = _son[cyclicPos + 1u];
                            break;
                        }
                    }
                    if (BufferBase[pby1 + len] < BufferBase[cur + len])
                    {
                        _son[ptr1] = curMatch;
                        ptr1 = cyclicPos + 1u;
                        curMatch = _son[ptr1];
                        len1 = len;
                    }
                    else
                    {
                        _son[ptr0] = curMatch;
                        ptr0 = cyclicPos;
                        curMatch = _son[ptr0];
                        len0 = len;
                    }
                }
                Advance();
            }
            while (--num != 0u);
        }

        /// <summary>
        /// Links at or below subValue point outside the kept window and become the empty link 0.
        /// Every other link is shifted down by subValue.
        /// </summary>
        private void NormalizeLinks(uint[] items, uint numItems, uint subValue)
        {
            for (uint i = 0; i < numItems; i++)
            {
                uint value = items[i];
                if (value <= subValue)
                {
                    value = 0u;
                }
                else
                {
                    value -= subValue;
                }
                items[i] = value;
            }
        }

        private void Normalize()
        {
            // Keeps exactly the last _cyclicBufferSize positions. For example, Pos 2147483647 with
            // size 1048577 gives subValue 2146435070, after which Pos becomes 1048577.
            uint subValue = Pos - _cyclicBufferSize;
            NormalizeLinks(_son, _cyclicBufferSize * 2u, subValue);
            NormalizeLinks(_hash, _hashSizeSum, subValue);
            // ReduceOffsets adds the same amount to BufferOffset, so every buffer index stays the
            // same.
            ReduceOffsets((int)subValue);
        }

        /// <summary>
        /// These defaults equal the four-byte mode that UZ sets, and gD replaces _cutValue.
        /// </summary>
        private uint _cyclicBufferSize = 0u;
        private uint _cutValue = 255u;
        private uint _hashSizeSum = 0u;
        private bool _hashArray = true;
        private uint _numHashDirectBytes = 0u;
        private uint _minMatchCheck = 4u;
        private uint _fixHashSize = 66560u;
    }
}
