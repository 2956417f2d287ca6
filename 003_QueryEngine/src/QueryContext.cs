/*
 * Holds what is needed to fetch the next batch of a query: plan, source query, parameters, text,
 * column options, trace label and offset. All are set once in the constructor and exposed only
 * through getters.
 */
namespace QueryEngine {
		internal class QueryContext
	{
		#region Member Data
		private IExecutionContext plan;
		private CacheQuery source;
		/// <summary>
		/// Despite the name, holds QueryParameter entries that are passed to each execution and to
		/// the continuation built from it.
		/// </summary>
		private ResultList<QueryParameter> rows;
		private string text;
		private ColumnOptions mapping;
		/// <summary>
		/// Used as the query text when a fetched batch is traced.
		/// </summary>
		private string label;
		/// <summary>
		/// Passed on to CreateContinuation, so each new context keeps the same offset.
		/// </summary>
		private long offset;
		#endregion

		#region Constructors
		public QueryContext(IExecutionContext plan, CacheQuery source, ResultList<QueryParameter> rows, string text, ColumnOptions mapping, string label, long offset)
		{
			this.plan = plan;
			this.source = source;
			this.rows = rows;
			this.text = text;
			this.mapping = mapping;
			this.label = label;
			this.offset = offset;
		}
		#endregion
		#region Public Methods
		public IExecutionContext GetPlan()
{
	IExecutionContext result = this.plan;
	return result;
}
		public CacheQuery GetSource()
{
	CacheQuery result = this.source;
	return result;
}
		public ResultList<QueryParameter> GetRows()
{
	ResultList<QueryParameter> result = this.rows;
	return result;
}
		public string GetText()
{
	string result = this.text;
	return result;
}
		public ColumnOptions GetMapping()
{
	ColumnOptions result = this.mapping;
	return result;
}
		public string GetLabel()
{
	string result = this.label;
	return result;
}
		public long GetOffset()
{
	long result = this.offset;
	return result;
}

		#endregion
	}
}
