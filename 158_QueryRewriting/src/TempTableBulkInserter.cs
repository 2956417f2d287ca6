/*
 * Loads reader rows into a target table by way of a shadow table. Rows are first bulk-written into
 * a table named after the target plus a suffix, then brought into the target along the paths
 * FillTargetTable logs as a copy or a rename, and the shadow table is then deleted. Execute holds
 * a Monitor lock on Context.s() for the whole sequence and runs three SyncHelper.F / t / k / D
 * brackets: true around CreateShadowTable, false around the transfer between AlterTable and
 * CreateTableWithData, and true around FillTargetTable and the deletion. When
 * Context.CreateTimeValue returns a converter, it is stored in ValueConverter, and CommitBatch
 * hands batches to it instead of to the base class.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using QueryRewriting;

namespace QueryRewriting {
    /// <summary>
    /// ValueConverter, assigned anew on every Execute call, is what links Execute to CommitBatch.
    /// </summary>
    internal sealed class TempTableBulkInserter : BulkWriterBase {
        public TempTableBulkInserter(RealDbDataAccess dataAccess, CommandContext logger, int mode) : base(dataAccess, logger, mode) {

        }

        /// <summary>
        /// The shadow table name is fixed before the lock is taken. The tempTable variable is then
        /// replaced by CreateShadowTable's return value, so every later step uses the table that
        /// method returned.
        /// </summary>
        public override WriteResult Execute(DataReaderWrapper reader, MappingSpec table, ColumnDescriptor[] columns, int[] mapping, BulkOptions options) {
            WriteResult result;
            System.Data.Common.DbCommand command = null;
            string suffix = options.bev;
            MappingSpec tempTable;
            string tempName;
            object syncRoot;
            bool endTransaction;
            System.Exception error;
            System.Data.DataTable dataTable;
            BulkOptions transferOptions;
            LogEntry dropEntry;
            TempTableBulkInserter.TempTableDropFailure dropFailure;
            bool lockTaken;
            LogEntry transferEntry;
            TempTableBulkInserter.TempTableTransferFailure transferFailure;
            WriteResult returnValue;
            // When StringUtil.uu returns true for options.bev, the fixed default suffix replaces
            // it.
            bool skip = !StringUtil.uu(suffix);
            if (!skip) {
                suffix = "evdefen_d_temp";
            }
            tempTable = null;
            // The schema part, when present, is put in front of the table name. Example: schema
            // "dbo", table "Users", default suffix gives "dbo_Users_evdefen_d_temp" inside schema
            // "dbo".
            skip = !StringUtil.uu(table.L());
            string[] nameParts;
            if (!skip) {
                tempName = table.M() + "_" + suffix;
            } else {
                nameParts = new string[5];
                nameParts[0] = table.L();
                nameParts[1] = "_";
                nameParts[2] = table.M();
                nameParts[3] = "_";
                nameParts[4] = suffix;
                tempName = string.Concat(nameParts);
            }
            // The shadow table reuses the target's j() and L() values, so only the name differs
            // from the target.
            tempTable = MappingSpec.j(table.j(), table.L(), tempName).v();
            object[] args;
            object lockObject = default;

            try {

                // This try covers everything up to the lock release, so one catch can log any
                // failure from creation, transfer, fill or the brackets before rethrowing it.
                try {
                    skip = this.Logger == null;
                    if (!skip) {
                        CommandContext log = this.Logger;
                        int level = RealDbDataAccess.LogDebugLevel;
                        ErrorCategory category = LogCategory.SqlBulk.WithSource(Context.GetConnectionId()).WithExtra("[Insert Temporary Table Mode]");
                        string format = "Begin to transfer rows into the table {0}.";
                        args = new object[1];
                        args[0] = table.v('[', ']');
                        log.VV(level, category, format, args);
                    }
                    syncRoot = Context.s();
                    lockTaken = false;
                    try {
                        // lockTaken is set only once the lock is held, so the finally below calls
                        // Exit only in that case.
                        System.Threading.Monitor.Enter(lockObject = syncRoot, ref lockTaken);
                        endTransaction = true;
                        try {
                            try {
                                // The shadow table is created and completed with SyncHelper.t in
                                // its own bracket before the insert command is built, so
                                // BuildInsertCommand is given the table that CreateShadowTable
                                // returned.
                                SyncHelper.F(Context, true, options.a, this.Logger);
                                tempTable = CreateShadowTable(table, tempTable, columns, true, options);
                                SyncHelper.t(Context, true, options.a, this.Logger);
                            } catch (System.Exception ex) {
                                error = ex;
                                SyncHelper.k(Context, true, options.a, this.Logger, error);
                                throw;
                            }
                        } finally {
                            SyncHelper.D(Context, endTransaction);
                        }
                        command = BuildInsertCommand(tempTable, columns, mapping, out dataTable, options);
                        // Same handling as the other writers: L is raised to 0 when negative
                        // before TransferRows receives the options.
                        transferOptions = options.j();
                        skip = transferOptions.L >= 0;
                        if (!skip) {
                            transferOptions.L = 0;
                        }
                        // ValueConverter is replaced on every call, possibly with null. When it is
                        // non-null, it receives the shadow table through lb and SyncHelper.q of
                        // columns and mapping through lJ, and CommitBatch then sends each batch to
                        // it.
                        ValueConverter = Context.CreateTimeValue(options.N, options.G);
                        skip = ValueConverter == null;
                        if (!skip) {
                            ValueConverter.lb(tempTable);
                            ValueConverter.lJ(SyncHelper.q(columns, mapping));
                            skip = this.Logger == null;
                            if (!skip) {
                                CommandContext log = this.Logger;
                                int level = RealDbDataAccess.LogDebugLevel;
                                ErrorCategory category = LogCategory.SqlBulk.WithSource(Context.GetConnectionId()).WithExtra("[Insert Temporary Table Mode]");
                                string format = "Use the BulkCopy mode to insert data to temporary table {0}";
                                args = new object[1];
                                args[0] = ValueConverter.pS();
                                log.VV(level, category, format, args);
                            }
                        }
                        endTransaction = true;
                        try {
                            try {
                                SyncHelper.F(Context, false, options.a, this.Logger);
                                // The transfer targets the shadow table, not the target.
                                // CreateTableWithData for the shadow table runs in a finally, so
                                // it follows AlterTable even when TransferRows throws.
                                try {
                                    Context.AlterTable(tempTable, options);
                                    result = this.TransferRows(command, dataTable, reader, columns, mapping, transferOptions);
                                } finally {
                                    Context.CreateTableWithData(tempTable, options);
                                }
                                SyncHelper.t(Context, false, options.a, this.Logger);
                            } catch (System.Exception ex) {
                                error = ex;
                                SyncHelper.k(Context, false, options.a, this.Logger, error);
                                throw;
                            }
                        } finally {
                            SyncHelper.D(Context, endTransaction);
                        }

                        // This message and the one written after FillTargetTable both report
                        // result.n from the transfer into the shadow table; a null result is shown
                        // as "0".
                        skip = this.Logger == null;
                        if (!skip) {
                            CommandContext log = this.Logger;
                            int level = RealDbDataAccess.LogDebugLevel;
                            ErrorCategory category = LogCategory.SqlBulk.WithSource(Context.GetConnectionId()).WithExtra("[Insert Temporary Table Mode]");
                            string format = "{0} row(s) is inserted into the temporary table {1}";
                            args = new object[2];
                            args[0] = result == null ? "0" : result.n + "";
                            args[1] = tempTable.v('[', ']');
                            log.VV(level, category, format, args);
                        }
                        endTransaction = true;
                        try {
                            try {
                                // FillTargetTable receives reader.pd() as the column list. The
                                // shadow table's deletion runs in the same bracket after the fill,
                                // so a fill failure skips the deletion and goes straight to
                                // SyncHelper.k.
                                SyncHelper.F(Context, true, options.a, this.Logger);
                                FillTargetTable(tempTable, table, reader.pd(), options);
                                skip = this.Logger == null;
                                if (!skip) {
                                    CommandContext log = this.Logger;
                                    int level = RealDbDataAccess.LogDebugLevel;
                                    ErrorCategory category = LogCategory.SqlBulk.WithSource(Context.GetConnectionId()).WithExtra("[Insert Temporary Table Mode]");
                                    string format = "{0} row(s) is inserted into the table {1}.";
                                    args = new object[2];
                                    args[0] = result == null ? "0" : result.n + "";
                                    args[1] = table.v('[', ']');
                                    log.VV(level, category, format, args);
                                }
                                skip = tempTable == null;
                                if (!skip) {
                                    try {
                                        // SyncHelper.G runs only when SyncHelper.h returns true
                                        // for the shadow table. A failure here is logged at the
                                        // error level with the table name and swallowed, so the
                                        // load still succeeds and SyncHelper.t still runs.
                                        skip = !SyncHelper.h(Context, tempTable);
                                        if (!skip) {
                                            SyncHelper.G(Context, tempTable);
                                        }
                                        skip = this.Logger == null;
                                        if (!skip) {
                                            CommandContext log = this.Logger;
                                            int level = RealDbDataAccess.LogDebugLevel;
                                            ErrorCategory category = LogCategory.SqlBulk.WithSource(Context.GetConnectionId()).WithExtra("[Insert Temporary Table Mode]");
                                            string format = "The temporary table {0} is deleted.";
                                            args = new object[1];
                                            args[0] = tempTable.v('[', ']');
                                            log.VV(level, category, format, args);
                                        }
                                    } catch (System.Exception ex) {
                                        error = ex;
                                        dropEntry = null;
                                        dropFailure = new TempTableBulkInserter.TempTableDropFailure();
                                        dropFailure.Error = error;
                                        dropFailure.Table = tempTable;
                                        skip = this.Logger == null;
                                        if (!skip) {
                                            CommandContext log = this.Logger;
                                            int level = RealDbDataAccess.LogErrorLevel;
                                            ErrorCategory category = LogCategory.SqlBulk.WithSource(Context.GetConnectionId()).WithExtra("[Insert Temporary Table Mode]");
                                            if (dropEntry == null) {
                                                dropEntry = new LogEntry(dropFailure.BuildDropMessage);
                                            }
                                            log.VK(level, category, dropEntry);
                                        }
                                    }
                                }
                                SyncHelper.t(Context, true, options.a, this.Logger);
                            } catch (System.Exception ex) {
                                error = ex;
                                SyncHelper.k(Context, true, options.a, this.Logger, error);
                                throw;
                            }
                        } finally {
                            SyncHelper.D(Context, endTransaction);
                        }
                    } finally {
                        skip = !lockTaken;
                        if (!skip) {
                            System.Threading.Monitor.Exit(lockObject);
                        }
                    }
                } catch (System.Exception ex) {
                    // Logs through TempTableTransferFailure at LogDebugLevel and rethrows, so the
                    // caller still receives the original exception; the inner finally has already
                    // released the lock by then.
                    error = ex;
                    transferEntry = null;
                    transferFailure = new TempTableBulkInserter.TempTableTransferFailure();
                    transferFailure.Error = error;
                    skip = this.Logger == null;
                    if (!skip) {
                        CommandContext log = this.Logger;
                        int level = RealDbDataAccess.LogDebugLevel;
                        ErrorCategory category = LogCategory.SqlBulk.WithSource(Context.GetConnectionId()).WithExtra("[Insert Temporary Table Mode]");
                        if (transferEntry == null) {
                            transferEntry = new LogEntry(transferFailure.BuildTransferMessage);
                        }
                        log.VK(level, category, transferEntry);
                    }
                    throw;
                }
            } finally {
                // command is still null when the failure came before BuildInsertCommand, and
                // disposal is skipped in that case.
                skip = command == null;
                if (!skip) {
                    command.Dispose();
                }
            }
            skip = !(result == null);
            if (!skip) {
                result = new WriteResult();
            }
            returnValue = result;
            return returnValue;
        }

        protected internal override string BuildCommandText(MappingSpec table, ColumnDescriptor[] columns, int[] mapping, BulkOptions options) {
            ColumnCollection<NamedReference> assignments = new ColumnCollection<NamedReference>();
            for (int index = 0; index < columns.Length; index++) {
                if (mapping[index] != -1) {
                    assignments.Add(new NamedExpression(columns[mapping[index]].GetNativeTypeName(), new RowMatch("@p" + (index + 1))));
                }
            }
            PlainInsertStatement insert = new PlainInsertStatement((SqlDialect)null);
            insert.SetIdentifier(table);
            insert.ApplyColumns(assignments);
            string sql = Context.BuildSqlText(insert);
            return sql;
        }

        /// <summary>
        /// Without a ValueConverter, the base class handles the batch. With one, the transaction
        /// goes to lI and the batch to lf, and the row count is read before the finally clears the
        /// rows. Example: a 500-row batch reports 500 and leaves the DataTable empty for the next
        /// batch, and the rows are cleared even when lf throws.
        /// </summary>
        protected internal override WriteResult CommitBatch(System.Data.Common.DbDataAdapter adapter, System.Data.Common.DbTransaction transaction, System.Data.DataTable batch) {
            WriteResult result, returnValue;
            {
                bool skip = !(ValueConverter == null);
                if (!skip) {
                    returnValue = base.CommitBatch(adapter, transaction, batch);
                } else {
                    try {
                        result = new WriteResult();
                        ValueConverter.lI(transaction);
                        ValueConverter.lf(batch);
                        result.n = batch.Rows.Count;
                        returnValue = result;
                    } finally {
                        batch.Rows.Clear();
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Values are added by position, so their order must match the DataTable's columns.
        /// </summary>
        protected internal override void AddRow(System.Data.DataTable table, object[] values) {
            table.Rows.Add(values);
        }

        /// <summary>
        /// Create a temporary table to shadow the target table and return the name of the table
        /// We use the same options to create the table as the target table so on the same source they are supposed to be similar
        /// </summary>
       private MappingSpec CreateShadowTable(MappingSpec table, MappingSpec tempTable, ColumnDescriptor[] columns, bool dropExisting, BulkOptions options) {
            MappingSpec returnValue;
            {
                // With dropExisting, SyncHelper.G runs first when SyncHelper.h returns true for
                // the shadow table. Any failure is only logged at the error level, so creation is
                // still attempted.
                bool skip = !dropExisting;
                object[] args;
                if (!skip) {
                    try {
                        skip = !SyncHelper.h(Context, tempTable);
                        if (!skip) {
                            SyncHelper.G(Context, tempTable);
                        }
                        skip = this.Logger == null;
                        if (!skip) {
                            CommandContext log = this.Logger;
                            int level = RealDbDataAccess.LogDebugLevel;
                            ErrorCategory category = LogCategory.SqlBulk.WithSource(Context.GetConnectionId()).WithExtra("[Insert Temporary Table Mode]");
                            string format = "The temporary table {0} was dropped.";
                            args = new object[1];
                            args[0] = tempTable.v('[', ']');
                            log.VV(level, category, format, args);
                        }
                    } catch (System.Exception) {
                        skip = this.Logger == null;
                        if (!skip) {
                            CommandContext log = this.Logger;
                            int level = RealDbDataAccess.LogErrorLevel;
                            ErrorCategory category = LogCategory.SqlBulk.WithSource(Context.GetConnectionId()).WithExtra("[Insert Temporary Table Mode]");
                            string format = "Unable to drop the temporary table {0}.";
                            args = new object[1];
                            args[0] = tempTable.v('[', ']');
                            log.VV(level, category, format, args);
                        }
                    }
                }
                // When NameResolver.B.I is false, or options.t(1) and options.v(1) both hold,
                // NameResolver.h receives the shadow table and columns, and the passed tempTable
                // is returned unchanged. Otherwise Context.CreateTempTable builds it from the
                // target, and its result is returned.
                skip = this.NameResolver.B.I && ( ! options.t(1) || !options.v(1) );
                if (!skip) {
                    this.NameResolver.h(tempTable, columns, options);
                } else {
                    tempTable = Context.CreateTempTable(table, tempTable, true, options);
                }
                skip = this.Logger == null;
                if (!skip) {
                    CommandContext log = this.Logger;
                    int level = RealDbDataAccess.LogDebugLevel;
                    ErrorCategory category = LogCategory.SqlBulk.WithSource(Context.GetConnectionId()).WithExtra("[Insert Temporary Table Mode]");
                    string format = "The temporary table {0} was created.";
                    args = new object[1];
                    args[0] = tempTable.v('[', ']');
                    log.VV(level, category, format, args);
                }
            }
            returnValue = tempTable;
            return returnValue;
        }

        /// <summary>
       /// Fill the rows in to the target table
       /// </summary>
        private void FillTargetTable(MappingSpec source, MappingSpec target, ColumnDescriptor[] columns, BulkOptions options) {
            // An exception while reading the target's columns counts as no target: targetExists is
            // true only for a non-null, non-empty column array.
            ColumnDescriptor[] existingColumns;
            try {
                existingColumns = Context.GetColumns(target.j(), target.L(), target.M(), null);
            } catch (System.Exception) {
                existingColumns = null;
            }
            {
                bool targetExists = existingColumns != null && existingColumns.Length > 0;
                bool skip = !targetExists;
                object[] args;
                if (!skip) {
                    // When options.t(1) and options.v(1) both hold, the path logged as a drop runs
                    // and targetExists is cleared, so the rename branch below is taken. Otherwise,
                    // when options.t(2) and options.h(1) both hold, the path logged as a truncate
                    // runs and the target is kept.
                    skip = !options.t(1) || ! options.v(1);
                    if (!skip) {
                        SyncHelper.G(Context, target);
                        targetExists = false;
                        skip = this.Logger == null;
                        if (!skip) {
                            CommandContext log = this.Logger;
                            int level = RealDbDataAccess.LogDebugLevel;
                            ErrorCategory category = LogCategory.SqlBulk.WithSource(Context.GetConnectionId()).WithExtra("[Insert Temporary Table Mode]");
                            string format = "Drop table {0}";
                            args = new object[1];
                            args[0] = target.v('[', ']');
                            log.VV(level, category, format, args);
                        }
                    } else {
                        skip = !options.t(2) || !options.h(1);
                        if (!skip) {
                            SyncHelper.E(Context, target);
                            skip = this.Logger == null;
                            if (!skip) {
                                CommandContext log = this.Logger;
                                int level = RealDbDataAccess.LogDebugLevel;
                                ErrorCategory category = LogCategory.SqlBulk.WithSource(Context.GetConnectionId()).WithExtra("[Insert Temporary Table Mode]");
                                string format = "Truncate table {0}";
                                args = new object[1];
                                args[0] = target.v('[', ']');
                                log.VV(level, category, format, args);
                            }
                        }
                    }
                }
                // For a kept target, NameResolver.N gets the reader columns and the existing
                // columns only when options.t(1) holds, and SyncHelper.i is then called with the
                // shadow table and the target, logged as a row copy. With no target, SyncHelper.F
                // is called with the same pair, logged as a rename.
                skip = !targetExists;
                if (!skip) {
                    skip = !options.t(1);
                    if (!skip) {
                        this.NameResolver.N(target, columns, existingColumns, options);
                    }
                    skip = this.Logger == null;
                    if (!skip) {
                        CommandContext log = this.Logger;
                        int level = RealDbDataAccess.LogDebugLevel;
                        ErrorCategory category = LogCategory.SqlBulk.WithSource(Context.GetConnectionId()).WithExtra("[Insert Temporary Table Mode]");
                        string format = "Ensure the schema for the table {0}";
                        args = new object[1];
                        args[0] = target.v('[', ']');
                        log.VV(level, category, format, args);
                    }
                    SyncHelper.i(Context, source, target);
                    skip = this.Logger == null;
                    if (!skip) {
                        CommandContext log = this.Logger;
                        int level = RealDbDataAccess.LogDebugLevel;
                        ErrorCategory category = LogCategory.SqlBulk.WithSource(Context.GetConnectionId()).WithExtra("[Insert Temporary Table Mode]");
                        string format = "Copy table rows from table {0} to {1}";
                        args = new object[2];
                        args[0] = source.v('[', ']');
                        args[1] = target.v('[', ']');
                        log.VV(level, category, format, args);
                    }
                } else {
                    SyncHelper.F(Context, source, target);
                    skip = this.Logger == null;
                    if (!skip) {
                        CommandContext log = this.Logger;
                        int level = RealDbDataAccess.LogDebugLevel;
                        ErrorCategory category = LogCategory.SqlBulk.WithSource(Context.GetConnectionId()).WithExtra("[Insert Temporary Table Mode]");
                        string format = "Rename table {0} to {1}";
                        args = new object[2];
                        args[0] = source.v('[', ']');
                        args[1] = target.v('[', ']');
                        log.VV(level, category, format, args);
                    }
                }
            }
        }

        #region "Closures"

        /// <summary>
        /// Holds the exception and the shadow table so that BuildDropMessage can be passed to
        /// LogEntry; the table is formatted through v('[', ']').
        /// </summary>
        private sealed class TempTableDropFailure {

            public System.Exception Error;
            public MappingSpec Table;

            public TempTableDropFailure() {
            }

            public string BuildDropMessage() {
                string format = "Unable to delete the temporary table: {0}. Error: {1}";
                bool flag = true;
                string message;
                object[] args = new object[2];
                args[0] = Table.v('[', ']');
                args[1] = StringUtil.hR(this.Error);
                message = StringUtil.VD(format, flag, args);
                return message;
            }
        }

        /// <summary>
        /// Its message is a fixed prefix followed by StringUtil.hR of the exception, with no
        /// StringUtil.VD call, unlike the other failure messages.
        /// </summary>
        private sealed class TempTableTransferFailure {

            public System.Exception Error;

            public TempTableTransferFailure() {
            }

            public string BuildTransferMessage() {
                string message = "Unable to transfer rows. " + StringUtil.hR(Error);
                return message;
            }
        }

        #endregion
    }
}
