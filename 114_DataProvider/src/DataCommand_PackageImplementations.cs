/*
 * Writes rows from a record cursor into a database table, and backs up and restores a table around
 * such a write. Each CacheWriterBase subclass locks on the object returned by GetConnection and
 * gets a command from CreateInsertCommand. It then clones the batch options, replaces a negative
 * MaxLength and passes everything to CacheRowsInBatches; a null result becomes an empty
 * BatchTotals. TempTableMergeStrategy loads a temporary copy, merges it into the target and drops
 * the copy afterwards. The two BackupCleanerBase subclasses set activeFlags to FlagRestore after a
 * successful backup and to FlagBackup after a successful restore, and each method returns at once
 * when its own flag is not set, so a backup and a restore take turns.
 */
using System;


using System.Data;

using System.Data.Common;


namespace DataProvider
{
    /// <summary>
    /// Loads rows into a temporary copy of the target table, then merges that copy into the target.
    /// A failure is logged and rethrown, so callers get the exception.
    /// </summary>
    internal sealed class TempTableMergeStrategy : CacheWriterBase
    {
        public TempTableMergeStrategy(SchemaProviderBase pluginConnection, ILogger log) : base(pluginConnection, log) { }

        /// <summary>
        /// The count returned and logged is the number of rows loaded into the temporary table, not
        /// the number the merge changed in the target.
        /// </summary>
        public override BatchTotals CacheRows(IRecordCursor fdpDataSource, TableRef fdpDataTable, ColumnInfo[] fdpColumns, BatchOptions optionExecution)
        {
            BatchTotals commandResult = null;
            System.Data.Common.DbCommand command = null;
            TableRef temporaryTable = null;

            try
            {
                if (logger != null)
                    logger.n(SchemaProviderBase.InfoTraceLevel, "[Temporary Table Mode] ", "Begin to transfer rows into the table {0}.", fdpDataTable.BuildQualifiedName('[', ']'));

                // All steps inside the lock, from creating the temporary table to the merge, run
                // while holding the object returned by GetConnection, so other code that locks the
                // same object cannot interleave with them.
                Object connectionLock = database.GetConnection();
                lock (connectionLock)
                {
                    // The name is set before CreateTempTable runs, so if that call throws, the
                    // finally block still tries to drop a table under this name; the drop failure
                    // is only logged as a warning.
                    temporaryTable = new TableRef(fdpDataTable.GetDatabase(), fdpDataTable.GetSchema(), fdpDataTable.GetTableName() + "(evdefen_temporary_table)");
                    DataTable temporaryTableSchema;

                    // The reference returned by CreateTempTable replaces the one built above, and
                    // every later step, including the drop in finally, uses the returned one.
                    temporaryTable = database.CreateTempTable(fdpDataTable, temporaryTable, true);

                    if (logger != null)
                        logger.n(SchemaProviderBase.InfoTraceLevel, "[Temporary Table Mode] ", "The temporary table {0} was created. ", temporaryTable.BuildQualifiedName('[', ']'));

                    // The insert command targets the temporary table and is built from the
                    // cursor's own columns, while fdpColumns goes separately to
                    // CacheRowsInBatches.
                    command = this.CreateInsertCommand(temporaryTable, fdpDataSource.GetColumns(), out temporaryTableSchema);

                    // The MaxLength adjustment is made on the clone; the merge below still reads
                    // Enabled from the caller's optionExecution.
                    BatchOptions optionBulkInsert = optionExecution.Clone();
                    // A negative MaxLength becomes MaxBatch times 500, for example a MaxBatch of
                    // 100 gives 50000; the three direct strategies use 0 instead.
                    if (optionBulkInsert.MaxLength < 0)
                        optionBulkInsert.MaxLength = optionBulkInsert.MaxBatch * 500;
                    commandResult = CacheRowsInBatches(command, temporaryTableSchema, fdpDataSource, fdpColumns, optionBulkInsert);

                    if (logger != null)
                        logger.n(SchemaProviderBase.InfoTraceLevel, "[Temporary Table Mode] ", "{0} row(s) is inserted into the temporary table {1}", commandResult == null ? "0" : commandResult.RowCount + "", temporaryTable.BuildQualifiedName('[', ']'));

                    // optionExecution.Enabled decides whether the merge runs inside a transaction.
                    this.MergeIntoTable(temporaryTable, fdpDataTable, optionExecution.Enabled);

                    if (logger != null)
                        logger.n(SchemaProviderBase.InfoTraceLevel, "[Temporary Table Mode] ", "Merge rows from table {0} to {1}", temporaryTable.BuildQualifiedName('[', ']'), fdpDataTable.BuildQualifiedName('[', ']'));
                }

                // This log runs after the lock is released, so the merge has already finished
                // without an exception.
                if (logger != null)
                    logger.n(SchemaProviderBase.InfoTraceLevel, "[Temporary Table Mode] ", "{0} row(s) is inserted/updated into the table {1}.", commandResult == null ? "0" : commandResult.RowCount + "", fdpDataTable.BuildQualifiedName('[', ']'));
            }
            catch (System.Exception exception)
            {
                // The bare throw rethrows the original exception after logging, so callers see the
                // failure itself rather than a wrapper.
                if (logger != null)
                    logger.Fd(SchemaProviderBase.InfoTraceLevel, "[Temporary Table Mode] ", "Unable to transfer rows. " + StringUtil.Ag(exception));
                throw;
            }
            finally
            {
                // Dropping the temporary table is tried on success and on failure; a failed drop
                // is only logged, so it cannot hide an exception already on its way out.
                if (temporaryTable != null)
                {
                    try
                    {
                        SqlTableHelper.DropTable(database, temporaryTable);
                        if (logger != null)
                            logger.n(SchemaProviderBase.InfoTraceLevel, "[Temporary Table Mode] ", "The temporary table {0} is deleted.", temporaryTable.BuildQualifiedName('[', ']'));
                    }
                    catch (System.Exception exception)
                    {
                        if (logger != null)
                            logger.n(SchemaProviderBase.WarningTraceLevel, "[Temporary Table Mode] ", "Unable to delete the temporary table: {0}. Error: {1}", temporaryTable.BuildQualifiedName('[', ']'), StringUtil.Ag(exception));
                    }
                }

                // The command is disposed last, after the drop, whether or not CacheRowsInBatches
                // succeeded.
                if (command != null)
                    command.Dispose();
            }

            // Callers always get a BatchTotals object, even when nothing set a result.
            if (commandResult == null)
                commandResult = new BatchTotals();

            return commandResult;
        }

