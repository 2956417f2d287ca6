/*
 * Packet header fields filled by pWA.i; c is true when flag 8 is set and the declared length
 * exceeds 16 bytes.
 */
namespace rno150J
{
	internal class pWF
	{
		public byte H;

		public byte i;

		public int t;

		public long y;

		public long N;

		public long D;

		public byte[] b;

		public byte[] cma;

		public bool c()
		{
			bool result;
			if (((long)this.i & pWA.p) > 0L)
			{
				result = (this.y - pWA.S > 0L);
			}
			else
			{
				result = false;
			}
			return result;
		}
	}
}
