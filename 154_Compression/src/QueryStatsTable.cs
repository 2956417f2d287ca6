/*
 * Returns sys_querystats rows, one per QueryStat that ProgressCounter.e yields for the exact Id
 * and ConnectionId taken from the restrictions. ReadRows resolves both names, ReadStats loops over
 * the stats, and CreateRow turns each one into a row with text values.
 */
using System;
using System.Linq;

namespace Compression
{
    // 
    //  Metadata about the querystats, will be populated with data only when the query is executed.
    // 
    internal sealed class QueryStatsTable : SchemaTableBase
    {
        // Id column ordinal
        public static readonly int IdColumn = 0;
        // Sql column ordinal
        public static readonly int SqlColumn = 1;
        // StartTime column ordinal
        public static readonly int StartTimeColumn = 2;
        // IsRunning column ordinal
        public static readonly int IsRunningColumn = 3;
        // AffectedRows column ordinal
        public static readonly int AffectedRowsColumn = 4;

        /// <summary>
        /// Registers the table under the name "sys_querystats".
        /// </summary>
        public QueryStatsTable()
            : base("sys_querystats")
        {
        }

        #region Definition
        public override void InitializeColumns()
        {
            base.Columns = new ColumnInfo[5];
            base.Columns[IdColumn] = this.CreateVarcharColumn(IdColumn, "Id", 255);
            base.Columns[SqlColumn] = this.CreateVarcharColumn(SqlColumn, "Sql", 255);
            // StartTime is a double column, IsRunning a flag column and AffectedRows a big-integer
            // column. The first two columns are text.
            base.Columns[StartTimeColumn] = CreateDoubleColumn(StartTimeColumn, "StartTime");
            base.Columns[IsRunningColumn] = CreateFlagColumn(IsRunningColumn, "IsRunning");
            base.Columns[AffectedRowsColumn] = CreateBigIntColumn(AffectedRowsColumn, "AffectedRows");
            base.InitializeColumns();
        }
        #endregion

        #region Helper Methods
        public override RowList<BatchResponse> ReadRows(ConnectionHandle handle, SchemaRestrictions restrictions, SchemaContext context)
        {
            // Both restriction values are resolved and passed straight on, so the selection of
            // stats is made inside ProgressCounter.e, not here.
            String id = ResolveExactName(restrictions, "Id", context);
            String connectionId = ResolveExactName(restrictions, "ConnectionId", context);
            RowList<BatchResponse> rows = ReadStats(connectionId, id);
            return rows;
        }

        private RowList<BatchResponse> ReadStats(string connectionId, string id)
        {
            RowList<BatchResponse> rows = new RowList<BatchResponse>();
            QueryStat[] stats = ProgressCounter.e(connectionId, id);
            foreach (QueryStat stat in stats)
            {
                rows.Add(CreateRow(stat));
            }

            RowList<BatchResponse> result = rows;
            return result;
        }

        /// <summary>
        /// The columns and schema are rebuilt for every stat rather than once per call.
        /// </summary>
        private BatchResponse CreateRow(QueryStat stat)
        {
            ColumnInfo[] columns = AppendReferenceColumns(Columns, null);
            ColumnSchema schema = BuildColumnIndex(columns);
            BatchPartList values = new BatchPartList(columns.Length);
            values.i(columns.Length);

            values.v(IdColumn, stat.W);
            values.v(SqlColumn, stat.bxn);
            // A null start time stays null. Otherwise it is formatted as "yyyy-MM-dd HH:mm:ss".
            values.v(StartTimeColumn, stat.E == null ? null : stat.E.KJ("yyyy-MM-dd HH:mm:ss"));
            // IsRunning is written as lowercase "true" or "false".
            values.v(IsRunningColumn, stat.bxo ? "true" : "false");
            // string.Concat turns the count into its text form, so 42 becomes "42".
            values.v(AffectedRowsColumn, string.Concat(stat.bxp));

            BatchResponse row = new RowResult(new RowData(cJ.RH, new RowMetadata(false, schema, values, null)), true);

            return row;
        }

        #endregion
    }
}