        protected internal override string BuildSqlText(TableRef fdpDataTable, ColumnInfo[] fdpColumns)
        {
            ExpressionList<ColumnExpression> items = new ExpressionList<ColumnExpression>();
            for (int i = 0; i < fdpColumns.Length; i++)
            {
                items.Add(new NameExpression(fdpColumns[i].C(), new ConstantValue("@p" + (i + 1))));
            }

            ExpressionNode insertStatement = new ExpressionNode(null);
            insertStatement.RJ(fdpDataTable);
            insertStatement.RP(items);

            // The expression node holding the table and the column/parameter list is turned into
            // text by the database object, so the final syntax depends on that object.
            string insertSql = database.BuildQueryString(insertStatement);
            return insertSql;
        }

        /// <summary>
        /// With transaction set, the merge is committed only if MergeTable returns, and it is
        /// rolled back before the exception is rethrown; with it unset the merge runs alone and a
        /// failure is just rethrown.
        /// </summary>
        private void MergeIntoTable(TableRef temporaryTable, TableRef oldTable, bool transaction)
        {
            if (transaction)
                database.BeginTransaction();

            try
            {
                this.database.MergeTable(temporaryTable, oldTable);

                if (transaction)
                    database.CommitTransaction();
            }
            catch (System.Exception exception)
            {
                if (transaction)
                    database.RollbackTransaction();

                throw exception;
            }
        }
    }

    /// <summary>
    /// Writes each batch straight into the target table with the command from PrepareUpsertCommand
    /// instead of a statement built by BuildSqlText.
    /// </summary>
    internal sealed class DirectUpsertStrategy : CacheWriterBase
    {
        public DirectUpsertStrategy(SchemaProviderBase pluginConnection, ILogger log) : base(pluginConnection, log) { }

