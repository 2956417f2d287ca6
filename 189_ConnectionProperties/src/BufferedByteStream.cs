/*
 * Serves the bytes of a ByteBuffer2 one at a time through ReadOnlyByteStream. position starts at
 * -1, so ReadNextByte pre-increments it to the byte it returns and masks that byte to 0–255.
 */
namespace ConnectionProperties
{
	internal sealed class BufferedByteStream : ReadOnlyByteStream
	{
		private ByteBuffer2 buffer = new ByteBuffer2();

		private int position = -1;

		public BufferedByteStream()
		{
		}

		public override int ReadNextByte()
		{
			position++;
			int value;
			bool atEnd = position < 0 || !(position < buffer.V());
			if (!atEnd)
			{
				value = buffer.cF(position) & 255;
			}
			else
			{
				// Reaching the end rewinds position to -1 and calls buffer.y().
				position = -1;
				buffer.y();
				value = -1;
			}
			return value;
		}

		public override int RemainingBytes()
		{
			int remaining;
			bool started = position >= 0;
			if (!started)
			{
				remaining = buffer.V();
			}
			else
			{
				remaining = buffer.V() - position - 1;
			}
			return remaining;
		}

		public override void Close()
		{
			buffer.y();
			position = -1;
		}
	}
}
