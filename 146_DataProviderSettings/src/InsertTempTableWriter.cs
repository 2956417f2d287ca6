/*
 * Loads rows into a work table whose name is derived from the destination, moves them into the
 * destination, then drops the work table. Write holds the monitor from avq.X() while it creates
 * the work table with CreateTempTable, runs N against it between avq.CB and avq.Cl, calls
 * MoveToDestination and, after a successful move, attempts the drop, whose failure is only logged.
 * MoveToDestination either copies rows into an existing destination with SchemaHelper.b or hands
 * the work table to SchemaHelper.T, optionally inside a VB/Vt/VP bracket when upsert.m is set. The
 * bulkCopy field links Write, which sets it, to FinishAdapterUpdate, which sends each DataTable
 * through it when present.
 */
namespace DataProviderSettings
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Threading;

    internal sealed class InsertTempTableWriter : BulkWriterBase
    {
        /// <summary>
        /// Set by each Write from avq.Vm() and read by FinishAdapterUpdate; null means the base
        /// adapter update is used.
        /// </summary>
        private ITransactional bulkCopy;

        public InsertTempTableWriter(CacheProvider dataContext, ITraceSink logWriter,
            int fetchSize) : base(dataContext, logWriter, fetchSize)
        {
        }

        #region Command Processing.
        public override AlterResult Write(IRowSet rows, ClientInfo tableName, ColumnInfo[] columns,
          int[] pks, AlterOptions upsert)
        {
            AlterResult result = null;

            string tempTableTag = upsert.buf;
            // When KeywordHelper.Qk reports true for buf, the fixed tag replaces it, so the work
            // table name always ends in an underscore followed by a tag.
            if (KeywordHelper.Qk(tempTableTag))
            {
                tempTableTag = "evdefen_temporary_table";
            }

            // The work table keeps f() and R() of the destination; its third part is tableName.v()
            // followed by "_" and the tag, so different tags give different work tables for the
            // same destination.
            ClientInfo tempTableName = new ClientInfo(tableName.f(),
                tableName.R(), tableName.v() + "_" +
                tempTableTag);

            DbCommand cmd = null;
            try
            {
                if (avr != null)
                {
                    avr.g(CacheProvider.auf, "[ |Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ",
                    "Begin to transfer rows into the table {0}.",
                    new string[] { tableName.X('[', ']'), "SQL ", "Bulk  " },
                    "SQL ", "Bulk  ");
                }

                // Use locks to prevent collisions.
                // If another thread tries to update the
                // same table, it should wait and use the same
                // loaded data and then overwrite the table.
                object xLock = avq.X();
                bool lockTaken = false;
                try
                {
                    // Passing drop as true makes CreateTempTable attempt SchemaHelper.J on the
                    // work table name before avt.A creates it; upsert.v is forwarded as the
                    // creation argument. Every step through the drop of the work table runs while
                    // the monitor is held.
                    Monitor.Enter(xLock, ref lockTaken);

                    // Create the temp table.
                    tempTableName = this.CreateTempTable(tempTableName,
                      columns,
                      true,
                      upsert.v);

                    //// Build the insert statement for bulk copy to
                    //// the temp table.
                    cmd = CreateCommand(tempTableName,
                        columns,
                        pks, out DataTable schemaTable, upsert);

                    // Auto configure batch if possible and disabled.
                    AlterOptions merge = upsert.X();
                    // A negative bue becomes 0, e.g. -5 becomes 0; other values are used
                    // unchanged.
                    if (merge.bue < 0)
                    {
                        merge.bue = 0;
                    }

                    // When avq.Vm() returns null, no IC/II mapping is set up and
                    // FinishAdapterUpdate falls back to the base implementation.
                    this.bulkCopy = avq.Vm();
                    if (this.bulkCopy != null)
                    {
                        this.bulkCopy.IC(tempTableName);
                        this.bulkCopy.II(SchemaHelper.p(columns, pks));
                        if (avr != null)
                        {
                            avr.g(CacheProvider.auf, "[ |Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ",
                                "Use the BulkCopy mode to insert data to temporary table {0}",
                                new string[] { this.bulkCopy.Ix(), "SQL ", "Bulk  " },
                                "SQL ", "Bulk  ");
                        }
                    }

                    try
                    {
                        // CB and Cl bracket N on the work table name, with Cl in finally so it
                        // runs even if N throws.
                        avq.CB(tempTableName);
                        result = N(cmd,
                            schemaTable,
                            rows,
                            columns,
                            pks,
                            merge);
                    }
                    finally
                    {
                        avq.Cl(tempTableName);
                    }

                    if (avr != null)
                    {
                        // A null result is reported as 0 rows; the same count is logged again
                        // after the move.
                        avr.g(CacheProvider.auf, "[ |Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ",
                            "{0} row(s) is inserted into the temporary table {1}",
                            new string[]
                            {
                                result == null ? "0" : result.L + string.Empty,
                                tempTableName.X('[', ']'), "SQL ", "Bulk  "
                            },
                          "SQL ", "Bulk  ");
                    }

                    // The column set passed here is rows.GetColumns(), not the columns argument
                    // used to create the work table.
                    this.MoveToDestination(tempTableName,
                      tableName,
                      rows.GetColumns(),
                      upsert);

                    if (avr != null)
                    {
                        avr.g(CacheProvider.auf, "[ |Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ",
                          "{0} row(s) is inserted into the table {1}.",
                          new string[]
                          {
                              result == null ? "0" : result.L + string.Empty,
                              tableName.X('[', ']'), "SQL ", "Bulk  "
                          },
                          "SQL ", "Bulk  ");
                    }

                    if (tempTableName != null)
                    {
                        try
                        {
                            // A failure to drop the work table is logged at aue level and
                            // swallowed, so Write still returns the result of N.
                            SchemaHelper.J(avq, tempTableName);
                            if (avr != null)
                            {
                                avr.g(CacheProvider.auf, "[ |Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ",
                                    "The temporary table {0} is deleted.",
                                    new string[] { tempTableName.X('[', ']'), "SQL ", "Bulk  " },
                                    "SQL ", "Bulk  ");
                            }
                        }
                        catch (Exception err)
                        {
                            if (avr != null)
                            {
                                avr.g(CacheProvider.aue, "[ |Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ",
                                    "Unable to delete the temporary table: {0}. Error: {1}",
                                    new string[]
                                    {
                                        tempTableName.X('[', ']'),
                                        KeywordHelper.WA(err), "SQL ", "Bulk  "
                                    },
                                    "SQL ", "Bulk  ");
                            }
                        }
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
            catch (Exception er)
            {
                // Any failure inside the lock, including one from MoveToDestination, is logged and
                // rethrown with its original stack trace; cmd is still disposed by the finally
                // below.
                if (avr != null)
                {
                    avr.s(CacheProvider.auf, "[ |Q-Id]\t[SQL |Bulk  ] [Insert Temporary Table Mode] ",
                        "Unable to transfer rows. " + KeywordHelper.WA(er), "SQL ", "Bulk  ");
                }

                throw;
            }
            finally
            {
                if (cmd != null)
                {
                    cmd.Dispose();
                }
            }

            // Write never returns null when it completes normally.
            if (result == null)
            {
                result = new AlterResult();
            }

            return result;
        }

        protected internal override string BuildCommandText(ClientInfo tableName,
          ColumnInfo[] columns, int[] pks,
          AlterOptions upsert)
        {
            // Create where conditions only for columns
            // that are pks.
            ColumnList<CommandNode> conditions =
              new ColumnList<CommandNode>();

            // Position i with pks[i] other than -1 binds columns[pks[i]] to @p(i+1), so the
            // parameter number follows the position in pks, not the column index; e.g. pks {2, -1}
            // binds columns[2] to @p1.
            for (int i = 0; i < columns.Length; i++)
            {
                if (pks[i] == -1)
                {
                    continue;
                }

                conditions.Add(new ColumnNode(
                  columns[pks[i]].X(),
                  new ValueExpression("@p" + (i + 1))));
            }

            InsertCommand updateCmd = new InsertCommand(
                null);

            updateCmd.NQ(tableName);
            updateCmd.ND(conditions);
            string cmd = avq.CP(updateCmd);
            return cmd;
        }

        protected internal override AlterResult FinishAdapterUpdate(DbDataAdapter adapter,
          DbTransaction transaction,
          DataTable table)
        {
            if (this.bulkCopy != null)
            {
                try
                {
                    AlterResult q = new AlterResult();
                    this.bulkCopy.IV(transaction);
                    this.bulkCopy.IY(table);
                    // q.L is read before finally clears the rows, so it counts the rows handed to
                    // IY.
                    q.L = table.Rows.Count;
                    return q;
                }
                finally
                {
                    // The rows are cleared whether the bulk calls succeed or throw.
                    table.Rows.Clear();
                }
            }

            return base.FinishAdapterUpdate(adapter, transaction, table);
        }

        protected internal override void AddRow(DataTable table, object[] values)
        {
            table.Rows.Add(values);
        }
        #endregion

        #region Private Implementations.
        private ClientInfo CreateTempTable(ClientInfo tableName,
          ColumnInfo[] columns, bool drop, int createTemp)
        {
            // With drop true, an exception from SchemaHelper.J is logged and swallowed, so avt.A
            // runs whether or not J succeeded.
            if (drop)
            {
                try
                {
                    SchemaHelper.J(avq, tableName);
                    if (avr != null)
                    {
                        avr.g(CacheProvider.auf, "[ |Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ",
                            "The temporary table {0} was dropped.",
                          new string[] { tableName.X('[', ']'), "SQL ", "Bulk  " },
                          "SQL ", "Bulk  ");
                    }
                }
                catch (Exception)
                {
                    if (avr != null)
                    {
                        avr.g(CacheProvider.aue, "[ |Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ",
                            "Unable to drop the temporary table {0}.",
                          new string[] { tableName.X('[', ']'), "SQL ", "Bulk  " },
                          "SQL ", "Bulk  ");
                    }
                }
            }

            // Create the table.
            avt.A(tableName,
              columns,
              createTemp);

            if (avr != null)
            {
                avr.g(CacheProvider.auf, "[ |Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ",
                    "The temporary table {0} was created.",
                  new string[] { tableName.X('[', ']'), "SQL ", "Bulk  " },
                  "SQL ", "Bulk  ");
            }

            // Returns the name it was given; Write reassigns tempTableName to this value.
            return tableName;
        }

        private void MoveToDestination(ClientInfo tempTableName,
          ClientInfo tableName, ColumnInfo[] columns, AlterOptions upsert)
        {
            ColumnInfo[] currColumns;

            // With upsert.m set, VB is called before any change to the destination, and the work
            // below ends with Vt on success or VP on failure.
            if (upsert.m)
            {
                avq.VB();
            }

            try
            {
                // An exception while reading the destination's columns is treated like a missing
                // table: currColumns becomes null and the SchemaHelper.T branch is taken.
                currColumns = avq.z(tableName.f(), tableName.R(), tableName.v());
            }
            catch (Exception)
            {
                currColumns = null;
            }

            try
            {
                // The destination counts as existing only when the lookup returned at least one
                // column; an empty array counts as missing.
                bool tableExists = (currColumns != null) && (currColumns.Length > 0);

                if (tableExists)
                {
                    // J(1) with L(1) is checked first; J(2) with G(1) is checked only when that
                    // pair isn't both true. The first branch sets tableExists to false, sending
                    // control to SchemaHelper.T below, while the L branch keeps it true so rows
                    // are copied by SchemaHelper.b.
                    if (upsert.J(1) && upsert.L(1))
                    {
                        // DROP is enabled.
                        SchemaHelper.J(avq, tableName);
                        tableExists = false;
                        if (avr != null)
                        {
                            avr.g(CacheProvider.auf, "[ |Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ",
                                "Drop table {0}",
                              new string[] { tableName.X('[', ']'), "SQL ", "Bulk  " },
                              "SQL ", "Bulk  ");
                        }
                    }
                    else if (upsert.J(2) && upsert.G(1))
                    {
                        // DELTED is enabled.
                        SchemaHelper.L(avq, tableName);
                        if (avr != null)
                        {
                            avr.g(CacheProvider.auf, "[ |Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ",
                                "Truncate table {0}",
                              new string[] { tableName.X('[', ']'), "SQL ", "Bulk  " },
                              "SQL ", "Bulk  ");
                        }
                    }
                }

                // Reached when the destination was found and not removed by the first branch
                // above.
                if (tableExists)
                {
                    //// Table exits and is clear.
                    //// Just ensure supporting columns.
                    if (upsert.J(1))
                    {
                        avt.R(tableName,
                          columns,
                          currColumns,
                          upsert);
                    }

                    if (avr != null)
                    {
                        avr.g(CacheProvider.auf, "[ |Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ",
                            "Ensure the schema for the table {0}",
                          new string[] { tableName.X('[', ']'), "SQL ", "Bulk  " },
                          "SQL ", "Bulk  ");
                    }

                    //// Insert rows from tempTableName into tableName.
                    SchemaHelper.b(avq, tempTableName, tableName);
                    if (avr != null)
                    {
                        avr.g(CacheProvider.auf, "[ |Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ",
                            "Copy table rows from table {0} to {1}",
                          new string[]
                          {
                              tempTableName.X('[', ']'),
                              tableName.X('[', ']'), "SQL ", "Bulk  "
                          },
                          "SQL ", "Bulk  ");
                    }
                }
                else
                {
                    // Next pull into main table.
                    // Make the temp table the main table.
                    SchemaHelper.T(avq, tempTableName, tableName);
                    if (avr != null)
                    {
                        avr.g(CacheProvider.auf, "[ |Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ",
                            "Rename table {0} to {1}",
                          new string[]
                          {
                              tempTableName.X('[', ']'),
                              tableName.X('[', ']'), "SQL ", "Bulk  "
                          },
                          "SQL ", "Bulk  ");
                    }
                }

                // Vt is reached only after every step above succeeded.
                if (upsert.m)
                {
                    avq.Vt();
                }
            }
            catch (Exception)
            {
                // VP runs only for the transaction opened by VB; the original exception is
                // rethrown afterwards.
                if (upsert.m)
                {
                    avq.VP();
                }

                throw;
            }
        }
        #endregion
    }
}
