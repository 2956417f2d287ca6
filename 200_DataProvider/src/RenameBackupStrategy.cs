/*
 * Backs up a table by renaming it to a backup name and restores it by renaming the backup back,
 * with each step in its own transaction. As in the copy-based strategy, Backup runs only in
 * BackupMode and sets RestoreMode on success, and Restore does the reverse, so the two calls
 * alternate. The backup name is recomputed from the table on each call with BuildBackupTableName
 * rather than kept in the BackupTable field. Restore must therefore be given the same table name
 * that Backup was.
 */
using System;

namespace DataProvider
{
    internal sealed class RenameBackupStrategy : TableBackupStrategy
    {
        /// <summary>
        /// The base class's copy of this flag is private, so this class keeps its own and passes it
        /// to each transaction call.
        /// </summary>
        private bool transactional;

        public RenameBackupStrategy(DataAccessBase provider, bool transactional, Logger logger)
            : base(provider, transactional, logger)
        {
            this.transactional = transactional;
        }

        public override void Backup(QualifiedName table)
        {
            if (IsModeEnabled(TableBackupStrategy.BackupMode))
            {
                // This name is kept in a local only. The inherited BackupTable field stays unset
                // here, so a later DropBackupTable derives the name again from the table it
                // receives.
                QualifiedName backupTable = TableBackupStrategy.BuildBackupTableName(table);
                bool ownsTransaction = true;
                try
                {
                    try
                    {
                        SchemaUtilities.BeginTransaction(this.Provider, true, transactional, Logger);
                        try
                        {
                            // Calls ExecuteCreateTable on the backup name first. A failure is
                            // logged at level 5 and swallowed, so the rename still runs in the
                            // same transaction.
                            SchemaUtilities.ExecuteCreateTable(this.Provider, backupTable);
                        }
                        catch (Exception ex)
                        {
                            if (Logger != null)
                            {
                                Logger.Log(5, LogEntry.SqlTranscriptLog.WithPrefix(this.Provider.GetLogSource()), "Unable to drop the table '{0}' for backup. Error: {1}", new object[]
                                {
                                    table.GetQualifiedName(),
                                    StringUtil.GetErrorMessage(ex)
                                });
                            }
                        }

                        try
                        {
                            // A failure here is logged and rethrown, which rolls back the
                            // transaction and leaves CurrentMode at BackupMode.
                            SchemaUtilities.ExecuteRenameTable(this.Provider, table, backupTable);
                            CurrentMode = TableBackupStrategy.RestoreMode;
                        }
                        catch (Exception ex)
                        {
                            if (Logger != null)
                            {
                                Logger.Log(2, LogEntry.SqlTranscriptLog.WithPrefix(this.Provider.GetLogSource()).WithMessage("[Insert Temporary Table Mode]"), "Unable to rename the table '{0}' for backup. Error: {1}", new object[]
                                {
                                    table.GetQualifiedName(),
                                    StringUtil.GetErrorMessage(ex)
                                });
                            }
                            throw;
                        }
                        SchemaUtilities.CommitTransaction(this.Provider, true, transactional, Logger);
                    }
                    catch (Exception ex)
                    {
                        SchemaUtilities.RollbackTransaction(this.Provider, true, transactional, Logger, ex);
                        throw;
                    }
                }
                finally
                {
                    SchemaUtilities.DoNothing(this.Provider, ownsTransaction);
                }
            }
        }

        public override void Restore(QualifiedName table)
        {
            if (IsModeEnabled(TableBackupStrategy.RestoreMode))
            {
                bool ownsTransaction = true;
                try
                {
                    try
                    {
                        SchemaUtilities.BeginTransaction(this.Provider, true, transactional, Logger);
                        try
                        {
                            // Calls ExecuteCreateTable on the original table name. Unlike in
                            // Backup, a failure here is rethrown, which rolls back and leaves
                            // RestoreMode set so Restore can be called again.
                            SchemaUtilities.ExecuteCreateTable(this.Provider, table);
                        }
                        catch (Exception ex)
                        {
                            if (Logger != null)
                            {
                                Logger.Log(5, LogEntry.SqlTranscriptLog.WithPrefix(this.Provider.GetLogSource()), "Unable to drop the table '{0}' for restoration. Error: {1}", new object[]
                                {
                                    table.GetQualifiedName(),
                                    StringUtil.GetErrorMessage(ex)
                                });
                            }
                            throw;
                        }

                        // Derived from the argument, so it must match the table passed to Backup
                        // for the rename to find the backup.
                        QualifiedName backupTable = TableBackupStrategy.BuildBackupTableName(table);
                        try
                        {
                            SchemaUtilities.ExecuteRenameTable(this.Provider, backupTable, table);
                            // Switching back to BackupMode lets the next Backup run.
                            CurrentMode = TableBackupStrategy.BackupMode;
                        }
                        catch (Exception ex)
                        {
                            if (Logger != null)
                            {
                                Logger.Log(2, LogEntry.SqlTranscriptLog.WithPrefix(this.Provider.GetLogSource()), "Unable to rename the backup table back to the table '{0}' for restoration. Error: {1}", new object[]
                                {
                                    table.GetQualifiedName(),
                                    StringUtil.GetErrorMessage(ex)
                                });
                            }
                            throw;
                        }
                        SchemaUtilities.CommitTransaction(this.Provider, true, transactional, Logger);
                    }
                    catch (Exception ex)
                    {
                        // A failure in either step or in the commit is rolled back here and
                        // rethrown.
                        SchemaUtilities.RollbackTransaction(this.Provider, true, transactional, Logger, ex);
                        throw;
                    }
                }
                finally
                {
                    SchemaUtilities.DoNothing(this.Provider, ownsTransaction);
                }
            }
        }
    }
}
