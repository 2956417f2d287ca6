/*
 * Static byte-stream helpers for the LZ4 reader: whole-stream decompression, single-byte and
 * exact-length reads, skipping, little-endian integers, and array compare and fill. Each reader
 * treats -1 from fGL as end of data.
 */
using System;
using System.IO;

namespace esp230y
{
	internal class LZW
	{
		/// <summary>
		/// Copies the decompressed form of input to output in 4096-byte chunks. Disposing the
		/// reader also closes input through LZR, while output is left open.
		/// </summary>
		public static void s(fGL input, fGL output)
		{
			LZq reader = new LZq(input);
			try
			{
				byte[] array = new byte[4096];
				int n;
				while (-1 != (n = reader.B(array)))
				{
					output.N(array, 0, n);
				}
			}
			finally
			{
				if (reader != null)
				{
					((IDisposable)reader).Dispose();
				}
			}
		}

		internal static int R(fGL a)
		{
			int result;
			if (a == null)
			{
				result = -1;
			}
			else
			{
				int n;
				if ((n = a.xn()) != -1)
				{
					result = (n & 0xFF);
				}
				else
				{
					result = -1;
				}
			}
			return result;
		}

		/// <summary>
		/// Keeps reading until count bytes arrive or the source ends, so a short result means end
		/// of data. Bad bounds throw a bare Exception before any read.
		/// </summary>
		internal static int D(fGL a, byte[] array, int startIndex, int count)
		{
			if (count < 0 || startIndex < 0 || count + startIndex > array.Length)
			{
				throw new Exception();
			}
			int total = 0;
			while (total != count)
			{
				int n2;
				if ((n2 = a.If(array, startIndex + total, count - total)) == -1)
				{
					break;
				}
				total += n2;
			}
			return total;
		}

		/// <summary>
		/// Skips up to n bytes in 2048-byte pieces and returns how many were skipped; an
		/// IOException during skipping is rethrown with a fixed message.
		/// </summary>
		internal static int T(fGL input, int n)
		{
			int remaining = n;
			byte[] array = new byte[2048];
			try
			{
				int num;
				while (remaining > 0 && (num = input.If(array, 0, Math.Min(2048, remaining))) != -1)
				{
					remaining -= num;
				}
			}
			catch (IOException)
			{
				throw new IOException("Expecting more stream data while skipping bytes");
			}
			return n - remaining;
		}

		/// <summary>
		/// Assembles num bytes little-endian; for example, 10 00 00 80 gives 0x80000010. End of
		/// data throws instead of returning -1.
		/// </summary>
		internal static long o(fGL input, int num)
		{
			long n = 0L;
			for (int n2 = 0; n2 < num; n2++)
			{
				long num2 = input.xn();
				if (num2 == -1)
				{
					throw new IOException("Expecting more data for long value");
				}
				n |= num2 << n2 * 8;
			}
			return n;
		}

		/// <summary>
		/// True for the same reference, including both null; otherwise the lengths and every byte
		/// must match.
		/// </summary>
		internal static bool W(byte[] array, byte[] array2)
		{
			if (array == array2)
			{
				return true;
			}
			if (array == null || array2 == null)
			{
				return false;
			}
			int num;
			if ((num = array.Length) != array2.Length)
			{
				return false;
			}
			for (int n = 0; n < num; n++)
			{
				if (array[n] != array2[n])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Fills indices from n up to but excluding n2; n equal to n2 fills nothing.
		/// </summary>
		internal static void T(byte[] array, int n, int n2, byte val)
		{
			if (n > n2)
			{
				throw new ArgumentException("fromIndex(" + n + ") > toIndex(" + n2 + ")");
			}
			if (n < 0)
			{
				throw new Exception("ArrayIndexOutOfBoundsException(" + n + ")");
			}
			if (n2 > array.Length)
			{
				throw new Exception("ArrayIndexOutOfBoundsException(" + n2 + ")");
			}
			for (int n3 = n; n3 < n2; n3++)
			{
				array[n3] = val;
			}
		}
	}
}
