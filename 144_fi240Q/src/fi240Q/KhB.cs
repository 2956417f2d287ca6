/*
 * Subpacket class for type code 3, built by KFQ.CreateSubpacket.
 */
namespace fi240Q
{
	internal sealed class KhB : KFF
	{
		public KhB()
		{
			this.v(3, 6, false);
			this.jlj = 3;
		}
	}
}
