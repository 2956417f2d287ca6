/*
 * AdvanceResultSet returns a bool, which fits a loop over result sets.
 */
namespace DataProvider
{
	internal interface IFlagged
	{
		bool AdvanceResultSet();
	}
}
