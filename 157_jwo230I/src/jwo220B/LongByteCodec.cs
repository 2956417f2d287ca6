/*
 * Converts a long to and from a byte range, delegating writing to KfN.R and reading to KfN.ry.
 */
using jwo220B;
namespace jwo220B
{
	internal sealed class LongByteCodec : KlM
	{
		public override void Jt(long value, byte[] buffer, int offset, int count)
		{
			KfN.R(value, buffer, offset, count);
		}
		public override long KZ(byte[] buffer, int offset, int count)
		{
			long num = KfN.ry(buffer, offset, count);
			return num;
		}
	}
}
