/*
 * Abstract contract to read or write a long within a buffer's byte range.
 */
namespace rto200H
{
	internal abstract class Int64Converter
	{
		public abstract void WriteInt64(long value, byte[] buffer, int offset, int count);

		public abstract long ReadInt64(byte[] buffer, int offset, int count);
	}
}
