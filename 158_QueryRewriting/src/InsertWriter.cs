/*
 * Copies rows from a source reader straight into the destination table while holding the context's
 * lock. Execute builds the command and row buffer, then runs TransferRows between AlterTable and
 * CreateTableWithData. That work sits inside the SyncHelper F, t, k and D calls, and the command
 * is disposed at the end. If CreateTimeValue returns a value converter, the CommitBatch override
 * sends each buffered batch through that converter. Otherwise it falls back to the base adapter
 * path.
 */
namespace QueryRewriting
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Threading;

    sealed class InsertWriter : BulkWriterBase
    {
        public InsertWriter(RealDbDataAccess access, CommandContext logger, int setting) : base(access, logger, setting)
        {
        }

        public override WriteResult Execute(DataReaderWrapper source, MappingSpec table,
            ColumnDescriptor[] columns, int[] columnMap,
            BulkOptions options)
        {
            WriteResult result = null;
            DbCommand command = null;
            object syncRoot;
            DataTable buffer;
            BulkOptions batchOptions;
            try
            {
                // The lock object comes from the context, so writers sharing one context run this
                // block one at a time. lockTaken lets the finally release only a lock that was
                // actually acquired.
                syncRoot = this.Context.s();
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(syncRoot, ref lockTaken);
                    command = this.BuildInsertCommand(table, columns, columnMap, out buffer, options);
                    // Batch settings come from options.j(). A negative L is raised to 0 here, so
                    // TransferRows never receives a negative value.
                    batchOptions = options.j();
                    if (batchOptions.L < 0)
                    {
                        batchOptions.L = 0;
                    }

                    // The converter field decides how CommitBatch behaves. When it is non-null, it
                    // is given the destination table and the mapped columns before any row moves.
                    this.ValueConverter = this.Context.CreateTimeValue(options.N, options.G);
                    if (this.ValueConverter != null)
                    {
                        ValueConverter.lb(table);
                        // The converter gets SyncHelper.q of columns and columnMap, not the raw
                        // column array.
                        ValueConverter.lJ(SyncHelper.q(columns, columnMap));
                        if (this.Logger != null)
                        {
                            this.Logger.VV(RealDbDataAccess.LogDebugLevel, LogCategory.SqlBulk.WithSource(this.Context.GetConnectionId()).WithExtra("[Insert Mode]"),
                                "Use the BulkCopy mode to insert data to table {0}", new object[] { ValueConverter.pS() });
                        }
                    }

                    try
                    {
                        SyncHelper.F(this.Context, false, options.a, this.Logger);
                        try
                        {
                            // CreateTableWithData is in a finally, so it follows AlterTable even
                            // when TransferRows throws. The outer catch then still sees the
                            // original exception.
                            this.Context.AlterTable(table, options);
                            result = this.TransferRows(command, buffer, source, columns, columnMap, batchOptions);
                        }
                        finally
                        {
                            this.Context.CreateTableWithData(table, options);
                        }

                        // t runs only when the transfer and CreateTableWithData both succeed. On
                        // any failure, k receives the exception before it is rethrown, and D runs
                        // in every case.
                        SyncHelper.t(this.Context, false, options.a, this.Logger);
                    }
                    catch (Exception ex)
                    {
                        // The failure call passes false, the same flag as the start call.
                        SyncHelper.k(this.Context, false, options.a, this.Logger, ex);
                        throw;
                    }
                    finally
                    {
                        SyncHelper.D(this.Context, true);
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(syncRoot);
                    }
                }
            }
            finally
            {
                // The command is disposed after the lock is released, whether the run succeeded or
                // threw.
                if (command != null)
                {
                    command.Dispose();
                }
            }

            // Callers always get a WriteResult. If TransferRows returned null, an empty one is
            // returned instead.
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

            // Each mapped position pairs the GetNativeTypeName() of columns[columnMap[index]] with
            // a parameter named from its position. Positions mapped to -1 are skipped but still
            // use up a number. With the map {2, -1, 0}, the parameters are @p1 and @p3.
            for (index = 0; index < columns.Length; index++)
            {
                if (columnMap[index] == -1)
                {
                    continue;
                }

                assignments.Add(new NamedExpression(columns[columnMap[index]].GetNativeTypeName(), (SchemaNode)new RowMatch("@p" + (index + 1))));
            }

            // The statement is built with a null dialect, and the context renders it into SQL
            // text.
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
            // With a converter, the count is rows.Rows.Count read before the clear. The finally
            // empties the buffer even if the converter throws, so the next batch starts empty.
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
            // The values are appended as one row, so their order must match the buffer's columns.
            rows.Rows.Add(values);
        }

    }
}
