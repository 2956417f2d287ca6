/*
 * Computes a MurmurHash3 x64 128-bit style hash over text. Write hands text to a yOI writer that
 * was given this object as its IByteWriter, and bytes reaching WriteBytesRange go to ProcessBytes,
 * which mixes 16-byte blocks and the tail into h1 and h2. ComputeHashString finishes the state and
 * returns both halves as decimal text. Because it changes h1 and h2, it belongs at the end and
 * should run once.
 */
using System;

namespace QueryEngine
{
	internal class StreamingHasher : IByteWriter
	{
		public StreamingHasher()
		{
			var charset = "utf-8";
			this.writer = new yOI(charset, (IByteWriter)this);
			// Both halves start from the low 32 bits of the seed V.
			this.h1 = V & (ulong)0xFFFFFFFF;
			this.h2 = V & (ulong)0xFFFFFFFF;
		}
		public void Write(string text)
		{
			writer.o(text);
		}
		public void ProcessBytes(byte[] data, int offset, int len)
		{
			var c1 = 0x87c37b91114253d5;
			ulong c2 = 0x4cf5ad432745937f;

			ulong K1 = 0;
			ulong k2 = 0;


			// Rounds len down to a multiple of 16. For len 37, two blocks cover offset to offset +
			// 31, and the 5-byte tail is read at end through end + 4, entering the switch at case
			// 5 and falling through to case 1.
			var end = offset + (len & ~0xF);
			var i = offset;

			while (i < end)
			{
				// BitConverter reads in the machine's byte order.
				K1 = ReadUInt64(data, i);
				k2 = ReadUInt64(data, i + 8);
				K1 *= c1;
				K1 = ((K1 << 31) | (K1 >> (64 - 31)));
				K1 *= c2;
				this.h1 ^= K1;
				this.h1 = (h1 << 27) | (h1 >> (64 - 27));
				this.h1 += this.h2;
				this.h1 = this.h1 * 5 + 0x52dce729;
				k2 *= c2;
				k2 = (k2 << 33) | (k2 >> (64 - 33));
				k2 *= c1;
				this.h2 ^= k2;
				this.h2 = (h2 << 31) | (h2 >> (64 - 31));
				this.h2 += this.h1;
				this.h2 = this.h2 * 5 + 0x38495ab5;
				i += 16;
			}

			K1 = 0x00;
			k2 = 0x00;

			switch (((uint)(len & 0xF)))
			{
				case 15:
					k2 ^= ((ulong)data[end + 14] & 0xFF) << 48;
					goto case 14;
				case 14:
					k2 ^= ((ulong)data[end + 13] & 0xFF) << 40;
					goto case 13;
				case 13:
					k2 ^= ((ulong)data[end + 12] & 0xFF) << 32;
					goto case 12;
				case 12:
					k2 ^= ((ulong)data[end + 11] & 0xFF) << 24;
					goto case 11;
				case 11:
					k2 ^= ((ulong)data[end + 10] & 0xFF) << 16;
					goto case 10;
				case 10:
					k2 ^= ((ulong)data[end + 9] & 0xFF) << 8;
					goto case 9;
				case 9:
					k2 ^= ((ulong)data[end + 8] & 0xFF);
					k2 *= c2;
					k2 = (k2 << 33) | (k2 >> (64 - 33));
					k2 *= c1;
					this.h2 ^= k2;
					goto case 8;
				case 8:
					K1 ^= (ulong)data[end + 7] << 56;
					goto case 7;
				case 7:
					K1 ^= ((ulong)data[end + 6] & 0xFF) << 48;
					goto case 6;
				case 6:
					K1 ^= ((ulong)data[end + 5] & 0xFF) << 40;
					goto case 5;
				case 5:
					K1 ^= ((ulong)data[end + 4] & 0xFF) << 32;
					goto case 4;
				case 4:
					K1 ^= ((ulong)data[end + 3] & 0xFF) << 24;
					goto case 3;
				case 3:
					K1 ^= ((ulong)data[end + 2] & 0xFF) << 16;
					goto case 2;
				case 2:
					K1 ^= ((ulong)data[end + 1] & 0xFF) << 8;
					goto case 1;
				case 1:
					K1 ^= ((ulong)data[end] & 0xFF);
					K1 *= c1;
					K1 = ((K1 << 31) | (K1 >> (64 - 31)));
					K1 *= c2;
					this.h1 ^= K1;
					break;
			}

			this.length += len;
		}

        public string ComputeHashString()
		{
			// Runs before the length is folded in, so any bytes it passes to ProcessBytes are
			// still counted.
			this.writer.x();

            this.h1 ^= (ulong)length;
            this.h2 ^= (ulong)length;

            this.h1 += this.h2;
            this.h2 += this.h1;

            this.h1 = FinalMix(this.h1);
            this.h2 = FinalMix(this.h2);

            this.h1 += this.h2;
            this.h2 += this.h1;

            // Joins two unpadded decimal numbers, so the string is 2 to 40 characters long.
            var hash = h1.ToString() + h2.ToString();

            return hash;
		}
		private static ulong FinalMix(ulong value)
		{
			value ^= value >> 33;
			value *= 0xff51afd7ed558ccdL;
			value ^= value >> 33;
			value *= 0xc4ceb9fe1a85ec53L;
			value ^= value >> 33;

			var result = value;

			return result;
		}

		public static ulong ReadUInt64(byte[] data, int index)
		{
			var result = BitConverter.ToUInt64(data, index);

			return result;
		}

		public void WriteBytesRange(byte[] data, int offset, int len)
		{
			ProcessBytes(data, offset, len);
		}

		private static readonly ulong V = 0xE17A1465;
		private ulong h1;
		private ulong h2;
		private int length;
		private readonly byte[] buffer = new byte[8];
		private yOI writer;
	}
}
