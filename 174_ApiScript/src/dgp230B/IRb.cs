/*
 * Type 10 subpacket, built by INH.CreateSubpacket for that type.
 */
namespace dgp230B
{
	internal sealed class IRb : INv
	{
		public IRb()
		{
			this.L(10, 4, false);
			this.e = 3;
		}
	}
}
