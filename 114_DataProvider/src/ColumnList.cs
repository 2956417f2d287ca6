/*
 * Exposes query parameters, expression groups and a Deduplicate that takes a name and returns
 * column predicates.
 */
namespace DataProvider
{
	internal interface ColumnList
	{
		QueryParameters GetIndexes();
		ItemList<IColumnPredicate> Deduplicate(string name);
		ExpressionGroups GetClauses();
	}
}
