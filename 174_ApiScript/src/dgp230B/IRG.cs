/*
 * Type 23 subpacket; INH.KMx fills it with the single byte 128.
 */
namespace dgp230B
{
	internal sealed class IRG : INv
	{
		public IRG()
		{
			this.L(23, 4, false);
			this.e = 3;
		}
	}
}
