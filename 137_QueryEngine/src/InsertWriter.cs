/*
 * Writes mapped source rows straight into the destination table, under a lock on the object from
 * g.M() and inside one transaction. BuildCommandText produces an insert whose parameters follow
 * the column map, and AddRow appends each row to the DataTable. WriteRows also stores in O
 * whatever g.bE returns. UpdateRows later sends each batch to O when O is set, and uses the base
 * adapter path otherwise.
 */
namespace QueryEngine {
    internal sealed class InsertWriter : BulkWriterBase {
        public InsertWriter(DatabaseMetaDataBase metaData, ILogSink2 logger, int mode) : base(metaData, logger, mode) {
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
                    // Entering with lockTaken lets the finally below exit only a monitor that was
                    // actually entered. Writers sharing the object from g.M() run one at a time.
                    System.Threading.Monitor.Enter(lockObject = syncRoot, ref lockTaken);

                    // Prepare to insert rows by using Command Object
                    command = PrepareCommand(table, columns, columnMap, out dataTable, options);

                    // Specify the batch size
                    batchOptions = options.U();
                    // A negative e becomes 0, while zero and positive values pass unchanged. The
                    // change is made on the object options.U() returned, and that object is what F
                    // receives.
                    flag = batchOptions.e >= 0;
                    if (!flag)
                        batchOptions.e = 0;

                    // Bulk Copy Mode
                    O = g.bE(options);
                    flag = O == null;
                    if (!flag) {
                        O.Dt(table);
                        O.Do(BackupSqlHelper.SelectColumns(columns, columnMap));
                        flag = L == null;
                        if (!flag)
                            L.WriteFullList(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[{1}|{2}] [Insert Mode] ", "Use the BulkCopy mode to insert data to table {0}", new string[] { O.Du(), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                    }

                    // Insert rows into the table
                    try {
                        BackupSqlHelper.BeginBackupTransaction(g, false, options.G, L);
                        try {
                            // g.bw and g.bJ bracket the transfer. bJ sits in a finally, so it
                            // still runs when F throws, and it runs before the rollback below.
                            g.bw(table);
                            result = F(command, dataTable, reader, columns, columnMap, batchOptions);
                        } finally {
                            g.bJ(table);
                        }
                        // The commit is reached only when both F and bJ returned without throwing.
                        BackupSqlHelper.CommitBackupTransaction(g, false, options.G, L);
                    } catch (System.Exception) {
                        // The rollback passes false, like the begin; the exception
                        // is rethrown after it.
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
                // The command is disposed even when locking, preparing or the transfer failed. It
                // stays null if PrepareCommand was never reached.
                flag = command == null;
                if (!flag) {
                    command.Dispose();
                }
            }

            // Make return value
            flag = !(result == null);
            if (!flag)
                result = new TableAlterResult();
            returnValue = result;
            return returnValue;
        }

        // Protected Internal Methods
        protected internal override string BuildCommandText(TableInfo table, IColumnInfo[] columns, int[] columnMap, SyncOptions options) {
            // Walks columnMap by position: entry i picks the column whose name goes into the
            // insert, bound to parameter @p(i+1). An entry of -1 is skipped but still uses up its
            // number. For columnMap {2, -1, 0}, columns[2] binds to @p1 and columns[0] to @p3, and
            // there is no @p2. columnMap must be at least as long as columns.
            NodeList<Expression> values = new NodeList<Expression>();
            int index = 0;
            InsertSelect statement;
            string commandText;
            while (index < columns.Length) {
                bool mapped = !(columnMap[index] == -1);
                if (!mapped) {
                } else {
                    values.Add(new ColumnExpression(columns[columnMap[index]].mf(), (Expr)new BoolConstant("@p" + (index + 1))));
                }
                index++;
            }
            statement = new InsertSelect((EmptyDialect)null);
            statement.KP(table);
            statement.KX(values);
            commandText = g.bc(statement);
            return commandText;
        }

        // Protected Internal Methods
        protected internal override TableAlterResult UpdateRows(System.Data.Common.DbDataAdapter adapter, System.Data.Common.DbTransaction transaction, System.Data.DataTable dataTable) {
            TableAlterResult result, returnValue;
            // With O set, the adapter is not used. The batch goes through O.Dh with the
            // transaction and then O.Db.
            bool useBulkCopy = !(O == null);
            if (!useBulkCopy)
                returnValue = base.UpdateRows(adapter, transaction, dataTable);
            else {
                try {
                    result = new TableAlterResult();

                    // Bulk Copy
                    O.Dh(transaction);
                    O.Db(dataTable);

                    // Number of Affected Records
                    result.M = dataTable.Rows.Count;

                    // Return value
                    returnValue = result;
                } finally {
                    // Clearing in finally empties the DataTable even when the bulk call throws, so
                    // the next batch does not carry old rows.
                    dataTable.Rows.Clear();
                }
            }
            return returnValue;
        }

        protected internal override void AddRow(System.Data.DataTable dataTable, object[] values) {
            dataTable.Rows.Add(values);
        }
    }
}
