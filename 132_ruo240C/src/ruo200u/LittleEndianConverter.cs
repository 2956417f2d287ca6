/*
 * Implements WaW by forwarding writes of a long to YKd.R and reads to YKd.Lj, with buffer, offset
 * and count unchanged.
 */
namespace ruo200u
{
	internal sealed class LittleEndianConverter : WaW
	{
		public override void VI(long value, byte[] buffer, int offset, int count)
		{
			YKd.R(value, buffer, offset, count);
		}

		public override long wz(byte[] buffer, int offset, int count)
		{
			long result = YKd.Lj(buffer, offset, count);
			return result;
		}
	}
}
