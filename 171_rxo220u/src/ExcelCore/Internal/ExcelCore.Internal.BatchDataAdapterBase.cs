/*
 * Implements the batching hooks of DbDataAdapter for the provider's adapters. Update picks a batch
 * size, opens the connection if needed and hands off to the base class. The base class then drives
 * InitializeBatching, AddToBatch, ExecuteBatch, ClearBatch and TerminateBatching. Each added
 * command is kept in batchCommands in arrival order, so the zero-based identifier AddToBatch
 * returns indexes both that list and the shared batchContext. The context is built lazily from the
 * first command's parsed SQL and lives until TerminateBatching, while ClearBatch only empties it
 * between batches. Subclasses supply the connection and the exception type.
 */
using System;
using System.Data;
using System.Data.Common;

#nullable disable
namespace ExcelCore.Internal
{
    public abstract class BatchDataAdapterBase : DbDataAdapter
    {
        /// <summary>
        /// True once a batch size has been assigned through SetUpdateBatchSize; while it is false,
        /// Update reads the size from the connection settings.
        /// </summary>
        private bool updateBatchSizeSet = false;

        private int updateBatchSize;

        /// <summary>
        /// Passed to a BatchTracker before each execution. It is true only until the first
        /// ExecuteBatch of a batching run, and TerminateBatching sets it back to true.
        /// </summary>
        private bool firstBatch = true;

        /// <summary>
        /// Created by CreateBatchContext on the first AddToBatch and shared by every later call
        /// until TerminateBatching discards it.
        /// </summary>
        private BatchContext batchContext;

        private int batchCount;

        private IDbCommand batchCommand;
        /// <summary>
        /// Commands in the order AddToBatch received them; a command's position equals the
        /// identifier returned for it.
        /// </summary>
        private System.Collections.ArrayList batchCommands = new System.Collections.ArrayList();

        protected abstract ConnectionBase GetConnection();

        protected abstract DbException CreateDbException(string message, Exception innerException);

