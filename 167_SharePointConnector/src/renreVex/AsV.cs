/*
 * Forwards IntegerByteConverter writes to Als.T and reads to Als.Iv, passing every argument
 * through unchanged.
 */
namespace renreVex
{
	internal sealed class AsV : IntegerByteConverter
	{
		public override void Md(long value, byte[] buffer, int offset, int count)
		{
			Als.T(value, buffer, offset, count);
		}

		public override long LF(byte[] buffer, int offset, int count)
		{
			long result = Als.Iv(buffer, offset, count);
			return result;
		}
	}
}
