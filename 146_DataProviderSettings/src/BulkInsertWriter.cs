/*
 * Writes a batch of rows straight into the destination table. Write holds the monitor returned by
 * avq.X() for the whole operation, builds the command and schema table with CreateCommand, then
 * runs N between avq.CB and avq.Cl on the destination name. The bulkCopy field is the state shared
 * between Write, which sets it from avq.Vm(), and FinishAdapterUpdate, which sends the DataTable
 * through it when it isn't null and calls the base implementation otherwise. AddRow adds each
 * value array as a plain DataTable row.
 */
namespace DataProviderSettings
{
    using System.Data;
    using System.Data.Common;
    using System.Threading;

    internal sealed class BulkInsertWriter : BulkWriterBase
    {
        /// <summary>
        /// Replaced on every Write call; null means FinishAdapterUpdate uses the base
        /// implementation.
        /// </summary>
        private ITransactional bulkCopy;

        public BulkInsertWriter(CacheProvider dataContext, ITraceSink logWriter, int fetchSize) :
          base(dataContext, logWriter, fetchSize)
        {
        }

        #region Command Processing.
        public override AlterResult Write(IRowSet rows, ClientInfo tableName, ColumnInfo[] columns,
          int[] pks, AlterOptions upsert)
        {
            AlterResult result = null;

            DbCommand cmd = null;
            try
            {
                object xLock = avq.X();
                bool lockTaken = false;
                try
                {
                    // Enter sets lockTaken only once the monitor is held, so the finally block
                    // exits only a monitor that was actually acquired.
                    Monitor.Enter(xLock, ref lockTaken);
                    // Build the insert statement for bulk copy.
                    cmd = CreateCommand(tableName,
                      columns,
                      pks, out DataTable schemaTable, upsert);

                    // Auto configure batch if possible and disabled.
                    AlterOptions merge = upsert.X();
                    // Negative bue values are replaced by 0 before merge is passed to N, e.g. -1
                    // becomes 0; zero and positive values such as 100 pass through unchanged.
                    if (merge.bue < 0)
                    {
                        merge.bue = 0;
                    }

                    // When avq.Vm() returns null, the IC/II setup and its log entry are skipped.
                    bulkCopy = avq.Vm();
                    if (bulkCopy != null)
                    {
                        bulkCopy.IC(tableName);
                        bulkCopy.II(SchemaHelper.p(columns, pks));
                        if (avr != null)
                        {
                            avr.g(CacheProvider.auf, "[ |Q-Id]\t[{1}|{2}] [Insert Mode] ",
                              "Use the BulkCopy mode to insert data to table {0}",
                              new string[] { bulkCopy.Ix(), "SQL ", "Bulk  " },
                              "SQL ", "Bulk  ");
                        }
                    }

                    //// Process using bulk copy.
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
                        // Cl runs in finally, so it follows CB on the same name even when N
                        // throws.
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

            // Callers receive a non-null AlterResult whenever Write returns normally.
            if (result == null)
            {
                result = new AlterResult();
            }

            return result;
        }
        #endregion

        #region Statements.
        protected internal override string BuildCommandText(ClientInfo tableName,
          ColumnInfo[] columns, int[] pks, AlterOptions upsert)
        {
            // Create where conditions only for columns
            // that are pks.
            ColumnList<CommandNode> conditions =
              new ColumnList<CommandNode>();

            // Only pks entries other than -1 produce a value; position c maps column
            // columns[pks[c]] to parameter @p(c+1). For columns A, B, C and pks {-1, 0, 2}, the
            // list gets A with @p2 and C with @p3.
            for (int c = 0; c < columns.Length; c++)
            {
                if (pks[c] == -1)
                {
                    continue;
                }

                conditions.Add(new ColumnNode(
                  columns[pks[c]].X(),
                  new ValueExpression("@p" + (c + 1))));
            }

            InsertCommand updateCmd = new InsertCommand(null);
            updateCmd.NQ(tableName);
            updateCmd.ND(conditions);
            string cmd = avq.CP(updateCmd);
            return cmd;
        }

        protected internal override AlterResult FinishAdapterUpdate(DbDataAdapter adapter,
          DbTransaction transaction,
          DataTable table)
        {
            if (bulkCopy != null)
            {
                try
                {
                    AlterResult q = new AlterResult();
                    bulkCopy.IV(transaction);
                    bulkCopy.IY(table);
                    // The count is read before the finally block clears the rows, so q.L holds the
                    // number of rows handed to IY.
                    q.L = table.Rows.Count;
                    return q;
                }
                finally
                {
                    // Rows are cleared whether the bulk calls succeed or throw, so the table holds
                    // no rows after this method.
                    table.Rows.Clear();
                }
            }

            return base.FinishAdapterUpdate(adapter, transaction, table);
        }

        protected internal override void AddRow(DataTable table,
          object[] values)
        {
            table.Rows.Add(values);
        }
        #endregion
    }
}
