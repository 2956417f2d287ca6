/*
 * Subpacket type 16, holding the issuer id that KFQ.IP reads and KFQ.I sets.
 */
namespace fi240Q
{
	internal sealed class Kht : KFF
	{
		public Kht()
		{
			this.v(16, 3, false);
			this.jlj = 3;
		}
	}
}