        /// <summary>
        /// Runs Dispose from the finalizer and swallows any exception so that finalization does not
        /// throw.
        /// </summary>
        ~BatchDataAdapterBase()
        {
            try
            {
                Dispose(true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sealed, so subclasses free their state through ReleaseResources instead. Errors from
        /// that hook are swallowed, then the base dispose runs and finalization is suppressed.
        /// </summary>
        protected sealed override void Dispose(bool disposing)
        {
            try
            {
                ReleaseResources();
            }
            catch
            {
            }
            base.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void ReleaseResources()
        {
        }

        internal int GetUpdateBatchSize()
        {
            int result = updateBatchSize;
            return result;
        }

        /// <summary>
        /// Negative sizes are rejected. Any accepted value, zero included, marks the size as set,
        /// so Update stops deriving it from the connection.
        /// </summary>
        internal void SetUpdateBatchSize(int value)
        {
            if (0 > value)
            {
                throw new ArgumentOutOfRangeException("value");
            }
            updateBatchSizeSet = true;
            updateBatchSize = value;
        }

        protected override void InitializeBatching()
        {
            batchCount = 0;
            batchCommand = null;
            batchCommands.Clear();
        }

        /// <summary>
        /// The returned identifier is the count before this command was added, so the first command
        /// gets 0, the second 1, and so on. The command must derive from DbCommandBase or the cast
        /// throws InvalidCastException.
        /// </summary>
        protected override int AddToBatch(IDbCommand command)
        {
            batchCommand = command;
            batchCommands.Add(command);
            DbCommandBase dbCommand = (DbCommandBase)command;
            SqlParser sqlParser = dbCommand.GetSqlParser(command.CommandText);
            int result;
            // Only the first command's parser result shapes the context; later commands reuse it.
            if (batchContext == null)
            {
                CreateBatchContext(sqlParser.O());
            }
            batchContext.sy(sqlParser, dbCommand.DeriveParameters());
            int num;
            // Post-increment: with batchCount at 2 the method returns 2 and leaves batchCount at
            // 3.
            batchCount = (num = batchCount) + 1;
            result = num;
            return result;
        }

        /// <summary>
        /// Unlike TerminateBatching, keeps batchContext alive for the next batch and only calls Ws
        /// on it.
        /// </summary>
        protected override void ClearBatch()
        {
            batchCount = 0;
            batchCommand = null;
            batchCommands.Clear();
            if (batchContext != null)
            {
                batchContext.Ws();
            }
        }

        /// <summary>
        /// Returns the sum of the entries in the array WW returns, so {1, 0, 2} gives 3. Every
        /// entry is checked through Wa by its position. Only the first error found is thrown,
        /// wrapped by CreateDbException, and only after all entries are summed.
        /// </summary>
        protected override int ExecuteBatch()
        {
            int num = 0;
            int num2 = 0;
            if (batchContext != null)
            {
                if (batchContext is BatchTracker)
                {
                    ((BatchTracker)batchContext).G(firstBatch);
                }
                int[] array = batchContext.WW();
                // Cleared right after the first execution, so later batches in the same run pass
                // false to the tracker.
                firstBatch = false;
                Exception ex = null;
                int[] array2 = array;
                foreach (int num3 in array2)
                {
                    num += num3;
                    Exception ex2 = batchContext.Wa(num2);
                    num2++;
                    if (ex2 != null && ex == null)
                    {
                        ex = ex2;
                    }
                }
                if (ex != null)
                {
                    throw CreateDbException(ex.Message, ex);
                }
            }
            return num;
        }

        /// <summary>
        /// Ends a batching run. The context is discarded so the next run builds a fresh one from
        /// its first command, and firstBatch is reset.
        /// </summary>
        protected override void TerminateBatching()
        {
            if (batchContext != null)
            {
                batchContext.Ws();
                batchContext = null;
            }
            firstBatch = true;
            batchCount = 0;
            batchCommand = null;
            batchCommands.Clear();
        }

        /// <summary>
        /// The parameters come from the command the identifier names.
        /// </summary>
        protected override IDataParameter GetBatchedParameter(int commandIdentifier, int parameterIndex)
        {
            ValidateCommandIdentifier(commandIdentifier);
            // A command not present in batchCommands, or one with no parameters, yields a count of
            // 0, so any parameterIndex then throws ArgumentOutOfRangeException.
            IDbCommand cmd = (commandIdentifier < batchCommands.Count) ? (IDbCommand)batchCommands[commandIdentifier] : null;
            int num = ((cmd == null || cmd.Parameters == null) ? 0 : cmd.Parameters.Count);
            if (parameterIndex < 0 || parameterIndex >= num)
            {
                throw new ArgumentOutOfRangeException("parameterIndex");
            }
            return (IDataParameter)cmd.Parameters[parameterIndex];
        }

        /// <summary>
        /// Returns false with zero and null outputs when no batch context exists. Otherwise it
        /// reads the count from Wy and the error from Wa for that identifier and returns true.
        /// </summary>
        protected override bool GetBatchedRecordsAffected(int commandIdentifier, out int recordsAffected, out Exception error)
        {
            bool result;
            if (batchContext == null)
            {
                recordsAffected = 0;
                error = null;
                result = false;
            }
            else
            {
                recordsAffected = batchContext.Wy(commandIdentifier);
                error = batchContext.Wa(commandIdentifier);
                result = true;
            }
            return result;
        }

        private void ValidateCommandIdentifier(int commandIdentifier)
        {
            // Valid identifiers run from 0 up to, but not including, the value WD returns; without
            // a context every identifier is rejected.
            if (0 > commandIdentifier || batchContext == null || commandIdentifier >= batchContext.WD())
            {
                throw new ArgumentOutOfRangeException("commandIdentifier");
            }
        }

        /// <summary>
        /// Derives the batch size only when none was set. Writing it through UpdateBatchSize marks
        /// it as set, so this lookup happens on the first Update only.
        /// </summary>
        protected override int Update(DataRow[] dataRows, System.Data.Common.DataTableMapping tableMapping)
        {
            ConnectionBase connection = GetConnection();
            if (connection != null && !updateBatchSizeSet)
            {
                // When the connection reports NoBatchUpdates the size is 0; otherwise the
                // BatchSize setting is used, defaulting to 0.
                if (connection.DataConnection.WH(ProviderFeature.NoBatchUpdates, false))
                {
                    UpdateBatchSize = 0;
                }
                else
                {
                    UpdateBatchSize = connection.DataConnection.WW("BatchSize", 0);
                }
            }
            bool flag = false;
            try
            {
                // Opens a closed connection for the duration of the update and closes it
                // afterwards only if it was opened here, so a caller's open connection stays open.
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                    flag = true;
                }
                return base.Update(dataRows, tableMapping);
            }
            finally
            {
                if (flag)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Leaves batchContext null when no connection is available.
        /// </summary>
        private void CreateBatchContext(ConnectionSettings settings)
        {
            ConnectionBase connection = GetConnection();
            if (connection != null)
            {
                batchContext = connection.DataConnection.jY(settings);
            }
        }
    }
}
