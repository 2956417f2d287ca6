/*
 * Transfers rows in two stages. They are first inserted into a temporary table named after the
 * destination, then MergeTempTable moves them into the destination, and finally the temporary
 * table is dropped. WriteRows holds the lock on g.M() for creation, insert and merge, and each
 * stage runs in its own begin/commit pair through BackupSqlHelper, rolled back on failure.
 * options.l chooses between two builds: from the reader's columns with an identity column map, or
 * from the destination's definition with the caller's map. The insert half (BuildCommandText,
 * UpdateRows, AddRow) matches InsertWriter, and subclasses such as CdcWriter replace only the
 * merge step.
 */
namespace QueryEngine {
    internal class TempTableWriter : BulkWriterBase {
        public TempTableWriter(DatabaseMetaDataBase metaData, ILogSink2 logger, int mode) : base(metaData, logger, mode) {
        }

        public override TableAlterResult WriteRows(DataReader reader, TableInfo table, IColumnInfo[] columns, int[] columnMap, SyncOptions options) {
            TableAlterResult result = null;

            System.Data.Common.DbCommand command = null;

            TableInfo tempTable = null;

            object syncRoot;

            string tempSuffix;

            System.Exception error;

            System.Data.DataTable dataTable;

            SyncOptions batchOptions;

            bool lockTaken;

            TableAlterResult returnValue;

            bool flag;

            object lockObject = default;

            // The outer try/finally owns cleanup: dropping the temporary table and disposing the
            // command. The inner try/catch logs any failure of the transfer and rethrows it.
            try {
                try {
                    // Init log message
                    flag = L == null;
                    if (!flag)
                        L.WriteFullList(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Begin to transfer rows into the table {0}.", new string[] { table.n('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");

                    // Add monitor
                    syncRoot = g.M();
                    lockTaken = false;
                    try {
                        System.Threading.Monitor.Enter(lockObject = syncRoot, ref lockTaken);

                        // Get a temporary table name
                        tempSuffix = options.evk;
                        // When StringUtil.wF accepts options.evk, a fixed default suffix is used
                        // instead.
                        flag = !StringUtil.wF(tempSuffix);
                        if (!flag)
                            tempSuffix = "evdefen_d_temp";
                        // Name example: V() "sales", A() "orders" and suffix "tmp" give
                        // "sales_orders_tmp". When wF accepts V(), the V() part is left out,
                        // giving "orders_tmp". Either way the TableInfo keeps the destination's
                        // I() and V().
                        flag = !StringUtil.wF(table.V());
                        if (!flag)
                            tempTable = new TableInfo(table.I(), table.V(), table.A() + "_" + tempSuffix);
                        else tempTable = new TableInfo(table.I(), table.V(), table.V() + "_" + table.A() + "_" + tempSuffix);
                        // The name passes through g.yv before use. From here tempTable is
                        // non-null, so the finally below tries to drop it even if creation later
                        // fails.
                        tempTable = g.yv(tempTable, true);

                        // Create a temporary table name
                        flag = !options.l;
                        if (!flag) {
                            // Create the temporary table by source metadata
                            try {
                                // Creation has its own transaction, begun with true, and is
                                // committed before the row insert begins its own with false.
                                BackupSqlHelper.BeginBackupTransaction(g, true, options.G, L);
                                tempTable = CreateTempTable(tempTable, reader.GetColumns(), options);
                                BackupSqlHelper.CommitBackupTransaction(g, true, options.G, L);
                            } catch (System.Exception createError) {
                                error = createError;
                                BackupSqlHelper.RollbackBackupTransaction(g, true, options.G, L);
                                throw;
                            }

                            // Init log message
                            flag = L == null;
                            if (!flag)
                                L.WriteFullList(DatabaseMetaDataBase.dqv, "[" + g.oJ() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was created by source metadata. ", new string[] { tempTable.n('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");

                            // Prepare to insert rows into temporary table by using Command Object
                            command = PrepareCommand(tempTable, reader.GetColumns(), GetIdentityIndexes(reader.GetColumns()), out dataTable, options);

                            // Specify the batch size
                            batchOptions = options.U();
                            // A negative e becomes i * 500, so i = 4 gives 2000. InsertWriter and
                            // UpsertWriter use 0 in this case.
                            flag = batchOptions.e >= 0;
                            if (!flag)
                                batchOptions.e = batchOptions.i * 500;

                            // Bulk Copy Mode
                            O = g.bE(options);
                            flag = O == null;
                            if (!flag) {
                                O.Dt(tempTable);
                                O.Do(reader.GetColumns());
                                flag = L == null;
                                if (!flag)
                                    L.WriteFullList(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Use the BulkCopy mode to insert data to temporary table {0}", new string[] { O.Du(), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                            }

                            // Insert rows into the temporary table
                            try {
                                BackupSqlHelper.BeginBackupTransaction(g, false, options.G, L);
                                try {
                                    // g.bw and g.bJ bracket the insert. bJ runs even when F
                                    // throws, before the rollback.
                                    g.bw(tempTable);
                                    result = F(command, dataTable, reader, reader.GetColumns(), GetIdentityIndexes(reader.GetColumns()), batchOptions);
                                } finally {
                                    g.bJ(tempTable);
                                }
                                BackupSqlHelper.CommitBackupTransaction(g, false, options.G, L);
                            } catch (System.Exception insertError) {
                                error = insertError;
                                // This rolls back with false, the same flag used to begin the insert.
                                BackupSqlHelper.RollbackBackupTransaction(g, false, options.G, L);
                                throw;
                            }
                        } else {
                            // Create the temporary table by Destination metadata
                            try {
                                BackupSqlHelper.BeginBackupTransaction(g, true, options.G, L);
                                // The TableInfo that g.Ev returns replaces the one built above for
                                // the rest of the method, including the final drop.
                                tempTable = g.Ev(table, tempTable, true, options);
                                BackupSqlHelper.CommitBackupTransaction(g, true, options.G, L);
                            } catch (System.Exception createError) {
                                error = createError;
                                BackupSqlHelper.RollbackBackupTransaction(g, true, options.G, L);
                                throw;
                            }

                            // Init log message
                            flag = L == null;
                            if (!flag)
                                L.WriteFullList(DatabaseMetaDataBase.dqv, "[" + g.oJ() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was created by destination metadata. ", new string[] { tempTable.n('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");

                            // Prepare to insert rows into a temporary table by using Command Object
                            command = PrepareCommand(tempTable, columns, columnMap, out dataTable, options);

                            // Specify the batch size
                            batchOptions = options.U();
                            flag = batchOptions.e >= 0;
                            if (!flag)
                                batchOptions.e = batchOptions.i * 500;

                            // Bulk Copy Mode
                            O = g.bE(options);
                            flag = O == null;
                            if (!flag) {
                                O.Dt(tempTable);
                                // SelectColumns receives the same columns and columnMap pair that
                                // PrepareCommand received above.
                                O.Do(BackupSqlHelper.SelectColumns(columns, columnMap));
                                flag = L == null;
                                if (!flag)
                                    L.WriteFullList(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Use the BulkCopy mode to insert data to temporary table {0}", new string[] { O.Du(), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                            }

                            // Insert rows into the temporary table
                            try {
                                BackupSqlHelper.BeginBackupTransaction(g, false, options.G, L);
                                try {
                                    g.bw(tempTable);
                                    result = F(command, dataTable, reader, columns, columnMap, batchOptions);
                                } finally {
                                    g.bJ(tempTable);
                                }
                                BackupSqlHelper.CommitBackupTransaction(g, false, options.G, L);
                            } catch (System.Exception insertError) {
                                error = insertError;
                                BackupSqlHelper.RollbackBackupTransaction(g, false, options.G, L);
                                throw;
                            }
                        }

                        // Init log message
                        flag = L == null;
                        if (!flag)
                            L.WriteFullList(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ", "{0} row(s) is inserted into the temporary table {1}", new string[] { result == null ? "0" : "" + result.M, tempTable.n('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");

                        // Merge rows from temporary table to destination table.
                        try {
                            // The merge runs in a separate begin/commit pair that starts after the
                            // insert's commit. A failure triggers only this pair's rollback.
                            BackupSqlHelper.BeginBackupTransaction(g, false, options.G, L);
                            MergeTempTable(tempTable, table, options);
                            BackupSqlHelper.CommitBackupTransaction(g, false, options.G, L);
                        } catch (System.Exception mergeError) {
                            error = mergeError;
                            // The merge rollback passes false, the same
                            // flag used to begin it.
                            BackupSqlHelper.RollbackBackupTransaction(g, false, options.G, L);
                            throw;
                        }

                        // Init log message
                        flag = L == null;
                        if (!flag)
                            L.WriteFullList(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ", "Merge rows from table {0} to {1}", new string[] { tempTable.n('[', ']'), table.n('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                    } finally {
                        // The monitor is exited only if it was entered. The drop in the outer
                        // finally takes it again on its own.
                        flag = !lockTaken;
                        if (!flag) {
                            System.Threading.Monitor.Exit(lockObject);
                        }
                    }

                    // Init log message
                    flag = L == null;
                    if (!flag)
                        L.WriteFullList(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ", "{0} row(s) is inserted/updated into the table {1}.", new string[] { result == null ? "0" : "" + result.M, table.n('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                } catch (System.Exception transferError) {
                    // Every failure inside the transfer lands here, including those already rolled
                    // back above. Each is logged with the text from StringUtil.jE and rethrown
                    // unchanged.
                    error = transferError;

                    // Init log message
                    flag = L == null;
                    if (!flag)
                        L.WriteEntry(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[SQL |Bulk  ] [Temporary Table Mode] ", "Unable to transfer rows. " + StringUtil.jE(error), "SQL ", "Bulk  ");

                    throw;
                }
            } finally {
                // tempTable is null only when the failure came before the name was built.
                // Otherwise a drop is attempted, including after a failed creation.
                flag = tempTable == null;
                if (!flag) {
                    // The first lock has already been released by this point, so the drop
                    // reacquires the object from g.M().
                    lock (g.M())
                    try {
                        try {
                            BackupSqlHelper.BeginBackupTransaction(g, true, options.G, L);
                            BackupSqlHelper.DropTable(g, tempTable);
                            BackupSqlHelper.CommitBackupTransaction(g, true, options.G, L);
                        } catch (System.Exception dropError) {
                            error = dropError;
                            BackupSqlHelper.RollbackBackupTransaction(g, true, options.G, L);
                            // This throw only reaches the catch below, which logs the drop failure
                            // and swallows it. A failed drop therefore never replaces the
                            // transfer's own exception or result.
                            throw;
                        }

                        // Init log message
                        flag = L == null;
                        if (!flag)
                            L.WriteFullList(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} is deleted.", new string[] { tempTable.n('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                    } catch (System.Exception cleanupError) {
                        error = cleanupError;

                        // Init log message
                        flag = L == null;
                        if (!flag)
                            L.WriteFullList(DatabaseMetaDataBase.dqv, "[" + g.oJ() + "|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ", "Unable to delete the temporary table: {0}. Error: {1}", new string[] { tempTable.n('[', ']'), StringUtil.jE(error), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                    }
                }
                // The command is disposed even when the transfer failed. It is null if no branch
                // reached PrepareCommand.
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
            // Same rule as InsertWriter: entry i of columnMap names the column bound to @p(i+1),
            // and -1 entries are skipped but keep their number. For {1, -1} only columns[1] binds,
            // as @p1.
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

        protected internal override TableAlterResult UpdateRows(System.Data.Common.DbDataAdapter adapter, System.Data.Common.DbTransaction transaction, System.Data.DataTable dataTable) {
            TableAlterResult result, returnValue;
            // With O set, the adapter is unused and the batch goes to O.Dh and O.Db. M is the row
            // count read before the rows are cleared.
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
                    // Clearing in finally empties the DataTable even when the bulk call throws.
                    dataTable.Rows.Clear();
                }
            }
            return returnValue;
        }

        protected internal override void AddRow(System.Data.DataTable dataTable, object[] values) {
            dataTable.Rows.Add(values);
        }

        // Protected Internal Methods
        protected internal virtual void MergeTempTable(TableInfo tempTable, TableInfo table, SyncOptions options) {
            bool flag = !options.evv;
            if (!flag) {
                g.lX(tempTable, table, options);
            } else {
                g.lm(tempTable, table, options);
            }
        }

        // Private Methods
        private TableInfo CreateTempTable(TableInfo tempTable, IColumnInfo[] columns, SyncOptions options) {
            TableInfo returnValue;
            bool flag;

            try {
                flag = !BackupSqlHelper.TableHasColumns(g, tempTable);
                if (!flag)
                    BackupSqlHelper.DropTable(g, tempTable);

                // Init log message
                flag = L == null;
                if (!flag)
                    L.WriteFullList(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was dropped.", new string[] { tempTable.n('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
            } catch (System.Exception) {
                // Init log message
                flag = L == null;
                if (!flag)
                    L.WriteFullList(DatabaseMetaDataBase.dqv, "[" + g.oJ() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Unable to drop the temporary table {0}.", new string[] { tempTable.n('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
            }

            // The cast requires g to be a DbSession at run time, otherwise it throws
            // InvalidCastException.
            BackupSqlHelper.CreateTableFromColumns((DbSession)g, tempTable, columns, g.bK(false), null, options);

            // Init log message
            flag = L == null;
            if (!flag)
                L.WriteFullList(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was created.", new string[] { tempTable.n('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");

            // Return value
            returnValue = tempTable;

            return returnValue;
        }

        /// <summary>
        /// Builds the map where entry i is i, so three columns give {0, 1, 2} and an empty array
        /// gives an empty map. No entry is -1, so BuildCommandText skips nothing.
        /// </summary>
        private int[] GetIdentityIndexes(IColumnInfo[] columns) {
            var indexes = new int[columns.Length];
            var index = 0;
            while (index < columns.Length) {
                indexes[index] = index;
                index++;
            }
            int[] returnValue;

            // Return value
            returnValue = indexes;

            return returnValue;
        }
    }
}
