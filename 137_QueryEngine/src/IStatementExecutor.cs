namespace QueryEngine {
	/// <summary>
	/// Executes a statement, or queries it for a list of nodes.
	/// </summary>
	internal interface IStatementExecutor {
		void Execute();
		QueryEngine.ItemList<QueryEngine.IDocumentNode> Query();
	}
}
