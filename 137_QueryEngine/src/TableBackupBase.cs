using System;

namespace QueryEngine
{
    /// <summary>
    /// <para>This class is the base of the command components that back up a table and restore it from its backup table.
    /// </para>
    /// </summary>
    internal abstract class TableBackupBase
    {

        protected internal TableInfo backupTable;

        protected internal DatabaseMetaDataBase context;

        protected internal ILogSink2 logger;

        /// <summary>
        /// Holds BackupFlag or RestoreFlag. RestoreFlag means a backup table exists and can be
        /// restored or dropped. BackupFlag means a new backup may be taken.
        /// </summary>
        protected internal int flags;
        #region Constructors

        /// <summary>
        /// Constructor of this class
        /// </summary>
        /// <param name="conn">The connection for command to execute</param>
        /// <param name="withNoLocking">The flag passed on when the backup transaction begins and ends</param>
        /// <param name="outConduit">The log of this command component</param>
        public TableBackupBase(DatabaseMetaDataBase conn, Boolean withNoLocking, ILogSink2 outConduit)
        {
            this.context = conn;
            this.logger = outConduit;
            this.withNoLocking = withNoLocking;
            flags = BackupFlag;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Back up the table
        /// </summary>
        /// <param name="table">The table to back up</param>
        public abstract void Backup(TableInfo table);

        /// <summary>
        /// Restore the table from its backup table
        /// </summary>
        /// <param name="table">The table to restore</param>
        public abstract void Restore(TableInfo table);

        /// <summary> Drop the backup table of the table
        /// </summary>
        /// <param name="table">The table whose backup table is dropped</param>
        public void DropBackupTable(TableInfo table)
        {
            // Nothing is dropped unless a backup is in place.
            if (!HasFlag(RestoreFlag))
            {
                return;
            }

            if (backupTable == null)
            {
                backupTable = GetBackupTableName(table);
            }
            try
            {
                try
                {
                    BackupSqlHelper.BeginBackupTransaction(context, true, withNoLocking, logger);
                    BackupSqlHelper.DropTable(context, backupTable);
                    BackupSqlHelper.CommitBackupTransaction(context, true, withNoLocking, logger);
                }
                catch(Exception)
                {
                    BackupSqlHelper.RollbackBackupTransaction(context, true, withNoLocking, logger);
                    throw;
                }
                // The flag goes back to BackupFlag only after the drop commits. If the drop fails,
                // RestoreFlag is kept and the error is only logged.
                flags = BackupFlag;
            }
            catch (Exception e)
            {
                if (logger != null)
                {
                    logger.WriteFullList(2, "", "[" + context.oJ() + "|Q-Id]\t[{2}|{3}] Unable to drop the backup table of '{0}'. Error: {1}",
                        new String[] { table.g(), StringUtil.jE(e), "SQL ", "Transc" }, "SQL ", "Transc");
                }
            }
        }

        public bool HasFlag(int para)
        {
            // True when any bit of para is set in flags. With the values 1 and 2 this tests one
            // state at a time.
            bool result = ((para & flags) > 0);
            return result;
        }

        protected internal static TableInfo GetBackupTableName(TableInfo table)
        {
            // The backup table sits next to the table in the same scope, so its name must not
            // collide with any real table name.
            TableInfo bakTable = new TableInfo(table.I(), table.V(), table.A() + "_evdefen_backup_table_");
            return bakTable;
        }
        #endregion

        #region Private Fields
        private bool withNoLocking = false;

        public static readonly int BackupFlag = 1;

        public static readonly int RestoreFlag = 2;
        #endregion
    }
}
