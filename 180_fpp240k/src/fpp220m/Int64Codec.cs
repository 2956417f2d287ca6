/*
 * Abstract contract for writing and reading a long within a byte range.
 */
namespace fpp220m
{
	internal abstract class Int64Codec
	{
		public abstract void WriteInt64(long value, byte[] buffer, int offset, int length);
		public abstract long ReadInt64(byte[] buffer, int offset, int length);
	}
}
