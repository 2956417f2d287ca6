/*
 * Serves a ten-column system table of replication status. BuildRows resolves the Query
 * restriction, and GetStatusRows parses it, when present, into a statement. That statement is
 * handed to a vki reader built from the connection and its cache info. The rows are then filled by
 * column name from each status entry the reader yields.
 */
namespace DataProviderSettings {
internal sealed class SyncStatusTable : SystemTable { public SyncStatusTable():base("sys_syncstatus") {
 FixedColumnCount = 10;
 extraColumns = new ColumnFactory[0];
 columns = new ColumnInfo [FixedColumnCount + extraColumns.Length];
 columns[ReplicateIdColumn] = CreateVarcharColumn(ReplicateIdColumn, "ReplicateId", 255);
 columns[SourceColumn] = CreateVarcharColumn(SourceColumn, "Source", 4000);
 columns[DestinationColumn] = CreateVarcharColumn(DestinationColumn, "Destination", 4000);
 columns[QueryColumn] = CreateVarcharColumn(QueryColumn, "Query", 4000);
 columns[LastModTimeColumn] = CreateNumericColumn(LastModTimeColumn, "LastModTime");
 columns[LastRunTimeColumn] = CreateNumericColumn(LastRunTimeColumn, "LastRunTime");
 columns[StatusColumn] = CreateVarcharColumn(StatusColumn, "Status", 255);
 columns[InfoColumn] = CreateVarcharColumn(InfoColumn, "Info", 255);
 columns[AffectedRowsColumn] = CreateBigColumn(AffectedRowsColumn, "AffectedRows");
 columns[OtherColumn] = CreateVarcharColumn(OtherColumn, "Other", 4000);
 InitializeColumns(); }
 public override RowList<IValueTree> BuildRows(ProviderContext context, RestrictionBag restrictions, ColumnBinder binder) { SageConnection connection = (SageConnection)((ConnectionMetadataProvider)context).GetContext(); string query = ResolveName(restrictions, "Query", binder); RowList<IValueTree> rows = GetStatusRows(query, connection);
 return rows; }
 /// <summary>
 /// Without a Query restriction, statement stays null and is still passed to the reader.
 /// </summary>
 private RowList<IValueTree> GetStatusRows(string query, SageConnection connection) { RowList<IValueTree> rows = new RowList<IValueTree>(); vQG statement = null; if (!KeywordHelper.Qk(query)) { statement = ParsedStatement.Parse(query).AsUseModel(); }
 vki status = vki.v(connection, connection.GetCacheInfo());
 // Rows come from RowFactory.L and are filled by column name rather than through the slot indexes,
 // so the keys used here must match the names given in the constructor.
 status.n(statement); while(status.M()) { IValueTree row = RowFactory.L();
 row.ga("ReplicateId", status.NX());
 row.ga("Source", status.S());
 row.ga("Destination", status.Z());
 // The two time columns are set to null when the entry has no value, and otherwise formatted with
 // the same pattern.
 row.ga("Query", status.G()); if (!ReferenceEquals(status.X(), null)) { row.ga("LastModTime", status.X().VK("yyyy-MM-dd'T'HH:mm:ssZ")); } else { row.ga("LastModTime", null); }
 if (!ReferenceEquals(status.q(), null)) { row.ga("LastRunTime", status.q().VK("yyyy-MM-dd'T'HH:mm:ssZ")); } else { row.ga("LastRunTime", null); }
 row.ga("Status", status.d());
 row.ga("Info", status.i());
 // AffectedRows is converted to text by string concatenation.
 row.ga("AffectedRows", ""+status.A());
 row.ga("Other", status.NM());  rows.Add(row); }
 return rows; }
 /// <summary>
 /// Here the slot indexes are used only by the constructor, because GetStatusRows writes values by
 /// name.
 /// </summary>
 public static readonly int ReplicateIdColumn = 0;
 public static readonly int SourceColumn = 1;
 public static readonly int DestinationColumn = 2;
 public static readonly int QueryColumn = 3;
 public static readonly int LastModTimeColumn = 4;
 public static readonly int LastRunTimeColumn = 5;
 public static readonly int StatusColumn = 6;
 public static readonly int InfoColumn = 7;
 public static readonly int AffectedRowsColumn = 8;
 public static readonly int OtherColumn = 9; }
}
