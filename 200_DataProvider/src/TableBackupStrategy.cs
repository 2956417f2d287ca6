/*
 * Holds the state and helpers shared by table backup strategies: the provider, the logger, the
 * backup table name and a mode flag that decides which operation may run next. Subclasses
 * implement Backup and Restore. DropBackupTable runs ExecuteCreateTable on the backup name in its
 * own transaction and then resets the mode. Modes are bit values tested with IsModeEnabled, and
 * the mode starts as BackupMode.
 */
using System;

namespace DataProvider
{
    internal abstract class TableBackupStrategy
    {
        protected internal DataAccessBase Provider;
        protected internal Logger Logger;
        /// <summary>
        /// Holds BackupMode or RestoreMode; only the bits tested by IsModeEnabled matter.
        /// </summary>
        protected internal int CurrentMode;
        /// <summary>
        /// The copy strategy sets this to the name its temporary table was given. It stays null
        /// until something assigns it.
        /// </summary>
        protected internal QualifiedName BackupTable;
        private bool transactional;

        public abstract void Backup(QualifiedName table);

        public abstract void Restore(QualifiedName table);

        public TableBackupStrategy(DataAccessBase provider, bool transactional, Logger logger)
        {
            this.Provider = provider;
            Logger = logger;
            this.transactional = transactional;
            CurrentMode = BackupMode;
        }

        public void DropBackupTable(QualifiedName table)
        {
            // Runs only in RestoreMode. If BackupTable was never set, the name is derived from the
            // table argument.
            if (IsModeEnabled(RestoreMode))
            {
                if (BackupTable == null)
                {
                    BackupTable = BuildBackupTableName(table);
                }

                try
                {
                    bool ownsTransaction = true;
                    try
                    {
                        try
                        {
                            SchemaUtilities.BeginTransaction(this.Provider, true, transactional, Logger);
                            SchemaUtilities.ExecuteCreateTable(this.Provider, BackupTable);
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
                    // Reached only when the transaction has committed; on failure the mode stays
                    // RestoreMode.
                    CurrentMode = BackupMode;
                }
                catch (Exception ex)
                {
                    if (Logger != null)
                    {
                        Logger.Log(2, LogEntry.SqlTranscriptLog.WithPrefix(this.Provider.GetLogSource()), "Unable to drop the backup table of '{0}'. Error: {1}", new object[]
                        {
                            table.GetQualifiedName(),
                            StringUtil.GetErrorMessage(ex)
                        });
                    }
                }
            }
        }

        public bool IsModeEnabled(int mode)
        {
            // A bitwise test. With CurrentMode 1, IsModeEnabled(1) is true (1 & 1 = 1) and
            // IsModeEnabled(2) is false (2 & 1 = 0).
            return (mode & CurrentMode) > 0;
        }

        protected internal static QualifiedName BuildBackupTableName(QualifiedName table)
        {
            // The backup name is the table name with a fixed suffix, in the same catalog and
            // schema. For example, "orders" becomes "orders_evdefen_backup_table_".
            string name = table.GetName() + "_evdefen_backup_table_";
            return QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), name).GetAlias();
        }

        /// <summary>
        /// The two modes are distinct bits so that IsModeEnabled can test them with AND.
        /// </summary>
        public static readonly int BackupMode = 1;

        public static readonly int RestoreMode = 2;
    }
}
