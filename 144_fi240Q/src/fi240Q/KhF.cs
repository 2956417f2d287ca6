/*
 * Subpacket class for type code 6, built by KFQ.CreateSubpacket.
 */
namespace fi240Q
{
	internal sealed class KhF : KFF
	{
		public KhF()
		{
			this.v(6, 1, false);
			this.jlj = 3;
		}
	}
}
