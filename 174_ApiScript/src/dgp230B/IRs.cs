/*
 * Type 28 subpacket, built by INH.CreateSubpacket for that type.
 */
namespace dgp230B
{
	internal sealed class IRs : INv
	{
		public IRs()
		{
			this.L(28, 1, false);
			this.e = 3;
		}
	}
}
