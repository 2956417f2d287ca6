/*
 * Extends INode with two flag queries, IsPseudoColumn and IsAggregate; AggregateInfo and
 * IColumnPredicate build on it.
 */
namespace DataProvider
{
	internal interface ChildNode : INode, IObjectSink, IListItem
	{
		bool IsPseudoColumn();
		bool IsAggregate();
	}
}
