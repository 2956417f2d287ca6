/*
 * Copies a table's rows into a backup table and later puts them back, with each step inside a
 * begin, commit or rollback call on BackupSqlHelper. Backup and Restore first test the inherited
 * flags with HasFlag and return at once when the test fails; a successful Backup merge sets flags
 * to RestoreFlag and a successful Restore sets them to BackupFlag, so the two calls alternate.
 * Restore reads the backupTable field that Backup filled in, so both must run on the same
 * instance. A failed create, clear or merge is logged when a logger is set and rethrown, and the
 * outer catch then rolls back and rethrows again.
 */
using System;

namespace QueryEngine
{

    internal sealed class BackupAndRestoreOperation : TableBackupBase
    {

        /// <summary>
        /// Copied from the constructor's transactional argument and passed as useTransaction to
        /// every BackupSqlHelper transaction call; when it is false those calls only log.
        /// </summary>
        private bool useTransaction;

        public BackupAndRestoreOperation(DatabaseMetaDataBase metaData, bool transactional, ILogSink2 logSink) : base(metaData, transactional, logSink)
        {
            useTransaction = transactional;
        }

        public override void Backup(TableInfo table)
        {
            Exception exception;
            if (!HasFlag(BackupFlag))
            {
                return;
            }
            // The name computed here is passed to Ev, and the field is then replaced by Ev's
            // result, which Restore later merges from and drops.
            this.backupTable = GetBackupTableName(table);
            try
            {

                // containsDdl is passed as true here and in Restore, so inside the helper the
                // branch on metaData.ou().d decides what happens.
                BackupSqlHelper.BeginBackupTransaction(this.context, true, this.useTransaction, this.logger);
                try
                {

                    this.backupTable = this.context.Ev(table, backupTable, true, null);
                }
                catch (Exception createException)
                {

                    exception = createException;
                    if (this.logger != null)
                    {

                        ILogSink2 logSink = this.logger;
                        int level = 2;
                        string source = "";
                        // The four arguments fill placeholders {0} to {3} in order: the value of
                        // table.g(), the exception text from StringUtil.jE, then the two tag
                        // strings.
                        string message = string.Concat("[", this.context.oJ(), "|Q-Id]\t[{2}|{3}] Unable to create the backup table of the '{0}' for backup. Error: {1}");
                        string[] arguments = new string[] { table.g(), StringUtil.jE(exception), "SQL ", "Transc" };
                        logSink.WriteFullList(level, source, message, arguments, "SQL ", "Transc");
                    }
                    // A bare throw keeps the original stack trace; the outer catch then rolls the
                    // transaction back.
                    throw;
                }
                try
                {

                    BackupSqlHelper.MergeTableRows(this.context, table, this.backupTable);
                    // Set only after the merge succeeds, which is what lets the next Restore call
                    // pass its flag test.
                    this.flags = RestoreFlag;
                }
                catch (Exception mergeException)
                {

                    exception = mergeException;
                    if (this.logger != null)
                    {

                        ILogSink2 logSink = this.logger;
                        int level = 2;
                        string source = "";
                        string message = string.Concat("[", this.context.oJ(), "|Q-Id]\t[{2|{3}] Unable to merge the original table '{0}' to the backup table for backup. Error: {1}");
                        string[] arguments = new string[] { table.g(), StringUtil.jE(exception), "SQL ", "Transc" };
                        logSink.WriteFullList(level, source, message, arguments, "SQL ", "Transc");
                    }
                    throw;
                }
                // If the commit itself throws, the outer catch still rolls back and rethrows.
                BackupSqlHelper.CommitBackupTransaction(this.context, true, this.useTransaction, this.logger);
            }
            catch (Exception transactionException)
            {

                exception = transactionException;
                // When useTransaction is set, the rollback helper logs and swallows its own
                // errors, so the rethrow surfaces the failure that led here.
                BackupSqlHelper.RollbackBackupTransaction(this.context, true, this.useTransaction, this.logger);
                throw;
            }
        }

        public override void Restore(TableInfo table)
        {
            Exception exception;
            if (!HasFlag(RestoreFlag))
            {
                return;
            }
            try
            {

                BackupSqlHelper.BeginBackupTransaction(this.context, true, this.useTransaction, this.logger);
                try
                {

                    // Rows are removed first so the merge below does not add the backup's rows on
                    // top of the current ones.
                    BackupSqlHelper.ClearRows(this.context, table);
                }
                catch (Exception clearException)
                {

                    exception = clearException;
                    if (this.logger != null)
                    {

                        ILogSink2 logSink = this.logger;
                        int level = 2;
                        string source = "";
                        string message = string.Concat("[", this.context.oJ(), "|Q-Id]\t[{2}|{3}] Unable to clear rows of the original table '{0}'. Error: {1}");
                        string[] arguments = new string[] { table.g(), StringUtil.jE(exception), "SQL ", "Transc" };
                        logSink.WriteFullList(level, source, message, arguments, "SQL ", "Transc");
                    }
                    throw;
                }
                try
                {

                    BackupSqlHelper.MergeTableRows(this.context, this.backupTable, table);
                    // The backup table is dropped inside the same transaction, only after its rows
                    // are copied back.
                    this.DropBackupTable(table);
                    // Resetting to BackupFlag lets the next Backup call pass its flag test.
                    this.flags = BackupFlag;
                }
                catch (Exception mergeException)
                {

                    exception = mergeException;
                    if (this.logger != null)
                    {

                        ILogSink2 logSink = this.logger;
                        int level = 2;
                        string source = "";
                        string message = string.Concat("[", this.context.oJ(), "|Q-Id]\t[{2}|{3}] Unable to merge the backup table back to the original table '{0}' for restoration. Error: {1}");
                        string[] arguments = new string[] { table.g(), StringUtil.jE(exception), "SQL ", "Transc" };
                        logSink.WriteFullList(level, source, message, arguments, "SQL ", "Transc");
                    }
                    throw;
                }
                BackupSqlHelper.CommitBackupTransaction(this.context, true, this.useTransaction, this.logger);
            }
            catch (Exception transactionException)
            {

                exception = transactionException;
                BackupSqlHelper.RollbackBackupTransaction(this.context, true, this.useTransaction, this.logger);
                throw;
            }
        }
    }

}
