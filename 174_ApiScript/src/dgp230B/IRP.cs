/*
 * Type 3 subpacket, built by INH.CreateSubpacket for that type.
 */
namespace dgp230B
{
	internal sealed class IRP : INv
	{
		public IRP()
		{
			this.L(3, 6, false);
			this.e = 3;
		}
	}
}
