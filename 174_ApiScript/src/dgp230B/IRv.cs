/*
 * Type 6 subpacket, built by INH.CreateSubpacket for that type.
 */
namespace dgp230B
{
	internal sealed class IRv : INv
	{
		public IRv()
		{
			this.L(6, 1, false);
			this.e = 3;
		}
	}
}
