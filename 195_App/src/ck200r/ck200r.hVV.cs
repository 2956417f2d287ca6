/*
 * Builds an hDM.AddColumns alteration; its parameters list secondOption before firstOption.
 */
namespace ck200r
{
	internal sealed class AddColumnsAlteration : TableAlteration
	{
		public AddColumnsAlteration(hDQ<hDz> columns, bool secondOption, bool firstOption) : base(hDM.AddColumns, columns, firstOption, secondOption, false)
		{
			
		}
	}
}