        public override BatchTotals CacheRows(IRecordCursor fdpDataSource, TableRef fdpDataTable, ColumnInfo[] fdpColumns, BatchOptions optionExecution)
        {
            BatchTotals commandResult = null;
            System.Data.Common.DbCommand command = null;

            try
            {
                Object connectionLock = database.GetConnection();
                lock (connectionLock)
                {
                    DataTable schema;
                    command = this.CreateInsertCommand(fdpDataTable, fdpDataSource.GetColumns(), out schema);
                    BatchOptions optionBulkInsert = optionExecution.Clone();
                    // Here a negative MaxLength becomes 0 rather than a value derived from
                    // MaxBatch.
                    if (optionBulkInsert.MaxLength < 0)
                        optionBulkInsert.MaxLength = 0;
                    commandResult = CacheRowsInBatches(command, schema, fdpDataSource, fdpColumns, optionBulkInsert);
                }
            }
            finally
            {
                if (command != null)
                    command.Dispose();
            }

            if (commandResult == null)
                commandResult = new BatchTotals();

            return commandResult;
        }

        /// <summary>
        /// Returns null; this class's command comes from PrepareUpsertCommand in
        /// CreateInsertCommand below.
        /// </summary>
        protected internal override string BuildSqlText(TableRef fdpDataTable, ColumnInfo[] fdpColumns)
        {
            string sql = null;
            return sql;
        }

        /// <summary>
        /// The schema handed back through the out parameter comes from PrepareUpsertCommand and is
        /// later passed to CacheRowsInBatches.
        /// </summary>
        protected internal override DbCommand CreateInsertCommand(TableRef fdpDataTable, ColumnInfo[] fdpColumns, out DataTable schema)
        {
            DbCommand command;

            if (logger != null)
                logger.Fd(4, "", "Preparing upsert statement.");

            command = database.PrepareUpsertCommand(fdpDataTable, fdpColumns, out schema);

            return command;
        }
    }

    /// <summary>
    /// Writes each batch straight into the target table with the column-to-parameter statement
    /// built in BuildSqlText, with no temporary table and no merge.
    /// </summary>
    internal sealed class DirectInsertStrategy : CacheWriterBase
    {
        public DirectInsertStrategy(SchemaProviderBase pluginConnection, ILogger log) : base(pluginConnection, log) { }

        public override BatchTotals CacheRows(IRecordCursor fdpDataSource, TableRef fdpDataTable, ColumnInfo[] fdpColumns, BatchOptions optionExecution)
        {
            BatchTotals commandResult = null;
            System.Data.Common.DbCommand command = null;

            try
            {
                Object connectionLock = database.GetConnection();
                lock (connectionLock)
                {
                    DataTable schema;
                    command = this.CreateInsertCommand(fdpDataTable, fdpDataSource.GetColumns(), out schema);
                    BatchOptions optionBulkInsert = optionExecution.Clone();
                    if (optionBulkInsert.MaxLength < 0)
                        optionBulkInsert.MaxLength = 0;
                    commandResult = CacheRowsInBatches(command, schema, fdpDataSource, fdpColumns, optionBulkInsert);
                }
            }
            finally
            {
                if (command != null)
                    command.Dispose();
            }

            if (commandResult == null)
                commandResult = new BatchTotals();

            return commandResult;
        }

        protected internal override string BuildSqlText(TableRef fdpDataTable, ColumnInfo[] fdpColumns)
        {
            ExpressionList<ColumnExpression> items = new ExpressionList<ColumnExpression>();
            for (int i = 0; i < fdpColumns.Length; i++)
            {
                items.Add(new NameExpression(fdpColumns[i].C(), new ConstantValue("@p" + (i + 1))));
            }

            ExpressionNode insertStatement = new ExpressionNode(null);
            insertStatement.RJ(fdpDataTable);
            insertStatement.RP(items);

            string insertSql = database.BuildQueryString(insertStatement);
            return insertSql;
        }
    }

