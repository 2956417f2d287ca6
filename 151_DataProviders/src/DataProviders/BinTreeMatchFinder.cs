/*
 * Finds earlier occurrences of the bytes at the cursor in a sliding input window, using hash
 * tables to pick a first candidate and a binary tree with one node per window position.
 * SetChecksumState sizes the window, tree and hash arrays and must run before Start, which reads
 * the first block and clears the hashes. Each ComputeChecksum call reports the matches at the
 * cursor and advances one byte; UpdateChecksum advances without reporting. Both insert the current
 * position into the tree, and all stored positions are rebased once the cursor reaches
 * int.MaxValue.
 */
namespace DataProviders {
using System;


internal sealed class BinTreeMatchFinder : LzInWindow, IChecksumStream, IByteStreamCodec
{
    
    
    private uint cyclicBufferPos;
	
	private uint matchMaxLen;
	
	/// <summary>
	/// Tree links, two per cyclic slot: index 2*slot holds the child that compares lower and
	/// 2*slot+1 the child that compares higher; 0 means no node.
	/// </summary>
	private uint[] son;
	
	/// <summary>
	/// In four-byte mode this holds 1024 two-byte heads, then 65536 three-byte heads, then the main
	/// table starting at fixHashSize (1024 + 65536 = 66560). In two-byte mode it holds only the
	/// direct table. Each entry is the last position seen with that hash.
	/// </summary>
	private uint[] hash;
	
	private uint hashMask;
    /// <summary>
    /// Selects the hash mode and must run before SetChecksumState. More than two hash bytes selects
    /// the four-byte hash with its side tables; otherwise two bytes index the table directly, and
    /// those two bytes are then known to match.
    /// </summary>
    public new void ReduceOffsets(int numHashBytes)
    {
        this.hashArray = (numHashBytes > 2);
        
        if (this.hashArray)
        {
            this.numHashDirectBytes = 0u;
            this.minMatchLen = 4u;
            this.fixHashSize = 66560u;
        }
        else
        {
            this.numHashDirectBytes = 2u;
            this.minMatchLen = 3u;
            this.fixHashSize = 0u;
        }
    }
    
    public void Attach(System.IO.Stream stream)
	{
        this.SetStream(stream);
	}
	
	public void Finish()
	{
		this.ReleaseStream();
	}
	
	public void Start()
	{
		this.Init();
		Array.Clear(this.hash, 0, (int)this.hashSizeSum);
		this.cyclicBufferPos = 0u;
		// Passing -1 wraps as uint, adding 1 to CursorPos and subtracting 1 from BlockStart. No
		// real position is then stored as 0, the value that marks an empty hash or tree slot.
		base.ReduceOffsets(-1);
	}
	
	/// <summary>
	/// Hides the base MoveBlock: it advances the cyclic slot in step with the cursor. MovePos
	/// inside the base still calls the base buffer shift.
	/// </summary>
	public new void MoveBlock()
	{
		uint nextPos;
		this.cyclicBufferPos = (nextPos = this.cyclicBufferPos + 1u);
		if (nextPos >= this.cyclicBufferSize)
		{
			this.cyclicBufferPos = 0u;
		}
		this.MovePos();
		if (this.CursorPos == 2147483647u)
		{
			this.Normalize();
		}
	}
	
	public byte ReadByteAt(int index)
	{
		return this.GetIndexByte(index);
	}
	
	public uint Transform(int index, uint distance, uint limit)
	{
		uint result = this.GetMatchLen(index, distance, limit);
		return result;
	}
	
	public uint GetState()
	{
		uint result = this.GetNumAvailableBytes();
		return result;
	}
	
	/// <summary>
	/// Rejects history sizes above the fixed limit. cutValue bounds the tree steps per byte: a
	/// maxMatchLen of 273 gives 16 + 136 = 152.
	/// </summary>
	public void SetChecksumState(uint historySize, uint keepAddBufferBefore, uint maxMatchLen, uint keepAddBufferAfter)
	{
		if (historySize > 2147483391u)
		{
			throw new System.Exception();
		}
		this.cutValue = 16u + (maxMatchLen >> 1);
		uint windowReserveSize = (historySize + keepAddBufferBefore + maxMatchLen + keepAddBufferAfter) / 2u + 256u;
		base.CreateWindow(historySize + keepAddBufferBefore, maxMatchLen + keepAddBufferAfter, windowReserveSize);
		this.matchMaxLen = maxMatchLen;
		uint newCyclicBufferSize = historySize + 1u;
		if (this.cyclicBufferSize != newCyclicBufferSize)
		{
            this.cyclicBufferSize = newCyclicBufferSize;
            this.son = new uint[this.cyclicBufferSize * 2u];
        }
        uint hashSize = 65536u;
		if (this.hashArray)
		{
			// Turns historySize - 1 into a mask of at least 16 bits. For historySize 1048576:
			// 1048575 is already all ones, >> 1 gives 524287, so hashMask is 524287 and the table
			// holds 524288 + 66560 = 590848 entries.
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
            this.hashSizeSum = hashSize;
            this.hash = new uint[this.hashSizeSum];
		}
	}
	
