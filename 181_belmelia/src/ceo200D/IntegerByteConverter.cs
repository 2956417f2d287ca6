/*
 * Declares paired operations to write a long into, and read one from, a buffer slice.
 */
namespace ceo200D
{
	internal abstract class IntegerByteConverter
	{
		public abstract void Write(long value, byte[] buffer, int offset, int count);

		public abstract long Read(byte[] buffer, int offset, int count);
	}
}
