/*
 * Holds a sliding byte window over an input stream: Buffer[BlockStart + p] is the byte at position
 * p, CursorPos is the byte being coded, and StreamPos is the end of data read so far. CreateWindow
 * sizes the buffer, SetStream and Init load the first block, and MovePos advances the cursor,
 * sliding kept history to the front and reading more once the cursor passes posLimit.
 */
namespace DataProviders {
using System;

internal class LzInWindow
{
	
	private System.IO.Stream stream;
	
	private uint posLimit;
	
	private bool streamEndWasReached;
	
	private uint pointerToLastSafePosition;
	
	public uint BlockStart;
	
	public uint WindowSize;
	
	public uint CursorPos;
	
	private uint keepSizeBefore;
	
	private uint keepSizeAfter;
	
	public uint StreamPos;
	
	public void MoveBlock()
	{
		// Keeps keepSizeBefore bytes behind the cursor plus one more and copies everything up to
		// StreamPos to the front. BlockStart is lowered by the same amount, so positions still
		// index the same bytes.
		uint offset = this.BlockStart + this.CursorPos - this.keepSizeBefore;
		if (offset != 0u)
		{
			offset -= 1u;
		}
		uint numBytes = this.BlockStart + this.StreamPos - offset;
		for (uint i = 0u; i < numBytes; i += 1u)
		{
			this.Buffer[i] = this.Buffer[offset + i];
		}
		this.BlockStart -= offset;
	}
	
	public virtual void ReadBlock()
	{
		if (!this.streamEndWasReached)
		{
			while (true)
			{
				int size = 0 - (int)this.BlockStart + (int)this.WindowSize - (int)this.StreamPos;
				if (size == 0)
				{
					break;
				}
				int readBytes = this.stream.Read(this.Buffer, (int)(this.BlockStart + this.StreamPos), size);
				if (readBytes == 0)
				{
					// posLimit is how far the cursor may move while keepSizeAfter bytes stay
					// ahead. At end of stream it becomes StreamPos, capped at the last safe
					// offset.
					this.posLimit = this.StreamPos;
					uint position = this.BlockStart + this.posLimit;
					if (position > this.pointerToLastSafePosition)
					{
						this.posLimit = this.pointerToLastSafePosition - this.BlockStart;
					}
					this.streamEndWasReached = true;
					break;
				}
				this.StreamPos += (uint)readBytes;
				if (this.StreamPos >= this.CursorPos + this.keepSizeAfter)
				{
					this.posLimit = this.StreamPos - this.keepSizeAfter;
				}
			}
		}
	}
	
	private void Free()
	{
		this.Buffer = null;
	}
	
	/// <summary>
	/// Reallocates only when the total size changes. The last safe position leaves keepAfter bytes
	/// at the end for lookahead.
	/// </summary>
	public void CreateWindow(uint keepBefore, uint keepAfter, uint reserve)
	{
		this.keepSizeBefore = keepBefore;
		this.keepSizeAfter = keepAfter;
		uint blockSize = keepBefore + keepAfter + reserve;
		if (this.Buffer == null || this.WindowSize != blockSize)
		{
			this.Free();
			this.WindowSize = blockSize;
			this.Buffer = new byte[this.WindowSize];
		}
		this.pointerToLastSafePosition = this.WindowSize - keepAfter;
	}
	
	public void SetStream(System.IO.Stream stream)
	{
		this.stream = stream;
	}
	
	public void ReleaseStream()
	{
		this.stream = null;
	}
	
	public void Init()
	{
		this.BlockStart = 0u;
		this.CursorPos = 0u;
		this.StreamPos = 0u;
		this.streamEndWasReached = false;
		this.ReadBlock();
	}
	
	public void MovePos()
	{
		this.CursorPos += 1u;
		if (this.CursorPos > this.posLimit)
		{
			uint position = this.BlockStart + this.CursorPos;
			if (position > this.pointerToLastSafePosition)
			{
				this.MoveBlock();
			}
			this.ReadBlock();
		}
	}
	
	public byte GetIndexByte(int index)
	{
		return this.Buffer[this.BlockStart + this.CursorPos + index];
	}
	
	public uint GetMatchLen(int index, uint distance, uint limit)
	{
		if (this.streamEndWasReached)
		{
			// After end of stream the limit is clipped to the bytes actually present.
			if (this.CursorPos + index + limit > this.StreamPos)
			{
				limit = this.StreamPos - (uint)(this.CursorPos + index);
			}
		}
		// The distance arrives minus one, so the comparison is with the byte distance + 1 back.
		distance += 1u;
		uint start = this.BlockStart + this.CursorPos + (uint)index;
		uint length;
		for (length = 0u; length < limit && this.Buffer[start + length] == this.Buffer[start + length - distance]; length += 1u)
		{
		}
		return length;
	}
	
	public uint GetNumAvailableBytes()
	{
		return this.StreamPos - this.CursorPos;
	}
	
	public void ReduceOffsets(int subValue)
	{
		// Adding to BlockStart while subtracting from the cursor keeps BlockStart + CursorPos, and
		// so every buffer index, unchanged.
		this.BlockStart += (uint)subValue;
		this.posLimit -= (uint)subValue;
		this.CursorPos -= (uint)subValue;
		this.StreamPos -= (uint)subValue;
	}
	
	public byte[] Buffer = null;
}
}