    /// <summary>
    /// Runs the same batch flow as the direct strategies, but its BuildSqlText builds a query with
    /// a condition instead of a column list.
    /// </summary>
    internal sealed class ConditionalMergeStrategy : CacheWriterBase
    {
        public ConditionalMergeStrategy(SchemaProviderBase pluginConnection, ILogger log) : base(pluginConnection, log) { }

        public override BatchTotals CacheRows(IRecordCursor fdpDataSource, TableRef fdpDataTable, ColumnInfo[] fdpColumns, BatchOptions optionExecution)
        {
            BatchTotals commandResult = null;
            System.Data.Common.DbCommand command = null;

            try
            {
                Object connectionLock = database.GetConnection();
                lock (connectionLock)
                {
                    DataTable schema;
                    command = this.CreateInsertCommand(fdpDataTable, fdpDataSource.GetColumns(), out schema);
                    BatchOptions optionBulkInsert = optionExecution.Clone();
                    if (optionBulkInsert.MaxLength < 0)
                        optionBulkInsert.MaxLength = 0;
                    commandResult = CacheRowsInBatches(command, schema, fdpDataSource, fdpColumns, optionBulkInsert);
                }
            }
            finally
            {
                if (command != null)
                    command.Dispose();
            }

            if (commandResult == null)
                commandResult = new BatchTotals();

            return commandResult;
        }

        protected internal override string BuildSqlText(TableRef fdpDataTable, ColumnInfo[] fdpColumns)
        {
            ConditionExpression condition = null;
            for (int i = 0; i < fdpColumns.Length; i++)
            {
                NameExpression cn = new NameExpression(fdpColumns[i].C());
                ConstantValue v = new ConstantValue("@p" + (i + 1));
                if (condition == null)
                    condition = new BinaryExpression(cn, OperatorKind.Equals, v);
                else
                    condition = new LogicalExpression(condition, LogicalKind.And, new BinaryExpression(cn, OperatorKind.Equals, v));
            }

            // The query is given the target table and the combined condition before the database
            // object turns it into text.
            CountQuery deleteStatement = new CountQuery(null);
            deleteStatement.RJ(fdpDataTable);
            deleteStatement.Rx(condition);

            string deleteSql = database.BuildQueryString(deleteStatement);
            return deleteSql;
        }
    }

    /// <summary>
    /// Backs up a table by renaming it to the backup name and restores it by renaming the backup
    /// back over the original.
    /// </summary>
    internal sealed class TableRenameBackup : BackupCleanerBase
    {
        public TableRenameBackup(SchemaProviderBase link, ILogger log) : base(link, log) { }

        /// <summary>
        /// Runs only while FlagBackup is set; the flag changes only when the rename succeeds.
        /// </summary>
        public override void BackupTable(TableRef originalTable)
        {
            if (!IsFlagSet(BackupCleanerBase.FlagBackup))
                return;

            TableRef backupTable = BackupCleanerBase.GetBackupTableName(originalTable);

            // Any table already under the backup name is dropped first so the rename has a free
            // name; a failure here is logged at level 5 and the rename is tried anyway.
            try
            {
                SqlTableHelper.DropTable(database, backupTable);
            }
            catch (System.Exception exception)
            {
                if (logger != null)
                    logger.n(5, "", "Unable to drop the table '{0}' for backup. Error: {1}", originalTable.GetFullName(), StringUtil.Ag(exception));
            }

            try
            {
                SqlTableHelper.RenameTable(database, originalTable, backupTable);
                // activeFlags is replaced, not combined, so after this the next BackupTable call
                // returns early until a restore succeeds; if the rename fails the flag stays
                // FlagBackup and RestoreTable does nothing.
                activeFlags = BackupCleanerBase.FlagRestore;
            }
            catch (System.Exception exception)
            {
                if (logger != null)
                    logger.n(2, "", "Unable to rename the table '{0}' for backup. Error: {1}", originalTable.GetFullName(), StringUtil.Ag(exception));
            }
        }

