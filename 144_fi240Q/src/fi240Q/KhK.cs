/*
 * Subpacket class for type code 32, built by KFQ.CreateSubpacket.
 */
namespace fi240Q
{
	internal sealed class KhK : KFF
	{
		public KhK()
		{
			this.v(32, 4, false);
			this.jlj = 3;
		}
	}
}
