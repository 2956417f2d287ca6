/*
 * Writes rows with a command that avq.VH builds directly, instead of text from BuildCommandText.
 * Write holds the monitor from avq.X(), obtains the command and schema table from the overridden
 * CreateCommand, clamps a negative bue to 0 and runs N between avq.CB and avq.Cl on the
 * destination name. Rows are added to the DataTable through avq.Vr rather than DataTable.Rows.Add.
 */
namespace DataProviderSettings
{
    using System.Data;
    using System.Data.Common;
    using System.Threading;

    internal sealed class UpsertWriter : BulkWriterBase
    {
        public UpsertWriter(CacheProvider dataContext, ITraceSink logWriter,
          int fetchSize) : base(dataContext, logWriter, fetchSize)
        {
        }

        #region Command Processing.

        public override AlterResult Write(IRowSet rows, ClientInfo tableName,
            ColumnInfo[] columns, int[] pks, AlterOptions upsert)
        {
            AlterResult result = null;

            DbCommand cmd = null;
            try
            {
                object xLock = avq.X();
                bool lockTaken = false;
                try
                {
                    // Enter sets lockTaken only once the monitor is held, so Exit below never runs
                    // for a monitor that wasn't acquired.
                    Monitor.Enter(xLock, ref lockTaken);

                    // Build the upsert statement.
                    cmd = CreateCommand(tableName, columns, pks,
                      out DataTable schemaTable, upsert);

                    // Auto configure batch if possible and disabled.
                    AlterOptions merge = upsert.X();
                    if (merge.bue < 0)
                    {
                        merge.bue = 0;
                    }

                    try
                    {
                        avq.CB(tableName);
                        result = N(cmd,
                            schemaTable,
                            rows,
                            columns,
                            pks,
                            merge);
                    }
                    finally
                    {
                        // Cl runs in finally, so it follows CB even when N throws.
                        avq.Cl(tableName);
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(xLock);
                    }
                }
            }
            finally
            {
                if (cmd != null)
                {
                    cmd.Dispose();
                }
            }

            // A null result from N becomes an empty AlterResult, so a normal return is never null.
            if (result == null)
            {
                result = new AlterResult();
            }

            return result;
        }
        #endregion

        #region Statements.
        /// <summary>
        /// CreateCommand below doesn't call this method.
        /// </summary>
        protected internal override string BuildCommandText(ClientInfo tableName,
            ColumnInfo[] columns, int[] pks, AlterOptions upsert)
        {
            // Always NULL.
            return null;
        }

        protected internal override DbCommand CreateCommand(ClientInfo tableName,
            ColumnInfo[] columns, int[] pks, out DataTable c, AlterOptions upsert)
        {
            if (avr != null)
            {
                avr.s(4, "[ |Q-Id]\t[SQL |Transc] ",
                    "Preparing upsert statement.", "SQL ", "Transc");
            }

            // pks and upsert are not used here; both the command and the out schema table c come
            // from avq.VH.
            return avq.VH(tableName, columns, out c);
        }

        protected internal override void AddRow(DataTable table,
            object[] values)
        {
            // Each value array goes to avq.Vr together with the table.
            avq.Vr(table, values);
        }
        #endregion
    }
}
