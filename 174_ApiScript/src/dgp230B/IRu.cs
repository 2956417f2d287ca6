/*
 * Type 25 subpacket, built by INH.CreateSubpacket for that type.
 */
namespace dgp230B
{
	internal sealed class IRu : INv
	{
		public IRu()
		{
			this.L(25, 5, false);
			this.e = 3;
		}
	}
}
