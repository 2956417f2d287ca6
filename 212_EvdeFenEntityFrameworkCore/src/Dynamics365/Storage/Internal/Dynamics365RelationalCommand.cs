/*
 * Executes EF-generated SQL against a Dynamics365 connection. CreateCommand turns the stored text
 * and parameter definitions into a provider command: it substitutes a native query when query
 * passthrough is on, enlists the current transaction and applies the timeout. ExecuteNonQuery and
 * ExecuteReader each open the connection, log the start, run the command, and log success or
 * error. The non-query path always releases the command and connection, while the reader path
 * hands them to the returned reader on success. GetDialect looks up the provider's SQL dialect and
 * returns an empty string when it cannot.
 */
using System.Collections.Generic;
using System.Data.CData.Dynamics365;
using EvdeFen.EntityFrameworkCore.Storage.Internal;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;

namespace EvdeFen.EntityFrameworkCore.Dynamics365.Storage.Internal
{
    public class Dynamics365RelationalCommand : CommandBase
    {
        public Dynamics365RelationalCommand(RelationalCommandBuilderDependencies dependencies, string commandText, IReadOnlyList<IRelationalParameter> parameters) : base(dependencies, commandText, parameters)
        {

        }

        /// <inheritdoc />
        public override int ExecuteNonQuery(RelationalCommandParameterObject parameterObject)
        {
            var commandId = System.Guid.NewGuid();
            var context = parameterObject.Context;
            var connection = parameterObject.Connection;
            var logger = parameterObject.Logger;
            var commandSource = parameterObject.CommandSource;
            // The command is built before Open and outside the try, so a build failure, such as a
            // missing parameter value, throws before the connection opens and without an error log
            // event.
            var command = CreateCommand(parameterObject.Connection, parameterObject.ParameterValues);
            connection.Open(errorsExpected: false);
            int result;
            var startTime = System.DateTimeOffset.UtcNow;
            // The start time and stopwatch feed the duration reported in both the success and
            // error log events.
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                if (logger != null)
                {
                    // Logs the command through the shared CData helper before running it.
                    CDataLoggerExtensions.LogCommandExecuting(logger, command);
                }
                result = command.ExecuteNonQuery();
                logger?.CommandNonQueryExecuted(connection, command, context, commandId, connection.ConnectionId, result, startTime, stopwatch.Elapsed, commandSource);
            }
            catch (System.Exception exception)
            {
                // The error is logged with the elapsed time and then rethrown unchanged.
                logger?.CommandError(connection, command, context, DbCommandMethod.ExecuteNonQuery, commandId, connection.ConnectionId, exception, startTime, stopwatch.Elapsed, commandSource);
                throw;
            }
            finally
            {
                // Runs on success and on failure: parameters are cleared, the command is disposed
                // and the connection is closed, so nothing from this call stays open.
                command.Parameters.Clear();
                command.Dispose();
                connection.Close();
            }

            return result;
        }

        /// <inheritdoc />
        public override RelationalDataReader ExecuteReader(RelationalCommandParameterObject parameterObject)
        {
            var connection = parameterObject.Connection;
            var context = parameterObject.Context;
            var logger = parameterObject.Logger;
            var commandSource = parameterObject.CommandSource;
            var commandId = System.Guid.NewGuid();
            var command = CreateCommand(parameterObject.Connection, parameterObject.ParameterValues);
            connection.Open(errorsExpected: false);
            var startTime = System.DateTimeOffset.UtcNow;
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            // Tracks whether ownership of the command and connection has passed to the returned
            // reader.
            var readerOpen = false;
            RelationalDataReader relationalDataReader;
            try
            {
                if (logger != null)
                {
                    CDataLoggerExtensions.LogCommandExecuting(logger, command);
                }
                var reader = command.ExecuteReader();
                relationalDataReader = new RelationalDataReader();
                // The RelationalDataReader takes the connection, the command and the provider
                // reader; disposing it releases them, so they must stay open here.
                relationalDataReader.Initialize(connection, command, reader, commandId, logger);
                logger?.CommandReaderExecuted(connection, command, context, commandId, connection.ConnectionId, reader, startTime, stopwatch.Elapsed, commandSource);
                // Set only after logging, so a failure while logging still triggers the cleanup
                // below.
                readerOpen = true;
            }
            catch (System.Exception exception)
            {
                logger?.CommandError(connection, command, context, DbCommandMethod.ExecuteReader, commandId, connection.ConnectionId, exception, startTime, stopwatch.Elapsed, commandSource);
                throw;
            }
            finally
            {
                // Cleans up only when no reader was handed out. On success, the caller disposes
                // the reader to close the connection.
                if (!readerOpen)
                {
                    command.Parameters.Clear();
                    command.Dispose();
                    connection.Close();
                }
            }

            return relationalDataReader;
        }

