/*
 * Serves a five-column system table of query statistics. BuildRows resolves Id and ConnectionId
 * from the restrictions and binder and passes both to vkE.R. CreateRow then turns each returned
 * entry into a row with the start time as formatted text, the running state as true or false, and
 * the affected rows as a string.
 */
namespace DataProviderSettings {
internal sealed class QueryStatsTable : SystemTable { public QueryStatsTable():base("sys_querystats") {
 FixedColumnCount = 5;
 extraColumns = new ColumnFactory[0];
 columns = new ColumnInfo [FixedColumnCount + extraColumns.Length];
 columns[IdColumn] = CreateVarcharColumn(IdColumn, "Id", 255);
 columns[SqlColumn] = CreateVarcharColumn(SqlColumn, "Sql", 255);
 columns[StartTimeColumn] = CreateNumericColumn(StartTimeColumn, "StartTime");
 columns[IsRunningColumn] = CreateBoolColumn(IsRunningColumn, "IsRunning");
 columns[AffectedRowsColumn] = CreateBigColumn(AffectedRowsColumn, "AffectedRows");
 InitializeColumns(); }
 public override RowList<IValueTree> BuildRows(ProviderContext context, RestrictionBag restrictions, ColumnBinder binder) { string id = ResolveName(restrictions, "Id", binder); string connectionId = ResolveName(restrictions, "ConnectionId", binder); RowList<IValueTree> rows = GetStatsRows(connectionId, id);
 return rows; }
 private RowList<IValueTree> GetStatsRows(string connectionId, string id) { RowList<IValueTree> rows = new RowList<IValueTree>(); foreach (var stats in vkE.R(connectionId, id)) {
 rows.Add(CreateRow(stats)); }
 return rows; }
 /// <summary>
 /// StartTime stays null when the entry has no start time. AffectedRows is converted to text by
 /// string concatenation.
 /// </summary>
 private IValueTree CreateRow(vkh stats) { RowValues values = new RowValues(columns.Length);  values.M(columns.Length);  values.R(IdColumn, stats.I);  values.R(SqlColumn, stats.l);  values.R(StartTimeColumn, stats.j == null ? null : stats.j.VK("yyyy-MM-dd HH:mm:ss"));  values.R(IsRunningColumn, stats.N ? "true" : "false");  values.R(AffectedRowsColumn, ""+stats.p); IValueTree row = new DataRowWrapper(new RowSource("", new RowOptions(false, columnIndex, values, null)), true);
 return row; }
 /// <summary>
 /// Slot indexes shared by the constructor and CreateRow; the two Id slots and the column order
 /// must stay aligned.
 /// </summary>
 public static readonly int IdColumn = 0;
 public static readonly int SqlColumn = 1;
 public static readonly int StartTimeColumn = 2;
 public static readonly int IsRunningColumn = 3;
 public static readonly int AffectedRowsColumn = 4; }
}
