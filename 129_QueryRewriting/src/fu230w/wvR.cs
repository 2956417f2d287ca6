/*
 * Binary-tree match finder for an LZMA encoder: for each position it hashes the next bytes, looks
 * up earlier positions stored under that hash, and walks a binary search tree kept in son to list
 * matches of growing length with their distances. vS must run first to size the tables, J picks a
 * direct 2-byte hash or 2-, 3- and 4-byte hashes, and XW clears the hash table before use. mn
 * reports matches while inserting the position, and ml only inserts, which skips bytes. F moves
 * the cyclic position on and calls Normalize when m reaches 2147483647.
 */
namespace fu230w
{
	using System;

	internal sealed class wvR : wvh, wvS, wnZ
	{
		/// <summary>
		/// Set to historySize + 1 by vS; son holds two links per entry.
		/// </summary>
		private uint cyclicBufferSize = 0u;

		private uint cyclicBufferPos;

		/// <summary>
		/// Limits how many tree nodes one search visits; vS sets it to 16 + maxMatchLen / 2, e.g.
		/// 16 + 136 = 152 for 273.
		/// </summary>
		private uint cutValue = 255u;

		private uint matchMaxLen;

		private uint[] son;

		private uint[] hash;

		private uint hashSizeSum = 0u;

		private uint hashMask;

		private bool hashArray = true;

		private uint numHashDirectBytes = 0u;

		/// <summary>
		/// When fewer bytes than this remain, the position is stepped over without a search.
		/// </summary>
		private uint minMatchCheck = 4u;

		/// <summary>
		/// 66560 = 1024 + 65536 slots for the 2-byte and 3-byte side tables that sit in front of
		/// the main hash; it is 0 in 2-byte mode.
		/// </summary>
		private uint fixHashSize = 66560u;

		public void J(int numHashBytes)
		{
			// More than 2 hash bytes selects the scheme with side tables and a 4-byte minimum
			// check; otherwise 2 bytes are hashed directly and 3 bytes are needed before
			// searching.
			if ((this.hashArray = (numHashBytes > 2)))
			{
				this.numHashDirectBytes = 0u;
				this.minMatchCheck = 4u;
				this.fixHashSize = 66560u;
			}
			else
			{
				this.numHashDirectBytes = 2u;
				this.minMatchCheck = 3u;
				this.fixHashSize = 0u;
			}
		}

		public void mS(System.IO.Stream stream)
		{
			this.G(stream);
		}

		public void XD()
		{
			this.d();
		}

		public void XW()
		{
			// Every hash slot is zeroed so that no stale position passes the window check, then
			// r(-1) is called.
			this.A();
			for (uint index = 0u; index < this.hashSizeSum; index++)
			{
				this.hash[index] = 0u;
			}
			this.cyclicBufferPos = 0u;
			this.r(-1);
		}

		public void F()
		{
			// The cyclic position wraps to 0 when it reaches cyclicBufferSize.
			if (++this.cyclicBufferPos >= this.cyclicBufferSize)
			{
				this.cyclicBufferPos = 0u;
			}
			this.y();
			if (this.m == 2147483647u)
			{
				this.Normalize();
			}
		}

		public byte mU(int index)
		{
			byte value = this.b(index);
			return value;
		}

		public uint YW(int index, uint distance, uint limit)
		{
			uint value = this.P(index, distance, limit);
			return value;
		}

		public uint Xt()
		{
			uint value = this.w();

			return value;
		}

		public void vS(uint historySize, uint keepAddBufferBefore, uint maxMatchLen, uint keepAddBufferAfter)
		{
			if (historySize > 2147483391u)
			{
				throw new System.Exception();
			}
			this.cutValue = 16u + (maxMatchLen >> 1);
			// e.g. sizes that add up to 1000 reserve 1000 / 2 + 256 = 756.
			uint reserveSize = (historySize + keepAddBufferBefore + maxMatchLen + keepAddBufferAfter) / 2u + 256u;
			this.N(historySize + keepAddBufferBefore, maxMatchLen + keepAddBufferAfter, reserveSize);
			this.matchMaxLen = maxMatchLen;
			uint newCyclicBufferSize = historySize + 1u;
			// son is reallocated only when the cycle size changes, with two uints per position.
			if (this.cyclicBufferSize != newCyclicBufferSize)
			{
				this.son = new uint[(this.cyclicBufferSize = newCyclicBufferSize) * 2u];
			}
			uint hashSize = 65536u;
			// Spreads the high bits of historySize - 1 downward, halves the result and keeps it at
			// least 65535; e.g. historySize 1048576 gives hashMask 0x7FFFF and 524288 + 66560
			// slots. In 2-byte mode there are 65536 slots, one for each byte pair.
			if (this.hashArray)
			{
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
				this.hashMask = hashSize;
				hashSize += 1u;
				hashSize += this.fixHashSize;
			}
			if (hashSize != this.hashSizeSum)
			{
				this.hash = new uint[this.hashSizeSum = hashSize];
			}
		}

