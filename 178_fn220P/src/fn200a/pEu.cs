/*
 * An IntegerByteConverter that forwards dV to pOp.an and WH to pOp.Wj unchanged; pEC's Vz creates
 * it.
 */
using fn200a;
namespace fn200a
{
	internal sealed class pEu : IntegerByteConverter
	{
		public override void dV(long value, byte []buffer, int offset, int length)
		{
			pOp.an(value, buffer, offset, length);
		}
		public override long WH(byte []buffer, int offset, int length)
		{
			long result = pOp.Wj(buffer, offset, length);
			return result;
		}
		public pEu()
		{
		}
	}

}
