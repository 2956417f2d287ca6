/*
 * Builds an hDM.DropColumns alteration for the given columns, with all three option flags false.
 */
namespace ck200r
{
	internal sealed class DropColumnsAlteration : TableAlteration
	{
		public DropColumnsAlteration(hDQ<hDz> columns) : base(hDM.DropColumns, columns, false, false, false)
		{
			
		}
	}
}
