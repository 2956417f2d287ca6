/*
 * Backs up a table by copying its rows into a separate table and restores it by copying them back,
 * with each step in its own transaction. Backup and Restore alternate through the base class's
 * CurrentMode flags. Backup runs only in BackupMode and switches to RestoreMode on success, and
 * Restore runs only in RestoreMode and switches back. Backup stores the table it copied into in
 * the shared BackupTable field, which Restore and the inherited DropBackupTable read. Because the
 * mode starts as BackupMode, Restore does nothing on a fresh instance until a Backup has
 * succeeded.
 */
using System;

namespace DataProvider
{
    internal sealed class CopyBackupStrategy : TableBackupStrategy
    {
        /// <summary>
        /// The base class's copy of this flag is private, so the subclass keeps its own and passes
        /// it to every SchemaUtilities transaction call.
        /// </summary>
        private bool transactional;

        public CopyBackupStrategy(DataAccessBase provider, bool transactional, Logger logger)
            : base(provider, transactional, logger)
        {
            this.transactional = transactional;
        }

        public override void Backup(QualifiedName table)
        {
            // Skips silently when the mode bit is not set. For example, a second Backup before any
            // Restore finds CurrentMode = RestoreMode (2), and 1 & 2 = 0.
            if (IsModeEnabled(TableBackupStrategy.BackupMode))
            {
                BackupTable = TableBackupStrategy.BuildBackupTableName(table);
                bool ownsTransaction = true;
                try
                {
                    try
                    {
                        SchemaUtilities.BeginTransaction(this.Provider, true, transactional, Logger);
                        try
                        {
                            // The name computed above is only a request. The name returned here
                            // replaces it in BackupTable, and that returned name is what Restore
                            // copies from and DropBackupTable acts on.
                            BackupTable = this.Provider.CreateTempTable(table, BackupTable, true, null);
                        }
                        catch (Exception ex)
                        {
                            if (Logger != null)
                            {
                                Logger.Log(2, LogEntry.SqlTranscriptLog.WithPrefix(this.Provider.GetLogSource()), "Unable to create the backup table of the '{0}' for backup. Error: {1}", new object[]
                                {
                                    table.GetQualifiedName(),
                                    StringUtil.GetErrorMessage(ex)
                                });
                            }
                            // Rethrown so the outer handler rolls back; the data copy is never
                            // attempted without a backup table.
                            throw;
                        }

                        try
                        {
                            SchemaUtilities.CopyTableData(this.Provider, table, BackupTable);
                            // The mode flips only after the rows are copied, so a failed copy
                            // leaves BackupMode set and Backup can be run again.
                            CurrentMode = TableBackupStrategy.RestoreMode;
                        }
                        catch (Exception ex)
                        {
                            if (Logger != null)
                            {
                                Logger.Log(2, LogEntry.SqlTranscriptLog.WithPrefix(this.Provider.GetLogSource()), "Unable to merge the original table '{0}' to the backup table for backup. Error: {1}", new object[]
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
                        // A failure in table creation, the copy or the commit lands here. The
                        // rollback receives the exception, which is then rethrown to the caller.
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
                            // Calls ExecuteDropTable on the original table before copying back. If
                            // that throws, the rows in BackupTable are not touched and the
                            // transaction rolls back.
                            SchemaUtilities.ExecuteDropTable(this.Provider, table);
                        }
                        catch (Exception ex)
                        {
                            if (Logger != null)
                            {
                                Logger.Log(2, LogEntry.SqlTranscriptLog.WithPrefix(this.Provider.GetLogSource()), "Unable to clear rows of the original table '{0}'. Error: {1}", new object[]
                                {
                                    table.GetQualifiedName(),
                                    StringUtil.GetErrorMessage(ex)
                                });
                            }
                            throw;
                        }

                        try
                        {
                            SchemaUtilities.CopyTableData(this.Provider, BackupTable, table);
                            // DropBackupTable checks RestoreMode itself, which is still set at
                            // this point, and it catches and logs its own errors. The next
                            // assignment then sets BackupMode whether or not that call succeeded.
                            DropBackupTable(table);
                            CurrentMode = TableBackupStrategy.BackupMode;
                        }
                        catch (Exception ex)
                        {
                            if (Logger != null)
                            {
                                Logger.Log(2, LogEntry.SqlBulkLog.WithPrefix(this.Provider.GetLogSource()), "Unable to merge the backup table back to the original table '{0}' for restoration. Error: {1}", new object[]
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
    }
}
