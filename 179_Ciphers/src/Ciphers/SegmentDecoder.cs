/*
 * Implements the BufferCodec long read and write methods by passing the buffer, offset and length
 * straight to ByteConverter, and nests a word-array holder.
 */
namespace Ciphers
{
	internal sealed class SegmentDecoder : BufferCodec
	{
		public override void WriteLong(long value, byte[] buffer, int offset, int length)
		{
			ByteConverter.WriteInt64Be(value, buffer, offset, length);
		}

		public override long ReadLong(byte[] buffer, int offset, int length)
		{
			long result = ByteConverter.ReadInt64(buffer, offset, length);
			return result;
		}

		internal sealed class HashState
		{
			internal uint[] Words;
			internal int Length;
		}
	}
}
