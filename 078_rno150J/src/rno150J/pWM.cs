/*
 * Pairs a pWY header with a byte array; r tests one header flag bit.
 */
namespace rno150J
{
	internal class pWM
	{
		// header
		public pWY E;
		// data payload
		public byte[] V;

		public pWM():this(new pWY())
		{
		}

		public pWM(pWY h)
		{
			E = h;
		}

		public bool r()
		{
			return (E.w & pWi.cmt) > 0;
		} 
	}
}
