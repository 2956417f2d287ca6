/*
 * Holder of five numeric fields and a byte array, all zero or null.
 */
namespace rno150J
{
	internal class pWZ
	{
		public long E = 0;
		public long p = 0;
		public int h = 0;
		public byte[] b = null;
		public long s = 0;
		public int X = 0;
		public pWZ()
		{
		}
	}
}
