namespace QueryEngine {
	/// <summary>
	/// Rows are added by page number.
	/// </summary>
	internal interface IRowBatchSink {
		void AddRows(int page, QueryEngine.ItemList<QueryEngine.IDocumentNode> rows);
	}

}
