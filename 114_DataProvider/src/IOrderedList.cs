/*
 * Row list with insert, locate, iteration through NextRow, a row count and a group reset.
 */
namespace DataProvider
{
	internal interface IOrderedList
	{
		void Insert(IChildList row);
		void Locate(IChildList row);
		IChildList NextRow();
		int GetRowCount();
		void ResetGroups();
	}
}