	/// <summary>
	/// Writes (length, distance - 1) pairs with strictly increasing lengths into distances, then
	/// advances one byte. Returns the number of uint values written, which is twice the number of
	/// pairs.
	/// </summary>
	public uint ComputeChecksum(uint[] distances)
	{
		uint result;
		uint lenLimit;
		if (this.CursorPos + this.matchMaxLen <= this.StreamPos)
		{
			lenLimit = this.matchMaxLen;
		}
		else
		{
			lenLimit = this.StreamPos - this.CursorPos;
			if (lenLimit < this.minMatchLen)
			{
				this.MoveBlock();
				result = 0u;
				return result;
			}
		}
		uint offset = 0u;
		uint matchMinPos = (this.CursorPos > this.cyclicBufferSize) ? (this.CursorPos - this.cyclicBufferSize) : 0u;
		uint cur = this.BlockStart + this.CursorPos;
		uint maxLen = 1u;
		uint hash2Value = 0u;
		uint hash3Value = 0u;
		uint hashValue;
		if (this.hashArray)
		{
			hashValue = Crc32Calculator.Table[this.Buffer[cur]] ^ (uint)this.Buffer[cur + 1u];
			hash2Value = (hashValue & 1023u);
			hashValue ^= (uint)this.Buffer[cur + 2u] << 8;
			hash3Value = (hashValue & 65535u);
			hashValue ^= Crc32Calculator.Table[this.Buffer[cur + 3u]] << 5;
			hashValue &= this.hashMask;
		}
		else
		{
			hashValue = ((uint)this.Buffer[cur] ^ (uint)this.Buffer[cur + 1u] << 8);
		}
		uint curMatch = this.hash[this.fixHashSize + hashValue];
		if (this.hashArray)
		{
			uint curMatch2 = this.hash[hash2Value];
			uint curMatch3 = this.hash[1024u + hash3Value];
			this.hash[hash2Value] = this.CursorPos;
			this.hash[1024u + hash3Value] = this.CursorPos;
			// With the first byte equal, an equal side hash forces the next one or two bytes
			// equal. That is because b1 and b2 fill bits whose mask from the first byte's table
			// entry is already fixed, so only the first byte is compared.
			if (curMatch2 > matchMinPos && this.Buffer[this.BlockStart + curMatch2] == this.Buffer[cur])
			{
				distances[offset++] = (maxLen = 2u);
				distances[offset++] = this.CursorPos - curMatch2 - 1u;
			}
			if (curMatch3 > matchMinPos && this.Buffer[this.BlockStart + curMatch3] == this.Buffer[cur])
			{
				if (curMatch3 == curMatch2)
				{
					offset -= 2u;
				}
				distances[offset++] = (maxLen = 3u);
				distances[offset++] = this.CursorPos - curMatch3 - 1u;
				curMatch2 = curMatch3;
			}
			// If the last short hit is the main-hash candidate, its pair is dropped, because the
			// tree walk starts at that position and reports its full length.
			if (offset != 0u && curMatch2 == curMatch)
			{
				offset -= 2u;
				maxLen = 1u;
			}
		}
		this.hash[this.fixHashSize + hashValue] = this.CursorPos;
		// The new node is the tree root. ptr1 and ptr0 mark where the next lower and higher
		// candidates get linked. len1 and len0 are prefix lengths already known on each side, so
		// comparison starts at their minimum.
		uint ptr0 = (this.cyclicBufferPos << 1) + 1u;
		uint ptr1 = this.cyclicBufferPos << 1;
		uint len1;
		uint len0 = len1 = this.numHashDirectBytes;
		// In two-byte mode the direct hash guarantees two equal bytes. If the third differs, the
		// tree loop reports nothing at length 2, so that pair is added here.
		if (this.numHashDirectBytes != 0u && curMatch > matchMinPos && this.Buffer[this.BlockStart + curMatch + this.numHashDirectBytes] != this.Buffer[cur + this.numHashDirectBytes])
		{
			distances[offset++] = (maxLen = this.numHashDirectBytes);
			distances[offset++] = this.CursorPos - curMatch - 1u;
		}
		for (uint count = this.cutValue; ; )
		{
			if (curMatch <= matchMinPos || count-- == 0u)
			{
				this.son[ptr0] = (this.son[ptr1] = 0u);
				break;
			}
			uint delta = this.CursorPos - curMatch;
			// Counts back delta slots from the current one with wraparound: slot 3, delta 5, size
			// 10 gives 3 - 5 + 10 = 8, which is index 16.
			uint cyclicPos = ((delta <= this.cyclicBufferPos) ? (this.cyclicBufferPos - delta) : (this.cyclicBufferPos - delta + this.cyclicBufferSize)) << 1;
			uint matchStart = this.BlockStart + curMatch;
			uint len = System.Math.Min(len0, len1);
			if (this.Buffer[matchStart + len] == this.Buffer[cur + len])
			{
				while ((len += 1u) != lenLimit && this.Buffer[matchStart + len] == this.Buffer[cur + len])
				{
				}
				if (maxLen < len)
				{
					distances[offset++] = (maxLen = len);
					distances[offset++] = delta - 1u;
					// On a full-length match the new node takes over both subtrees of the
					// candidate, which then drops out of the tree.
					if (len == lenLimit)
					{
						this.son[ptr1] = this.son[cyclicPos];
						this.son[ptr0] = this.son[cyclicPos + 1u];
						break;
					}
				}
			}
			if (this.Buffer[matchStart + len] < this.Buffer[cur + len])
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
		this.MoveBlock();
		result = offset;
		return result;
	}
	
	/// <summary>
	/// Inserts num positions like ComputeChecksum but records no matches. The body runs before num
	/// is checked, and a skipped short tail position still counts toward num.
	/// </summary>
	public void UpdateChecksum(uint num)
	{
		do
		{
			uint lenLimit;
			if (this.CursorPos + this.matchMaxLen <= this.StreamPos)
			{
				lenLimit = this.matchMaxLen;
			}
			else
			{
				lenLimit = this.StreamPos - this.CursorPos;
				if (lenLimit < this.minMatchLen)
				{
					this.MoveBlock();
					continue;
				}
			}
			uint matchMinPos = (this.CursorPos > this.cyclicBufferSize) ? (this.CursorPos - this.cyclicBufferSize) : 0u;
			uint cur = this.BlockStart + this.CursorPos;
			uint hash2Value;
			uint hash3Value;
			uint hashValue;
			if (this.hashArray)
			{
				uint temp = Crc32Calculator.Table[this.Buffer[cur]] ^ (uint)this.Buffer[cur + 1u];
				hash2Value = (temp & 1023u);
				this.hash[hash2Value] = this.CursorPos;
				temp ^= (uint)this.Buffer[cur + 2u] << 8;
				hash3Value = (temp & 65535u);
				this.hash[1024u + hash3Value] = this.CursorPos;
				temp ^= Crc32Calculator.Table[this.Buffer[cur + 3u]] << 5;
				hashValue = (temp & this.hashMask);
			}
			else
			{
				hashValue = ((uint)this.Buffer[cur] ^ (uint)this.Buffer[cur + 1u] << 8);
			}
			uint curMatch = this.hash[this.fixHashSize + hashValue];
			this.hash[this.fixHashSize + hashValue] = this.CursorPos;
			uint ptr0 = (this.cyclicBufferPos << 1) + 1u;
			uint ptr1 = this.cyclicBufferPos << 1;
			uint len1;
			uint len0 = len1 = this.numHashDirectBytes;
			for (uint count = this.cutValue; ; )
			{
				if (curMatch <= matchMinPos || count-- == 0u)
				{
					this.son[ptr0] = (this.son[ptr1] = 0u);
					break;
				}
				uint delta = this.CursorPos - curMatch;
				uint cyclicPos = ((delta <= this.cyclicBufferPos) ? (this.cyclicBufferPos - delta) : (this.cyclicBufferPos - delta + this.cyclicBufferSize)) << 1;
				uint matchStart = this.BlockStart + curMatch;
				uint len = System.Math.Min(len0, len1);
				if (this.Buffer[matchStart + len] == this.Buffer[cur + len])
				{
					while ((len += 1u) != lenLimit && this.Buffer[matchStart + len] == this.Buffer[cur + len])
					{
					}
					if (len == lenLimit)
					{
						this.son[ptr1] = this.son[cyclicPos];
						this.son[ptr0] = this.son[cyclicPos + 1u];
						break;
					}
				}
				if (this.Buffer[matchStart + len] < this.Buffer[cur + len])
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
			this.MoveBlock();
		}
		while ((num -= 1u) != 0u);
	}
	
	private void NormalizeLinks(uint[] items, uint numItems, uint subValue)
	{
		for (uint i = 0u; i < numItems; i += 1u)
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
		// Subtracting matchMinPos keeps every live position above 0. Older entries become 0, and
		// base.ReduceOffsets shifts the cursor fields by the same amount.
		uint subValue = this.CursorPos - this.cyclicBufferSize;
		this.NormalizeLinks(this.son, this.cyclicBufferSize * 2u, subValue);
		this.NormalizeLinks(this.hash, this.hashSizeSum, subValue);
		base.ReduceOffsets((int)subValue);
	}
	
	private uint cyclicBufferSize = 0u;
	
	private uint cutValue = 255u;
	
	private uint hashSizeSum = 0u;
	
	private bool hashArray = true;
	
	private uint numHashDirectBytes = 0u;
	
	private uint minMatchLen = 4u;
	
	private uint fixHashSize = 66560u;
}
}