        /// <summary>
        /// Runs only after a successful rename backup; the table now under the original name is
        /// dropped before the backup takes its place.
        /// </summary>
        public override void RestoreTable(TableRef originalTable)
        {
            if (!IsFlagSet(BackupCleanerBase.FlagRestore))
                return;

            try
            {
                SqlTableHelper.DropTable(database, originalTable);
            }
            catch (System.Exception exception)
            {
                if (logger != null)
                    logger.n(5, "", "Unable to drop the table '{0}' for restoration. Error: {1}", originalTable.GetFullName(), StringUtil.Ag(exception));
            }

            TableRef backupTable = BackupCleanerBase.GetBackupTableName(originalTable);

            try
            {
                SqlTableHelper.RenameTable(database, backupTable, originalTable);
                // On success the flag goes back to FlagBackup; if the rename fails it stays
                // FlagRestore, so a later RestoreTable call tries again.
                activeFlags = BackupCleanerBase.FlagBackup;
            }
            catch (System.Exception exception)
            {
                if (logger != null)
                    logger.n(2, "", "Unable to rename the backup table back to the table '{0}' for restoration. Error: {1}", originalTable.GetFullName(), StringUtil.Ag(exception));
            }
        }
    }

    /// <summary>
    /// Backs up a table by copying its rows into a new table and restores it by clearing the
    /// original and copying the rows back.
    /// </summary>
    internal sealed class TableCopyBackup : BackupCleanerBase
    {
        public TableCopyBackup(SchemaProviderBase link, ILogger log) : base(link, log) { }

        public override void BackupTable(TableRef originalTable)
        {
            if (!IsFlagSet(BackupCleanerBase.FlagBackup))
                return;

            TableRef backupTable = BackupCleanerBase.GetBackupTableName(originalTable);

            try
            {
                // The table returned by CreateTempTable is stored in createdBackupTable so
                // RestoreTable copies from that table and not from a recomputed name; if creation
                // fails the method returns without changing the flag.
                backupTable = database.CreateTempTable(originalTable, backupTable, true);
                createdBackupTable = backupTable;
            }
            catch (System.Exception exception)
            {
                if (logger != null)
                    logger.n(2, "", "Unable to create the backup table of the '{0}' for backup. Error: {1}", originalTable.GetFullName(), StringUtil.Ag(exception));
                return;
            }

            try
            {
                SqlTableHelper.CopyTableRows(database, originalTable, backupTable);
                // The flag moves to FlagRestore only after all rows are copied; if the copy fails
                // the backup table is left in place and the flag stays FlagBackup.
                activeFlags = BackupCleanerBase.FlagRestore;
            }
            catch (System.Exception exception)
            {
                if (logger != null)
                    logger.n(2, "", "Unable to merge the original table '{0}' to the backup table for backup. Error: {1}", originalTable.GetFullName(), StringUtil.Ag(exception));
            }
        }

        public override void RestoreTable(TableRef originalTable)
        {
            if (!IsFlagSet(BackupCleanerBase.FlagRestore))
                return;

            try
            {
                // If clearing the original fails the method returns with the flag still
                // FlagRestore, so the backup stays available for another try.
                SqlTableHelper.DeleteAllRows(database, originalTable);
            }
            catch (System.Exception exception)
            {
                if (logger != null)
                    logger.n(2, "", "Unable to clear rows of the original table '{0}'. Error: {1}", originalTable.GetFullName(), StringUtil.Ag(exception));
                return;
            }

            // Falls back to the computed backup name when createdBackupTable is null.
            TableRef backupTable = createdBackupTable ?? BackupCleanerBase.GetBackupTableName(originalTable);
            try
            {
                SqlTableHelper.CopyTableRows(database, backupTable, originalTable);
                // The backup is dropped only after its rows are copied back, and the flag returns
                // to FlagBackup only after that drop; if either step throws, the flag stays
                // FlagRestore.
                DropBackupTable(originalTable);
                activeFlags = BackupCleanerBase.FlagBackup;
            }
            catch (System.Exception exception)
            {
                if (logger != null)
                    logger.n(2, "", "Unable to merge the backup table back to the original table '{0}' for restoration. Error: {1}", originalTable.GetFullName(), StringUtil.Ag(exception));
            }
        }
    }
}
