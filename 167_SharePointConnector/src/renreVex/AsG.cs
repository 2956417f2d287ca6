/*
 * Forwards IntegerByteConverter writes to Als.C and reads to Als.Ij, passing value, buffer, offset
 * and count through unchanged.
 */
namespace renreVex
{
	internal sealed class AsG : IntegerByteConverter
	{
		public override void Md(long value, byte[] buffer, int offset, int count)
		{
			Als.C(value, buffer, offset, count);
		}

		public override long LF(byte[] buffer, int offset, int count)
		{
			long result = Als.Ij(buffer, offset, count);
			return result;
		}
	}
}
