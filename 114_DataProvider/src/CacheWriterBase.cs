/*
 * Streams rows from a record cursor into a table through a data adapter, buffering them in a
 * DataTable and flushing it in batches, optionally inside periodically committed transactions. A
 * subclass supplies the statement text through BuildSqlText. CreateInsertCommand turns that text
 * into a command with one parameter per column, plus a matching empty DataTable.
 * CacheRowsInBatches then fills that table row by row, converting values, checking string lengths
 * and tracking the latest timestamp, and flushes it through UpdateTable. Depending on
 * options.UseTransactions, errors are either returned in BatchTotals or thrown.
 */
using System;
using System.Data;
using System.Data.Common;

namespace DataProvider
{
    // Database operations.
    internal abstract class CacheWriterBase
    {
        /// <summary>
        /// Read once when CacheRowsInBatches configures the adapter; when false the adapter keeps
        /// its default UpdateBatchSize of one row per round trip.
        /// </summary>
        protected bool useBatchUpdates;
        protected internal SchemaProviderBase database;
        protected internal ILogger logger;

        public abstract BatchTotals CacheRows(IRecordCursor cursor, TableRef tableName, ColumnInfo[] columns, BatchOptions options);

        protected internal abstract string BuildSqlText(TableRef tableName, ColumnInfo[] columns);

        protected internal CacheWriterBase(SchemaProviderBase db, ILogger lg)
        {
            this.database = db;
            this.logger = lg;
            this.useBatchUpdates = true;
        }

        public void SetBatchUpdates(bool value)
        {
            this.useBatchUpdates = value;
        }

