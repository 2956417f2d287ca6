/*
 * Mutable record of numeric fields, all zero until set; WRS wraps one.
 */
namespace ruo200u
{
	internal class WRC
	{
		public short S;
		public short l;
		public int dmd;
		public int dme;
		public short p;
		public byte v;

		public WRC()
		{
		}
	}
}
