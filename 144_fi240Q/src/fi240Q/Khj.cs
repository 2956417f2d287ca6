/*
 * Subpacket class for type code 25, built by KFQ.CreateSubpacket.
 */
namespace fi240Q
{
	internal sealed class Khj : KFF
	{
		public Khj()
		{
			this.v(25, 5, false);
			this.jlj = 3;
		}
	}
}
