/*
 * Type 16 subpacket in which INH stores the issuer key ID.
 */
namespace dgp230B
{
	internal sealed class IRX : INv
	{
		public IRX()
		{
			this.L(16, 3, false);
			this.e = 3;
		}
	}
}
