/*
 * Builds the sys_querystats rows from QueryStatProvider. BuildRows resolves Id and ConnectionId
 * values from the query node and the parameters and passes them to GetQueryStats. GetQueryStats
 * asks the provider for the matching statistics and turns each one into a row with CreateRow. All
 * values are written as text: the start time formatted, the running flag as "true"/"false" and the
 * affected-row count as digits.
 */
namespace QueryRewriting
{
	internal sealed class QueryStatsTable : SchemaRowsetBase
	{
		public static readonly int IdColumn = 0;
		public static readonly int SqlColumn = 1;
		public static readonly int StartTimeColumn = 2;
		public static readonly int IsRunningColumn = 3;
		public static readonly int AffectedRowsColumn = 4;
		public QueryStatsTable() : base("sys_querystats")
		{
		}
		public override void Initialize()
		{
			this.Columns = new ColumnInfo2[5];
			this.Columns[QueryStatsTable.IdColumn] = CreateColumn(QueryStatsTable.IdColumn, "Id", 255);
			this.Columns[QueryStatsTable.SqlColumn] = CreateColumn(QueryStatsTable.SqlColumn, "Sql", 255);
			this.Columns[QueryStatsTable.StartTimeColumn] = CreateCurrencyColumn(QueryStatsTable.StartTimeColumn, "StartTime");
			this.Columns[QueryStatsTable.IsRunningColumn] = CreateIntegerColumn(QueryStatsTable.IsRunningColumn, "IsRunning");
			this.Columns[QueryStatsTable.AffectedRowsColumn] = CreateVariantColumn(QueryStatsTable.AffectedRowsColumn, "AffectedRows");
			base.Initialize();
		}
		public override ResultList<ResultRow> BuildRows(IQuerySource source, ColumnSetNode node, BindParameterList parameters)
		{
			// Neither value is checked here; whatever ResolveName yields, possibly null, is passed
			// straight to the provider.
			string id = this.ResolveName(node, "Id", parameters);
			string connectionId = this.ResolveName(node, "ConnectionId", parameters);
			return this.GetQueryStats(connectionId, id);
		}
		private ResultList<ResultRow> GetQueryStats(string connectionId, string id)
		{
			ResultList<ResultRow> rows = new ResultList<ResultRow>();
			QueryStatInfo[] stats = QueryStatProvider.GetStats(connectionId, id);
			// One row per returned statistic, in the provider's order.
			foreach (QueryStatInfo stat in stats)
			{
				rows.Add(this.CreateRow(stat));
			}
			return rows;
		}
		private ResultRow CreateRow(QueryStatInfo stat)
		{
			// Merges the columns and builds the column index again for every statistic, so each
			// row carries its own index.
			ColumnInfo2[] columns = MergeColumns(this.Columns, null);
			ColumnIndex columnIndex = this.BuildColumnIndex(columns);
			RowValues values = new RowValues(columns.Length);
			values.SetLength(columns.Length);
			values.SetValue(QueryStatsTable.IdColumn, stat.Id);
			values.SetValue(QueryStatsTable.SqlColumn, stat.Sql);
			// A missing start time becomes a null value. Otherwise the time is formatted like
			// "2020-01-31 14:05:09".
			values.SetValue(QueryStatsTable.StartTimeColumn, (stat.StartTime != null) ? stat.StartTime.Format("yyyy-MM-dd HH:mm:ss") : null);
			values.SetValue(QueryStatsTable.IsRunningColumn, stat.IsRunning ? "true" : "false");
			// Concatenating with "" turns the count into its decimal text.
			values.SetValue(QueryStatsTable.AffectedRowsColumn, stat.AffectedRows + "");
			return new RowResult(new ResultSource("", new RowSource(false, columnIndex, values, null)), true);
		}
	}
}
