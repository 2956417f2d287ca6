/*
 * Wraps a batch provider found on a connection and adds per-statement validation, optional logging
 * and per-table batch summaries. The constructor looks for the first BatchBase in the connection's
 * provider chain. If none is found or the search throws, every public method becomes a no-op that
 * returns empty or zero results. AddBatch and AddBatchWithParameters validate each distinct
 * statement once and forward it to the inner batch. At verbosity 2 or more they also record its
 * index and table by command kind. ExecuteBatch may switch auto-commit off for the run and logs
 * the grouped summary; whatever the outcome, it then clears the records and restores auto-commit.
 */
using System;


namespace QueryEngine
{
    internal class BatchCommandWrapper : BatchBase
    {
        private DataConnection connection;
        private BatchBase inner;
        /// <summary>
        /// Keys of statements already passed to BatchRules.ValidateFilter; the stored value only
        /// marks presence, and ResetBatch empties the table.
        /// </summary>
        private SynchronizedTable<string, string> validatedStatements;
        private bool disableAutoCommit;
        private ILogSink logSink;
        private int logVerbosity;
        /// <summary>
        /// Starts at 1 and rises by one after every ExecuteBatch call, including failed ones.
        /// </summary>
        internal int batchNumber = 1;
        /// <summary>
        /// Recorded operations grouped by command kind; LogBatchSummary reads them, and they are
        /// cleared after each execution and on reset.
        /// </summary>
        private SynchronizedTable<CommandKind, TypedList<PendingOperation>> pendingOperations = new SynchronizedTable<CommandKind, TypedList<PendingOperation>>();

        public BatchCommandWrapper(DataConnection connection)
        {
            this.connection = connection;
            this.validatedStatements = new SynchronizedTable<string, string>();
            // Any failure while searching leaves inner null, so the wrapper drops statements
            // silently instead of failing construction.
            try
            {
                inner = FindBatchProvider(connection);
            }
            catch (Exception)
            {
            }

            // Read through the connection under the DisableAutoCommitInBatch key; when true,
            // ExecuteBatch switches auto-commit off for the run if it is on.
            disableAutoCommit = this.connection.Vz("DisableAutoCommitInBatch", this.connection.Gy(SettingKey.DisableAutoCommitInBatch, true));
            this.logVerbosity = this.connection.sq();
            logSink = this.connection.HQ();
            if (logSink != null && this.logVerbosity >= 2)
            {
                pendingOperations = new SynchronizedTable<CommandKind, TypedList<PendingOperation>>();
            }
        }

        private void RecordOperation(SqlText statement)
        {
            // The statement just added is the last one in the inner batch, so this must run after
            // inner.AddBatch: after a third add the count is 3 and the index is 2.
            int rowIndex = inner.GetOperationCount() - 1;
            CommandKind kind = statement.a();
            QueryField table = statement.B() == null ? null : statement.B().bs();
            if (!pendingOperations.ContainsKey(kind))
            {
                pendingOperations.Swap(kind, new TypedList<PendingOperation>());
            }

            pendingOperations.GetItem(kind).Add(new PendingOperation(rowIndex, table));
        }

        public void AddBatch(SqlText statement)
        {
            if (inner == null)
            {
                return;
            }

            // Validation runs before the statement reaches the inner batch, once per distinct
            // statement key.
            ValidateOnce(statement);
            if (logSink != null && this.logVerbosity >= 4)
            {
                TextBuilder text = new TextBuilder();
                text.NV("Executing general addbatch operation.");
                text.NV(" Query:");
                text.NV(Convert.ToString(statement.B()));
                text.NV(".");
                connection.VN(text.ToString(), 4);
            }

            inner.AddBatch(statement);
            // Recorded after the add so that RecordOperation's index points at this statement.
            if (logSink != null && this.logVerbosity >= 2)
            {
                RecordOperation(statement);
            }
        }

