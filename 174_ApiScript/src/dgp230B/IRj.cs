/*
 * Type 4 subpacket, built by INH.CreateSubpacket for that type.
 */
namespace dgp230B
{
	internal sealed class IRj : INv
	{
		public IRj()
		{
			this.L(4, 5, false);
			this.e = 3;
		}
	}
}
