/*
 * Decodes an LZW stream that starts with a two-byte signature and a flags byte, writing each
 * decoded string to c and reporting it with a percentage to d. The code width grows from 9 bits up
 * to the limit set by the flags.
 */
namespace DataProvider
{
	internal sealed class LzwDecoder
	{
		private static int[] codeTable = new int[69019];
		private static int[] charTable = new int[69019];
		public static void Decode(StreamWrapper a, StreamWrapper c, IBlockWriter d, long f)
		{
			long g = 1L;
			int i = a.ReadNextByte();
			bool j = i >= 0;
			if (!j)
			{
				throw new ArchiveException(102, "Unable to read magic number");
			}
			g++;
			int l = (i & 255) << 8;
			i = a.ReadNextByte();
			j = i >= 0;
			if (!j)
			{
				throw new ArchiveException(102, "Unable to read magic number");
			}
			l += i & 255;
			// The first two bytes, read big-endian, must equal 8093; g counts bytes consumed for
			// the progress figure.
			j = l == 8093;
			if (!j)
			{
				throw new ArchiveException(102, "Invalid input magic number.");
			}
			g++;
			int n = a.ReadNextByte();
			j = n >= 0;
			if (!j)
			{
				throw new ArchiveException(102, "Unable to read header");
			}
			// Flag 128 turns on block mode, where code 256 clears the dictionary. The low five
			// bits give the largest code width, and bits 32 and 64 must be clear.
			bool o = (n & 128) > 0;
			int p = n & 31;
			j = p <= 16;
			if (!j)
			{
				throw new ArchiveException(102, "Data compressed with " + p + " but can only handle 16.");
			}
			j = (n & 32) > 0;
			if (j)
			{
				throw new ArchiveException(102, "Header extension bit set");
			}
			j = (n & 64) > 0;
			if (j)
			{
				throw new ArchiveException(102, "Header bit 6 set");
			}
			int q = 9;
			int r = 511;
			bool s = true;
			byte[] t = null;
			byte[][] v = new byte[1 << p][];
			// In block mode code 256 is reserved, so the first free dictionary code is 257.
			int w = o ? 257 : 256;
			LzwBitReader z = new LzwBitReader();
			while (s || z.AvailableBits() >= q)
			{
				// Before widening, the reader skips to the end of the current code group; for
				// example r goes from 511 to 1023 as q goes from 9 to 10.
				j = w > r && q < p;
				if (j)
				{
					z.AlignToCodeSize(q);
					z.Compact();
					q++;
					r = (1 + r) * 2 - 1;
				}
				j = s && z.HasFullBlock(q);
				if (j)
				{
					int ab = z.Fill(a);
					g += ((ab > 0) ? ab : 0);
					s = ab > 0;
				}
				j = !s && z.AvailableBits() < q;
				if (j)
				{
					break;
				}
				int ac = z.ReadBits(q);
				j = o && ac == 256;
				if (j)
				{
					z.AlignToCodeSize(q);
					z.Compact();
					v = new byte[1 << p][];
					w = 257;
					q = 9;
					r = 511;
					t = null;
					continue;
				}
				byte[] ag = null;
				j = ac > 255 && v[ac] != null && v[ac].Length > 0;
				if (j)
				{
					ag = v[ac];
				}
				else
				{
					// A code not yet in the dictionary stands for the previous string plus that
					// string's first byte.
					j = t != null && ac > 255 && (v[ac] == null || v[ac].Length == 0);
					if (j)
					{
						ag = AppendByte(t, t[0]);
					}
					else
					{
						byte[] ah = new byte[1];
						ah[0] = (byte)ac;
						ag = ah;
					}
				}
				j = d != null;
				if (j)
				{
					int ai = 0;
					j = f != 0L;
					if (j)
					{
						ai = (int)(100L * g / f);
					}
					d.OnPartBlock(ag, "", g, ai);
				}
				j = c != null;
				if (j)
				{
					c.Write(ag);
				}
				// New entries stop once all 1 << p slots are used.
				j = t != null && w < v.Length;
				if (j)
				{
					v[w++] = AppendByte(t, ag[0]);
				}
				t = ag;
			}
		}
		private static byte[] AppendByte(byte[] a, byte c)
		{
			byte[] d = new byte[a.Length + 1];
			for (int f = 0; f < a.Length; f++)
			{
				d[f] = a[f];
			}
			d[a.Length] = c;
			byte[] g = d;
			return g;
		}
	}
}
