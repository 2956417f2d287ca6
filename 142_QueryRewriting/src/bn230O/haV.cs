/*
 * Maintains a sliding byte window over a stream. The call order is G(sizes) to allocate, s to
 * attach the stream, C to reset and fill, then G() to step, k to read and H to measure matches.
 * eiw is the buffer offset of the window, eiy the position within it, and w the count of valid
 * bytes after eiw. R moves retained bytes to the front of the buffer.
 */
using System.IO;


using bn230O;
using bn230O.haJ;
namespace bn230O
{
	internal class haV
	{
		public void R()
		{
			// Keeps keepSizeBefore bytes behind the position, plus one when possible. Example: eiw
			// 100, eiy 50 and keepSizeBefore 40 give 110, then 109, so the bytes from 109 onward
			// move to index 0.
			uint offset = this.eiw + this.eiy - this.keepSizeBefore;
			bool nonZero = offset != 0u;
			if (nonZero)
			{
				offset -= 1u;
			}
			uint count = this.eiw + this.w - offset;
			uint i = 0u;
			while (i < count)
			{
				this.V[i] = this.V[offset + i];
				i += 1u;
			}
			this.eiw -= offset;
		}

		public virtual void L()
		{
			bool ended = this.streamEndReached;

			if (!ended)
			{
				do
				{
					// This is the free space left at the end of the buffer after the eiw + w bytes
					// already held.
					int size = 0 - (int)this.eiw + (int)this.eix - (int)this.w;
					bool full = size == 0;
					if (full)
					{
						break;
					}
					int read = this.stream.Read(this.V, (int)(this.eiw + this.w), size);
					bool endOfStream = read == 0;
					if (endOfStream)
					{
						// At end of stream, all remaining data becomes reachable, but the position
						// is capped so it never passes lastSafePosition.
						this.posLimit = this.w;
						uint pointer = this.eiw + this.posLimit;
						bool beyondSafe = pointer > this.lastSafePosition;
						if (beyondSafe)
						{
							this.posLimit = this.lastSafePosition - this.eiw;
						}
						this.streamEndReached = true;
						break;

					}
					this.w += (uint)read;
					bool enoughAhead = this.w >= this.eiy + this.keepSizeAfter;
					if (enoughAhead)
					{
						// This keeps keepSizeAfter bytes of look-ahead beyond any position
						// reachable before the next refill.
						this.posLimit = this.w - this.keepSizeAfter;
					}
				}
				while (true);
			}
		}

		private void ReleaseBuffer()
		{
			this.V = null;
		}

		public void G(uint historySize, uint lookAheadSize, uint reserveSize)
		{
			this.keepSizeBefore = historySize;
			this.keepSizeAfter = lookAheadSize;
			uint size = historySize + lookAheadSize + reserveSize;
			bool reuse = this.V != null && this.eix == size;

			if (!reuse)
			{
				this.ReleaseBuffer();
				this.eix = size;
				this.V = new byte[this.eix];
			}
			// Going past this position would leave fewer than lookAheadSize bytes in the buffer,
			// so G() calls R before that happens.
			this.lastSafePosition = this.eix - lookAheadSize;
		}

		public void s(Stream input)
		{
			this.stream = input;
		}

		public void T()
		{
			this.stream = null;
		}

		public void C()
		{
			this.eiw = 0u;
			this.eiy = 0u;
			this.w = 0u;
			this.streamEndReached = false;
			this.L();
		}

		public void G()
		{
			this.eiy += 1u;
			bool withinLimit = this.eiy <= this.posLimit;

			if (!withinLimit)
			{
				uint pointer = this.eiw + this.eiy;
				bool beyondSafe = pointer > this.lastSafePosition;

				if (beyondSafe)
				{
					this.R();
				}
				this.L();
			}
		}

		public byte k(int offset)
		{
			return this.V[(long)(this.eiw + this.eiy) + offset];
		}

		public uint H(int offset, uint distance, uint limit)
		{
			bool ended = this.streamEndReached;
			if (ended)
			{
				// After the stream ends, limit is cut so the comparison never reads past the w
				// valid bytes.
				bool fits = (long)this.eiy + offset + limit <= this.w;
				if (!fits)
				{
					limit = this.w - (uint)(this.eiy + offset);
				}
			}
			// distance is zero-based, so a distance of 0 compares each byte with the byte just
			// before it.
			distance += 1u;
			uint start = this.eiw + this.eiy + (uint)offset;
			uint length = 0u;
			while (length < limit && this.V[start + length] == this.V[start + length - distance])
			{
				length += 1u;
			}
			return length;
		}

		public uint b()
		{
			uint result = this.w - this.eiy;
			return result;
		}

		public void T(int amount)
		{
			this.eiw += (uint)amount;
			this.posLimit -= (uint)amount;
			this.eiy -= (uint)amount;
			this.w -= (uint)amount;
		}

		public byte[] V = null;

		private Stream stream;

		private uint posLimit;

		private bool streamEndReached;

		private uint lastSafePosition;

		public uint eiw;

		public uint eix = 0u;

		public uint eiy = 0u;

		private uint keepSizeBefore = 0u;

		private uint keepSizeAfter = 0u;

		public uint w;
	}
}
