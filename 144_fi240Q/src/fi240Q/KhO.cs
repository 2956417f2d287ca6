/*
 * Subpacket class for type code 4, built by KFQ.CreateSubpacket.
 */
namespace fi240Q
{
	internal sealed class KhO : KFF
	{
		public KhO()
		{
			this.v(4, 5, false);
			this.jlj = 3;
		}
	}
}
