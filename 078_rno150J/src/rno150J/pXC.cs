/*
 * Reads values in sequence from a byte array held in memory. position marks the last byte consumed
 * and starts at -1, so each read uses position+1; f saves a single mark and T restores it.
 * Integers are read little-endian by i, N and G and big-endian by K and r, all built from
 * single-byte reads that throw IOException past the end.
 */
using System;
using System.IO;
using System.Text;

namespace rno150J
{
	internal class pXC
	{
		private byte[] buffer;
		private int length;
		private int position;
		private int mark;
		private byte[] emptyBuffer = new byte[0];

		/// <summary>
		/// Null data becomes an empty buffer, so reads throw IOException instead of dereferencing
		/// null.
		/// </summary>
		public pXC(byte[] data)
		{
			mark = -1;
			position = -1;

			if (data != null)
			{
				buffer = data;
				length = data.Length;
			}
			else
			{
				buffer = emptyBuffer;
				length = 0;
			}
		}

		public void f()
		{
			mark = position;
		}

		/// <summary>
		/// Restores only if a mark was set and clears it either way, so a second T does nothing.
		/// </summary>
		public void T()
		{
			if (mark > -1)
			{
				position = mark;
			}
			mark = -1;
		}

		/// <summary>
		/// Sets position to i-1 so that the next read returns byte i.
		/// </summary>
		public void f(int i)
		{
			position = i - 1;
		}

		public int H()
		{
			return length - (position + 1);
		}

		public bool D()
		{
			return (position + 1 < length);
		}

		public int o()
		{
			position++;
			int result;
			if (position < length)
			{
				// The mask gives 0..255. position has already advanced when the end is hit, and
				// ThrowEndOfStream always throws, so -1 is never returned.
				result = 0xFF & buffer[position];
			}
			else
			{
				result = -1;
				ThrowEndOfStream();
			}
			return result;
		}

		public int i()
		{
			int lo = o();
			int hi = o();

			// Little-endian: bytes 0x34, 0x12 give 0x1234.
			int num = (hi << 8 | lo);
			return num;
		}

		public int N()
		{
			int b0 = o();
			int b1 = o();
			int b2 = o();
			int b3 = o();
			// A last byte of 0x80 or more makes the result negative.
			int result = b3 << 24 | b2 << 16 | b1 << 8 | b0;
			return result;
		}

		public long G()
		{
			long b0 = o();
			long b1 = o();
			long b2 = o();
			long b3 = o();
			long b4 = o();
			long b5 = o();
			long b6 = o();
			long b7 = o();
			// Each byte is held as a long before shifting, because a shift of an int uses only 5
			// bits of the count and b7 << 56 would shift by 24.
			long result = b7 << 56 | b6 << 48 | b5 << 40 | b4 << 32 | b3 << 24 | b2 << 16 | b1 << 8 | b0;
			return result;
		}

		public int K()
		{
			int hi = o();
			int lo = o();
			// Big-endian: bytes 0x12, 0x34 give 0x1234.
			int result = hi << 8 | lo;
			return result;
		}

		public int r()
		{
			int b0 = o();
			int b1 = o();
			int b2 = o();
			int b3 = o();
			int result = b0 << 24 | b1 << 16 | b2 << 8 | b3;
			return result;
		}

		public byte[] T(int count)
		{
			byte[] array = new byte[count];
			XAY.T(buffer, position + 1, array, 0, count);
			position += count;
			return array;
		}

		public int K(byte[] target, int count)
		{
			XAY.T(buffer, position + 1, target, 0, count);
			position += count;
			return count;
		}

		private static Encoding asciiEncoding = Encoding.ASCII;
		private static Encoding unicodeEncoding = Encoding.Unicode;

		public string H(int count)
		{
			string result = S(buffer, position + 1, count, asciiEncoding);
			position += count;
			return result;
		}

		public string D(int count)
		{
			string result = S(buffer, position + 1, count, unicodeEncoding);
			position += count;
			return result;
		}

		/// <summary>
		/// Decodes every remaining byte with Encoding.Unicode, which is UTF-16 little-endian.
		/// </summary>
		public string c()
		{
			int remaining = H();
			return D(remaining);
		}

		/// <summary>
		/// BitConverter uses the machine's byte order, unlike the fixed little-endian integer
		/// reads.
		/// </summary>
		public float u()
		{
			return BitConverter.ToSingle(T(4), 0);
		}

		public double w()
		{
			return BitConverter.ToDouble(T(8), 0);
		}

		public void o(int count)
		{
			position += count;
		}

		private void ThrowEndOfStream()
		{
			ThrowIOException(null);
		}

		private void ThrowIOException(Exception e)
		{
			if (e != null)
			{
				throw new IOException(e.Message);
			}
			throw new IOException(pWK.OW);
		}

		/// <summary>
		/// Null data gives null. Any decoding failure, such as an out-of-range offset or count, is
		/// rethrown as IOException.
		/// </summary>
		public static string S(byte[] data, int offset, int count, Encoding encoding)
		{
			string result;
			if (data == null)
			{
				result = null;
			}
			else
			{
				try
				{
					result = encoding.GetString(data, offset, count);
				}
				catch (Exception ex)
				{
					throw new IOException(XTv.c(ex));
				}
			}
			return result;
		}
	}
}
