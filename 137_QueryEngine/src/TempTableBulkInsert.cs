using System;
using System.Data;

namespace QueryEngine
{
    /// <summary>
    /// <para>This class is to represent the command component that transfers rows into a table through a temporary table.
    /// The rows are first inserted into a temporary table, in the BulkCopy mode if the connection supports it.
    /// Then the temporary table is renamed to the target table, or its rows are copied into the existing target table.</para>
    /// </summary>
    internal sealed class TempTableBulkInsert : BulkWriterBase
    {
        #region Public methods

        /// <summary>
        /// Constructor of the class
        /// </summary>
        /// <param name="conn">The connection to execute the command</param>
        /// <param name="source">The log of this command component</param>
        /// <param name="commandTimeout">The command timeout</param>
        public TempTableBulkInsert(DatabaseMetaDataBase conn, ILogSink2 source, Int32 commandTimeout)
          : base(conn, source, commandTimeout)
        {
        }

        /// <summary>
        /// Execute this command component. Return the effected rows.
        /// The rows are inserted into a temporary table first and then moved into the target table.
        /// We need the permission to create the temporary table.
        /// </summary>
        /// <param name="conn">The reader of the rows to transfer</param>
        /// <param name="targetTable">The table name of the "insert into" statement</param>
        /// <param name="parameterCols">The columns' schema of the parameters</param>
        /// <param name="bindingParamIndexs">It's the value of the mapping table: &lt;index of parameter columms,  index of selected columns&gt;. 
        /// These selected columns are returned from the "select" statement.</param>
        /// <param name="serviceContext">The context of the service</param>
        /// <returns>The effected rows</returns>
        public override TableAlterResult Execute(DataReader conn, TableInfo targetTable, IColumnInfo[] parameterCols, Int32[] bindingParamIndexs, SyncOptions serviceContext)
        {
            // Assigned on every path that reaches the return below; any exception in the lock
            // block is rethrown, so a null check at the end covers only a null returned by F.
            TableAlterResult result;
            System.Data.Common.DbCommand cmd = null;
            DataTable parameterValues;

            // The suffix for the temporary table name is taken from the service context and falls
            // back to a fixed default when StringUtil.wF reports it empty.
            String tempTableMode = serviceContext.evk;

            if (StringUtil.wF(tempTableMode))
            {
                tempTableMode = "evdefen_d_temp";
            }

            TableInfo tempTable = null;
            // The temporary table takes the target's name plus the suffix. When V() has a value it
            // is also prefixed to the name, so two targets that differ only in V() get distinct
            // temporary tables, for example "dbo_orders_" plus the suffix.
            if (StringUtil.wF(targetTable.V()))
            {
                tempTable = new TableInfo(targetTable.I(), targetTable.V(), targetTable.A() + "_" + tempTableMode);
            }
            else
            {
                tempTable = new TableInfo(targetTable.I(), targetTable.V(), targetTable.V() + "_" + targetTable.A() + "_" + tempTableMode);
            }

            try
            {
                if (L != null)
                {
                    L.WriteFullList(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ",
                        "Begin to transfer rows into the table {0}.",
                        new String[] { targetTable.n('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                }

                // Everything from creating the temporary table to dropping it runs under the
                // connection's lock, so another component on the same connection cannot interleave
                // statements between these steps.
                lock (g.M())
                {
                    try
                    {
                        // Creating the temporary table has its own backup transaction. It is
                        // committed before any rows are loaded, so a later failure rolls back only
                        // the load and not the table's creation.
                        BackupSqlHelper.BeginBackupTransaction(g, true, serviceContext.G, L);

                        tempTable = CreateTemporaryTable(tempTable, parameterCols, true, serviceContext);

                        BackupSqlHelper.CommitBackupTransaction(g, true, serviceContext.G, L);
                    }
                    catch (Exception)
                    {
                        BackupSqlHelper.RollbackBackupTransaction(g, true, serviceContext.G, L);
                        throw;
                    }

                    // The insert command and its parameter table are built against the temporary
                    // table, not the target. BuildCommandText below produces the statement text.
                    cmd = this.EE(tempTable, parameterCols, bindingParamIndexs, out parameterValues, serviceContext);

                    SyncOptions watch = serviceContext.U();

                    // A negative value in the copied options is clamped to zero before it is
                    // passed to F.
                    if (watch.e < 0)
                        watch.e = 0;

                    // O is the bulk copy object returned for these options. When it is null,
                    // UpdateRows falls back to the adapter path of the base class.
                    O = g.bE(serviceContext);

                    if (O != null)
                    {
                        O.Dt(tempTable);
                        // Bulk copy maps only the selected columns, so its column list must match
                        // the parameters bound in BuildCommandText.
                        O.Do(BackupSqlHelper.SelectColumns(parameterCols, bindingParamIndexs));
                        if (L != null)
                        {
                            L.WriteFullList(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ",
                                "Use the BulkCopy mode to insert data to temporary table {0}",
                                new String[] { O.Du(), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                        }
                    }

                    try
                    {
                        BackupSqlHelper.BeginBackupTransaction(g, false, serviceContext.G, L);

                        try
                        {
                            // g.bw and g.bJ are called as a pair around the load, and bJ runs in a
                            // finally block even when F throws.
                            g.bw(tempTable);
                            result = F(cmd, parameterValues, 
                                conn, parameterCols, bindingParamIndexs, watch);
                        }
                        finally
                        {
                            g.bJ(tempTable);
                        }

                        BackupSqlHelper.CommitBackupTransaction(g, false, serviceContext.G, L);
                    }
                    catch (Exception)
                    {
                        // The begin, commit and rollback calls here all pass false.
                        BackupSqlHelper.RollbackBackupTransaction(g, false, serviceContext.G, L);
                        throw;
                    }

                    if (L != null)
                    {
                        L.WriteFullList(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ",
                            "{0} row(s) is inserted into the temporary table {1}",
                            new String[] { result == null ? "0" : "" + result.M, tempTable.n('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                    }

                    try
                    {
                        BackupSqlHelper.BeginBackupTransaction(g, true, serviceContext.G, L);
                        // The temporary table is moved or merged into the target and then dropped
                        // in one backup transaction, so a failure here rolls back both steps
                        // together.
                        ApplyUpsertByDBMS(tempTable, targetTable, conn.GetColumns(), serviceContext);
                        if (L != null)
                        {
                            L.WriteFullList(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ",
                                "{0} row(s) is inserted into the table {1}.",
                                new String[] { result == null ? "0" : "" + result.M, targetTable.n('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                        }
                        // A failure to drop the temporary table is only logged and does not fail
                        // the transfer. A leftover table is dropped the next time
                        // CreateTemporaryTable runs with dropIfExisted.
                        if (tempTable != null)
                        {
                            try
                            {
                                // The table is dropped only if TableHasColumns reports columns.
                                // After a rename in ApplyUpsertByDBMS the temporary table may no
                                // longer exist under this name.
                                if (BackupSqlHelper.TableHasColumns(g, tempTable))
                                {
                                    BackupSqlHelper.DropTable(g, tempTable);
                                }
                                if (L != null)
                                {
                                    L.WriteFullList(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ",
                                        "The temporary table {0} is deleted.",
                                        new String[] { tempTable.n('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                                }
                            }
                            catch (Exception e)
                            {
                                if (L != null)
                                {
                                    L.WriteFullList(DatabaseMetaDataBase.dqv, "[" + g.oJ() + "|Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ",
                                        "Unable to delete the temporary table: {0}. Error: {1}",
                                        new String[] { tempTable.n('[', ']'), StringUtil.jE(e), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                                }
                            }
                        }
                        BackupSqlHelper.CommitBackupTransaction(g, true, serviceContext.G, L);
                    }
                    catch (Exception)
                    {
                        BackupSqlHelper.RollbackBackupTransaction(g, true, serviceContext.G, L);
                        throw;
                    }
                }
            }
            catch (Exception e)
            {
                if (L != null)
                {
                    L.WriteEntry(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[SQL |Bulk  ] [Insert Temporary Table Mode] ",
                        "Unable to transfer rows. " + StringUtil.jE(e),
                        "SQL ", "Bulk  ");
                }
                throw;
            }
            finally
            {
                // The command is disposed whether the transfer succeeded or failed. It stays null
                // if a failure happened before EE returned.
                if (cmd != null) { cmd.Dispose(); }
            }

            // Callers always receive a result object, never null. An empty result means zero rows.
            if (result == null)
            {
                result = new TableAlterResult();
            }
            return result;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Generate the "insert into" statement of the temporary table
        /// </summary> 
        /// <param name="table">The table name of the "insert into" statement</param>
        /// <param name="parameterCols"> The columns of the parameters schema. </param>
        /// <param name="bindingIndexs">It's the value of the mapping table: &lt;index of parameter columms,  index of selected columns&gt;</param>
        /// <param name="serviceContext"> The context of the service. </param>
        /// <returns> The "insert into" statement. </returns>
        protected internal override String BuildCommandText(TableInfo table, IColumnInfo[] parameterCols, Int32[] bindingIndexs, SyncOptions serviceContext)
        {
            // Parameters are named "@p" plus the parameter position counting from 1, so index 0
            // becomes @p1. Entries whose binding is -1 are skipped but still use up a number,
            // which keeps the names in line with the parameter positions.
            NodeList<Expression> paraList = new NodeList<Expression>();
            for (Int32 i = 0; i < parameterCols.Length; i++)
            {
                if (bindingIndexs[i] == -1)
                {
                    continue;
                }
                // The column name is taken from parameterCols at the bound index, not at i.
                // bindingIndexs must therefore be at least as long as parameterCols, and its
                // non-negative values must be valid indexes into it.
                paraList.Add(new ColumnExpression(parameterCols[bindingIndexs[i]].mf(), new BoolConstant("@p" + (i + 1))));
            }

            InsertSelect st = new InsertSelect((EmptyDialect)null);
            st.KP(table);
            st.KX(paraList);
            String result = g.bc(st);
            return result;
        }

        /// <summary>
        /// Write the rows of the data table, in the BulkCopy mode if it is available
        /// </summary>
        /// <param name="da">The data adapter</param>
        /// <param name="t">The transaction</param>
        /// <param name="dtb">The rows to write</param>
        /// <returns>The number of the written rows</returns>
        protected internal override TableAlterResult UpdateRows(System.Data.Common.DbDataAdapter da, System.Data.Common.DbTransaction t, System.Data.DataTable dtb)
        {
            // Without a bulk copy object the rows are written by the base class through the data
            // adapter.
            if (O == null)
            {
              return  base.UpdateRows(da, t, dtb);
            }

            try
            {
                TableAlterResult count = new TableAlterResult();
                // The bulk copy is enlisted in the caller's transaction before the write, so a
                // rollback also undoes the bulk-loaded rows.
                O.Dh(t);
                O.Db(dtb);
                // The count reported is the number of rows handed to the bulk copy, not a count
                // returned by the server.
                count.M = dtb.Rows.Count;
                return count;
            }
            finally
            {
                // The buffered rows are cleared even when the write throws, so the next batch
                // never resends rows from this one.
                dtb.Rows.Clear();
            }
        }

        /// <summary>
        /// Add a row to the data table
        /// </summary>
        /// <param name="dtb">The data table</param>
        /// <param name="values">The values of the row</param>
        protected internal override void AddRow(System.Data.DataTable dtb, Object[] values)
        {
            dtb.Rows.Add(values);
        }

        #endregion
        #region Private methods

        /// <summary> Create the temporary table
        /// </summary>
        /// <param name="table">The table schema</param>
        /// <param name="parameterCols"> The schema of the temporary table</param>
        /// <param name="dropIfExisted">Indicate whether to drop the table if it exists</param>
        /// <param name="serviceContext"> The context of the service</param>
        /// <returns>The table name of the temporary table</returns>
        private TableInfo CreateTemporaryTable(TableInfo table,
                                         IColumnInfo[] parameterCols, Boolean dropIfExisted, SyncOptions serviceContext)
        {
            // A failure to drop an existing table is logged and then ignored. If the old table is
            // really still there, creating the table below may fail instead.
            if (dropIfExisted)
            {
                try
                {
                    if (BackupSqlHelper.TableHasColumns(g, table))
                    {
                        BackupSqlHelper.DropTable(g, table);
                    }
                    if (L != null)
                    {
                        L.WriteFullList(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ",
                            "The temporary table {0} was dropped.",
                            new String[] { table.n('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                    }
                }
                catch (Exception)
                {
                    if (L != null)
                    {
                        L.WriteFullList(DatabaseMetaDataBase.dqv, "[" + g.oJ() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ",
                            "Unable to drop the temporary table {0}.",
                            new String[] { table.n('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");

                    }
                }
            }

            // The table is created with the parameter columns, so its layout follows parameterCols
            // and not the target table.
            m.F(table, parameterCols, serviceContext);
            if (L != null)
            {
                L.WriteFullList(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ",
                    "The temporary table {0} was created.",
                    new String[] { table.n('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
            }

            return table;
        }

        /// <summary>
        /// Moves the loaded rows into the target. When the target already has columns, it is either
        /// dropped (and replaced by a rename) or cleared and merged, depending on the options. When
        /// the target has no columns, or reading its columns failed, the temporary table is copied
        /// to the target's name.
        /// </summary>
        private void ApplyUpsertByDBMS(TableInfo tempTable, TableInfo targetTbl, IColumnInfo[] sourceCols, SyncOptions serviceContext)
        {
            IColumnInfo[] targetTableParamCols;
            try
            {
                targetTableParamCols = g.Eq(targetTbl.I(), targetTbl.V(), targetTbl.A(), null);
            }
            catch (Exception)
            {
                // A failure to read the target's columns is treated the same as a target with no
                // columns, which leads to the copy branch.
                targetTableParamCols = null;
            }

            // The name is misleading: true means the target exists and its rows will be merged
            // into. It is set to false once the target has been dropped, which sends control to
            // the copy branch.
            Boolean dropTargetTable = !(targetTableParamCols == null || targetTableParamCols.Length <= 0);

            if (dropTargetTable)
            {
                // Dropping the target takes priority over clearing it. Clearing keeps the target
                // and its columns, so the merge below still runs.
                if (serviceContext.A(1) && serviceContext.M(1))
                {
                    BackupSqlHelper.DropTable(g, targetTbl);
                    dropTargetTable = false;
                    if (L != null)
                    {
                        L.WriteFullList(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ",
                            "Drop table {0}", new String[] { targetTbl.n('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                    }
                }
                else if (serviceContext.A(2) && serviceContext.x(1))
                {
                    BackupSqlHelper.ClearRows(g, targetTbl);
                    if (L != null)
                    {
                        L.WriteFullList(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ",
                            "Truncate table {0}", new String[] { targetTbl.n('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                    }
                }
            }

            if (dropTargetTable)
            {
                // The target's schema is adjusted to the source columns only when option 1 is set.
                // Otherwise the merge relies on the existing target columns.
                if (serviceContext.A(1))
                {
                    m.x(targetTbl, sourceCols, targetTableParamCols, serviceContext);
                }
                if (L != null)
                {
                    L.WriteFullList(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ",
                        "Ensure the schema for the table {0}", new String[] { targetTbl.n('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                }

                BackupSqlHelper.MergeTableRows(g, tempTable, targetTbl);
                if (L != null)
                {
                    L.WriteFullList(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ",
                        "Copy table rows from table {0} to {1}",
                        new String[] { tempTable.n('[', ']'), targetTbl.n('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                }
            }
            else
            {
                // The temporary table becomes the target. After this, the cleanup in Execute may
                // find no table under the temporary name.
                BackupSqlHelper.CreateTableCopy(g, tempTable, targetTbl);
                if (L != null)
                {
                    L.WriteFullList(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ",
                        "Rename table {0} to {1}",
                        new String[] { tempTable.n('[', ']'), targetTbl.n('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                }
            }
        }

        #endregion

    }
}
