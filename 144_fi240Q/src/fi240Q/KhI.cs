/*
 * Subpacket class for type code 10, built by KFQ.CreateSubpacket.
 */
namespace fi240Q
{
	internal sealed class KhI : KFF
	{
		public KhI()
		{
			this.v(10, 4, false);
			this.jlj = 3;
		}
	}
}
