/*
 * An IntegerByteConverter that forwards dV to pOp.aH and WH to pOp.Wl, passing every argument
 * unchanged.
 */
using fn200a;
namespace fn200a
{
	internal sealed class pEE : IntegerByteConverter
	{
		public override void dV(long value, byte []buffer, int offset, int length)
		{
			pOp.aH(value, buffer, offset, length);
		}
		public override long WH(byte []buffer, int offset, int length)
		{
			long result = pOp.Wl(buffer, offset, length);
			return result;
		}
		public pEE()
		{
		}
	}

}
