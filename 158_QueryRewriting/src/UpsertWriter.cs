/*
 * Writes source rows to the destination through an upsert command that the context prepares, while
 * holding the context lock. Execute follows the same order as the direct insert path: build the
 * command and buffer, clamp the batch setting, and run TransferRows between AlterTable and
 * CreateTableWithData inside the SyncHelper calls. It never assigns a value converter. The
 * BuildInsertCommand and AddRow overrides hand command preparation and row handling to the
 * context's upsert methods.
 */
namespace QueryRewriting
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Threading;

    sealed class UpsertWriter : BulkWriterBase
    {
        public UpsertWriter(RealDbDataAccess access, CommandContext logger, int setting) : base(access, logger, setting)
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
                syncRoot = this.Context.s();
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(syncRoot, ref lockTaken);
                    // BuildInsertCommand is overridden below, so this call gets the context's
                    // upsert command.
                    command = this.BuildInsertCommand(table, columns, columnMap, out buffer, options);
                    batchOptions = options.j();
                    // A negative L is raised to 0 before the transfer.
                    if (batchOptions.L < 0)
                    {
                        batchOptions.L = 0;
                    }

                    try
                    {
                        SyncHelper.F(this.Context, false, options.a, this.Logger);
                        try
                        {
                            // CreateTableWithData sits in a finally, so it follows AlterTable even
                            // when TransferRows throws.
                            this.Context.AlterTable(table, options);
                            result = this.TransferRows(command, buffer, source, columns, columnMap, batchOptions);
                        }
                        finally
                        {
                            this.Context.CreateTableWithData(table, options);
                        }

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
            // This override returns null for every input. The command for this writer comes from
            // PrepareUpsertCommand in BuildInsertCommand below.
            string text = null;

            return text;
        }

        protected internal override DbCommand BuildInsertCommand(MappingSpec table, ColumnDescriptor[] columns, int[] columnMap, out DataTable buffer, BulkOptions options)
        {
            DbCommand command;
            if (this.Logger != null)
            {
                // This entry uses the fixed level 4 in the SqlTransaction category, unlike the
                // SqlBulk entries in the other writers.
                this.Logger.VV(4, LogCategory.SqlTransaction.WithSource(this.Context.GetConnectionId()), "Preparing upsert statement.", new object[0]);
            }

            // The context both prepares the command and supplies the row buffer through the out
            // parameter.
            command = this.Context.PrepareUpsertCommand(table, columns, columnMap, out buffer);
            return command;
        }

        protected internal override void AddRow(DataTable rows, object[] values)
        {
            // The values go to SetUpsertParameters together with the buffer rather than being
            // appended as a row. How the DataTable changes is up to the context.
            this.Context.SetUpsertParameters(rows, values);
        }
    }
}
