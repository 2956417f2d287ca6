/*
 * Base contract: dV takes a long plus a buffer range, and WH returns a long from one.
 */
using fn200a;
namespace fn200a
{
	internal abstract class IntegerByteConverter
	{
		public abstract void dV(long value, byte [] buffer, int offset, int length);
		public abstract long WH(byte [] buffer, int offset, int length);
		protected IntegerByteConverter()
		{
		}
	}

}
