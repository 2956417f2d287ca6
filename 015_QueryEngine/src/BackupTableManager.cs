using System;

namespace QueryEngine
{
    // Summary:
    //     Base class for table operations that may leave a backup table behind.
    internal abstract class BackupTableManager
    {
        /// <summary>
        /// Mode is a bit set: StateActive is 1 and StateDropPending is 2. HasFlag tests for any
        /// overlap with the given mask.
        /// </summary>
        protected internal BaseSchemaProvider Session;
        protected internal IErrorLogger Log;
        protected internal int Mode;
        public static readonly int StateActive = 1;
        public static readonly int StateDropPending = 2;

        // Summary:
        //     Create a new instance of the class.
        //
        // Parameters:
        //   provider:
        //     A schema provider.
        //
        //   logger:
        //     A logger.
        public BackupTableManager(BaseSchemaProvider provider, IErrorLogger logger)
        {
            this.Session = provider;
            this.Log = logger;
            this.Mode = BackupTableManager.StateActive;
        }

        /// <summary>
        /// This does nothing unless the drop-pending bit is set. A successful drop resets Mode to
        /// StateActive. A failed drop is only logged, so the pending bit stays and a later call
        /// tries again.
        /// </summary>
        public void DropBackupTable(IQueryClause table)
        {
            IQueryClause backupTable;
            bool flag = this.HasFlag(BackupTableManager.StateDropPending);
            if (flag)
            {
                backupTable = BackupTableManager.GetBackupTable(table);
                try
                {
                    TableDdl.DropTable(this.Session, backupTable);
                    this.Mode = BackupTableManager.StateActive;
                }
                catch (System.Exception ex)
                {
                    flag = this.Log == null;
                    if (!flag)
                    {
                        IErrorLogger logger = this.Log;
                        int level = 2;
                        string prefix = "";
                        string format = "Unable to drop the backup table of '{0}'. Error: {1}";
                        string[] args = new string[2];
                        args[0] = table.GetFullName();
                        args[1] = StringHelper.GetErrorMessage(ex);
                        logger.LogList(level, prefix, format, args);
                    }
                }
            }
        }

        public abstract void Prepare(IQueryClause table);

        public abstract void Finish(IQueryClause table);

        // Summary:
        //     Checks whether the current mode has any of the given bits.
        //
        // Parameters:
        //   mask:
        //     A mask to query.
        public bool HasFlag(int mask)
        {
            // The result is true when any bit of the mask is set in Mode, not only when all of
            // them are. A mask of 0 always gives false.
            bool result = (this.Mode & mask) > 0;
            return result;
        }

        protected internal static IQueryClause GetBackupTable(IQueryClause table)
        {
            // The backup table stays in the source's catalog and schema. Its name has the marker
            // in parentheses, so "Sales" becomes "Sales(evdefen_backup_table)", which needs
            // quoting in SQL.
            IQueryClause backupTable = new IQueryClause(table.GetCatalog(), table.GetSchema(), table.GetName() + "(evdefen_backup_table)");
            return backupTable;
        }
    }
}
