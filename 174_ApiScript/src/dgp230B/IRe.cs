/*
 * Type 26 subpacket, built by INH.CreateSubpacket for that type.
 */
namespace dgp230B
{
	internal sealed class IRe : INv
	{
		public IRe()
		{
			this.L(26, 1, false);
			this.e = 3;
		}
	}
}
