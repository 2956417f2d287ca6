/*
 * Converts a long to and from a byte range by delegating writing to KfN.X and reading to KfN.rG.
 */
using jwo220B;
namespace jwo220B
{
	internal sealed class AlternateLongByteCodec : KlM
	{
		public override void Jt(long value, byte[] buffer, int offset, int count)
		{
			KfN.X(value, buffer, offset, count);
		}
		public override long KZ(byte[] buffer, int offset, int count)
		{
			long num = KfN.rG(buffer, offset, count);
			return num;
		}
	}
}
