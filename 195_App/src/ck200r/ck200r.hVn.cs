/*
 * Builds an hDM.AlterColumns alteration with secondOption true and firstOption false.
 */
namespace ck200r
{
	internal sealed class AlterColumnsAlteration : TableAlteration
	{
		public AlterColumnsAlteration(hDQ<hDz> columns, bool thirdOption) : base(hDM.AlterColumns, columns, false, true, thirdOption)
		{
			
		}
	}
}
