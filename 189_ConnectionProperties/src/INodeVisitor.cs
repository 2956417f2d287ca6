namespace ConnectionProperties
{
	interface INodeVisitor
	{
		void Visit(ExecutionInfo info, RowCursor cursor);
    }
}
