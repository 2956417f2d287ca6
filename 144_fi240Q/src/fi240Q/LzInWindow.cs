/*
 * Keeps a sliding window of an input stream in one byte buffer for match searching. CreateWindow
 * sizes the buffer, then SetStream and Init fill it. Each MovePos advances the cursor and refills
 * through ReadBlock, and near the buffer end MoveBlock first slides the kept bytes to the front.
 * Buffer indexes are BlockStart plus a position such as CursorPos or StreamPos.
 */
using fi240Q;
using System.IO;
namespace fi240Q
{
	internal class LzInWindow
	{
		public void MoveBlock()
		{
			// Keeps keepSizeBefore bytes behind the cursor plus one more. Example: BlockStart 0,
			// CursorPos 100 and keepSizeBefore 40 give offset 59, so BlockStart wraps to 0-59 as a
			// uint and BlockStart+CursorPos still gives index 41.
			uint offset = this.BlockStart + this.CursorPos - this.keepSizeBefore;
			bool flag = offset != 0U;
			if (flag)
			{
				offset -= 1U;
			}
			uint count = this.BlockStart + this.StreamPos - offset;
			for (uint i = 0U; i < count; i += 1U)
			{
				this.Buffer[(int)i] = this.Buffer[(int)(offset + i)];
			}
			this.BlockStart -= offset;
		}

		public virtual void ReadBlock()
		{
			while (!this.streamEndReached)
			{
				// This is the free space after the last byte read, WindowSize minus
				// (BlockStart+StreamPos).
				int size = (int)(0U - this.BlockStart + this.WindowSize - this.StreamPos);
				bool flag = size == 0;
				if (flag)
				{
					break;
				}
				int bytesRead = this.inputStream.Read(this.Buffer, (int)(this.BlockStart + this.StreamPos), size);
				bool flag2 = bytesRead == 0;
				if (flag2)
				{
					// At end of stream, posLimit is capped so that BlockStart+posLimit stays
					// within lastSafePosition.
					this.posLimit = this.StreamPos;
					uint position = this.BlockStart + this.posLimit;
					bool flag3 = position > this.lastSafePosition;
					if (flag3)
					{
						this.posLimit = this.lastSafePosition - this.BlockStart;
					}
					this.streamEndReached = true;
					break;
				}
				this.StreamPos += (uint)bytesRead;
				// posLimit advances only once keepSizeAfter bytes of lookahead exist past the
				// cursor.
				bool flag4 = this.StreamPos >= this.CursorPos + this.keepSizeAfter;
				if (flag4)
				{
					this.posLimit = this.StreamPos - this.keepSizeAfter;
				}
			}
		}

		private void Free()
		{
			this.Buffer = null;
		}

		public void CreateWindow(uint keepSizeBefore, uint keepSizeAfter, uint keepSizeReserv)
		{
			this.keepSizeBefore = keepSizeBefore;
			this.keepSizeAfter = keepSizeAfter;
			uint blockSize = keepSizeBefore + keepSizeAfter + keepSizeReserv;
			// Reuses the existing buffer when its size already matches.
			bool flag = this.Buffer != null && this.WindowSize == blockSize;
			if (!flag)
			{
				this.Free();
				this.WindowSize = blockSize;
				this.Buffer = new byte[(long)((ulong)this.WindowSize)];
			}
			// Past this position fewer than keepSizeAfter bytes remain, so MovePos slides the
			// block.
			this.lastSafePosition = this.WindowSize - keepSizeAfter;
		}

		public void SetStream(Stream stream)
		{
			this.inputStream = stream;
		}

		public void ReleaseStream()
		{
			this.inputStream = null;
		}

		public void Init()
		{
			this.BlockStart = 0U;
			this.CursorPos = 0U;
			this.StreamPos = 0U;
			this.streamEndReached = false;
			this.ReadBlock();
		}

		public void MovePos()
		{
			this.CursorPos += 1U;
			// Fast path: there is no refill while the cursor stays within posLimit.
			bool flag = this.CursorPos <= this.posLimit;
			if (!flag)
			{
				uint position = this.BlockStart + this.CursorPos;
				bool flag2 = position > this.lastSafePosition;
				if (flag2)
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
			bool flag = this.streamEndReached;
			if (flag)
			{
				// Near the end of the stream, the limit shrinks to the bytes actually read.
				flag = this.CursorPos + index + limit > this.StreamPos;
				if (flag)
				{
					limit = this.StreamPos - (uint)(this.CursorPos + index);
				}
			}
			// distance is zero-based, so distance 0 compares each byte with the one just before
			// it.
			distance += 1U;
			uint start = this.BlockStart + this.CursorPos + (uint)index;
			uint length = 0U;
			while (length < limit && this.Buffer[start + length] == this.Buffer[start + length - distance])
			{
				length += 1U;
			}
			return length;
		}

		public uint GetNumAvailableBytes()
		{
			return this.StreamPos - this.CursorPos;
		}

		public void ReduceOffsets(int subValue)
		{
			// Every position drops by subValue while BlockStart rises by the same amount, leaving
			// buffer indexes unchanged.
			this.BlockStart += (uint)subValue;
			this.posLimit -= (uint)subValue;
			this.CursorPos -= (uint)subValue;
			this.StreamPos -= (uint)subValue;
		}

		public uint BlockStart;

		public uint WindowSize;

		public uint CursorPos;

		public uint StreamPos;

		public byte[] Buffer = null;

		private Stream inputStream;

		private uint posLimit;

		private bool streamEndReached;

		private uint lastSafePosition;

		private uint keepSizeBefore;

		private uint keepSizeAfter;
	}
}
