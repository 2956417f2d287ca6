/*
 * Loads source rows into a staging table, merges that table into the destination, and always tries
 * to drop the staging table afterwards. The staging name is derived from the destination. If
 * options.g is set, the staging table is recreated from the source reader's metadata; otherwise
 * the context creates it from the destination. It is then filled through TransferRows with the
 * same converter-or-command batching as a direct insert. MergeRows runs only when at least one row
 * was staged. Everything runs under the context lock. The outer finally takes the lock again for
 * the drop and disposes the command. Each database step is wrapped in the SyncHelper F, t, k and D
 * calls.
 */
namespace QueryRewriting
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Threading;

    sealed class TempTableMergeWriter : BulkWriterBase
    {
        public TempTableMergeWriter(RealDbDataAccess access, CommandContext logger, int setting) : base(access, logger, setting)
        {
        }

        public override WriteResult Execute(DataReaderWrapper source, MappingSpec table,
            ColumnDescriptor[] columns, int[] columnMap,
            BulkOptions options)
        {
            WriteResult result = null;
            DbCommand command = null;
            MappingSpec tempTable = null;
            object syncRoot;
            string suffix;
            string tempName;
            ColumnDescriptor[] sourceColumns;
            DataTable buffer;
            BulkOptions batchOptions;
            bool historyMode;
            try
            {
                try
                {
                    if (this.Logger != null)
                    {
                        this.Logger.VV(RealDbDataAccess.LogDebugLevel, LogCategory.SqlBulk.WithSource(this.Context.GetConnectionId()).WithExtra("[Temporary Table Mode]"),
                            "Begin to transfer rows into the table {0}.", new object[] { table.v('[', ']') });
                    }

                    // The lock object comes from the context. Staging, filling and merging all
                    // happen while it is held.
                    syncRoot = this.Context.s();
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(syncRoot, ref lockTaken);
                        // If StringUtil.uu(suffix) is true, the fixed default suffix below is used
                        // instead of options.bev.
                        suffix = options.bev;
                        if (StringUtil.uu(suffix))
                        {
                            suffix = "evdefen_d_temp";
                        }

                        // With no schema part the name is "M_suffix"; with one it is "L_M_suffix".
                        // For example, L "sales" and M "orders" with the default suffix give
                        // "sales_orders_evdefen_d_temp".
                        if (StringUtil.uu(table.L()))
                        {
                            tempName = table.M() + "_" + suffix;
                        }
                        else
                        {
                            tempName = table.L() + "_" + table.M() + "_" + suffix;
                        }

                        // The staging spec keeps table.j() and table.L() from the destination and
                        // takes the new name. The context may then shorten it, and that shortened
                        // spec is what every later step and the final drop use.
                        tempTable = MappingSpec.j(table.j(), table.L(), tempName).v();
                        tempTable = this.Context.ShortenTableName(tempTable, true);
                        // options.g selects how the staging table gets its columns: from the
                        // source reader in this branch, or from the destination table in the else
                        // branch.
                        if (options.g)
                        {
                            // The columns built from source.pd() through SyncHelper.P replace the
                            // caller's columns and columnMap for the whole of this branch.
                            sourceColumns = SyncHelper.P(source.pd(), this.Context);
                            try
                            {
                                // Table creation passes true as the flag to F, t and k, while the
                                // row transfer below passes false.
                                SyncHelper.F(this.Context, true, options.a, this.Logger);
                                tempTable = this.RecreateTempTable(tempTable, sourceColumns, options);
                                SyncHelper.t(this.Context, true, options.a, this.Logger);
                            }
                            catch (Exception ex)
                            {
                                SyncHelper.k(this.Context, true, options.a, this.Logger, ex);
                                throw;
                            }
                            finally
                            {
                                SyncHelper.D(this.Context, true);
                            }

                            if (this.Logger != null)
                            {
                                this.Logger.VV(RealDbDataAccess.LogErrorLevel, LogCategory.SqlBulk.WithSource(this.Context.GetConnectionId()).WithExtra("[Temporary Table Mode]"),
                                    "The temporary table {0} was created by source metadata. ", new object[] { tempTable.v('[', ']') });
                            }

                            // The staging table was built from these same source columns, so the
                            // map is an identity: column i goes to column i. A second, equal array
                            // is built for TransferRows.
                            command = this.BuildInsertCommand(tempTable, sourceColumns, this.CreateIdentityMap(sourceColumns), out buffer, options);
                            batchOptions = options.j();
                            if (batchOptions.L < 0)
                            {
                                // A negative L becomes G times 500 here, not 0 as in the direct
                                // insert path. For example, G = 4 gives L = 2000.
                                batchOptions.L = batchOptions.G * 500;
                            }

                            // In this branch the converter is given the staging table and the
                            // source columns directly.
                            this.ValueConverter = this.Context.CreateTimeValue(options.N, options.G);
                            if (this.ValueConverter != null)
                            {
                                ValueConverter.lb(tempTable);
                                ValueConverter.lJ(sourceColumns);
                                if (this.Logger != null)
                                {
                                    this.Logger.VV(RealDbDataAccess.LogDebugLevel, LogCategory.SqlBulk.WithSource(this.Context.GetConnectionId()).WithExtra("[Temporary Table Mode]"),
                                        "Use the BulkCopy mode to insert data to temporary table {0}", new object[] { ValueConverter.pS() });
                                }
                            }

                            try
                            {
                                SyncHelper.F(this.Context, false, options.a, this.Logger);
                                try
                                {
                                    // As in the direct insert path, CreateTableWithData runs in a
                                    // finally, so it follows AlterTable even when the transfer
                                    // throws.
                                    this.Context.AlterTable(tempTable, options);
                                    result = this.TransferRows(command, buffer, source, sourceColumns, this.CreateIdentityMap(sourceColumns), batchOptions);
                                }
                                finally
                                {
                                    this.Context.CreateTableWithData(tempTable, options);
                                }

                                SyncHelper.t(this.Context, false, options.a, this.Logger);
                            }
                            catch (Exception ex)
                            {
                                SyncHelper.k(this.Context, false, options.a, this.Logger, ex);
                                throw;
                            }
                            finally
                            {
                                SyncHelper.D(this.Context, true);
                            }
                        }
                        else
                        {
                            try
                            {
                                SyncHelper.F(this.Context, true, options.a, this.Logger);
                                // The context builds the staging table from the destination
                                // definition. Its return value replaces the spec computed above.
                                tempTable = this.Context.CreateTempTable(table, tempTable, true, options);
                                SyncHelper.t(this.Context, true, options.a, this.Logger);
                            }
                            catch (Exception ex)
                            {
                                SyncHelper.k(this.Context, true, options.a, this.Logger, ex);
                                throw;
                            }
                            finally
                            {
                                SyncHelper.D(this.Context, true);
                            }

                            if (this.Logger != null)
                            {
                                this.Logger.VV(RealDbDataAccess.LogErrorLevel, LogCategory.SqlBulk.WithSource(this.Context.GetConnectionId()).WithExtra("[Temporary Table Mode]"),
                                    "The temporary table {0} was created by destination metadata. ", new object[] { tempTable.v('[', ']') });
                            }

                            // This branch keeps the caller's columns and columnMap. The converter
                            // therefore gets SyncHelper.q of them, as in the direct insert path.
                            command = this.BuildInsertCommand(tempTable, columns, columnMap, out buffer, options);
                            batchOptions = options.j();
                            // This applies the same rule as the other branch: a negative L becomes
                            // G times 500.
                            if (batchOptions.L < 0)
                            {
                                batchOptions.L = batchOptions.G * 500;
                            }

                            this.ValueConverter = this.Context.CreateTimeValue(options.N, options.G);
                            if (this.ValueConverter != null)
                            {
                                ValueConverter.lb(tempTable);
                                ValueConverter.lJ(SyncHelper.q(columns, columnMap));
                                if (this.Logger != null)
                                {
                                    this.Logger.VV(RealDbDataAccess.LogDebugLevel, LogCategory.SqlBulk.WithSource(this.Context.GetConnectionId()).WithExtra("[Temporary Table Mode]"),
                                        "Use the BulkCopy mode to insert data to temporary table {0}", new object[] { ValueConverter.pS() });
                                }
                            }

                            try
                            {
                                SyncHelper.F(this.Context, false, options.a, this.Logger);
                                try
                                {
                                    this.Context.AlterTable(tempTable, options);
                                    result = this.TransferRows(command, buffer, source, columns, columnMap, batchOptions);
                                }
                                finally
                                {
                                    this.Context.CreateTableWithData(tempTable, options);
                                }

                                SyncHelper.t(this.Context, false, options.a, this.Logger);
                            }
                            catch (Exception ex)
                            {
                                SyncHelper.k(this.Context, false, options.a, this.Logger, ex);
                                throw;
                            }
                            finally
                            {
                                SyncHelper.D(this.Context, true);
                            }
                        }

                        if (this.Logger != null)
                        {
                            // A null result is logged as "0" rather than dereferenced.
                            this.Logger.VV(RealDbDataAccess.LogDebugLevel, LogCategory.SqlBulk.WithSource(this.Context.GetConnectionId()).WithExtra("[Temporary Table Mode]"),
                                "{0} row(s) is inserted into the temporary table {1}", new object[] { result == null ? "0" : result.n + "", tempTable.v('[', ']') });
                        }

                        // The merge runs only when the transfer reported at least one row. A null
                        // result or a count of 0 skips it, but the staging table is still dropped
                        // in the outer finally.
                        if (result != null && result.n > 0)
                        {
                            // IsHistoryMode returns false for every options value, so the merge is
                            // bracketed with the same false flag as the transfer.
                            historyMode = this.IsHistoryMode(options);
                            try
                            {
                                SyncHelper.F(this.Context, historyMode, options.a, this.Logger);
                                // The staging table is passed as the merge source and the caller's
                                // table as the target.
                                this.MergeRows(tempTable, table, options);
                                SyncHelper.t(this.Context, historyMode, options.a, this.Logger);
                            }
                            catch (Exception ex)
                            {
                                SyncHelper.k(this.Context, historyMode, options.a, this.Logger, ex);
                                throw;
                            }
                            finally
                            {
                                SyncHelper.D(this.Context, true);
                            }

                            if (this.Logger != null)
                            {
                                this.Logger.VV(RealDbDataAccess.LogDebugLevel, LogCategory.SqlBulk.WithSource(this.Context.GetConnectionId()).WithExtra("[Temporary Table Mode]"),
                                    "Merge rows from table {0} to {1}", new object[] { tempTable.v('[', ']'), table.v('[', ']') });
                            }
                        }
                        else
                        {
                            if (this.Logger != null)
                            {
                                this.Logger.VV(RealDbDataAccess.LogDebugLevel, LogCategory.SqlBulk.WithSource(this.Context.GetConnectionId()).WithExtra("[Temporary Table Mode]"),
                                    "No changes found in source table. Skip merging rows.", new object[0]);
                            }
                        }
                    }
                    finally
                    {
                        // The lock is released before the final log line. The drop in the outer
                        // finally acquires it again on its own.
                        if (lockTaken)
                        {
                            Monitor.Exit(syncRoot);
                        }
                    }

                    if (this.Logger != null)
                    {
                        this.Logger.VV(RealDbDataAccess.LogDebugLevel, LogCategory.SqlBulk.WithSource(this.Context.GetConnectionId()).WithExtra("[Temporary Table Mode]"),
                            "{0} row(s) is inserted/updated into the table {1}.", new object[] { result == null ? "0" : result.n + "", table.v('[', ']') });
                    }
                }
                catch (Exception error)
                {
                    // The error is logged and rethrown unchanged, so the outer finally still
                    // disposes the command and tries to drop the staging table.
                    if (this.Logger != null)
                    {
                        this.Logger.VK(RealDbDataAccess.LogDebugLevel, LogCategory.SqlBulk.WithSource(this.Context.GetConnectionId()).WithExtra("[Temporary Table Mode]"),
                            new LogEntry(() => "Unable to transfer rows. " + StringUtil.hR(error)));
                    }

                    throw;
                }
            }
            finally
            {
                // tempTable is non-null once the staging name was computed, even if creation later
                // failed. The drop is therefore attempted on success and on every failure after
                // that point.
                if (tempTable != null)
                {
                    // This is a fresh lock on the context object, because the first lock was
                    // released when its block ended.
                    lock (this.Context.s())
                    try
                    {
                        try
                        {
                            SyncHelper.F(this.Context, true, options.a, this.Logger);
                            SyncHelper.G(this.Context, tempTable);
                            SyncHelper.t(this.Context, true, options.a, this.Logger);
                        }
                        catch (Exception ex)
                        {
                            SyncHelper.k(this.Context, true, options.a, this.Logger, ex);
                            throw;
                        }
                        finally
                        {
                            SyncHelper.D(this.Context, true);
                        }

                        if (this.Logger != null)
                        {
                            this.Logger.VV(RealDbDataAccess.LogDebugLevel, LogCategory.SqlBulk.WithSource(this.Context.GetConnectionId()).WithExtra("[Temporary Table Mode]"),
                                "The temporary table {0} is deleted.", new object[] { tempTable.v('[', ']') });
                        }
                    }
                    catch (Exception dropError)
                    {
                        // A failed drop is only logged. It does not replace an exception already
                        // leaving Execute, and it does not fail a run that succeeded.
                        if (this.Logger != null)
                        {
                            this.Logger.VK(RealDbDataAccess.LogErrorLevel, LogCategory.SqlBulk.WithSource(this.Context.GetConnectionId()).WithExtra("[Temporary Table Mode]"),
                                new LogEntry(() => StringUtil.VD("Unable to delete the temporary table: {0}. Error: {1}", true,
                                    new object[] { tempTable.v('[', ']'), StringUtil.hR(dropError) })));
                        }
                    }
                }

                // The command is disposed after the staging table's cleanup, in every outcome.
                if (command != null)
                {
                    command.Dispose();
                }
            }

            // Callers always get a WriteResult, even when TransferRows returned null.
            if (result == null)
            {
                result = new WriteResult();
            }

            return result;
        }

        protected internal override string BuildCommandText(MappingSpec table, ColumnDescriptor[] columns, int[] columnMap, BulkOptions options)
        {
            ColumnCollection<NamedReference> assignments = new ColumnCollection<NamedReference>();
            int index;
            PlainInsertStatement statement;
            string text = null;

            // This builds the same parameter list as the direct insert path. Positions mapped to
            // -1 are skipped but still use up an @p number.
            for (index = 0; index < columns.Length; index++)
            {
                if (columnMap[index] == -1)
                {
                    continue;
                }

                assignments.Add(new NamedExpression(columns[columnMap[index]].GetNativeTypeName(), (SchemaNode)new RowMatch("@p" + (index + 1))));
            }

            statement = new PlainInsertStatement((SqlDialect)null);
            statement.SetIdentifier(table);
            statement.ApplyColumns(assignments);
            text = this.Context.BuildSqlText(statement);
            return text;
        }

        protected internal override WriteResult CommitBatch(DbDataAdapter adapter, DbTransaction transaction,
            DataTable rows)
        {
            WriteResult result;
            // With a converter, the batch count is read before the finally clears the buffer. The
            // clear happens even if the converter throws.
            if (this.ValueConverter != null)
            {
                try
                {
                    result = new WriteResult();
                    ValueConverter.lI(transaction);
                    ValueConverter.lf(rows);
                    result.n = rows.Rows.Count;
                }
                finally
                {
                    rows.Rows.Clear();
                }
            }
            else { result = base.CommitBatch(adapter, transaction, rows); }
            return result;
        }

        protected internal override void AddRow(DataTable rows, object[] values)
        {
            // The values are appended in buffer column order.
            rows.Rows.Add(values);
        }

        /// <summary>
        /// Returns false whatever options holds.
        /// </summary>
        protected internal bool IsHistoryMode(BulkOptions options)
        {
            return false;
        }

        protected internal void MergeRows(MappingSpec source, MappingSpec target, BulkOptions options)
        {
            // When options.bfe is set, the merge is refused with an exception before the context
            // is called. Otherwise the context's MergeTable does the work.
            if (options.bfe)
            {
                throw new Exception("History mode is no longer supported in Replicate version 1");
            }

            this.Context.MergeTable(source, target, options);
        }

        private MappingSpec RecreateTempTable(MappingSpec tempTable, ColumnDescriptor[] columns, BulkOptions options)
        {
            // If SyncHelper.h returns true for the staging spec, the existing table is dropped
            // first. Any exception from the check or the drop is logged and ignored, so creation
            // below is still attempted.
            try
            {
                if (SyncHelper.h(this.Context, tempTable))
                {
                    SyncHelper.G(this.Context, tempTable);
                }

                if (this.Logger != null)
                {
                    this.Logger.VV(RealDbDataAccess.LogDebugLevel, LogCategory.SqlBulk.WithSource(this.Context.GetConnectionId()).WithExtra("[Temporary Table Mode]"),
                        "The temporary table {0} was dropped.", new object[] { tempTable.v('[', ']') });
                }
            }
            catch (Exception)
            {
                if (this.Logger != null)
                {
                    this.Logger.VV(RealDbDataAccess.LogErrorLevel, LogCategory.SqlBulk.WithSource(this.Context.GetConnectionId()).WithExtra("[Temporary Table Mode]"),
                        "Unable to drop the temporary table {0}.", new object[] { tempTable.v('[', ']') });
                }
            }

            // When options.B is true, the context's temporary keyword (from
            // GetTemporaryKeyword(false)) is passed to SyncHelper.S; otherwise an empty string is
            // passed. The columns passed here define the new staging table.
            SyncHelper.S(this.Context, tempTable, columns, options.B ? this.Context.GetTemporaryKeyword(false) : "", null, options);
            if (this.Logger != null)
            {
                this.Logger.VV(RealDbDataAccess.LogDebugLevel, LogCategory.SqlBulk.WithSource(this.Context.GetConnectionId()).WithExtra("[Temporary Table Mode]"),
                    "The temporary table {0} was created.", new object[] { tempTable.v('[', ']') });
            }

            // The spec passed in is returned unchanged.
            return tempTable;
        }

        private int[] CreateIdentityMap(ColumnDescriptor[] columns)
        {
            // The map has one entry per column. For three columns it is {0, 1, 2}.
            int[] map = new int[columns.Length];
            for (int index = 0; index < columns.Length; index++)
            {
                map[index] = index;
            }

            return map;
        }
    }
}
