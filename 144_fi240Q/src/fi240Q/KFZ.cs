/*
 * Subpacket class for type code 2; KFQ stores the creation time through D and reads it through o.
 */
namespace fi240Q
{
	internal sealed class KFZ : KFF
	{
		public KFZ()
		{
			this.v(2, 2, false);
			this.jlj = 3;
		}
	}
}
