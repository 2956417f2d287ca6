/*
 * Subpacket class for type code 28, built by KFQ.CreateSubpacket.
 */
namespace fi240Q
{
	internal sealed class KhW : KFF
	{
		public KhW()
		{
			this.v(28, 1, false);
			this.jlj = 3;
		}
	}
}
