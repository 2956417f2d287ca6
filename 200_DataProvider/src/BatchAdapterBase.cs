/*
 * Groups DataAdapter row updates into provider batches. On the first AddToBatch call, the batch
 * object comes from the connection, chosen by the parsed node of that first command. Each added
 * command's context variables are applied as column overrides, and its statement is enqueued with
 * its derived parameters. ExecuteBatch runs the queue, sums the per-statement counts, and raises
 * the first per-statement error as a provider exception after logging it. DbDataAdapter.Update
 * calls these hooks in the order InitializeBatching, AddToBatch, ExecuteBatch, ClearBatch,
 * TerminateBatching. TerminateBatching discards the batch object so the next Update starts over.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;

namespace DataProvider
{
    abstract public class BatchAdapterBase : System.Data.Common.DbDataAdapter
    {

        /// <summary>
        /// True until the first ExecuteBatch after batching is terminated; its value is handed to
        /// SetTransactional, so only that first execution gets true.
        /// </summary>
        private bool firstBatchQuery = true;
        /// <summary>
        /// Set by SetBatchSize; once true, Update no longer derives the batch size from connection
        /// options.
        /// </summary>
        private bool batchSizeSet = false;
        /// <summary>
        /// Read and written here only through GetBatchSize and SetBatchSize; Update assigns the
        /// UpdateBatchSize property instead.
        /// </summary>
        private int updateBatchSize;
        /// <summary>
        /// Created lazily by GetParser and kept through ClearBatch; only TerminateBatching sets it
        /// back to null.
        /// </summary>
        private BatchState _batch;

        /// <summary>
        /// Count of commands added since the last reset; AddToBatch hands out its pre-increment
        /// value as the command identifier.
        /// </summary>
        private int _batchSize;
        private IDbCommand _currentCommand;
        /// <summary>
        /// Kept in the same order as the identifiers, so identifier n indexes the nth added command
        /// in GetBatchedParameter.
        /// </summary>
        private System.Collections.ArrayList _commands = new System.Collections.ArrayList();

        protected abstract AdoConnectionBase GetConnection();
        protected abstract System.Data.Common.DbException CreateDbException(string message, System.Exception ex);

        ~BatchAdapterBase() { try { this.Dispose(true); } catch { } }
        /// <summary>
        /// Any failure in ReleaseResources is swallowed so the base disposal still runs.
        /// </summary>
        protected sealed override void Dispose(bool disposing) { try { this.ReleaseResources(); } catch { } base.Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void ReleaseResources() { }

        internal int GetBatchSize() { return this.updateBatchSize; }
        /// <summary>
        /// Zero is accepted; only negative sizes are rejected.
        /// </summary>
        internal void SetBatchSize(int value) { if (0 > value) { throw new System.ArgumentOutOfRangeException("value"); } batchSizeSet = true; this.updateBatchSize = value; }

        protected override void InitializeBatching() { _batchSize = 0; _currentCommand = null; _commands.Clear(); }

        protected override int AddToBatch(IDbCommand command)
        {
            _currentCommand = command;
            _commands.Add(command);
            CommandBase result = (CommandBase)command;
            // Parsing happens for every command; the parse of the first command also selects the
            // batch object.
            ParsedStatement sp = result.GetSqlParser(command.CommandText);

            if (_batch == null)
            {
                this.GetParser(sp.GetNode());
            }

            System.Collections.Hashtable ht = result.GetContextVariables();

            // Each context variable value is cast to string before it becomes a column override.
            foreach (string key_temp in ht.Keys)
            {
                this._batch.SetColumnOverride(key_temp, (string)ht[key_temp]);
            }

            var cst = result.GetCDataStatement();
            // When the command has no CData statement, null is passed in place of its j value.
            this._batch.EnqueueWithParameters((cst != null ? cst.j : null), sp, result.DeriveParameters());
            // Returns 0, 1, 2 for the first three commands, matching the indexes used by GetError
            // and GetAffectedRows.
            return _batchSize++;
        }

        /// <summary>
        /// Clears the queued statements but keeps the batch object for the next group of rows.
        /// </summary>
        protected override void ClearBatch() { _batchSize = 0; _currentCommand = null; _commands.Clear(); if (_batch != null) { _batch.ClearBatch(); } }
        protected override int ExecuteBatch()
        {
            int recordsEffected = 0;
            int errorCount = 0;

            if (_batch != null)
            {
                // Only a BatchProcessor receives the transactional flag; other batch types ignore
                // it.
                if (this._batch is BatchProcessor) {
                    ((BatchProcessor)_batch).SetTransactional(firstBatchQuery);
                }

                int[] resultIds = _batch.ExecuteBatch();
                // Later executions within the same batching run pass false to SetTransactional.
                firstBatchQuery = false;

                System.Exception firstException = null;
                // Position in resultIds matches the error index; e.g. counts [1, 1, 0] with an
                // error only at index 2 sum to 2 and then throw that error.
                foreach (int resultId in resultIds)
                {
                    recordsEffected += resultId;
                    System.Exception ex = _batch.GetError(errorCount);
                    errorCount++;

                    if (ex != null && firstException == null)
                    {
                        firstException = ex;
                    }
                }

                // The summed count is discarded when an error is thrown; logging only happens when
                // a connection is available.
                if (firstException != null)
                {
                    AdoConnectionBase dcon = this.GetConnection();
                    if (dcon != null) { dcon.get_DataConnection().bV(1, LogEntry.SqlBulkLog, "Executing batch failed. Error: " + StringUtil.xB(firstException)); }

                    throw this.CreateDbException(firstException.Message, firstException);
                }

            }

            return recordsEffected;
        }

        protected override void TerminateBatching()
        {
            if (_batch != null) { _batch.ClearBatch(); _batch = null; }

            firstBatchQuery = true; _batchSize = 0; _currentCommand = null; _commands.Clear();
        }
        protected override System.Data.IDataParameter GetBatchedParameter(int commandIdentifier, int parameterIndex)
        {
            // The identifier is checked against the batch's own count before the command list is
            // consulted.
            this.ValidateCommandIdentifier(commandIdentifier);
            // Parameters come from the command the identifier names.
            IDbCommand cmd = (commandIdentifier < this._commands.Count) ? (IDbCommand)this._commands[commandIdentifier] : null;
            int paramCount = (cmd == null || cmd.Parameters == null) ? 0 : cmd.Parameters.Count;
            if ((0 > parameterIndex) || (parameterIndex >= paramCount))
            {
                throw new System.ArgumentOutOfRangeException("parameterIndex");
            }
            return (IDataParameter)cmd.Parameters[parameterIndex];
        }
        protected override bool GetBatchedRecordsAffected(int commandIdentifier, out int recordsAffected, out System.Exception error)
        {
            // Returning false tells the caller that no per-command result exists because no batch
            // was created.
            if (_batch == null)
            {
                recordsAffected = 0;
                error = null;
                return false;
            }

            recordsAffected = _batch.GetAffectedRows(commandIdentifier);
            error = _batch.GetError(commandIdentifier);
            return true;
        }

        void ValidateCommandIdentifier(int collectionId)
        {
            if ((0 > collectionId) || (_batch == null) || (collectionId >= _batch.GetBatchCount()))
            {
                throw new System.ArgumentOutOfRangeException("commandIdentifier");
            }
        }

        protected override int Update(System.Data.DataRow[] dataRows, System.Data.Common.DataTableMapping tableMapping)
        {
            AdoConnectionBase connection = GetConnection();

            if (!this.batchSizeSet && connection != null)
            {
                // If this option is set, the batch size is 0; otherwise the "BatchSize" option is
                // used, which also defaults to 0.
                if (connection.get_DataConnection().DR(ConnectionOption.UpdateBatchSize, false))
                {
                    this.UpdateBatchSize = 0;
                }
                else
                {
                    this.UpdateBatchSize = connection.get_DataConnection().Db("BatchSize", 0);
                }
            }

            bool shouldCloseConnection = false;
            try
            {
                // A connection opened here is closed in finally, even when base.Update throws.
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                    shouldCloseConnection = true;
                }

                return base.Update(dataRows, tableMapping);
            }
            finally
            {
                if (shouldCloseConnection)
                {
                    connection.Close();
                }
            }
        }

        void GetParser(ColumnSchemaRow textLang)
        {
            AdoConnectionBase connection = GetConnection();
            if (connection != null)
            {
                _batch = (connection.get_DataConnection().Wj(textLang));
            }
        }
    }


}
