/*
 * Child-node contract whose Accumulate takes a row, an index and a reset flag, with GetState
 * returning what it holds as an IChildList.
 */
namespace DataProvider
{
	internal interface AggregateInfo : ChildNode, INode, IObjectSink, IListItem
	{
		void Accumulate(IChildList row, int index, bool reset);
		bool IsComplete();
		bool IsEmpty();
		IChildList GetState();
	}
}
