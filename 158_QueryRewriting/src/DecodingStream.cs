/*
 * Reads raw bytes from a wrapped stream, decodes them through the codec in whole blocks, and
 * copies decoded bytes to the caller. Surplus decoded bytes are kept in a queue so that the next
 * Read starts with them.
 */
using System;
namespace QueryRewriting
{
	internal class DecodingStream : ReadOnlyStream
	{
		private readonly ByteQueue pending;
		private readonly StreamWrapper source;
		private readonly BlockCodec codec;
		public override int Read(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
			{
				throw new NullReferenceException();
			}
			if (offset < 0 || offset > buffer.Length || count < 0 || offset + count > buffer.Length || offset + count < 0)
			{
				throw new Exception();
			}
			int result;
			if (count == 0)
			{
				result = 0;
			}
			else
			{
				int queued;
				if ((queued = pending.Count()) > 0)
				{
					int taken = Math.Min(queued, count);
					pending.DequeueInto(buffer, offset, taken);
					offset += taken;
					if (taken >= count)
					{
						return count;
					}
				}
				int remaining = count - queued;
				// Example: with a block size of 3, a remaining count of 7 has 7 % 3 = 1, so it
				// rounds up to 9 before PaddedLength sizes the raw read.
				int readSize = codec.PaddedLength(RoundUpToBlock(remaining));
				byte[] raw = new byte[readSize];
				int read = source.ReadInto(raw, 0, readSize);
				// ReadInto reports the end of data as -1, so this loop keeps reading until the
				// buffer is full or the source runs dry.
				while (read > 0 && read < readSize)
				{
					int more = source.ReadInto(raw, read, readSize - read);
					if (more <= 0)
					{
						break;
					}
					read += more;
				}
				if (read <= 0)
				{
					result = ((queued <= 0) ? 0 : queued);
				}
				else
				{
					// A short read means the source ended, so that tail goes through Finish; a
					// full buffer takes the regular block path.
					byte[] decoded = (read < readSize) ? codec.Finish(raw, read) : codec.ExtractFromArray(raw, readSize);
					int copied = Math.Min(decoded.Length, remaining);
					ArrayUtil.h(decoded, 0, buffer, offset, copied);
					if (decoded.Length - copied > 0)
					{
						pending.Enqueue(decoded, copied, decoded.Length);
					}
					result = queued + copied;
				}
			}
			return result;
		}
		/// <summary>
		/// pending is cleared even when closing the source throws.
		/// </summary>
		public override void Close()
		{
			try
			{
				source.CloseStream();
			}
			finally
			{
				pending.Clear();
			}
		}
		private int RoundUpToBlock(int length)
		{
			int blockSize = codec.BlockSize();
			int rest = length % blockSize;
			int result = (rest == 0) ? length : (length + (blockSize - rest));
			return result;
		}
	}
}
