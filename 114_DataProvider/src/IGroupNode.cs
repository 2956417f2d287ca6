/*
 * Group with an ordinal that collects column predicates and returns them as an ItemList.
 */
namespace DataProvider
{
	internal interface IGroupNode
	{
		int GetOrdinal();
		void SetOrdinal(int ordinal);
		void AddItem(IColumnPredicate item);
		ItemList<IColumnPredicate> AsList();
	}
}
