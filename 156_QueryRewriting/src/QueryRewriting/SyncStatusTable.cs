/*
 * Builds the sys_syncstatus rows, one per sync record read from a SyncStatusReader opened on the
 * connection with its default provider. An optional Query value, resolved from the query node, is
 * parsed into a sync filter that narrows which records the reader returns. Unlike the other
 * tables, rows are made by RowFactory and filled by column name, with timestamps formatted as
 * ISO-like text and the affected-row count written as digits.
 */
namespace QueryRewriting
{
	internal sealed class SyncStatusTable : SchemaRowsetBase
	{
		public static readonly int ReplicateIdColumn = 0;
		public static readonly int SourceColumn = 1;
		public static readonly int DestinationColumn = 2;
		public static readonly int QueryColumn = 3;
		public static readonly int LastModTimeColumn = 4;
		public static readonly int LastRunTimeColumn = 5;
		public static readonly int StatusColumn = 6;
		public static readonly int InfoColumn = 7;
		public static readonly int AffectedRowsColumn = 8;
		public static readonly int OtherColumn = 9;
		public SyncStatusTable() : base("sys_syncstatus")
		{
		}
		public override void Initialize()
		{
			// Source, Destination, Query and Other allow 4000 characters. The two times use the
			// currency-style column helper, and AffectedRows uses a variant column.
			base.Columns = new ColumnInfo2[10];
			base.Columns[SyncStatusTable.ReplicateIdColumn] = CreateColumn(SyncStatusTable.ReplicateIdColumn, "ReplicateId", 255);
			base.Columns[SyncStatusTable.SourceColumn] = CreateColumn(SyncStatusTable.SourceColumn, "Source", 4000);
			base.Columns[SyncStatusTable.DestinationColumn] = CreateColumn(SyncStatusTable.DestinationColumn, "Destination", 4000);
			base.Columns[SyncStatusTable.QueryColumn] = CreateColumn(SyncStatusTable.QueryColumn, "Query", 4000);
			base.Columns[SyncStatusTable.LastModTimeColumn] = CreateCurrencyColumn(SyncStatusTable.LastModTimeColumn, "LastModTime");
			base.Columns[SyncStatusTable.LastRunTimeColumn] = CreateCurrencyColumn(SyncStatusTable.LastRunTimeColumn, "LastRunTime");
			base.Columns[SyncStatusTable.StatusColumn] = CreateColumn(SyncStatusTable.StatusColumn, "Status", 255);
			base.Columns[SyncStatusTable.InfoColumn] = CreateColumn(SyncStatusTable.InfoColumn, "Info", 255);
			base.Columns[SyncStatusTable.AffectedRowsColumn] = CreateVariantColumn(SyncStatusTable.AffectedRowsColumn, "AffectedRows");
			base.Columns[SyncStatusTable.OtherColumn] = CreateColumn(SyncStatusTable.OtherColumn, "Other", 4000);
			base.Initialize();
		}
		public override ResultList<ResultRow> BuildRows(IQuerySource source, ColumnSetNode node, BindParameterList parameters)
		{
			Connection connection = (Connection)((ConnectionAdapter)source).GetConnection();
			string query = this.ResolveName(node, "Query", parameters);
			return this.GetSyncStatus(query, connection);
		}
		/// <summary>
		/// A null or empty query leaves the filter null, which is passed to SetFilter unchanged. A
		/// non-empty query must be parseable by ICommandText.Parse.
		/// </summary>
		private ResultList<ResultRow> GetSyncStatus(string query, Connection connection)
		{
			ResultList<ResultRow> rows = new ResultList<ResultRow>();
			SyncRequestFilter filter = null;
			if (!StringUtil2.IsNullOrEmpty(query))
			{
				filter = ICommandText.Parse(query).GetSyncFilter();
			}
			SyncStatusReader reader = SyncStatusReader.Create(connection, connection.CreateDefaultProvider());
			reader.SetFilter(filter);
			// Read advances the reader one record at a time, and each record becomes one row in
			// reading order.
			while (reader.Read())
			{
				ResultRow row = RowFactory.CreateRow();
				row.SetString("ReplicateId", reader.GetReplicateId());
				row.SetString("Source", reader.GetSource());
				row.SetString("Destination", reader.GetDestination());
				row.SetString("Query", reader.GetQuery());
				if (reader.GetLastModTime() != null)
				{
					// A present time is formatted with a literal T and a zone offset, e.g.
					// "2021-03-04T05:06:07+0000"; an absent time is stored as null.
					row.SetString("LastModTime", reader.GetLastModTime().Format("yyyy-MM-dd'T'HH:mm:ssZ"));
				}
				else
				{
					row.SetString("LastModTime", null);
				}
				if (reader.GetLastRunTime() != null)
				{
					row.SetString("LastRunTime", reader.GetLastRunTime().Format("yyyy-MM-dd'T'HH:mm:ssZ"));
				}
				else
				{
					row.SetString("LastRunTime", null);
				}
				row.SetString("Status", reader.GetStatus());
				row.SetString("Info", reader.GetInfo());
				// Concatenating with "" stores the count as its decimal text.
				row.SetString("AffectedRows", reader.GetAffectedRows() + "");
				row.SetString("Other", reader.GetOther());
				rows.Add(row);
			}
			return rows;
		}
	}
}
