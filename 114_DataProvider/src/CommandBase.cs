/*
 * Single-method contract returning fetched results as an ItemList of QueryNode.
 */
namespace DataProvider
{
	internal interface CommandBase
	{
		ItemList<QueryNode> FetchResults();
	}
}
