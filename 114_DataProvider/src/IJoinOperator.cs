/*
 * Row operator contract: set up with limits, a child operator and a filter, opened with a context,
 * options and columns, and then pulled for rows as ItemList batches.
 */
namespace DataProvider
{
	internal interface IJoinOperator
	{
		void SetLimits(int offset, int count, int start, int end);
		/// <summary>
		/// AsOperator returns an IResultSetInfo, whose GetResults yields the same row list type.
		/// </summary>
		IResultSetInfo AsOperator();
		int GetResultCount();
		void Open(ITreeContext context, int options, ColumnInfo[] columns);
		void ResetOperator(bool full);
		/// <summary>
		/// SetChild takes another IJoinOperator, so operators can form a chain.
		/// </summary>
		void SetChild(IJoinOperator child);
		bool HasMoreRows(bool wait);
		/// <summary>
		/// PullRows takes and returns an ItemList of rows, while GatherRows takes none.
		/// </summary>
		ItemList<IChildList> PullRows(ItemList<IChildList> rows);
		ItemList<IChildList> GatherRows();
		int GetColumnCount();
		ColumnInfo[] GetOutputColumns();
		bool CanAdvance(bool wait);
		bool CanProduceRows();
		void SetFilter(FilterSpec filter);
		IChildList PadRow(IChildList row);
	}
}
