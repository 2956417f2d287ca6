/*
 * Type 2 subpacket; INH stamps it via X and reads q.
 */
namespace dgp230B
{
	internal sealed class IRW : INv
	{
		public IRW()
		{
			this.L(2, 2, false);
			this.e = 3;
		}
	}
}