		/// <summary>
		/// Writes (length, distance - 1) pairs into distances in order of growing length and
		/// returns the number of uints written, which is twice the number of matches.
		/// </summary>
		public uint mn(uint[] distances)
		{
			uint lenLimit;
			// lenLimit is matchMaxLen, or dkl - m when less remains; below minMatchCheck the
			// position is skipped and 0 is returned.
			if (this.m + this.matchMaxLen <= this.dkl)
			{
				lenLimit = this.matchMaxLen;
			}
			else
			{
				lenLimit = this.dkl - this.m;
				if (lenLimit < this.minMatchCheck)
				{
					this.F();
					return 0u;
				}
			}
			uint offset = 0u;
			// Stored positions at or below this value have left the cyclic window and end the
			// search.
			uint matchMinPos = (this.m > this.cyclicBufferSize) ? (this.m - this.cyclicBufferSize) : 0u;
			uint cur = this.dkk + this.m;
			uint maxLen = 1u;
			uint hash2Value = 0u;
			uint hash3Value = 0u;
			uint hashValue;
			if (this.hashArray)
			{
				// The first byte goes through wno.P; the low 10 bits give the 2-byte hash, 16 bits
				// with the third byte the 3-byte hash, and the fourth byte with hashMask the main
				// hash.
				uint temp = wno.P[this.dkj[cur]] ^ (uint)this.dkj[cur + 1u];
				hash2Value = (temp & 1023u);
				temp ^= (uint)this.dkj[cur + 2u] << 8;
				hash3Value = (temp & 65535u);
				hashValue = ((temp ^ (wno.P[this.dkj[cur + 3u]] << 5)) & this.hashMask);
			}
			else
			{
				hashValue = ((uint)this.dkj[cur] ^ ((uint)this.dkj[cur + 1u] << 8));
			}
			uint curMatch = this.hash[this.fixHashSize + hashValue];
			if (this.hashArray)
			{
				uint curMatch2 = this.hash[hash2Value];
				uint curMatch3 = this.hash[1024u + hash3Value];
				this.hash[hash2Value] = this.m;
				this.hash[1024u + hash3Value] = this.m;
				// Side-table hits count only inside the window and when their first byte matches;
				// a 3-byte hit at the same position as the 2-byte one replaces that pair.
				if (curMatch2 > matchMinPos && this.dkj[this.dkk + curMatch2] == this.dkj[cur])
				{
					distances[offset++] = (maxLen = 2u);
					distances[offset++] = this.m - curMatch2 - 1u;
				}
				if (curMatch3 > matchMinPos && this.dkj[this.dkk + curMatch3] == this.dkj[cur])
				{
					if (curMatch3 == curMatch2)
					{
						offset -= 2u;
					}
					distances[offset++] = (maxLen = 3u);
					distances[offset++] = this.m - curMatch3 - 1u;
					curMatch2 = curMatch3;
				}
				// If the main hash points to the same position, the tree walk reports it with its
				// full length, so the last short pair is dropped.
				if (offset != 0u && curMatch2 == curMatch)
				{
					offset -= 2u;
					maxLen = 1u;
				}
			}
			this.hash[this.fixHashSize + hashValue] = this.m;
			// The current position's two link slots in son, filled as the walk splits older
			// positions into those that sort before and after it.
			uint ptr0 = (this.cyclicBufferPos << 1) + 1u;
			uint ptr1 = this.cyclicBufferPos << 1;
			uint len0 = this.numHashDirectBytes;
			uint len1 = this.numHashDirectBytes;
			// In 2-byte mode a hash hit already matches 2 bytes; it is reported here as length 2
			// when the next byte differs.
			if (this.numHashDirectBytes != 0u && curMatch > matchMinPos && this.dkj[this.dkk + curMatch + this.numHashDirectBytes] != this.dkj[cur + this.numHashDirectBytes])
			{
				distances[offset++] = (maxLen = this.numHashDirectBytes);
				distances[offset++] = this.m - curMatch - 1u;
			}
			uint count = this.cutValue;
			while (true)
			{
				// When a candidate leaves the window or cutValue visits are used up, both open
				// links are closed with 0.
				if (curMatch <= matchMinPos || count-- == 0u)
				{
					this.son[ptr0] = (this.son[ptr1] = 0u);
					break;
				}
				uint delta = this.m - curMatch;
				// The candidate's slot in son, wrapping backward: with cyclicBufferPos 2, delta 5
				// and size 10 it is (2 - 5 + 10) * 2 = 14.
				uint cyclicPos = (((delta <= this.cyclicBufferPos) ? (this.cyclicBufferPos - delta) : (this.cyclicBufferPos - delta + this.cyclicBufferSize)) << 1);
				uint pby1 = this.dkk + curMatch;
				// Comparison can start at min(len0, len1), because every node on this path shares
				// at least that prefix with the current bytes.
				uint len = System.Math.Min(len0, len1);
				if (this.dkj[pby1 + len] == this.dkj[cur + len])
				{
					while ((len += 1u) != lenLimit && this.dkj[pby1 + len] == this.dkj[cur + len])
					{
					}
					if (maxLen < len)
					{
						distances[offset++] = (maxLen = len);
						distances[offset++] = delta - 1u;
						// A match of the full lenLimit can't be ordered further, so the
						// candidate's children are taken over and the walk stops.
						if (len == lenLimit)
						{
							this.son[ptr1] = this.son[cyclicPos];
							this.son[ptr0] = this.son[cyclicPos + 1u];
							break;
						}
					}
				}
				// A candidate that sorts lower fills the ptr1 link, and the walk goes on through
				// its second link; otherwise it fills ptr0 and the walk goes on through its first
				// link.
				if (this.dkj[pby1 + len] < this.dkj[cur + len])
				{
					this.son[ptr1] = curMatch;
					ptr1 = cyclicPos + 1u;
					curMatch = this.son[ptr1];
					len1 = len;
				}
				else
				{
					this.son[ptr0] = curMatch;
					ptr0 = cyclicPos;
					curMatch = this.son[ptr0];
					len0 = len;
				}
			}
			this.F();
			return offset;
		}

