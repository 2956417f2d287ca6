/*
 * Provides two helpers for compression code: a table-driven CRC checksum and a sliding input
 * window over a stream. Crc32 builds its lookup table once; each instance starts at all ones,
 * folds bytes in with Update or UpdateBlock, and Value returns the running value with all bits
 * inverted. InputWindow buffers stream data so callers can look back over bytes already read and
 * ahead over bytes not yet consumed. The calls go in order: Create sizes the buffer, SetStream and
 * Init start reading, MovePos advances and refills, and GetMatchLen compares the current bytes
 * with earlier ones.
 */
using System.IO;



namespace dbo230h
{
internal sealed class Crc32
{
	public static readonly uint[] Table;
	/// <summary>
	/// Each of the 256 entries is its index shifted right eight times, with the constant XORed in
	/// whenever the low bit was set, giving a reflected (least significant bit first) table.
	/// </summary>
	static Crc32()
	{
		Table = new uint[256];
		uint n = 0u;
		while (n < 256u)
		{
			uint value = n;
			for (int bit = 0; bit < 8; bit++)
			{
				if ((value & 1u) != 0u)
				{
					value = (value >> 1 ^ 3988292384u);
				}
				else
				{
					value >>= 1;
				}
			}
			Table[(int)n] = value;
			n += 1u;
		}
	}
	/// <summary>
	/// Call Reset before starting a new checksum. With no bytes fed, Value returns 0, because all
	/// ones XOR all ones is zero.
	/// </summary>
	public void Reset()
	{
		this.crc = 4294967295u;
	}
	public void Update(byte[] data, uint offset, uint count)
	{
		for (uint i = 0u; i < count; i += 1u)
		{
			// The low byte of crc XOR the input byte selects a table entry, which is XORed with
			// crc shifted right by 8.
			this.crc = (Crc32.Table[(byte)this.crc ^ data[(int)(offset + i)]] ^ this.crc >> 8);
		}
	}
	public void UpdateBlock(byte[] data, int offset, int count)
	{
		for (uint i = 0u; i < count; i += 1u)
		{
			this.crc = (Crc32.Table[(byte)this.crc ^ data[(int)(offset + (long)(ulong)i)]] ^ this.crc >> 8);
		}
	}
	public uint Value()
	{
		return this.crc ^ 4294967295u;
	}
	private uint crc = 4294967295u;
}

internal class InputWindow
{
	private Stream stream;
	private uint posLimit;
	private bool streamEnded;
	private uint lastSafePosition;
	public uint bufferOffset;
	public uint blockSize;
	public uint pos;
	private uint keepSizeBefore;
	private uint keepSizeAfter;
	public uint streamPos;
	/// <summary>
	/// Slides the live data to the buffer start, keeping keepSizeBefore bytes (plus one) behind
	/// pos. Example: bufferOffset 0, pos 100, keepSizeBefore 10 gives offset 89, so bytes from 89
	/// onward move to index 0. bufferOffset is unsigned and wraps here, but bufferOffset+pos still
	/// lands on 11 because the arithmetic is modulo 2^32. Copying forward is correct because the
	/// destination always precedes the source.
	/// </summary>
	public void MoveBlock()
	{
		uint offset = this.bufferOffset + this.pos - this.keepSizeBefore;
		if (offset != 0u)
		{
			offset -= 1u;
		}
		uint numBytes = this.bufferOffset + this.streamPos - offset;
		for (uint i = 0u; i < numBytes; i += 1u)
		{
			this.buffer[(int)((ulong)i)] = this.buffer[(int)((ulong)(offset + i))];
		}
		this.bufferOffset -= offset;
	}
	/// <summary>
	/// Fills the free space from the stream until the block is full or the stream ends. At end of
	/// stream, posLimit becomes streamPos, capped so that bufferOffset+posLimit stays at or below
	/// lastSafePosition. Otherwise posLimit trails streamPos by keepSizeAfter once that much
	/// lookahead exists.
	/// </summary>
	public virtual void ReadBlock()
	{
		while (!this.streamEnded)
		{
			int size = (int)(0 - this.bufferOffset + this.blockSize - this.streamPos);
			if (size == 0)
			{
				break;
			}
			int numRead = this.stream.Read(this.buffer, (int)(this.bufferOffset + this.streamPos), size);
			if (numRead == 0)
			{
				this.posLimit = this.streamPos;
				uint end = this.bufferOffset + this.posLimit;
				if (end > this.lastSafePosition)
				{
					this.posLimit = this.lastSafePosition - this.bufferOffset;
				}
				this.streamEnded = true;
				break;
			}
			this.streamPos += (uint)numRead;
			if (this.streamPos >= this.pos + this.keepSizeAfter)
			{
				this.posLimit = this.streamPos - this.keepSizeAfter;
			}
		}
	}
	private void Free()
	{
		this.buffer = null;
	}
	/// <summary>
	/// The buffer is reallocated only when absent or when its size changes. Example: keepBefore 10,
	/// keepAfter 5, reserve 85 give a 100-byte block with lastSafePosition 95.
	/// </summary>
	public void Create(uint keepBefore, uint keepAfter, uint reserve)
	{
		this.keepSizeBefore = keepBefore;
		this.keepSizeAfter = keepAfter;
		uint size = keepBefore + keepAfter + reserve;
		if (this.buffer == null || this.blockSize != size)
		{
			this.Free();
			this.blockSize = size;
			this.buffer = new byte[(int)this.blockSize];
		}
		this.lastSafePosition = this.blockSize - keepAfter;
	}
	public void SetStream(Stream input)
	{
		this.stream = input;
	}
	public void ReleaseStream()
	{
		this.stream = null;
	}
	/// <summary>
	/// Needs Create and SetStream first; resets all positions and reads the first block.
	/// </summary>
	public void Init()
	{
		this.bufferOffset = 0u;
		this.pos = 0u;
		this.streamPos = 0u;
		this.streamEnded = false;
		this.ReadBlock();
	}
	/// <summary>
	/// Only stepping past posLimit triggers work: a compaction when past lastSafePosition, then a
	/// refill.
	/// </summary>
	public void MovePos()
	{
		this.pos += 1u;
		if (this.pos > this.posLimit)
		{
			uint current = this.bufferOffset + this.pos;
			if (current > this.lastSafePosition)
			{
				this.MoveBlock();
			}
			this.ReadBlock();
		}
	}
	public byte GetIndexByte(int index)
	{
		return this.buffer[this.bufferOffset + this.pos + index];
	}
	/// <summary>
	/// After the stream ends, limit is trimmed so the comparison stops at streamPos. distance is
	/// incremented, so distance 0 compares each byte with the one directly before it.
	/// </summary>
	public uint GetMatchLen(int index, uint distance, uint limit)
	{
		if (this.streamEnded)
		{
			if ((long)(ulong)this.pos + index + (long)(ulong)limit > (long)(ulong)this.streamPos)
			{
				limit = this.streamPos - (uint)((long)(ulong)this.pos + index);
			}
		}
		distance += 1u;
		uint start = this.bufferOffset + this.pos + (uint)index;
		uint length = 0u;
		while (length < limit && this.buffer[(int)((ulong)(start + length))] == this.buffer[(int)((ulong)(start + length - distance))])
		{
			length += 1u;
		}
		return length;
	}
	/// <summary>
	/// Bytes already read from the stream but not yet passed by pos.
	/// </summary>
	public uint GetNumAvailableBytes()
	{
		return this.streamPos - this.pos;
	}
	/// <summary>
	/// Lowers pos, posLimit and streamPos and raises bufferOffset by the same amount, so the
	/// absolute buffer index bufferOffset+pos is unchanged.
	/// </summary>
	public void ReduceOffsets(int subValue)
	{
		this.bufferOffset += (uint)subValue;
		this.posLimit -= (uint)subValue;
		this.pos -= (uint)subValue;
		this.streamPos -= (uint)subValue;
	}
	public byte[] buffer = null;
}
}
