/*
 * Loads rows into a work table, merges them into the destination through avq.VH, then drops the
 * work table on both success and failure. Under the monitor from avq.X(), Write either creates the
 * work table from the row set's own columns with CreateTempTable when upsert.c is set, or obtains
 * it from avq.Vs, then runs N into it between avq.CB and avq.Cl and calls MergeTempTable. The drop
 * in the outer finally takes the same monitor again. The bulkCopy field, set in Write from
 * avq.Vm(), is what FinishAdapterUpdate sends each DataTable through, with the base implementation
 * used when it is null.
 */
namespace DataProviderSettings
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Threading;

    internal sealed class TempTableMergeWriter : BulkWriterBase
    {
        private ITransactional bulkCopy;

        public TempTableMergeWriter(CacheProvider dataContext, ITraceSink logWriter, int fetchSize) :
            base(dataContext, logWriter, fetchSize)
        {
        }

        #region Command Processing.

        public override AlterResult Write(IRowSet rows, ClientInfo tableName, ColumnInfo[] columns,
            int[] pks, AlterOptions upsert)
        {
            AlterResult  result = null;
            DbCommand cmd = null;

            // Declared outside the try so the outer finally can tell whether a work table name was
            // ever assigned.
            ClientInfo tempTableName = null;
            try
            {
                if (avr != null)
                {
                    avr.g(CacheProvider.auf, "[ |Q-Id]\t[{1}|{2}] [Temporary Table Mode] ",
                        "Begin to transfer rows into the table {0}.",
                        new string[] { tableName.X('[', ']'), "SQL ", "Bulk  " },
                        "SQL ", "Bulk  ");
                }

                //// Use locks to prevent collisions.
                //// If another thread tries to update the
                //// same table, it should wait and use the same
                //// loaded data and then overwrite the table.
                object xLock = avq.X();
                bool lockTaken = false;
                try
                {
                    // The monitor is held from naming the work table through the merge and is
                    // released in the finally below, before the final row count is logged.
                    Monitor.Enter(xLock, ref lockTaken);
                    string buf = upsert.buf;
                    // When Qk reports true for buf, the fixed tag is used, so the work table name
                    // is tableName.v() plus "_" plus a tag, keeping f() and R() of the
                    // destination.
                    if (KeywordHelper.Qk(buf))
                    {
                        buf = "evdefen_temporary_table";
                    }

                    tempTableName = new ClientInfo(tableName.f(),
                        tableName.R(), tableName.v() + "_" + buf);

                    // With upsert.c set, the work table's columns come from rows.GetColumns() and
                    // every column is mapped; otherwise the columns and pks arguments are used and
                    // avq.Vs supplies the table.
                    if (upsert.c)
                    {
                        tempTableName = CreateTempTable(tempTableName,
                          rows.GetColumns(),
                          upsert.v);

                        if (avr != null)
                        {
                            avr.g(CacheProvider.auf, "[ |Q-Id]\t[{1}|{2}] [Temporary Table Mode] ",
                                "The temporary table {0} was created. ",
                                new string[] { tempTableName.X('[', ']'), "SQL ", "Bulk  " },
                                "SQL ", "Bulk  ");
                        }

                        // Build the insert statement for bulk copy.
                        cmd = CreateCommand(tempTableName,
                            rows.GetColumns(),
                            this.GetAllColumnIndexes(rows.GetColumns()), out DataTable schemaTable, upsert);

                        // Auto configure batch if possible and disabled.
                        AlterOptions merge = upsert.X();
                        if (merge.bue < 0)
                        {
                            // A negative bue becomes E times 500 rather than 0, e.g. E = 4 gives
                            // 2000; values of 0 or more are kept.
                            merge.bue = merge.E * 500;
                        }

                        bulkCopy = avq.Vm();
                        if (bulkCopy != null)
                        {
                            bulkCopy.IC(tempTableName);
                            // II gets the full row-set column list here, matching the all-columns
                            // index map passed to CreateCommand and N.
                            bulkCopy.II(rows.GetColumns());
                            if (avr != null)
                            {
                                avr.g(CacheProvider.auf, "[ |Q-Id]\t[{1}|{2}] [Temporary Table Mode] ",
                                    "Use the BulkCopy mode to insert data to temporary table {0}",
                                    new string[] { bulkCopy.Ix(), "SQL ", "Bulk  " },
                                    "SQL ", "Bulk  ");
                            }
                        }

                        try
                        {
                            // Cl runs in finally, so it follows CB even if N throws.
                            avq.CB(tempTableName);
                            result = N(cmd,
                                schemaTable,
                                rows,
                                rows.GetColumns(),
                                this.GetAllColumnIndexes(rows.GetColumns()),
                                merge);
                        }
                        finally
                        {
                            avq.Cl(tempTableName);
                        }
                    }
                    else
                    {
                        // The name returned by Vs replaces the computed one and is the name later
                        // merged and dropped.
                        tempTableName = avq.Vs(tableName, tempTableName,
                          true);
                        if (avr != null)
                        {
                            avr.g(CacheProvider.auf, "[ |Q-Id]\t[{1}|{2}] [Temporary Table Mode] ",
                                "The temporary table {0} was created. ",
                                new string[] { tempTableName.X('[', ']'), "SQL ", "Bulk  " },
                                "SQL ", "Bulk  ");
                        }

                        // Build the insert statement for bulk copy.
                        cmd = CreateCommand(tempTableName,
                           columns,
                           pks, out DataTable schemaTable, upsert);

                        // Auto configure batch if possible and disabled.
                        AlterOptions merge = upsert.X();
                        if (merge.bue < 0)
                        {
                            merge.bue = merge.E * 500;
                        }

                        bulkCopy = avq.Vm();
                        if (bulkCopy != null)
                        {
                            bulkCopy.IC(tempTableName);
                            // In this branch the mapping comes from SchemaHelper.p over columns
                            // and pks, as in the other writers.
                            bulkCopy.II(SchemaHelper.p(columns, pks));
                            if (avr != null)
                            {
                                avr.g(CacheProvider.auf, "[ |Q-Id]\t[{1}|{2}] [Temporary Table Mode] ",
                                    "Use the BulkCopy mode to insert data to temporary table {0}",
                                    new string[] { bulkCopy.Ix(), "SQL ", "Bulk  " },
                                    "SQL ", "Bulk  ");
                            }
                        }

                        try
                        {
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
                    }

                    // A null result is logged as 0 rows.
                    if (avr != null)
                    {
                        avr.g(CacheProvider.auf, "[ |Q-Id]\t[{2}|{3}] [Temporary Table Mode] ",
                            "{0} row(s) is inserted into the temporary table {1}",
                            new string[]
                            {
                                result == null ? "0" : result.L + string.Empty,
                                tempTableName.X('[', ']'), "SQL ", "Bulk  "
                            },
                            "SQL ", "Bulk  ");
                    }

                    // upsert.m decides whether the merge runs between VB and Vt.
                    this.MergeTempTable(tempTableName, tableName, upsert.m);
                    if (avr != null)
                    {
                        avr.g(CacheProvider.auf, "[ |Q-Id]\t[{2}|{3}] [Temporary Table Mode] ",
                            "Merge rows from table {0} to {1}",
                            new string[]
                            {
                                tempTableName.X('[', ']'),
                                tableName.X('[', ']'), "SQL ", "Bulk  "
                            },
                            "SQL ", "Bulk  ");
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(xLock);
                    }
                }

                // Logged after the monitor is released, and only when the merge did not throw.
                if (avr != null)
                {
                    avr.g(CacheProvider.auf, "[ |Q-Id]\t[{2}|{3}] [Temporary Table Mode] ",
                      "{0} row(s) is inserted/updated into the table {1}.",
                      new string[]
                      {
                          result == null ? "0" : result.L + string.Empty,
                          tableName.X('[', ']'), "SQL ", "Bulk  "
                      },
                      "SQL ", "Bulk  ");
                }
            }
            catch (Exception er)
            {
                // Failures are logged and rethrown with the original stack trace; the finally
                // still attempts the drop and disposes cmd.
                if (avr != null)
                {
                    avr.s(CacheProvider.auf, "[ |Q-Id]\t[SQL |Bulk  ] [Temporary Table Mode] ",
                        "Unable to transfer rows. " + KeywordHelper.WA(er), "SQL ", "Bulk  ");
                }

                throw;
            }
            finally
            {
                // tempTableName is null only when the failure happened before it was assigned
                // inside the lock; otherwise the drop is attempted even if creation or loading
                // failed, and a drop error is logged and swallowed so the original exception still
                // propagates.
                if (tempTableName != null)
                {
                    // Only drop the temporary if it was ever
                    // created.
                    lock (avq.X())
                    {
                        try
                        {
                            SchemaHelper.J(avq, tempTableName);
                            if (avr != null)
                            {
                                avr.g(CacheProvider.auf, "[ |Q-Id]\t[{1}|{2}] [Temporary Table Mode] ",
                                    "The temporary table {0} is deleted.",
                                    new string[] { tempTableName.X('[', ']'), "SQL ", "Bulk  " },
                                    "SQL ", "Bulk  ");
                            }
                        }
                        catch (Exception err)
                        {
                            if (avr != null)
                            {
                                avr.g(CacheProvider.aue, "[ |Q-Id]\t[{2}|{3}] [Temporary Table Mode] ",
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

                if (cmd != null)
                {
                    cmd.Dispose();
                }
            }

            if (result == null)
            {
                result = new AlterResult();
            }

            return result;
        }

        protected internal override string BuildCommandText(ClientInfo tableName,
            ColumnInfo[] columns, int[] pks, AlterOptions upsert)
        {
            ColumnList<CommandNode> conditions = new ColumnList<CommandNode>();

            // Position c with pks[c] other than -1 binds columns[pks[c]] to @p(c+1). With the
            // identity map from GetAllColumnIndexes, three columns give @p1, @p2 and @p3 in order.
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
            DbTransaction transaction, DataTable table)
        {
            if (bulkCopy != null)
            {
                try
                {
                    AlterResult q = new AlterResult();
                    bulkCopy.IV(transaction);
                    bulkCopy.IY(table);
                    // q.L is taken before finally clears the rows, so it counts the rows handed to
                    // IY.
                    q.L = table.Rows.Count;
                    return q;
                }
                finally
                {
                    // Cleared whether the bulk calls succeed or throw.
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

        #region Private Implementations.
        private void MergeTempTable(ClientInfo tempTable, ClientInfo destTable,
          bool transaction)
        {
            // transaction is upsert.m as passed by Write.
            if (transaction)
            {
                avq.VB();
            }

            try
            {
                avq.VH(tempTable, destTable);
                if (transaction)
                {
                    avq.Vt();
                }
            }
            catch (Exception)
            {
                if (transaction)
                {
                    // A failing VP is logged at aud level and swallowed, so the merge exception is
                    // the one rethrown.
                    try
                    {
                        avq.VP();
                    }
                    catch (Exception e2)
                    {
                        if (avr != null)
                        {
                            avr.s(CacheProvider.aud, "[ |Q-Id]\t[SQL |Bulk  ] ",
                              "Unable to rollback transaction. " +
                              "Error: " + KeywordHelper.WA(e2),
                              "SQL ", "Bulk  ");
                        }
                    }
                }

                throw;
            }
        }

        private ClientInfo CreateTempTable(ClientInfo tableName,
            ColumnInfo[] columns,
            int drop)
        {
            try
            {
                // J is attempted on every call; any exception is logged at aue level and swallowed
                // so avt.A still runs. The int named drop is only forwarded to avt.A.
                SchemaHelper.J(avq, tableName);
                if (avr != null)
                {
                    avr.g(CacheProvider.auf, "[ |Q-Id]\t[{1}|{2}] [Temporary Table Mode] ",
                        "The temporary table {0} was dropped.",
                        new string[] { tableName.X('[', ']'), "SQL ", "Bulk  " },
                        "SQL ", "Bulk  ");
                }
            }
            catch (Exception)
            {
                if (avr != null)
                {
                    avr.g(CacheProvider.aue, "[ |Q-Id]\t[{1}|{2}] [Temporary Table Mode] ",
                        "Unable to drop the temporary table {0}.",
                        new string[] { tableName.X('[', ']'), "SQL ", "Bulk  " },
                        "SQL ", "Bulk  ");
                }
            }

            // Create the table.
            avt.A(tableName,
                columns,
                drop);

            if (avr != null)
            {
                avr.g(CacheProvider.auf, "[ |Q-Id]\t[{1}|{2}] [Temporary Table Mode] ",
                    "The temporary table {0} was created.",
                    new string[] { tableName.X('[', ']'), "SQL ", "Bulk  " },
                    "SQL ", "Bulk  ");
            }

            return tableName;
        }

        private int[] GetAllColumnIndexes(ColumnInfo[] columns)
        {
            // Builds the identity map, e.g. 3 columns give {0, 1, 2}; no entry is -1, so every
            // column is included, and an empty array yields an empty map.
            int[] pks = new int[columns.Length];
            for (int c = 0; c < columns.Length; c++)
            {
                pks[c] = c;
            }

            return pks;
        }
        #endregion
    }
}
