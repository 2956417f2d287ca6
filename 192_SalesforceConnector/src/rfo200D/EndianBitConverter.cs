/*
 * Abstract base for converters that take a long with a byte range, or return a long from one.
 */
namespace rfo200D
{
	internal abstract class EndianBitConverter
	{
		public abstract void NG(long value, byte[] buffer, int offset, int count);

		public abstract long fk(byte[] buffer, int offset, int count);
	}
}
