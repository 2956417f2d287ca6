/*
 * Contract: Md writes a long into a buffer range; LF reads a long from one.
 */
namespace renreVex
{
	internal abstract class IntegerByteConverter
	{
		public abstract void Md(long value, byte[] buffer, int offset, int count);

		public abstract long LF(byte[] buffer, int offset, int count);
	}
}
