/*
 * Writes rows to the target table using a command and DataTable obtained from s.ef rather than
 * generated statement text, all under the lock object from s.hO(). TransferRows follows the same
 * lock, s.hf/s.ht and dispose order as the direct insert writer, but it never assigns m. Each row
 * is added through s.cB instead of being placed straight onto the DataTable.
 */
using System.Data;
using System.Data.Common;

namespace GoogleDrive.Metadata
{
    internal sealed class UpsertWriter : BulkTransferBase
    {
        public UpsertWriter(DatabaseSession session, TransferLogger logger, int mode) : base(session, logger, mode)
        {
        }

        /// <summary>
        /// The command comes from the CreateCommand override below. A negative eld is set to 0, the
        /// lock is released before the command is disposed, and a null result from j becomes an
        /// empty TransferResult.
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
                    System.Threading.Monitor.Enter(valueLock, ref flag);
                    DataTable dataTable;
                    dbCommand = CreateCommand(target, columns, mapping, out dataTable, options);
                    TransferOptions batchOptions = options.l();
                    if (batchOptions.eld < 0)
                    {
                        batchOptions.eld = 0;
                    }
                    try
                    {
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

        /// <summary>
        /// Returns null; the CreateCommand override below obtains its command from s.ef and does
        /// not call this method.
        /// </summary>
        protected internal override string BuildStatement(QualifiedName table, ColumnInfo[] columns, int[] mapping, TransferOptions options) => null;

        /// <summary>
        /// Logs at level 4 through dgm when it is set, then returns the command from s.ef, which
        /// also fills the out DataTable.
        /// </summary>
        protected internal override DbCommand CreateCommand(QualifiedName table, ColumnInfo[] columns, int[] mapping, out DataTable dataTable, TransferOptions options)
        {
            DbCommand dbCommand;
            if (dgm != null)
            {
                dgm.ww(4, "[" + this.s.hw() + "|Q-Id]\t[SQL |Transc] ", "Preparing upsert statement.", "SQL ", "Transc");
            }
            dbCommand = this.s.ef(table, columns, out dataTable);
            return dbCommand;
        }
        /// <summary>
        /// Rows pass through s.cB with the DataTable and values, instead of the Rows.Add call the
        /// other writers use.
        /// </summary>
        protected internal override void AddRow(DataTable table, object[] values)
        {
            this.s.cB(table, values);
        }
    }
}
