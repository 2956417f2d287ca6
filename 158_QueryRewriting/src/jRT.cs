/*
 * Manages a table and a backup of it under a derived name, using steps that the failure messages
 * describe as drops and renames. State switches between BackupPendingFlag (1) and BackupDoneFlag
 * (2). TableBackup.BackupTable2 acts only when pending: it calls SyncHelper.G on the backup name,
 * then SyncHelper.F from the table to that name, and marks the state done. RestoreTable and
 * DropBackupTable act only when done, and each returns the state to pending, so after either one
 * the other does nothing. Every step runs in a SyncHelper.F / t / k / D bracket that receives the
 * transactional flag.
 */
using System;
using System.Runtime.CompilerServices;
using QueryRewriting;

namespace QueryRewriting {
    /// <summary>
    /// The constructor and every method here store a single flag in State, never a combination, and
    /// State starts as BackupPendingFlag.
    /// </summary>
    internal abstract class TableBackupStrategy {
        public TableBackupStrategy(RealDbDataAccess dataAccess, bool transactional, CommandContext logger) {
            Context = dataAccess;
            Logger = logger;
            this.transactional = transactional;
            State = BackupPendingFlag;
        }

        public abstract void BackupTable2(MappingSpec table, BulkOptions options);

        public abstract void RestoreTable(MappingSpec table);

        /// <summary>
        /// Does nothing unless the state is done. Failures are logged at the error level and
        /// swallowed, so the caller is not told and State stays BackupDoneFlag; on success State
        /// returns to pending.
        /// </summary>
        public void DropBackupTable(MappingSpec table) {
            bool endTransaction;
            System.Exception error;
            LogEntry entry;
            TableBackupStrategy.BackupDropFailure failure;
            TableBackupStrategy.BackupContext backup = new TableBackupStrategy.BackupContext();
            backup.Table = table;
            bool flag = HasFlag(BackupDoneFlag);
            if (!flag) {

            } else {
                // Once set, BackupTable is reused on later calls, even when a different table is
                // passed.
                flag = !(BackupTable == null);
                if (!flag) {
                    // The backup name is computed lazily. Example: table "Users" gives
                    // "Users_evdefen_backup_table_" in the same catalog and schema.
                    BackupTable = GetBackupTable(backup.Table);
                }
                try {
                    endTransaction = true;
                    try {
                        try {
                            SyncHelper.F(Context, true, transactional, Logger);
                            SyncHelper.G(Context, BackupTable);
                            SyncHelper.t(Context, true, transactional, Logger);
                        } catch (System.Exception ex) {
                            error = ex;
                            SyncHelper.k(Context, true, transactional, Logger, error);
                            throw;
                        }
                    } finally {
                        SyncHelper.D(Context, endTransaction);
                    }
                    State = BackupPendingFlag;
                } catch (System.Exception ex) {
                    error = ex;
                    entry = null;
                    failure = new TableBackupStrategy.BackupDropFailure();
                    failure.Context = backup;
                    failure.Error = error;
                    flag = Logger == null;
                    if (!flag) {
                        CommandContext log = Logger;
                        int level = RealDbDataAccess.LogErrorLevel;
                        ErrorCategory category = LogCategory.SqlTransaction.WithSource(Context.GetConnectionId());
                        if (entry == null) {
                            entry = new LogEntry(failure.BuildBackupDropMessage);
                        }
                        log.VK(level, category, entry);
                    }
                }
            }
        }

        /// <summary>
        /// Bitwise test: with State 2, HasFlag(2) is true and HasFlag(1) is false because 1 &amp; 2
        /// is 0.
        /// </summary>
        public bool HasFlag(int flag) {
            bool result = (flag & State) > 0;
            return result;
        }

        /// <summary>
        /// Derived only from the table's values, so repeated calls for the same table give the same
        /// name; this lets BackupTable2 and RestoreTable agree without storing the name.
        /// </summary>
        protected internal static MappingSpec GetBackupTable(MappingSpec table) {
            string name = table.M() + "_evdefen_backup_table_";
            MappingSpec backupTable = MappingSpec.j(table.j(), table.L(), name).v();
            return backupTable;
        }

        protected internal RealDbDataAccess Context;
        protected internal CommandContext Logger;
        protected internal int State;
        protected internal MappingSpec BackupTable;
        /// <summary>
        /// Distinct bits, so HasFlag can test them with a bitwise And.
        /// </summary>
        public static readonly int BackupPendingFlag = 1;
        public static readonly int BackupDoneFlag = 2;
        /// <summary>
        /// Passed as the third argument to every SyncHelper bracket call in DropBackupTable.
        /// </summary>
        private bool transactional;

        #region "Closures"

        /// <summary>
        /// Captures the table so that BackupDropFailure can name it in its message.
        /// </summary>
        private sealed class BackupContext {

            public MappingSpec Table;

            public BackupContext() {
            }
        }

        /// <summary>
        /// Its message names the table through u() and the error through StringUtil.hR, formatted
        /// with StringUtil.VD.
        /// </summary>
        private sealed class BackupDropFailure {

