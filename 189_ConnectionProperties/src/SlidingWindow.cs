/*
 * Holds decoded output in Buffer and tracks three positions: writePosition, where the next byte
 * goes; readPosition, how far ReadOut has handed bytes out; and writeLimit, which no write may
 * pass. Bytes stay in Buffer after they are read, so back-references can reach any earlier output.
 * The fast paths copy 16 bytes but advance writePosition only by the real length, and the surplus
 * past writePosition is overwritten by the next write.
 */
using System;

namespace ConnectionProperties
{
	internal sealed class SlidingWindow
	{
		private long baseOffset;

		private long writePosition;

		private long writeLimit;

		private long readPosition = 0L;

		internal ByteBuffer2 Buffer = new ByteBuffer2();

		public SlidingWindow()
		{
			baseOffset = 0L;
			writePosition = 0L;
		}

		public void SetWriteLimit(long length)
		{
			// Relative to the current write position, so a length of 100 set at position 40 ends
			// writes at 140.
			writeLimit = writePosition + length;
		}

		public int AvailableBytes()
		{
			int available = (int)(writePosition - readPosition);
			return available;
		}

		public int ReadOut(byte[] target, int offset, int count)
		{
			// Clamped to writePosition, so a request past the written data returns only what is
			// there.
			int end = (int)(readPosition + count);
			byte[] chunk;
			int result;
			bool withinWritten = end <= writePosition;
			if (!withinWritten)
			{
				end = (int)writePosition;
			}
			chunk = Buffer.e((int)readPosition, end);
			ArrayUtil.xL(chunk, 0, target, offset, chunk.Length);
			readPosition += chunk.Length;
			result = chunk.Length;
			return result;
		}

		public bool TryWrite(byte[] source, int offset, int count)
		{
			int position = (int)writePosition;
			long room = writeLimit - position;
			bool result;
			bool fits = count >= 0 && room >= count;
			if (!fits)
			{
				result = false;
			}
			else
			{
				WriteBytes(position, source, offset, count);
				writePosition = position + count;
				result = true;
			}
			return result;
		}

		private static void CopyRange(byte[] source, int sourceOffset, byte[] target, int targetOffset, int count)
		{
			int index = 0;
			while (index < count)
			{
				target[targetOffset + index] = source[sourceOffset + index];
				index++;
			}
		}

		private static void Assert(bool condition)
		{
			bool holds = condition;
			if (!holds)
			{
				throw new System.Exception("assert error");
			}
		}

		private void WriteBytes(int position, byte[] source, int offset, int count)
		{
			int index = 0;
			while (index < count)
			{
				byte value = source[offset + index];
				int target = position + index;
				// Positions at or beyond Buffer.V() go through Buffer.j. Earlier positions,
				// including fast-path surplus, are overwritten in Buffer.t().
				bool inside = target < Buffer.V();
				if (!inside)
				{
					Buffer.j(value);
				}
				else
				{
					Buffer.t()[target] = value;
				}
				index++;
			}
		}

		public bool TryCopyMatch(int distance, int length)
		{
			int position = (int)writePosition;
			long room = writeLimit - position;
			Assert(position >= baseOffset);
			long written = position - baseOffset;
			byte[] chunk;
			byte[] data;
			byte[] buffer;
			int missing;
			bool result;
			// distance must be at least 1 and no more than the number of bytes written so far.
			bool inRange = distance > 0 && length > 0 && written > distance - 1;
			if (!inRange)
			{
				result = false;
			}
			else
			{
				// The fast path needs a distance of at least 8, so the first 8-byte read lies
				// wholly in existing output, and 16 bytes of room for the full 16-byte write. The
				// second read is taken after the first write, so at distances below 16 it includes
				// bytes this copy just produced.
				bool slowPath = length > 16 || distance < 8 || room < 16L;
				if (!slowPath)
				{
					chunk = new byte[8];
					data = Buffer.t();
					Copy8(data, position - distance, chunk, 0);
					WriteBytes(position, chunk, 0, chunk.Length);
					data = Buffer.t();
					Copy8(data, position - distance + 8, chunk, 0);
					WriteBytes(position + 8, chunk, 0, chunk.Length);
				}
				else
				{
					buffer = Buffer.t();
					missing = position + length - Buffer.V();
					if (missing > 0)
					{
						Buffer.m(new byte[missing]);
						buffer = Buffer.t();
					}
					// With at least SafeMarginLength bytes of room beyond length, CopyRange is
					// used; otherwise CopyForward is used if length still fits. Both copy forward
					// one byte at a time, so an overlapping match repeats its pattern: distance 1
					// and length 4 after a byte 65 writes 65 four times.
					bool tight = room < length + SafeMarginLength;
					if (!tight)
					{
						CopyRange(buffer, position - distance, buffer, position, length);
					}
					else
					{
						bool fits = room >= length;
						if (!fits)
						{
							return false;
						}
						CopyForward(buffer, position - distance, buffer, position, length);
					}
				}
				writePosition = position + length;
				result = true;
			}
			return result;
		}

		internal static void CopyForward(byte[] source, int sourceOffset, byte[] target, int targetOffset, int count)
		{
			Assert(count > 0);
			bool more;
			do
			{
				target[targetOffset++] = source[sourceOffset++];
				more = (count = count - 1) > 0;
			} while (more);
		}

		public bool TryCopyBlock(byte[] source, int offset, int available, int length)
		{
			int position = (int)writePosition;
			long room = writeLimit - position;
			byte[] chunk;
			bool result;
			// The fast path applies only to lengths up to 16 with at least 21 source bytes
			// available and 16 bytes of room. A false result means nothing was written, and the
			// caller falls back to the general literal path.
			bool slowPath = length > 16 || available < 16 + MinimumCopyLength || room < 16L;
			if (!slowPath)
			{
				chunk = new byte[8];
				Copy8(source, offset, chunk, 0);
				WriteBytes(position, chunk, 0, chunk.Length);
				Copy8(source, offset + 8, chunk, 0);
				WriteBytes(position + 8, chunk, 0, chunk.Length);
				writePosition = position + length;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		private static void Copy8(byte[] source, int sourceOffset, byte[] target, int targetOffset)
		{
			ArrayUtil.xL(source, sourceOffset, target, targetOffset, 8);
		}

		internal static int MinimumCopyLength = 5;

		internal static int SafeMarginLength = 10;
	}
}
