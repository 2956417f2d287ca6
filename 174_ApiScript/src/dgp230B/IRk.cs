/*
 * Type 7 subpacket, built by INH.CreateSubpacket for that type.
 */
namespace dgp230B
{
	internal sealed class IRk : INv
	{
		public IRk()
		{
			this.L(7, 5, false);
			this.e = 3;
		}
	}
}
