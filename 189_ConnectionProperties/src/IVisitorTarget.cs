namespace ConnectionProperties
{
	/// <summary>
	/// Inherits Visit(info, cursor) from INodeVisitor, so Visit is overloaded with and without a
	/// cursor.
	/// </summary>
	interface IVisitorTarget : INodeVisitor
	{
		void Visit(ExecutionInfo info);

		void VisitWith(ExecutionInfo info, ProviderException error);

		void Leave(ExecutionInfo info);
    }
}