            public TableBackupStrategy.BackupContext Context;
            public System.Exception Error;

            public BackupDropFailure() {
            }

            public string BuildBackupDropMessage() {
                string format = "Unable to drop the backup table of '{0}'. Error: {1}";
                bool flag = true;
                string message;
                object[] args = new object[2];
                args[0] = Context.Table.u();
                args[1] = StringUtil.hR(this.Error);
                message = StringUtil.VD(format, flag, args);
                return message;
            }
        }
    }

    #endregion

    /// <summary>
    /// Keeps its own copy of the transactional flag because the base class field is private, and
    /// passes it to every SyncHelper bracket call.
    /// </summary>
    internal sealed class TableBackup : TableBackupStrategy {
        private bool transactional;

        public TableBackup(RealDbDataAccess dataAccess, bool transactional, CommandContext logger) : base(dataAccess, transactional, logger) {
            this.transactional = transactional;
        }

        /// <summary>
        /// Only acts when pending. A failure of SyncHelper.G on the backup name is logged at the
        /// debug level and ignored, so the next call still runs. A failure of SyncHelper.F from the
        /// table to the backup name is logged at the error level and rethrown into SyncHelper.k.
        /// State becomes done only after that call succeeds.
        /// </summary>
        public override void BackupTable2(MappingSpec table, BulkOptions options) {
            MappingSpec backupTable;
            bool endTransaction;
            System.Exception error;
            LogEntry dropEntry;
            TableBackup.BackupTableDropFailure dropFailure;
            LogEntry renameEntry;
            TableBackup.BackupRenameFailure renameFailure;
            TableBackup.BackupSource source = new TableBackup.BackupSource();
            source.Source = table;
            bool flag = HasFlag(TableBackupStrategy.BackupPendingFlag);
            if (!flag) {
                ;
            } else {
                backupTable = TableBackupStrategy.GetBackupTable(source.Source);
                endTransaction = true;
                try {
                    try {
                        SyncHelper.F(Context, true, this.transactional, Logger);
                        try {
                            SyncHelper.G(Context, backupTable);
                        } catch (System.Exception ex) {
                            error = ex;
                            dropEntry = null;
                            dropFailure = new TableBackup.BackupTableDropFailure();
                            dropFailure.Source = source;
                            dropFailure.Error = error;
                            flag = Logger == null;
                            if (!flag) {
                                CommandContext log = Logger;
                                int level = RealDbDataAccess.LogDebugLevel;
                                ErrorCategory category = LogCategory.SqlTransaction.WithSource(Context.GetConnectionId());
                                if (dropEntry == null) {
                                    dropEntry = new LogEntry(dropFailure.BuildDropMessage);
                                }
                                log.VK(level, category, dropEntry);
                            }
                        }
                        try {
                            SyncHelper.F(Context, source.Source, backupTable);
                            State = TableBackupStrategy.BackupDoneFlag;
                        } catch (System.Exception ex) {
                            error = ex;
                            renameEntry = null;
                            renameFailure = new TableBackup.BackupRenameFailure();
                            renameFailure.Source = source;
                            renameFailure.Error = error;
                            flag = Logger == null;
                            if (!flag) {
                                CommandContext log = Logger;
                                int level = RealDbDataAccess.LogErrorLevel;
                                ErrorCategory category = LogCategory.SqlTransaction.WithSource(Context.GetConnectionId()).WithExtra("[Insert Temporary Table Mode]");
                                if (renameEntry == null) {
                                    renameEntry = new LogEntry(renameFailure.BuildRenameMessage);
                                }
                                log.VK(level, category, renameEntry);
                            }
                            throw;
                        }
                        SyncHelper.t(Context, true, this.transactional, Logger);
                    } catch (System.Exception ex) {
                        error = ex;
                        SyncHelper.k(Context, true, this.transactional, Logger, error);
                        throw;
                    }
                } finally {
                    SyncHelper.D(Context, endTransaction);
                }
            }
        }

