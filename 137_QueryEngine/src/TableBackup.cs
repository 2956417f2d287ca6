using System;

namespace QueryEngine
{
    /// <summary>
    /// <para>This class is to represent the command component that keeps a backup of a table to restore the table if necessary.
    /// </para>
    /// </summary>
    internal sealed class TableBackup : TableBackupBase
    {
        /// <summary>
        /// Constructor of this class
        /// </summary>
        /// <param name="conn">The connection for command to execute</param>
        /// <param name="withNoLocking">The flag passed on when the backup transaction begins and ends</param>
        /// <param name="outConduit">The log of this command component</param>
        public TableBackup(DatabaseMetaDataBase conn, Boolean withNoLocking, ILogSink2 outConduit)
            : base(conn, withNoLocking, outConduit)
        {
            // The class keeps its own copy of the flag, separate from the private field of the
            // base class, and this copy is what passes to the transactions here.
            this.withNoLocking = withNoLocking;
        }

        /// <summary>
        /// Back up the table by renaming it to its backup table
        /// </summary>
        /// <param name="table">The table to back up</param>
        public override void Backup(TableInfo table)
        {
            if (!HasFlag(BackupFlag))
            {
                return;
            }

            // Only the backup name is computed here. The drop, the copy and the flag change commit
            // or roll back together.
            TableInfo backupTable = GetBackupTableName(table);

            try
            {
                BackupSqlHelper.BeginBackupTransaction(context, true, withNoLocking, logger);
                try
                {
                    // A backup left over from an earlier run is dropped first. If the drop fails,
                    // the error is logged and ignored, since that table may not exist.
                    BackupSqlHelper.DropTable(context, backupTable);
                }
                catch (Exception e)
                {
                    //not serious , may be the old table does not exist.
                    // it can be ignored
                    if (logger != null)
                    {
                        logger.WriteFullList(5, "", "[" + context.oJ() + "|Q-Id]\t[{2}|{3}] Unable to drop the table '{0}' for backup. Error: {1}",
                            new String[] { table.g(), StringUtil.jE(e), "SQL ", "Transc" }, "SQL ", "Transc");
                    }
                }

                try
                {
                    BackupSqlHelper.CreateTableCopy(context, table, backupTable);
                    // The flag changes only after the copy succeeds, so a failed backup can never
                    // be followed by a restore.
                    flags = TableBackupBase.RestoreFlag;
                }
                catch (Exception bcA)
                {
                    if (logger != null)
                    {
                        logger.WriteFullList(2, "", "[" + context.oJ() + "|Q-Id]\t[{2}|{3}] Unable to rename the table '{0}' for backup. Error: {1}",
                            new String[] { table.g(), StringUtil.jE(bcA), "SQL ", "Transc" }, "SQL ", "Transc");
                    }
                    throw;
                }

                BackupSqlHelper.CommitBackupTransaction(context, true, withNoLocking, logger);
            }
            catch (Exception)
            {
                BackupSqlHelper.RollbackBackupTransaction(context, true, withNoLocking, logger);
                throw;
            }
        }

        /// <summary>
        /// Restore the table by renaming its backup table back to it
        /// </summary>
        /// <param name="table">The table to restore</param>
        public override void Restore(TableInfo table)
        {
            if (!HasFlag(RestoreFlag))
            {
                return;
            }

            try
            {
                BackupSqlHelper.BeginBackupTransaction(context, true, withNoLocking, logger);

                try
                {
                    // The current table is dropped before the copy back. Both steps are in one
                    // transaction, so a failed copy rolls the drop back as well.
                    BackupSqlHelper.DropTable(context, table);
                }
                catch (Exception e)
                {
                    if (logger != null)
                    {
                        logger.WriteFullList(5, "", "[" + context.oJ() + "|Q-Id]\t[{2}|{3}] Unable to drop the table '{0}' for restoration. Error: {1}",
                            new String[] { table.g(), StringUtil.jE(e), "SQL ", "Transc" }, "SQL ", "Transc");
                    }
                    throw;
                }
                TableInfo backupTable = GetBackupTableName(table);

                try
                {
                    BackupSqlHelper.CreateTableCopy(context, backupTable, table);
                    // After a successful restore the flag returns to BackupFlag, so Restore runs
                    // again only after a new Backup.
                    flags = TableBackupBase.BackupFlag;
                }
                catch (Exception bcA)
                {
                    if (logger != null)
                    {
                        logger.WriteFullList(2, "", "[" + context.oJ() + "|Q-Id]\t[{2}|{3}] Unable to rename the backup table back to the table '{0}' for restoration. Error: {1}",
                            new String[] { table.g(), StringUtil.jE(bcA), "SQL ", "Transc" }, "SQL ", "Transc");
                    }
                    throw;
                }
                BackupSqlHelper.CommitBackupTransaction(context, true, withNoLocking, logger);
            }
            catch (Exception)
            {
                BackupSqlHelper.RollbackBackupTransaction(context, true, withNoLocking, logger);
                throw;
            }
        }

        #region Private Fields
        private Boolean withNoLocking = false;

        #endregion
    }
}
