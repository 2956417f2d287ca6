/*
 * Type 27 subpacket; INH.aj reads the first byte of its W().
 */
namespace dgp230B
{
	internal sealed class IRO : INv
	{
		public IRO()
		{
			this.L(27, 4, false);
			this.e = 3;
		}
	}
}