        /// <summary>
        /// Only acts when done, and both steps rethrow on failure. SyncHelper.G on the table itself
        /// logs at the debug level, SyncHelper.F from the backup name back to the table logs at the
        /// error level, and either failure goes on to SyncHelper.k. The backup name is recomputed
        /// from the table rather than read from BackupTable, and State returns to pending only
        /// after the second call succeeds.
        /// </summary>
        public override void RestoreTable(MappingSpec table) {
            bool endTransaction;
            System.Exception error;
            LogEntry dropEntry;
            TableBackup.RestoreDropFailure dropFailure;
            MappingSpec backupTable;
            LogEntry renameEntry;
            TableBackup.RestoreRenameFailure renameFailure;
            TableBackup.OriginalTableHolder holder = new TableBackup.OriginalTableHolder();
            holder.Table = table;
            bool flag = HasFlag(TableBackupStrategy.BackupDoneFlag);
            if (!flag) {

            } else {
                endTransaction = true;
                try {
                    try {
                        SyncHelper.F(Context, true, this.transactional, Logger);
                        try {
                            SyncHelper.G(Context, holder.Table);
                        } catch (System.Exception ex) {
                            error = ex;
                            dropEntry = null;
                            dropFailure = new TableBackup.RestoreDropFailure();
                            dropFailure.Holder = holder;
                            dropFailure.Error = error;
                            flag = Logger == null;
                            if (!flag) {
                                CommandContext log = Logger;
                                int level = RealDbDataAccess.LogDebugLevel;
                                ErrorCategory category = LogCategory.SqlTransaction.WithSource(Context.GetConnectionId());
                                if (dropEntry == null) {
                                    dropEntry = new LogEntry(dropFailure.BuildDropMessage);
                                }
                                log.VK(level, category, dropEntry);
                            }
                            throw;
                        }
                        backupTable = TableBackupStrategy.GetBackupTable(holder.Table);
                        try {
                            SyncHelper.F(Context, backupTable, holder.Table);
                            State = TableBackupStrategy.BackupPendingFlag;
                        } catch (System.Exception ex) {
                            error = ex;
                            renameEntry = null;
                            renameFailure = new TableBackup.RestoreRenameFailure();
                            renameFailure.Holder = holder;
                            renameFailure.Error = error;
                            flag = Logger == null;
                            if (!flag) {
                                CommandContext log = Logger;
                                int level = RealDbDataAccess.LogErrorLevel;
                                ErrorCategory category = LogCategory.SqlTransaction.WithSource(Context.GetConnectionId());
                                if (renameEntry == null) {
                                    renameEntry = new LogEntry(renameFailure.BuildRenameMessage);
                                }
                                log.VK(level, category, renameEntry);
                            }
                            throw;
                        }
                        SyncHelper.t(Context, true, this.transactional, Logger);
                    } catch (System.Exception ex) {
                        error = ex;
                        SyncHelper.k(Context, true, this.transactional, Logger, error);
                        throw;
                    }
                } finally {
                    SyncHelper.D(Context, endTransaction);
                }
            }
        }

        #region "Closures"

        /// <summary>
        /// Holds the source table for the two failure messages of BackupTable2.
        /// </summary>
        private sealed class BackupSource {

            public MappingSpec Source;

            public BackupSource() {
            }
        }

        /// <summary>
        /// Its message, shown when the first step of BackupTable2 fails, names the source through
        /// u() and adds StringUtil.hR of the error.
        /// </summary>
        private sealed class BackupTableDropFailure {

            public TableBackup.BackupSource Source;
            public System.Exception Error;

            public BackupTableDropFailure() {
            }

            public string BuildDropMessage() {
                string format = "Unable to drop the table '{0}' for backup. Error: {1}";
                bool flag = true;
                string message;
                object[] args = new object[2];
                args[0] = Source.Source.u();
                args[1] = StringUtil.hR(this.Error);
                message = StringUtil.VD(format, flag, args);
                return message;
            }
        }

        /// <summary>
        /// Built only when the second step of BackupTable2 fails, just before the exception is
        /// rethrown.
        /// </summary>
        private sealed class BackupRenameFailure {

            public TableBackup.BackupSource Source;
            public System.Exception Error;

            public BackupRenameFailure() {
            }

            public string BuildRenameMessage() {
                string format = "Unable to rename the table '{0}' for backup. Error: {1}";
                bool flag = true;
                string message;
                object[] args = new object[2];
                args[0] = Source.Source.u();
                args[1] = StringUtil.hR(this.Error);
                message = StringUtil.VD(format, flag, args);
                return message;
            }
        }

        /// <summary>
        /// Holds the table passed to RestoreTable so that both restore failure messages can name
        /// it.
        /// </summary>
        private sealed class OriginalTableHolder {

            public MappingSpec Table;

            public OriginalTableHolder() {
            }
        }

        /// <summary>
        /// Used when SyncHelper.G on the table fails during RestoreTable; it is logged at the debug
        /// level even though the exception is rethrown.
        /// </summary>
        private sealed class RestoreDropFailure {

            public TableBackup.OriginalTableHolder Holder;
            public System.Exception Error;

            public RestoreDropFailure() {
            }

            public string BuildDropMessage() {
                string format = "Unable to drop the table '{0}' for restoration. Error: {1}";
                bool flag = true;
                string message;
                object[] args = new object[2];
                args[0] = Holder.Table.u();
                args[1] = StringUtil.hR(this.Error);
                message = StringUtil.VD(format, flag, args);
                return message;
            }
        }

        /// <summary>
        /// Used when SyncHelper.F from the backup name back to the table fails; it is logged at the
        /// error level before the exception is rethrown.
        /// </summary>
        private sealed class RestoreRenameFailure {

            public TableBackup.OriginalTableHolder Holder;
            public System.Exception Error;

            public RestoreRenameFailure() {
            }

            public string BuildRenameMessage() {
                string format = "Unable to rename the backup table back to the table '{0}' for restoration. Error: {1}";
                bool flag = true;
                string message;
                object[] args = new object[2];
                args[0] = Holder.Table.u();
                args[1] = StringUtil.hR(this.Error);
                message = StringUtil.VD(format, flag, args);
                return message;
            }
        }

        #endregion
    }
}
