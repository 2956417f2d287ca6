/*
 * Writes rows directly into the target table while holding the lock object returned by s.hO().
 * TransferRows builds a command and DataTable through the inherited CreateCommand and passes the
 * row work to the inherited j, with the calls s.hf and s.ht bracketing it on the target. When s.hS
 * returns an object, that object is stored in m, and each UpdateTable call hands its rows to m
 * instead of the base adapter. BuildStatement produces statement text with one @p placeholder per
 * mapped column, and AddRow appends values to the DataTable as given.
 */
using System.Data;
using System.Data.Common;
using Microsoft.VisualBasic.CompilerServices;

namespace GoogleDrive.Metadata
{
    internal sealed class BulkInsertWriter : BulkTransferBase
    {
        public BulkInsertWriter(DatabaseSession session, TransferLogger logger, int mode) : base(session, logger, mode)
        {
        }

        /// <summary>
        /// The lock is held from command creation through j. The command is disposed in the outer
        /// finally after the lock is released. A null result from j becomes an empty
        /// TransferResult, so callers never receive null.
        /// </summary>
        public override TransferResult TransferRows(ConnectionContext context, QualifiedName target, ColumnInfo[] columns, int[] mapping, TransferOptions options)
        {
            TransferResult result;
            DbCommand dbCommand = null;
            try
            {
                bool flag = false;
                object valueLock = this.s.hO();
                try
                {
                    // Entering with the ref flag lets the finally call Exit only if the lock was
                    // actually acquired.
                    System.Threading.Monitor.Enter(valueLock, ref flag);
                    DataTable dataTable;
                    dbCommand = CreateCommand(target, columns, mapping, out dataTable, options);
                    TransferOptions batchOptions = options.l();
                    // A negative eld on batchOptions is clamped to 0 here, whereas
                    // TempTableBulkWriter uses elc * 500 instead.
                    if (batchOptions.eld < 0)
                    {
                        batchOptions.eld = 0;
                    }
                    // m is reassigned from s.hS(options) on every call; when it is null,
                    // UpdateTable falls back to base.UpdateTable.
                    m = this.s.hS(options);
                    if (m != null)
                    {
                        m.BU(target);
                        // m receives the target and only the columns kept by the caller's mapping.
                        m.Bv(SqlCommandHelper.SelectColumns(columns, mapping));
                        if (dgm != null)
                        {
                            dgm.I(DatabaseSession.dee, "[" + this.s.hw() + "|Q-Id]\t[{1}|{2}] [Insert Mode] ", "Use the BulkCopy mode to insert data to table {0}", new string[]
                            {
                                m.BL(),
                                "SQL ",
                                "Bulk  "
                            }, "SQL ", "Bulk  ");
                        }
                    }
                    try
                    {
                        // s.ht sits in finally, so it runs after s.hf even when j throws.
                        this.s.hf(target);
                        result = this.j(dbCommand, dataTable, context, columns, mapping, batchOptions);
                    }
                    finally
                    {
                        this.s.ht(target);
                    }
                }
                finally
                {
                    if (flag)
                    {
                        System.Threading.Monitor.Exit(valueLock);
                    }
                }
            }
            finally
            {
                if (dbCommand != null)
                {
                    dbCommand.Dispose();
                }
            }
            if (result == null)
            {
                result = new TransferResult();
            }
            return result;
        }
        protected internal override string BuildStatement(QualifiedName table, ColumnInfo[] columns, int[] mapping, TransferOptions options)
        {
            ColumnCollection<BulkParameter> parameters = new ColumnCollection<BulkParameter>();
            for (int j = 0; j < columns.Length; j++)
            {
                if (mapping[j] != -1)
                {
                    parameters.Add(new IndexColumn(columns[mapping[j]].j(), new ParameterPlaceholder("@p" + Conversions.ToString(j + 1))));
                }
            }
            CreateIndexStatement statement = new CreateIndexStatement(null);
            statement.tw(table);
            statement.yO(parameters);
            return this.s.hJ(statement);
        }
        /// <summary>
        /// With m set, the table goes to m.Br(transaction) and then m.Bh(table). ela is the row
        /// count read before the finally clears the rows. Clearing happens even on failure, so the
        /// table is left empty either way.
        /// </summary>
        protected internal override TransferResult UpdateTable(DbDataAdapter adapter, DbTransaction transaction, DataTable table)
        {
            TransferResult result;
            if (m == null)
            {
                result = base.UpdateTable(adapter, transaction, table);
            }
            else
            {
                try
                {
                    TransferResult transferResult = new TransferResult();
                    m.Br(transaction);
                    m.Bh(table);
                    transferResult.ela = table.Rows.Count;
                    result = transferResult;
                }
                finally
                {
                    table.Rows.Clear();
                }
            }
            return result;
        }

        /// <summary>
        /// Values are appended unchanged; an array longer than the table's column count makes
        /// Rows.Add throw.
        /// </summary>
        protected internal override void AddRow(DataTable table, object[] values)
        {
            table.Rows.Add(values);
        }
    }
}
