/*
 * Subpacket class for type code 26, built by KFQ.CreateSubpacket.
 */
namespace fi240Q
{
	internal sealed class KhV : KFF
	{
		public KhV()
		{
			this.v(26, 1, false);
			this.jlj = 3;
		}
	}
}
