/*
 * Subpacket class for type code 24, built by KFQ.CreateSubpacket.
 */
namespace fi240Q
{
	internal sealed class KhG : KFF
	{
		public KhG()
		{
			this.v(24, 1, false);
			this.jlj = 3;
		}
	}
}
