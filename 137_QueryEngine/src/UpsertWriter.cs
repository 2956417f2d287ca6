/*
 * Writes rows into the destination table in one transaction under the lock on g.M(), like
 * InsertWriter but without its g.bE branch. The command and its DataTable come from g.EG rather
 * than from a statement built by BuildCommandText. Each row goes through g.yP instead of
 * DataTable.Rows.Add, and UpdateRows is inherited unchanged.
 */
namespace QueryEngine {
    internal sealed class UpsertWriter : BulkWriterBase {
        public UpsertWriter(DatabaseMetaDataBase metaData, ILogSink2 logger, int mode) : base(metaData, logger, mode) {
        }

        public override TableAlterResult WriteRows(DataReader reader, TableInfo table, IColumnInfo[] columns, int[] columnMap, SyncOptions options) {
            TableAlterResult result;
            System.Data.Common.DbCommand command = null;
            object syncRoot;
            System.Data.DataTable dataTable;
            SyncOptions batchOptions;
            bool lockTaken;
            TableAlterResult returnValue;
            object lockObject = default;
            bool flag;
            try {
                // Add monitor
                syncRoot = g.M();
                lockTaken = false;
                try {
                    // Entering with lockTaken lets the finally exit only a monitor that was
                    // actually entered. Writers sharing the object from g.M() run one at a time.
                    System.Threading.Monitor.Enter(lockObject = syncRoot, ref lockTaken);

                    // Prepare to insert rows by using Command Object
                    command = PrepareCommand(table, columns, columnMap, out dataTable, options);

                    // Specify the batch size
                    batchOptions = options.U();
                    // A negative e becomes 0, while zero and positive values pass unchanged into
                    // F.
                    flag = batchOptions.e >= 0;
                    if (!flag)
                        batchOptions.e = 0;

                    // Insert rows into the table
                    try {
                        BackupSqlHelper.BeginBackupTransaction(g, false, options.G, L);
                        try {
                            // g.bw and g.bJ bracket the transfer. bJ runs even when F throws,
                            // before the rollback.
                            g.bw(table);
                            result = F(command, dataTable, reader, columns, columnMap, batchOptions);
                        } finally {
                            g.bJ(table);
                        }
                        BackupSqlHelper.CommitBackupTransaction(g, false, options.G, L);
                    } catch (System.Exception) {
                        // The rollback passes false, the same flag as the begin.
                        BackupSqlHelper.RollbackBackupTransaction(g, false, options.G, L);
                        throw;
                    }
                } finally {
                    flag = !lockTaken;
                    if (!flag) {
                        System.Threading.Monitor.Exit(lockObject);
                    }
                }
            } finally {
                // The command is disposed even after a failure. It is null if PrepareCommand never
                // returned.
                flag = command == null;
                if (!flag) {
                    command.Dispose();
                }
            }

            // Make return value
            flag = !(result == null);
            // A null result from F becomes an empty TableAlterResult.
            if (!flag)
                result = new TableAlterResult();
            returnValue = result;
            return returnValue;
        }

        // Protected Internal Methods
        protected internal override string BuildCommandText(TableInfo table, IColumnInfo[] columns, int[] columnMap, SyncOptions options) {
            string commandText = null;
            return commandText;
        }

        // Protected Internal Methods
        protected internal override System.Data.Common.DbCommand PrepareCommand(TableInfo table, IColumnInfo[] columns, int[] columnMap, out System.Data.DataTable dataTable, SyncOptions options) {
            System.Data.Common.DbCommand command;
            bool flag = L == null;
            if (!flag)
                L.WriteEntry(4, "[" + g.oJ() + "|Q-Id]\t[SQL |Transc] ", "Preparing upsert statement.", "SQL ", "Transc");
            command = g.EG(table, columns, columnMap, out dataTable);
            return command;
        }

        protected internal override void AddRow(System.Data.DataTable dataTable, object[] values) {
            // Row values go through g.yP rather than straight into dataTable.Rows, so whatever
            // conversion EG's table needs is left to g.
            g.yP(dataTable, values);
        }
    }
}
