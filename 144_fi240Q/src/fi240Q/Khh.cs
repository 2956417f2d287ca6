/*
 * Subpacket class for type code 7, built by KFQ.CreateSubpacket.
 */
namespace fi240Q
{
	internal sealed class Khh : KFF
	{
		public Khh()
		{
			this.v(7, 5, false);
			this.jlj = 3;
		}
	}
}