        /// <inheritdoc />
        public override System.Threading.Tasks.Task<RelationalDataReader> ExecuteReaderAsync(RelationalCommandParameterObject parameterObject,
            System.Threading.CancellationToken cancellationToken = new System.Threading.CancellationToken())
        {
            // The asynchronous path goes to the base implementation, not through this class's
            // private CreateCommand.
            return base.ExecuteReaderAsync(parameterObject, cancellationToken);
        }

        private Dynamics365Command CreateCommand(IRelationalConnection connection, IReadOnlyDictionary<string, object> parameterValues)
        {
            // Both casts require the Dynamics365 relational connection registered by the provider;
            // any other type throws InvalidCastException.
            var Dynamics365Connection = (Dynamics365Connection)connection.DbConnection;
            var cmd = Dynamics365Connection.CreateCommand();

            // With passthrough on, the EF-generated CommandText is replaced by BuildNativeQuery's
            // result. The passthrough flag is read from the provider's connection properties when
            // the DbConnection is created.
            if (((Dynamics365RelationalConnection)connection).QueryPassthrough)
            {
                cmd.CommandText = BuildNativeQuery(Dynamics365Connection);
            }
            else
            {
                cmd.CommandText = CommandText;
            }

            // Enlists the command in EF's current transaction, whose underlying transaction must
            // be a Dynamics365Transaction.
            if (connection.CurrentTransaction != null)
            {
                cmd.Transaction = (Dynamics365Transaction)connection.CurrentTransaction.GetDbTransaction();
            }

            // A null timeout leaves the provider's default in place.
            if (connection.CommandTimeout != null)
            {
                cmd.CommandTimeout = (int)connection.CommandTimeout;
            }
            if (Parameters.Count > 0)
            {
                // When parameters are declared but no values dictionary was supplied, this fails
                // with EF's missing-parameter message naming the first declared parameter.
                if (parameterValues == null)
                {
                    throw new System.InvalidOperationException(Microsoft.EntityFrameworkCore.Diagnostics.RelationalStrings.MissingParameterValue(Parameters[0].InvariantName));
                }

                foreach (var parameter in Parameters)
                {
                    // Each parameter looks up its value in the dictionary and attaches a
                    // DbParameter to the command.
                    parameter.AddDbParameter(cmd, parameterValues);
                }
            }

            return cmd;
        }

        /// <summary>
        /// Determines the connection dialect to append to the error message when an exception occurs.
        /// 
        /// This method sends a SELECT * FROM sys_sqlinfo WHERE NAME='DIALECT' query to 
        /// the CData Dynamics365 data provider to determine the connection dialect to use.
        /// 
        /// </summary>

        protected override string GetDialect(System.Data.Common.DbConnection connection)
        {
            string dialect = null;
            try
            {
                // Queries the provider's system info table for the DIALECT row and reads the VALUE
                // column of the first row.
                using (var cmd = new Dynamics365Command("SELECT * FROM sys_sqlinfo WHERE NAME='DIALECT'", (Dynamics365Connection)connection))
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        dialect = reader.GetString("VALUE");
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any failure, including the cast or the query, yields no dialect rather than an
                // exception.
                dialect = null;
            }
            // Normalizes a missing row or a failure to an empty string, so callers always get a
            // non-null value.
            if (dialect == null) { dialect = ""; }
            return dialect;
        }
    }
}
