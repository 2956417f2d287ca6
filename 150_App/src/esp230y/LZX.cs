/*
 * Computes a seeded 32-bit hash over a byte stream fed in pieces. Input collects in a 16-byte
 * buffer and is mixed one 16-byte stripe at a time into four accumulators, so the result is the
 * same however the data is split across calls. a finalizes from the accumulators, the total length
 * and the leftover bytes without changing state, and i restarts the hash.
 */
namespace esp230y
{
	internal class LZX
	{
		public LZX(int seed)
		{
			this.seed = seed;
			this.Reset();
		}

		public void i()
		{
			this.Reset();
			// Reset alone restores only the accumulators; the length and leftover count must also
			// be zeroed for a fresh hash.
			this.totalLength = (this.bufferedCount = 0);
		}

		public void G(int value)
		{
			this.singleByte[0] = (byte)(value & 0xFF);
			this.L(this.singleByte, 0, 1);
		}

		public void L(byte[] array, int offset, int length)
		{
			if (length <= 0)
			{
				return;
			}
			this.totalLength += length;
			int end = offset + length;
			// Fewer than 16 bytes in total just accumulate in the buffer. Otherwise the buffer is
			// topped up and mixed first, whole stripes are mixed straight from the input, and the
			// tail is buffered. For example, with 10 bytes buffered and 20 new, 6 complete a
			// stripe and the other 14 are buffered.
			if (this.bufferedCount + length < 16)
			{
				LLE.E(array, offset, this.buffer, this.bufferedCount, length);
				this.bufferedCount += length;
			}
			else
			{
				if (this.bufferedCount > 0)
				{
					int fill = 16 - this.bufferedCount;
					LLE.E(array, offset, this.buffer, this.bufferedCount, fill);
					this.ProcessStripe(this.buffer, 0);
					offset += fill;
				}
				for (int limit = end - 16; offset <= limit; offset += 16)
				{
					this.ProcessStripe(array, offset);
				}
				// ProcessStripe has already zeroed bufferedCount, so when the input ends on a
				// stripe boundary nothing needs to be set here.
				if (offset < end)
				{
					this.bufferedCount = end - offset;
					LLE.E(array, offset, this.buffer, 0, this.bufferedCount);
				}
			}
		}

		public long a()
		{
			int hash;
			// With fewer than 16 bytes seen, no stripe has been mixed, so the third accumulator
			// still holds the seed.
			if (this.totalLength >= 16)
			{
				hash = this.RotateLeft(this.accumulators[0], 1) + this.RotateLeft(this.accumulators[1], 7) + this.RotateLeft(this.accumulators[2], 12) + this.RotateLeft(this.accumulators[3], 18) + this.totalLength;
			}
			else
			{
				hash = this.accumulators[2] + 374761393 + this.totalLength;
			}
			int index;
			int limit;
			for (index = 0, limit = this.bufferedCount - 4; index <= limit; index += 4)
			{
				hash = this.RotateLeft(hash + this.ReadInt32(this.buffer, index) * -1028477379, 17) * 668265263;
			}
			while (index < this.bufferedCount)
			{
				hash = this.RotateLeft(hash + (this.buffer[index++] & 0xFF) * 374761393, 11) * -1640531535;
			}
			hash ^= (int)((uint)hash >> 15);
			hash *= -2048144777;
			hash ^= (int)((uint)hash >> 13);
			hash *= -1028477379;
			hash ^= (int)((uint)hash >> 16);
			// Masking yields the hash as an unsigned 32-bit value; for example, an int of -1
			// becomes 4294967295.
			return hash & 4294967295L;
		}

		/// <summary>
		/// Little-endian: bytes 01 02 03 04 read as 0x04030201.
		/// </summary>
		private int ReadInt32(byte[] array, int offset)
		{
			long value = 0L;
			for (int k = 0; k < 4; k++)
			{
				value |= (long)(array[offset + k] & 0xFF) << 8 * k;
			}
			return (int)(value & 4294967295L);
		}

		private void Reset()
		{
			this.accumulators[0] = this.seed + -1640531535 + -2048144777;
			this.accumulators[1] = this.seed + -2048144777;
			this.accumulators[2] = this.seed;
			this.accumulators[3] = this.seed - -1640531535;
		}

		private void ProcessStripe(byte[] array, int offset)
		{
			int acc0 = this.accumulators[0];
			int acc1 = this.accumulators[1];
			int acc2 = this.accumulators[2];
			int acc3 = this.accumulators[3];
			acc0 = this.RotateLeft(acc0 + this.ReadInt32(array, offset) * -2048144777, 13) * -1640531535;
			acc1 = this.RotateLeft(acc1 + this.ReadInt32(array, offset + 4) * -2048144777, 13) * -1640531535;
			acc2 = this.RotateLeft(acc2 + this.ReadInt32(array, offset + 8) * -2048144777, 13) * -1640531535;
			acc3 = this.RotateLeft(acc3 + this.ReadInt32(array, offset + 12) * -2048144777, 13) * -1640531535;
			this.accumulators[0] = acc0;
			this.accumulators[1] = acc1;
			this.accumulators[2] = acc2;
			this.accumulators[3] = acc3;
			this.bufferedCount = 0;
		}

		/// <summary>
		/// bits must be 1..31; the right shift is done unsigned, so no sign bits fill in.
		/// </summary>
		private int RotateLeft(int value, int bits)
		{
			return (value << bits) | (int)((uint)value >> (32 - bits));
		}

		private readonly int seed;

		private int totalLength;

		private int bufferedCount;

		private readonly byte[] singleByte = new byte[1];

		private readonly byte[] buffer = new byte[16];

		private readonly int[] accumulators = new int[4];
	}
}
