/*
 * Runs EF Core relational commands against a PostgreSQL connection. Each synchronous execute
 * method builds a provider command with CreateCommand, opens the connection, logs creation, the
 * result or the error, and then decides who releases the command and connection. ExecuteNonQuery
 * always releases them itself. ExecuteReader releases them only on failure, because on success
 * they belong to the returned reader. GetDialect queries the driver's sys_sqlinfo table and falls
 * back to an empty string.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data.Common;
using System.Threading.Tasks;
using System.Threading;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;
using System.Data.CData.PostgreSQL;
using EvdeFen.EntityFrameworkCore.Storage.Internal;

namespace EvdeFen.EntityFrameworkCore.PostgreSQL.Storage.Internal
{
    public class PostgreSQLRelationalCommand : CommandBase
    {
        public PostgreSQLRelationalCommand(RelationalCommandBuilderDependencies dependencies, string commandText, IReadOnlyList<IRelationalParameter> parameters) : base(dependencies, commandText, parameters)
        {
        }

        /// <summary>
        /// Returns the affected-row count that the driver reports. A fresh commandId ties the
        /// created, executed and error log events of this one call together.
        /// </summary>
        public override int ExecuteNonQuery(RelationalCommandParameterObject parameterObject)
        {
            var commandId = Guid.NewGuid();
            var context = parameterObject.Context;
            var connection = parameterObject.Connection;
            var logger = parameterObject.Logger;
            var commandSource = parameterObject.CommandSource;
            var dbCommand = (PostgreSQLCommand)CreateCommand(parameterObject.Connection, ((IReadOnlyDictionary<string, object>)parameterObject.ParameterValues));

            // The connection is opened before the try block, so the finally block's Close is
            // paired with this Open.
            connection.Open();
            int disposeResult = 0;
            var startTime = DateTimeOffset.UtcNow;
            var stopwatch = Stopwatch.StartNew();
            try
            {
                logger?.CommandCreated(connection, dbCommand);
                disposeResult = dbCommand.ExecuteNonQuery();

                logger?.CommandNonQueryExecuted(
                    connection,
                    dbCommand,
                    context, commandId,
                    connection.ConnectionId,
                    disposeResult,
                    startTime,
                    stopwatch.Elapsed, commandSource);
            }
            catch (Exception ex)
            {
               // The error is logged with the elapsed time, then rethrown unchanged with throw,
               // which keeps the original stack trace.
               logger?.CommandError(
                        connection, dbCommand, context, DbCommandMethod.ExecuteNonQuery, commandId, connection.ConnectionId, ex, startTime, stopwatch.Elapsed, commandSource);
               throw;
            }
            finally
            {
                // Runs on success and on failure: parameters are cleared and the command is
                // disposed before the connection is closed, so this command holds nothing after
                // the call.
                dbCommand.Parameters.Clear();
                dbCommand.Dispose();
                connection.Close();
            }
            return disposeResult;
        }

        /// <summary>
        /// Unlike ExecuteNonQuery, a successful call leaves the command and connection open,
        /// because the returned RelationalDataReader still reads through them.
        /// </summary>
        public override RelationalDataReader ExecuteReader(RelationalCommandParameterObject parameterObject)
        {
            var connection = parameterObject.Connection;
            var context = parameterObject.Context;
            var logger = parameterObject.Logger;
            var commandSource = parameterObject.CommandSource;
            var commandId = Guid.NewGuid();
            var dbCommand = (PostgreSQLCommand)CreateCommand(parameterObject.Connection, ((IReadOnlyDictionary<string, object>)parameterObject.ParameterValues));
            connection.Open();
            var startTime = DateTimeOffset.UtcNow;
            var stopwatch = Stopwatch.StartNew();
            // The flag becomes true only after the reader has been wrapped and logged, and the
            // finally block uses it to tell success from failure.
            bool flag = false;

            RelationalDataReader result;
            try
            {
                logger?.CommandCreated(connection, dbCommand);
                PostgreSQLDataReader reader = dbCommand.ExecuteReader();
                result = new RelationalDataReader();
                // Initialize gives the command, the raw reader and the connection to the
                // RelationalDataReader, which takes over cleaning them up once the caller disposes
                // it.
                result.Initialize(connection, (DbCommand)dbCommand, (DbDataReader)reader, commandId, logger);
                logger?.CommandReaderExecuted(
                    connection, dbCommand, context, commandId,
                    connection.ConnectionId, reader, startTime, stopwatch.Elapsed, commandSource);
                flag = true;
            }
            catch (Exception ex)
            {
                logger?.CommandError(connection, dbCommand, context, DbCommandMethod.ExecuteReader, commandId,
                       connection.ConnectionId, ex, startTime, stopwatch.Elapsed, commandSource);
                throw;
            }
            finally
            {
                // Cleanup happens only when something threw before the flag was set; on success,
                // releasing the resources here would break the reader handed back to the caller.
                if (!flag)
                {
                    dbCommand.Parameters.Clear();
                    dbCommand.Dispose();
                    connection.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// The async path goes straight to the base class and does not use this class's
        /// CreateCommand.
        /// </summary>
        public override Task<RelationalDataReader> ExecuteReaderAsync(RelationalCommandParameterObject parameterObject, CancellationToken cancellationToken = default(CancellationToken))
        {
            return base.ExecuteReaderAsync(parameterObject, cancellationToken);
        }

        /// <summary>
        /// Creates a provider command for the EF connection and sets its text, transaction, timeout
        /// and parameters. It expects the EF connection to be a PostgreSQLRelationalConnection
        /// whose DbConnection is a PostgreSQLConnection, and the casts throw otherwise.
        /// </summary>
        private PostgreSQLCommand CreateCommand(
            IRelationalConnection connection,
            IReadOnlyDictionary<string, object> parameterValues)
        {
            var cad = (PostgreSQLConnection)connection.DbConnection;
            var dbCommand = cad.CreateCommand();
            // With passthrough on, the text comes from BuildNativeQuery for this connection;
            // otherwise the builder's SQL is used as is.
            if (((PostgreSQLRelationalConnection)connection).QueryPassthrough)
            {
                dbCommand.CommandText = BuildNativeQuery(cad);
            }
            else
            {
                dbCommand.CommandText = CommandText;
            }

            // The command joins the context's current transaction, if there is one, so it runs
            // inside that transaction.
            if (connection.CurrentTransaction != null)
            {
                dbCommand.Transaction = (PostgreSQLTransaction)connection.CurrentTransaction.GetDbTransaction();
            }

            // The timeout is set only when the connection has one configured; otherwise the
            // driver's own default stays in place.
            if (connection.CommandTimeout != null)
            {
                dbCommand.CommandTimeout = connection.CommandTimeout.Value;
            }

            if (Parameters.Count > 0)
            {
                // Example: a command with two parameters and a null value dictionary throws,
                // naming only the first parameter's invariant name.
                if (parameterValues == null)
                {
                    throw new InvalidOperationException(RelationalStrings.MissingParameterValue(Parameters[0].InvariantName));
                }

                foreach (IRelationalParameter parameter in Parameters)
                {
                    // Each relational parameter looks up its own value in the dictionary and adds
                    // the matching DbParameter to the command.
                    parameter.AddDbParameter((DbCommand)dbCommand, parameterValues);
                }
            }

            return dbCommand;
        }

        /// <summary>
        /// Reads the VALUE column of the first sys_sqlinfo row whose NAME is DIALECT.
        /// </summary>
        protected override string GetDialect(DbConnection connection) {
            string dialect = null;
            try {
                using (PostgreSQLCommand dialectCommand = new PostgreSQLCommand("SELECT * FROM sys_sqlinfo WHERE NAME='DIALECT'", (PostgreSQLConnection)connection))
                using (PostgreSQLDataReader dialectReader = dialectCommand.ExecuteReader()) {
                    if (dialectReader.Read()) {
                        dialect = dialectReader.GetString("VALUE");
                    }
                }
            }
            catch (Exception) {
                // Any error while querying, including a missing table, is swallowed and treated as
                // no dialect.
                dialect = null;
            }

            // Callers always get a string: an empty one if no row matched or the query failed.
            if (dialect == null) dialect = "";
            return dialect;
        }
    }
}
