/*
 * Static helpers over boA streams and byte arrays, used by the LZ4 frame reader jpQ. They copy a
 * decompressed stream, read single bytes, whole buffers and little-endian integers, skip bytes,
 * compare arrays and fill ranges. Reads stop at the -1 end marker from the stream methods, and the
 * helpers differ in whether a short read is returned or thrown.
 */
using System;
namespace esp220t
{
		internal class jpN
		{
			public static void S(boA source, boA destination)
			{
				// The decompressor reads and checks the frame header here, so a malformed header
				// throws before the try and nothing gets disposed.
				jpE decompressor = new jpE(source);
				try
				{
					byte[] buffer = new byte[4096];
					int read;
					while (-1 != (read = decompressor.w(buffer)))
					{
						destination.V(buffer, 0, read);
					}
				}
				finally
				{
					// Disposing the decompressor also closes source through jpQ.AR, but leaves
					// destination open.
					if (decompressor != null)
					{
						((System.IDisposable)decompressor).Dispose();
					}
				}
			}

			internal static int c(boA input)
			{
				int result;
				if (input == null)
				{
					result = -1;
				}
				else
				{
					int value = input.Ap();
					if (value != -1)
					{
						result = (value & 255);
					}
					else
					{
						result = -1;
					}
				}
				return result;
			}

			internal static int U(boA input, byte[] buffer, int offset, int length)
			{
				if (length < 0 || offset < 0 || (length + offset) > buffer.Length)
				{
					throw new System.Exception();
				}
				int total = 0;
				// Returns how many bytes arrived, which is less than length only when the stream
				// ended first. For example, asking for 4 with 3 left returns 3, and each caller
				// decides whether that is an error.
				while (total != length)
				{
					int read = input.bT(buffer, offset + total, length - total);
					if (-1 == read)
					{
						break;
					}
					total += read;
				}
				int result = total;
				return result;
			}

			internal static int B(boA input, int count)
			{
				int remaining = count;
				byte[] buffer = new byte[2048];
				try
				{
					while (remaining > 0)
					{
						int read = input.bT(buffer, 0, System.Math.Min(buffer.Length, remaining));
						if (read == -1)
						{
							break;
						}
						remaining -= read;
					}
				}
				catch (System.IO.IOException )
				{
					throw new System.IO.IOException("Expecting more stream data while skipping bytes");
				}
				// An IOException while reading is replaced by one with a fixed message; the result
				// is the number of bytes actually skipped.
				int result = count - remaining;
				return result;
			}

			internal static long F(boA input, int byteCount)
			{
				long value = 0L;
				for (int i = 0; i < byteCount; i = i + 1)
				{
					long next = (long)input.Ap();
					if (next == -1L)
					{
						throw new System.IO.IOException("Expecting more data for long value");
					}
					// Bytes combine little-endian: reading 0x10, 0x00, 0x00, 0x80 with byteCount 4
					// gives 0x80000010.
					value |= (next << i * 8);
				}
				long result = value;
				return result;
			}

			internal static bool U(byte[] first, byte[] second)
			{
				bool result;
				if (first == second)
				{
					result = true;
				}
				else
				{
					if (first == null || second == null)
					{
						result = false;
					}
					else
					{
						int length = first.Length;
						if (second.Length != length)
						{
							result = false;
						}
						else
						{
							for (int i = 0; i < length; i = i + 1)
							{
								if (first[i] != second[i])
								{
									result = false;
									return result;
								}
							}
							result = true;
						}
					}
				}
				return result;
			}

			internal static void B(byte[] array, int fromIndex, int toIndex, byte value)
			{
				if (fromIndex > toIndex)
				{
					throw new System.ArgumentException("fromIndex(" + fromIndex + ") > toIndex(" + toIndex + ")");
				}
				if (fromIndex < 0)
				{
					throw new System.Exception("ArrayIndexOutOfBoundsException(" + fromIndex + ")");
				}
				if (toIndex > array.Length)
				{
					throw new System.Exception("ArrayIndexOutOfBoundsException(" + toIndex + ")");
				}
				for (int index = fromIndex; index < toIndex; index = index + 1)
				{
					array[index] = value;
				}
			}
		}
}
