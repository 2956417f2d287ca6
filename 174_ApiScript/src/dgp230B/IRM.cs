/*
 * Type 30 subpacket; INH writes byte 1 and ax reads it.
 */
namespace dgp230B
{
	internal sealed class IRM : INv
	{
		public IRM()
		{
			this.L(30, 4, false);
			this.e = 3;
		}
	}
}
