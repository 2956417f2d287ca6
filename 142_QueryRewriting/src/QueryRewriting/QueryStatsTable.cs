/*
 * Serves the sys_querystats metadata table from query history entries held in TempStorage. The
 * public GetRows reads the Id and ConnectionId restrictions and passes them to the private
 * overload. That overload adds one row for each entry TempStorage.GetStats returns for that pair,
 * and GetRow formats each entry into the five columns.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;



namespace QueryRewriting {
	sealed class QueryStatsTable : MetadataTableBase {

		public static readonly int IdIndex = 0;
		public static readonly int SqlIndex = 1;
		public static readonly int StartTimeIndex = 2;
		public static readonly int IsRunningIndex = 3;
		public static readonly int AffectedRowsIndex = 4;

		public QueryStatsTable()
			: base("sys_querystats") {
		}

		public override void Configure() {
			Columns = new ProcedureInfo[5];

			Columns[IdIndex] = StringColumn(IdIndex, "Id", 255);
			Columns[SqlIndex] = StringColumn(SqlIndex, "Sql", 255);
			Columns[StartTimeIndex] = DateTimeColumn(StartTimeIndex, "StartTime");
			Columns[IsRunningIndex] = StringColumn(IsRunningIndex, "IsRunning");
			Columns[AffectedRowsIndex] = LongColumn(AffectedRowsIndex, "AffectedRows");

			base.Configure();
		}

		public override ItemList<ImportRecord> GetRows(IBaseConnection connection, LiveTableTarget restrictions, BatchOptions batchOptions) {

			// Either restriction may be null. GetStats receives them as they are and decides which
			// entries match.
			string id = GetRestrictValue(restrictions, "Id", batchOptions);
			string cId = GetRestrictValue(restrictions, "ConnectionId", batchOptions);

			return GetRows(cId, id);
		}

		private ItemList<ImportRecord> GetRows(string cId, string id) {
			ItemList<ImportRecord> resultrows = new ItemList<ImportRecord>();
			
			foreach (QueryHistoryEntry qhe in TempStorage.GetStats(cId, id)) {
				resultrows.Add(GetRow(qhe));
			}

			return resultrows;
		}

		private ImportRecord GetRow(QueryHistoryEntry entry) {
			// Columns and schema are rebuilt for every entry rather than once per call.
			ProcedureInfo[] columns = MergeColumns(Columns, null);

			var schema = GetSchema(columns);

			var row = new RowData(columns.Length);
			row.EnsureSize(columns.Length);
			row.Set(IdIndex, entry.Id);
			row.Set(SqlIndex, entry.SQL);
			// A null StartTime leaves the column null. Otherwise it is formatted as year-month-day
			// with a 24-hour time to the second.
			row.Set(StartTimeIndex, entry.StartTime == null ? null : entry.StartTime.Format("yyyy-MM-dd HH:mm:ss"));
			// IsRunning is stored as the lowercase literal "true" or "false".
			row.Set(IsRunningIndex, entry.IsRunning ? "true" : "false");
			row.Set(AffectedRowsIndex, Convert.ToString(entry.AffectedRows));

			ImportRecord odbcRow = new OdbcRow(new OdbcRowIdentity("", new OdbcRowSet(false, schema, row, null)), true);
			return odbcRow;
		}
	}
}