		/// <summary>
		/// Same tree insertion as mn without recording matches, repeated num times; it runs at
		/// least once and expects num to be at least 1.
		/// </summary>
		public void ml(uint num)
		{
			do
			{
				uint lenLimit;
				if (this.m + this.matchMaxLen <= this.dkl)
				{
					lenLimit = this.matchMaxLen;
				}
				else
				{
					lenLimit = this.dkl - this.m;
					if (lenLimit < this.minMatchCheck)
					{
						this.F();
						// continue inside do-while still reaches the num check, so a skipped
						// position counts toward num.
						continue;
					}
				}
				uint matchMinPos = (this.m > this.cyclicBufferSize) ? (this.m - this.cyclicBufferSize) : 0u;
				uint cur = this.dkk + this.m;
				uint hashValue;
				if (this.hashArray)
				{
					uint temp = wno.P[this.dkj[cur]] ^ (uint)this.dkj[cur + 1u];
					uint hash2Value = temp & 1023u;
					this.hash[hash2Value] = this.m;
					temp ^= (uint)this.dkj[cur + 2u] << 8;
					uint hash3Value = temp & 65535u;
					this.hash[1024u + hash3Value] = this.m;
					hashValue = ((temp ^ (wno.P[this.dkj[cur + 3u]] << 5)) & this.hashMask);
				}
				else
				{
					hashValue = ((uint)this.dkj[cur] ^ ((uint)this.dkj[cur + 1u] << 8));
				}
				uint curMatch = this.hash[this.fixHashSize + hashValue];
				this.hash[this.fixHashSize + hashValue] = this.m;
				uint ptr0 = (this.cyclicBufferPos << 1) + 1u;
				uint ptr1 = this.cyclicBufferPos << 1;
				uint len1;
				uint len0 = len1 = this.numHashDirectBytes;
				uint count = this.cutValue;
				while (true)
				{
					if (curMatch <= matchMinPos || count-- == 0u)
					{
						this.son[ptr0] = (this.son[ptr1] = 0u);
						break;
					}
					uint delta = this.m - curMatch;
					uint cyclicPos = (((delta <= this.cyclicBufferPos) ? (this.cyclicBufferPos - delta) : (this.cyclicBufferPos - delta + this.cyclicBufferSize)) << 1);
					uint pby1 = this.dkk + curMatch;
					uint len = System.Math.Min(len0, len1);
					if (this.dkj[pby1 + len] == this.dkj[cur + len])
					{
						while ((len += 1u) != lenLimit && this.dkj[pby1 + len] == this.dkj[cur + len])
						{
						}
						if (len == lenLimit)
						{
							this.son[ptr1] = this.son[cyclicPos];
							this.son[ptr0] = this.son[cyclicPos + 1u];
							break;
						}
					}
					if (this.dkj[pby1 + len] < this.dkj[cur + len])
					{
						this.son[ptr1] = curMatch;
						ptr1 = cyclicPos + 1u;
						curMatch = this.son[ptr1];
						len1 = len;
					}
					else
					{
						this.son[ptr0] = curMatch;
						ptr0 = cyclicPos;
						curMatch = this.son[ptr0];
						len0 = len;
					}
				}
				this.F();
			}
			while ((num = num - 1u) != 0u);
		}

		/// <summary>
		/// Subtracts subValue from each stored position and clears those at or below it to 0, which
		/// never passes the window check and so reads as empty.
		/// </summary>
		private void NormalizeLinks(uint[] items, uint numItems, uint subValue)
		{
			uint index = 0u;
			while (index < numItems)
			{
				uint value = items[index];
				if (value <= subValue)
				{
					value = 0u;
				}
				else
				{
					value -= subValue;
				}
				items[index] = value;
				index += 1u;
			}
		}

		private void Normalize()
		{
			// subValue is m - cyclicBufferSize, so positions still in the window stay above 0; r
			// then receives the same amount.
			uint subValue = this.m - this.cyclicBufferSize;
			this.NormalizeLinks(this.son, 2u * this.cyclicBufferSize, subValue);
			this.NormalizeLinks(this.hash, this.hashSizeSum, subValue);
			this.r((int)subValue);
		}
	}
}
