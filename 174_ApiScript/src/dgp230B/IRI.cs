/*
 * Type 9 subpacket whose L() value INH.aa reports, 0 when absent.
 */
namespace dgp230B
{
	internal sealed class IRI : INv
	{
		public IRI()
		{
			this.L(9, 6, false);
			this.e = 3;
		}
	}
}
