/*
 * Holds shared state and staging for coders driven by OutputCodec. SetInput keeps a reference to
 * the caller's array rather than copying it, ReadInputByte consumes it, and ReadOutput drains
 * BitBuffer. Stage becomes 1 after BeginEncoding, 3 after Finish and 0 after Reset. IsFlushed,
 * IsIdle and IsInputEmpty combine Stage with whether BitBuffer holds written bytes.
 */
namespace ConnectionProperties
{
	internal abstract class CoderBase
	{
		internal byte[] Window;

		internal int ChunkStart;

		internal int ChunkEnd;

		internal byte[] InputBuffer;

		internal int InputStart;

		internal int InputEnd;

		internal long ProcessedBytes;

		internal BitOutputBuffer BitBuffer;

		internal int Stage;

		internal static short NoValue = -1;

		public abstract int Encode(byte[] buffer, int offset, int length);

		public virtual void Reset()
		{
			Stage = 0;
			ProcessedBytes = 0L;
			BitBuffer.Reset();
			ChunkStart = 1;
			ChunkEnd = 1;
		}

		public long GetProcessedBytes()
		{
			long processed = ProcessedBytes;
			return processed;
		}

		public bool IsInputEmpty()
		{
			// Bits still in the accumulator do not count; only whole bytes written to BitBuffer
			// keep this false.
			bool empty = InputStart == InputEnd && BitBuffer.IsEmpty();
			return empty;
		}

		public bool IsFlushed()
		{
			bool flushed = Stage == 2 && BitBuffer.IsEmpty();
			return flushed;
		}

		public bool IsIdle()
		{
			bool idle = Stage == 0 && BitBuffer.IsEmpty();
			return idle;
		}

		public int ReadOutput(byte[] buffer, int offset, int length)
		{
			int count = BitBuffer.ReadBytes(buffer, offset, length);
			ProcessedBytes += count;
			int result = count;
			return result;
		}

		public int WriteStored(byte[] buffer, int offset, int length)
		{
			int count;
			bool noPendingBits = BitBuffer.BitCount <= 0;
			if (!noPendingBits)
			{
				// Writes three zero bits, pads to a byte, then writes length 0 and its 16-bit
				// complement 65535, the layout of an empty DEFLATE stored block, which leaves the
				// output byte-aligned.
				BitBuffer.WriteBits(0, 3);
				BitBuffer.FlushBits();
				BitBuffer.WriteBits(0, 16);
				BitBuffer.WriteBits(65535, 16);
			}
			count = BitBuffer.ReadBytes(buffer, offset, length);
			return count;
		}

		public void SetInput(byte[] buffer, int offset, int length)
		{
			InputBuffer = buffer;
			InputStart = offset;
			InputEnd = offset + length;
		}

		public void BeginEncoding()
		{
			Stage = 1;
		}

		public void Finish()
		{
			Stage = 3;
		}

		internal int ReadInputByte()
		{
			int value;
			bool empty = InputStart == InputEnd;
			if (!empty)
			{
				value = InputBuffer[InputStart++] & 255;
			}
			else
			{
				value = -1;
			}
			return value;
		}

		protected CoderBase()
		{
		}
	}
}