        public void AddBatchWithParameters(SqlText statement, DataValueCollection parameters)
        {
            if (inner == null)
            {
                return;
            }

            ValidateOnce(statement);
            if (logSink != null && this.logVerbosity >= 4)
            {
                TextBuilder text = new TextBuilder();
                text.NV("Executing general addbatch operation.");
                text.NV(" Query:");
                text.NV(Convert.ToString(statement.B()));
                text.NV(".");
                connection.VN(text.ToString(), 4);
            }

            inner.AddBatchWithParameters(statement, parameters);
            if (logSink != null)
            {
                if (this.logVerbosity >= 4)
                {
                    TextBuilder text = new TextBuilder();
                    text.NV("Inserted data. Parameters:");
                    for (int index = 0; index < parameters.C(); index++)
                    {
                        if (index != 0)
                        {
                            text.NV(",");
                        }

                        DataValue parameter = parameters.t(index);
                        object value = parameter.GetValue();
                        // A plain null prints as [null], while a value that is the same object as
                        // SpecialValues.gii prints as EXPLICIT_NULL; for parameters 5 and null the
                        // line reads 'Inserted data. Parameters:5,[null].'
                        if (value == null)
                        {
                            text.NV("[null]");
                        }
                        else if (object.ReferenceEquals(value, SpecialValues.gii))
                        {
                            text.NV("EXPLICIT_NULL");
                        }
                        else
                        {
                            text.NV(value);
                        }
                    }

                    text.NV(".");
                    connection.VN(text.ToString(), 4);
                }

                if (this.logVerbosity >= 2)
                {
                    RecordOperation(statement);
                }
            }
        }

        public void ResetBatch()
        {
            // Emptying the cache makes the statements of the next batch go through validation
            // again.
            this.validatedStatements.Clear();
            if (inner != null)
            {
                inner.ResetBatch();
            }

            if (pendingOperations != null)
            {
                pendingOperations.Clear();
            }
        }

        public int[] ExecuteBatch()
        {
            bool autoCommitChanged = false;
            try
            {
                // A failure while reading or changing auto-commit is only logged; the batch still
                // runs and autoCommitChanged stays false, so nothing is restored later.
                if (disableAutoCommit && this.IsAutoCommit())
                {
                    autoCommitChanged = SetAutoCommit(false);
                }
            }
            catch (Exception ex)
            {
                connection.Tl(ex.Message, 2, "SQL ", "Bulk  ");
            }

            int[] results;
            try
            {
                results = new int[0];
                if (inner != null)
                {
                    results = inner.ExecuteBatch();
                    // connection.q() is called only when this method itself switched auto-commit
                    // off.
                    if (autoCommitChanged)
                    {
                        connection.q();
                    }
                }

                // The summary must be written here, before the finally block clears the recorded
                // operations it reads.
                if (logSink != null && this.logVerbosity >= 2)
                {
                    LogBatchSummary();
                }
            }
            catch (Exception ex)
            {
                // On any failure connection.C() is called and the exception is rethrown wrapped in
                // a SinkException.
                connection.C();
                throw new SinkException("Batch", ExceptionFormatter.R(ex), ex);
            }
            finally
            {
                // Runs on success and failure alike: the records are dropped, the batch number
                // advances, and auto-commit is turned back on if this call switched it off.
                if (pendingOperations != null)
                {
                    pendingOperations.Clear();
                }

                batchNumber++;
                if (autoCommitChanged)
                {
                    SetAutoCommit(true);
                }
            }

            return results;
        }