        protected internal BatchTotals CacheRowsInBatches(DbCommand insertCommand, DataTable batch, IRecordCursor cursor, ColumnInfo[] columnInfoes, BatchOptions options)
        {
            BatchTotals totals = new BatchTotals();
            int batchSize = options.MaxBatch;

            int transactionSize = options.MaxLength;
            // A positive transaction size smaller than the batch size is raised to it: MaxBatch
            // 500 with MaxLength 200 gives 500, while MaxLength 0 stays 0 and turns off periodic
            // commits.
            bool flag = transactionSize > 0 ? transactionSize >= batchSize : true;
            if (!flag)
            {
                transactionSize = batchSize;
            }
            ColumnInfo[] columns = cursor.GetColumns();
            // The timestamp column is looked up among the cursor's columns, not in columnInfoes;
            // -1 means no tracking.
            int timestampIndex = this.FindTimestampColumn(columns, options.Prefix, options.IgnoreErrors);
            bool hasTargetColumns = (!options.HasLogFlag(2) || columnInfoes == null ? false : columnInfoes.Length > 0);
            // Length checks need log flag 2, a non-empty columnInfoes and a true Ui() from the
            // dialect; columnInfoes is then indexed by the same position as the cursor columns.
            bool checkLength = (!hasTargetColumns ? false : this.database.GetDialect().Ui());
            DbTransaction dbTransaction = null;
            DbDataAdapter dbDataAdapter = null;

            string providerName = this.database.GetDialect().VS();
            // The one SQLite client class named here gets its adapter from DbProvider.n; any other
            // provider name goes through DbProviderFactories, which throws if the name is not
            // registered.
            if (NameUtil.TF(providerName, "Community.CsharpSqlite.SQLiteClient.SqliteConnection"))
            {
                dbDataAdapter = DbProvider.n.CreateDataAdapter();
            }
            else
            {
                dbDataAdapter = DbProviderFactories.GetFactory(providerName).CreateDataAdapter();
            }

            dbDataAdapter.InsertCommand = insertCommand;
            dbDataAdapter.InsertCommand.CommandTimeout = options.Timeout;

            if (this.useBatchUpdates)
            {
                dbDataAdapter.UpdateBatchSize = batchSize;
            }

            object[] values = new object[columns.Length];
            bool[] warned = null;
            int rowNumber = 0;

            try
            {
                try
                {
                    while (cursor.MoveNext())
                    {
                        rowNumber++;
                        // On every 100th row, when options.Schema is set, a false result from
                        // RowLimiter.j stops the run with an exception that the catch below wraps.
                        if ((rowNumber % 100 <= 0 || options.Schema == null ? false : !RowLimiter.j(options.Schema)))
                        {
                            throw new Exception("Operation interrupted.");
                        }

                        // Without options.Enabled the command gets database.l() once, when it has
                        // no transaction yet. With it, a transaction starts on the first row and
                        // again on the first row after each commit, because CommitTransaction
                        // nulls dbTransaction.
                        if (!options.Enabled)
                        {
                            if (dbDataAdapter.InsertCommand.Transaction == null)
                            {
                                dbDataAdapter.InsertCommand.Transaction = this.database.l();
                            }
                        }
                        else if (dbTransaction == null)
                        {
                            dbTransaction = this.BeginTransaction2();
                            if (dbDataAdapter.InsertCommand != null)
                            {
                                dbDataAdapter.InsertCommand.Transaction = dbTransaction;
                            }
                            if (this.logger != null)
                            {
                                this.logger.Fd(SchemaProviderBase.InfoTraceLevel, "", ErrorMessages.Format("Started transaction", new object[0]));
                            }
                        }

                        TextBuilder parameterLog = null;
                        for (int i = 0; i < columns.Length; i++)
                        {
                            ColumnInfo column = columns[i];
                            object value = cursor.GetValue(i);
                            try
                            {
                                // A value that fails conversion is logged and stored as DBNull, so
                                // one bad cell does not stop the row.
                                value = ConvertValue(value, column, options);
                            }
                            catch (Exception exception)
                            {
                                if (this.logger != null)
                                {
                                    this.logger.Fd(SchemaProviderBase.ErrorTraceLevel, "", ErrorMessages.Format("The value [{0}] for column [{1}] is not suitable for type: [{2}].", new object[] { (value != null ? value.ToString() : "<NULL>"), column.X(), column.N() }));
                                }
                                value = DBNull.Value;
                            }
                            // Only non-null values of type code 16, in columns where bT() is
                            // false, are checked; the cast expects such values to be strings after
                            // conversion.
                            if ((!checkLength || value == null || value == DBNull.Value || column.p() != 16 ? false : !column.bT()))
                            {
                                ColumnInfo targetColumn = columnInfoes[i];
                                if (((string)value).Length > targetColumn.f())
                                {
                                    bool truncated = false;
                                    // Fail flag 2 cuts the value to the target size f(); without
                                    // it the value is kept and only warned about.
                                    if (options.HasFailFlag(2))
                                    {
                                        value = ((string)value).Substring(0, targetColumn.f());
                                        truncated = true;
                                    }
                                    if (this.logger != null)
                                    {
                                        // warned is created on first need and limits the warning
                                        // to one per column for the whole run.
                                        if (warned == null)
                                        {
                                            warned = new bool[columns.Length];
                                        }
                                        if (!warned[i])
                                        {
                                            warned[i] = true;
                                            this.logger.Fd(3, "", string.Concat("Warning: The size of data for the column '", targetColumn.X(), "' with size '", value.ToString().Length, "' is too large for this column and ", (!truncated ? "may be" : "is"), " truncated.'"));
                                        }
                                    }
                                }
                            }

                            if (this.logger != null)
                            {
                                if (parameterLog == null)
                                {
                                    parameterLog = new TextBuilder();
                                }
                                else
                                {
                                    parameterLog.tx(", ");
                                }
                                parameterLog.tx(ErrorMessages.Format("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new object[] { column.C(), column.p(), value }));
                            }
                            values[i] = value;
                        }
                        this.AddRow(batch, columns, values);
                        if (timestampIndex > -1)
                        {
                            // The raw cursor value is used, not the converted one; only
                            // DateFormatter and DateTime count, and other non-null values are
                            // logged and ignored.
                            object obj = cursor.GetValue(timestampIndex);
                            DateFormatter timestamp = null;
                            if (obj is DateFormatter)
                            {
                                timestamp = (DateFormatter)obj;
                            }
                            else if (obj is DateTime)
                            {
                                timestamp = new DateFormatter((DateTime)obj);
                            }
                            if (timestamp == null && obj != null)
                            {
                                if (this.logger != null)
                                {
                                    this.logger.Fd(SchemaProviderBase.InfoTraceLevel, "", "Can not collect the max time value from the invalid time check column.");
                                }
                            }
                            // Context keeps the largest timestamp seen: rows at 10:00, 09:00 and
                            // 11:00 leave it at 10:00, 10:00, then 11:00. A null Context is
                            // replaced by whatever the next row yields, null included.
                            if ((totals.Context == null))
                            {
                                totals.Context = timestamp;
                            }
                            else if (((timestamp != null) && (timestamp.j(totals.Context) > 0)))
                            {
                                totals.Context = timestamp;
                            }
                        }

                        if (options.Schema != null)
                        {
                            RowLimiter.E(options.Schema, (long)1);
                        }

                        if (this.logger != null)
                        {
                            this.logger.Fd(SchemaProviderBase.InfoTraceLevel, "", ErrorMessages.Format("Prepared Parameters: {0}.", new object[] { parameterLog.ToString() }));
                        }
                        // With MaxBatch 500 the buffered rows are sent after rows 500, 1000 and so
                        // on; a MaxBatch of 0 or less leaves every row for the final flush after
                        // the loop.
                        if ((batchSize > 0 ? rowNumber % batchSize == 0 : false))
                        {
                            totals.Accumulate(this.UpdateTable(dbDataAdapter, batch, options.UseTransactions));
                        }

                        // A commit does not flush the DataTable first: with batch 500 and
                        // transaction size 1200, rows 1001 to 1200 are still buffered at the
                        // commit after row 1200, and they are sent at row 1500 under the next
                        // transaction.
                        if ((!options.Enabled ? false : transactionSize > 0 ? rowNumber % transactionSize == 0 : false))
                        {
                            this.CommitTransaction(ref dbTransaction);
                            if (this.logger != null)
                            {
                                this.logger.Fd(SchemaProviderBase.InfoTraceLevel, "", ErrorMessages.Format("Ended transaction", new object[0]));
                            }
                        }
                    }
                    // Sends whatever is left in the DataTable, possibly nothing, then commits the
                    // last transaction when Enabled.
                    BatchTotals lastTotals = this.UpdateTable(dbDataAdapter, batch, options.UseTransactions);
                    totals.Accumulate(lastTotals);
                    if (options.Enabled)
                    {
                        this.CommitTransaction(ref dbTransaction);
                    }
                    // UpdateTable returns an error only when UseTransactions is true; throwing it
                    // here sends it through the catch below, which wraps it with the row number.
                    if (lastTotals.Error != null)
                    {
                        throw lastTotals.Error;
                    }
                }
                catch (Exception exception1)
                {
                    TextBuilder message = new TextBuilder();
                    message.tx("Failed to cache row [").tx(rowNumber).tx("] ").tx(NameUtil.Ag(exception1)).tx(Environment.NewLine);
                    totals.Error = new Exception(message.ToString(), exception1);
                    if (this.logger != null)
                    {
                        this.logger.Fd(0, "", message.ToString());
                    }
                    // When UseTransactions is true, the wrapped error is returned in totals.Error
                    // and not thrown. Otherwise the open transaction is rolled back when Enabled,
                    // and the error is rethrown.
                    if (!options.UseTransactions)
                    {
                        if (options.Enabled)
                        {
                            this.RollbackTransaction(ref dbTransaction);
                        }
                        throw totals.Error;
                    }
                }
            }
            finally
            {
                // Both are disposed on every path, so the DataTable from CreateInsertCommand
                // serves one call only; the insert command is not disposed here.
                batch.Dispose();
                dbDataAdapter.Dispose();
            }

            return totals;
        }

        protected internal virtual DbCommand CreateInsertCommand(TableRef tableName, ColumnInfo[] columns, out DataTable batch)
        {
            string sqlText = this.BuildSqlText(tableName, columns);
            if (this.logger != null)
            {
                this.logger.Fd(4, "", string.Concat("Preparing statement: [", sqlText, "]."));
            }
            SqlDialect dialect = this.database.CreateSqlOptions();
            DbCommand command = this.database.GetConnection().CreateCommand();
            command.CommandText = sqlText;
            // With no updated row source the adapter reads nothing back into the DataTable rows,
            // which batched updates need when UpdateBatchSize is above 1.
            command.UpdatedRowSource = UpdateRowSource.None;
            batch = new DataTable();
            for (int i = 0; i < (int)columns.Length; i++)
            {
                ColumnInfo column = columns[i];
                DbParameter parameter = command.CreateParameter();
                parameter.SourceColumn = column.C();
                // Parameters are numbered @p1 to @pN in column order and passed through
                // BindingExpression.T with the dialect, so the text from BuildSqlText must use the
                // same names. SourceColumn ties each parameter to the DataTable column of the same
                // C() name, and a duplicate name makes Columns.Add throw.
                parameter.ParameterName = (new BindingExpression(string.Concat("@p", i + 1))).T(dialect);
                command.Parameters.Add(parameter);
                DataColumn dataColumn = new DataColumn(column.C(), typeof(object))
                ;
                batch.Columns.Add(dataColumn);
            }
            return command;
        }

        protected internal void AddRow(DataTable batch, ColumnInfo[] columnInfoes, object[] values)
        {
            batch.Rows.Add(values);
        }

        protected internal BatchTotals UpdateTable(DbDataAdapter adapter, DataTable table, bool ignoreError)
        {
            BatchTotals totals = new BatchTotals();
            try
            {
                totals.RowCount = adapter.Update(table);
            }
            catch (Exception exception)
            {
                totals.Error = exception;
                // This flag comes from options.UseTransactions: when it is true the failure is
                // kept in totals.Error and returned, otherwise it is rethrown.
                if (!ignoreError)
                {
                    throw exception;
                }
            }
            finally
            {
                // Rows are cleared even after a failure, so a failed batch is dropped and is not
                // retried with the next one.
                table.Rows.Clear();
            }

            return totals;
        }

        protected internal DbTransaction BeginTransaction2()
        {
            DbTransaction dbTransaction = this.database.GetConnection().BeginTransaction();
            return dbTransaction;
        }

        protected internal void CommitTransaction(ref DbTransaction dbTransaction)
        {
            // Null-safe; unless Commit throws, the reference ends up null, so the next row begins
            // a fresh transaction.
            if (dbTransaction != null)
            {
                dbTransaction.Commit();
                dbTransaction.Dispose();
            }
            dbTransaction = null;
        }

        protected internal void RollbackTransaction(ref DbTransaction dbTransaction)
        {
            if (dbTransaction != null)
            {
                dbTransaction.Rollback();
                dbTransaction.Dispose();
            }
            dbTransaction = null;
        }

        protected internal int FindTimestampColumn(ColumnInfo[] columnInfoes, string keyColumn, bool ignoreCaseByKeyColumnName)
        {
            // Returns -1 when no key column is given, when it is not found, or when its type code
            // is neither 6 nor 5; in the last case a warning is logged too.
            int index = -1;
            if (keyColumn != null)
            {
                index = SqlTableHelper.FindColumnIndex(columnInfoes, keyColumn, ignoreCaseByKeyColumnName);
                if (index > -1)
                {
                    int dataType = columnInfoes[index].p();
                    if (dataType != 6 && dataType != 5)
                    {
                        if (this.logger != null)
                        {
                            this.logger.Fd(SchemaProviderBase.WarningTraceLevel, "", string.Concat("Unable to check timestamp value of the '", keyColumn, "' column. It is not a valid datetime field."));
                        }
                        index = -1;
                    }
                }
            }
            return index;
        }

        protected internal object ConvertValue(object val, ColumnInfo column, BatchOptions options)
        {
            int mode = 0;
            // Fail flag 4 passes InvalidDateReplacementMode to the provider's conversion;
            // otherwise mode 0 is used.
            if (options.HasFailFlag(4))
            {
                mode = SchemaProviderBase.InvalidDateReplacementMode;
            }
            object obj = database.ConvertValue(val, column.p(), mode);
            return obj;
        }
    }
}
