/*
 * Type 24 subpacket, built by INH.CreateSubpacket for that type.
 */
namespace dgp230B
{
	internal sealed class IRD : INv
	{
		public IRD()
		{
			this.L(24, 1, false);
			this.e = 3;
		}
	}
}