        /// <summary>
        /// Writes one log line per command kind and table. Operations are grouped by qualified
        /// table name in first-seen order, and the counted flags make sure each one is summed once;
        /// null tables all share the name UNKNOWN TABLE. For records of one kind on tables A, B, A,
        /// the first pass counts indexes 0 and 2 for A and the second counts index 1 for B.
        /// Affected rows add up GetRowCount at each recorded index, and failures count the indexes
        /// whose GetError is not null.
        /// </summary>
        private void LogBatchSummary()
        {
            AttributeEnumerator keys = StringUtil.vn<CommandKind, TypedList<PendingOperation>>(pendingOperations);
            while (keys.UK())
            {
                CommandKind kind = (CommandKind)keys.UH();
                TypedList<PendingOperation> operations = pendingOperations.GetItem(kind);
                bool[] counted = new bool[operations.CountItems()];
                string kindName = kind.ToString();
                for (int first = 0; first < operations.CountItems(); first++)
                {
                    if (counted[first])
                    {
                        continue;
                    }

                    int operationCount = 0;
                    int affectedRows = 0;
                    int failures = 0;
                    PendingOperation firstOperation = operations.GetAt(first);
                    string tableName = firstOperation.Table == null ? "UNKNOWN TABLE" : firstOperation.Table.GetQualifiedName();
                    for (int index = first; index < operations.CountItems(); index++)
                    {
                        if (counted[index])
                        {
                            continue;
                        }

                        PendingOperation operation = operations.GetAt(index);
                        string otherTable = operation.Table == null ? "UNKNOWN TABLE" : operation.Table.GetQualifiedName();
                        if (!otherTable.Equals(tableName))
                        {
                            continue;
                        }

                        counted[index] = true;
                        operationCount++;
                        affectedRows += GetRowCount(operation.RowIndex);
                        if (GetError(operation.RowIndex) != null)
                        {
                            failures++;
                        }
                    }

                    string format = "Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.";
                    object[] arguments = new object[5];
                    arguments[0] = kindName;
                    arguments[1] = tableName;
                    arguments[2] = operationCount;
                    arguments[3] = affectedRows;
                    arguments[4] = failures;
                    string message = LogFormat.k(format, arguments);
                    connection.Tl(message, 2, "SQL ", "Bulk  ");
                }
            }
        }

        /// <summary>
        /// This accessor and the two below delegate to the inner batch and return 0, null or 0 when
        /// there is none.
        /// </summary>
        public int GetRowCount(int index)
        {
            if (inner != null)
            {
                return inner.GetRowCount(index);
            }

            return 0;
        }

        public Exception GetError(int index)
        {
            if (inner != null)
            {
                return inner.GetError(index);
            }

            return null;
        }

        public int GetOperationCount()
        {
            if (inner != null)
            {
                return inner.GetOperationCount();
            }

            return 0;
        }

        /// <summary>
        /// Walks the provider chain from connection.He() through each ry() until null. It returns
        /// the first provider that is also a BatchBase, or null when there is none.
        /// </summary>
        private static BatchBase FindBatchProvider(DataConnection connection)
        {
            for (BaseProvider provider = connection.He(); provider != null; provider = provider.ry())
            {
                object candidate = provider;
                BatchBase batch = candidate as BatchBase;
                if (batch != null)
                {
                    return batch;
                }
            }

            return null;
        }

        private bool IsAutoCommit()
        {
            bool result = connection.O();
            return result;
        }

        /// <summary>
        /// Always reports true, so ExecuteBatch treats any call that does not throw as a change it
        /// must undo.
        /// </summary>
        private bool SetAutoCommit(bool enabled)
        {
            connection.M(enabled);
            return true;
        }

        /// <summary>
        /// A statement with no g() key is never validated or cached. Otherwise each key is
        /// validated once until ResetBatch clears the cache, so a repeated statement costs one
        /// check.
        /// </summary>
        private void ValidateOnce(SqlText statement)
        {
            if (statement == null || statement.g() == null)
            {
                return;
            }

            if (this.validatedStatements.ContainsKey(statement.g()))
            {
                return;
            }

            BatchRules.ValidateFilter(statement, connection);
            this.validatedStatements.Swap(statement.g(), "true");
        }
    }
}
