/*
 * Declares one method that returns a string array from a connection, a query node and catalog,
 * schema and table names.
 */
namespace QueryRewriting
{
	internal interface IFilterSplitter
	{
		string[] FilterSplit(Connection connection, QueryNode node, string catalog, string schema, string table);
	}
}
