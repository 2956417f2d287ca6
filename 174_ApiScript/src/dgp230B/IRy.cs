/*
 * Type 32 subpacket, built by INH.CreateSubpacket for that type.
 */
namespace dgp230B
{
	internal sealed class IRy : INv
	{
		public IRy()
		{
			this.L(32, 4, false);
			this.e = 3;
		}
	}
}
