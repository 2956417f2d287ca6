/*
 * Holder of a pWZ, a string, flags and a pXv array; S tests c against pWi.Kr.
 */
namespace rno150J
{
	internal class pXG

	{
		public pWZ h;
		public string O;
		public short cnm;
		// collation flags
		public short c;
		public pXv[] P;

		public bool S()
		{
			return (pWi.Kr & c) > 0;
		}
	}
}
