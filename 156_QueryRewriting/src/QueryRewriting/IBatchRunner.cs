namespace QueryRewriting
{
	/// <summary>
	/// Declares StartBatch and StopBatch, plus three run methods that take a table, a query, or a
	/// query with its columns.
	/// </summary>
	internal interface IBatchRunner
	{
		void RunBatchItem(TableInfo table);

		void RunBatchWithArgs(SelectQuery query, ColumnInfo2[] columns);

		void StartBatch();

		void StopBatch();

		void RunBatchTarget(SelectQuery query);
	}
}
