/*
 * Buffers up to 65536 compressed bytes and reads variable-width codes from them, lowest bit first,
 * keeping a bit position into the filled part.
 */
namespace DataProvider
{
	internal sealed class LzwBitReader
	{
		internal byte[] buffer = new byte[65536];
		internal int bitPosition = 0;
		internal int bytesFilled = 0;
		public LzwBitReader()
		{
		}
		public void Compact()
		{
			int a = bitPosition / 8;
			bytesFilled -= a;
			IoUtil.CopyRange(buffer, a, buffer, 0, bytesFilled);
			bitPosition %= 8;
		}
		public bool HasFullBlock(int a)
		{
			// True once bitPosition reaches the end of the last whole group of a bytes; for 100
			// bytes and a 9, that is 792 bits.
			int f = bytesFilled - bytesFilled % a << 3;
			bool g = bitPosition >= f;
			return g;
		}
		public int Fill(StreamWrapper a)
		{
			Compact();
			int f = a.ReadInto(buffer, bytesFilled, buffer.Length - bytesFilled - 1);
			int g;
			if (f > 0)
			{
				bytesFilled += f;
				g = f;
			}
			else
			{
				g = f;
			}
			return g;
		}
		public int AvailableBits()
		{
			int a = bytesFilled - bitPosition / 8;
			int f = a * 8 - bitPosition % 8;
			return f;
		}
		public int ReadBits(int a)
		{
			int f = bitPosition / 8;
			int g = (int)((buffer[f] & 255 | (buffer[f + 1] & 255) << 8 | (buffer[f + 2] & 255) << 16) >> bitPosition % 8 & (long)((ulong)(~(uint)(-1 << a))));
			bitPosition += a;
			int i = g;
			return i;
		}
		public void AlignToCodeSize(int a)
		{
			int f = a * 8;
			// Rounds up to a multiple of a bytes in bits; with a 9 and position 100 it moves to
			// 144.
			bitPosition = bitPosition - 1 + f - (bitPosition - 1 + f) % f;
		}
	}
}
