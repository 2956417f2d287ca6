/*
 * Implements WaW by passing each write of a long straight to YKd.b and each read straight to
 * YKd.Lq, unchanged.
 */
namespace ruo200u
{
	internal sealed class BigEndianConverter : WaW
	{
		public override void VI(long value, byte[] buffer, int offset, int count)
		{
			YKd.b(value, buffer, offset, count);
		}

		public override long wz(byte[] buffer, int offset, int count)
		{
			long result = YKd.Lq(buffer, offset, count);
			return result;
		}
	}
}
