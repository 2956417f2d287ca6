/*
 * Runs EF Core relational commands over this provider's connection. Each execute method builds a
 * provider command through CreateCommand, which applies the command text, the current transaction,
 * the timeout and the parameter values. It then opens the EF connection, times and logs the call,
 * and runs the command. ExecuteNonQuery releases the command and closes the connection whether it
 * returns or rethrows. ExecuteReader leaves them open for the returned RelationalDataReader and
 * releases them only on failure. GetDialect asks the server for its SQL dialect and falls back to
 * an empty string.
 */
using System;
using System.Collections.Generic;
using System.Data.CData.MicrosoftProject;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;
using EvdeFen.EntityFrameworkCore.Storage.Internal;
using System.Threading.Tasks;
using System.Threading;
using System.Data.Common;
using System.Diagnostics;

namespace EvdeFen.EntityFrameworkCore.MicrosoftProject.Storage.Internal
{
    public class MicrosoftProjectRelationalCommand : CommandBase
    {
        public MicrosoftProjectRelationalCommand(RelationalCommandBuilderDependencies dependencies, string commandText, IReadOnlyList<IRelationalParameter> parameters)
          : base(dependencies, commandText, parameters)
        {
        }

        public override int ExecuteNonQuery(RelationalCommandParameterObject parameterObject)
        {
            // A fresh id ties together the executed and error log events of this one call.
            Guid commandId = Guid.NewGuid();
            DbContext context = parameterObject.Context;
            IRelationalConnection connection = parameterObject.Connection;
            IRelationalCommandDiagnosticsLogger logger = parameterObject.Logger;
            var source = parameterObject.CommandSource;

            var dbCommand = CreateCommand(parameterObject.Connection, parameterObject.ParameterValues);
            connection.Open();

            int result;
            // The start time and stopwatch are taken before the try block so that both the success
            // event and the error event can report a duration.
            var startTimestamp = DateTimeOffset.UtcNow;
            var stopwatch = Stopwatch.StartNew();
            try
            {
                // This step is skipped when there is no logger; the later events use ?. for the
                // same reason.
                if (logger != null)
                    CommandLogger.Y(logger, dbCommand);

                result = dbCommand.ExecuteNonQuery();

                logger?.CommandNonQueryExecuted(connection, dbCommand, context, commandId, connection.ConnectionId, result, startTimestamp, stopwatch.Elapsed, source);
            }
            catch (Exception e)
            {
                logger?.CommandError(connection, dbCommand, context, DbCommandMethod.ExecuteNonQuery, commandId, connection.ConnectionId, e, startTimestamp, stopwatch.Elapsed, source);
                // throw; rethrows the original exception with its stack intact after the error has
                // been logged.
                throw;
            }
            finally
            {
                // This runs on success and on failure. Parameters are detached before the command
                // is disposed, and the connection is closed, so a completed call leaves the
                // connection closed.
                dbCommand.Parameters.Clear();
                dbCommand.Dispose();
                connection.Close();
            }
            return result;
        }

        public override RelationalDataReader ExecuteReader(RelationalCommandParameterObject parameterObject)
        {
            IRelationalConnection connection = parameterObject.Connection;
            DbContext context = parameterObject.Context;
            IRelationalCommandDiagnosticsLogger logger = parameterObject.Logger;
            var source = parameterObject.CommandSource;

            var commandId = Guid.NewGuid();
            var dbCommand = CreateCommand(parameterObject.Connection, parameterObject.ParameterValues);
            connection.Open();

            RelationalDataReader result;
            var startTimestamp = DateTimeOffset.UtcNow;
            var stopwatch = Stopwatch.StartNew();
            // The success flag controls cleanup: it becomes true only after the reader has been
            // wrapped and the executed event logged.
            bool success = false;
            try
            {
                if (logger != null)
                    CommandLogger.Y(logger, dbCommand);

                DbDataReader reader = dbCommand.ExecuteReader();

                // The wrapper receives the connection, the command and the reader, so they must
                // stay open until the caller is done with the result.
                result = new RelationalDataReader();
                result.Initialize(
                    connection,
                    dbCommand,
                    reader,
                    commandId,
                    logger);

                logger?.CommandReaderExecuted(connection, dbCommand, context, commandId, connection.ConnectionId, reader, startTimestamp, stopwatch.Elapsed, source);

                success = true;
            }
            catch (Exception e)
            {
                logger?.CommandError(connection, dbCommand, context, DbCommandMethod.ExecuteReader, commandId, connection.ConnectionId, e, startTimestamp, stopwatch.Elapsed, source);
                throw;
            }
            finally
            {
                // Resources are released here only if an exception occurred before success was
                // set; a throw from Initialize or from logging also counts as a failure.
                if (!success)
                {
                    dbCommand.Parameters.Clear();
                    dbCommand.Dispose();
                    connection.Close();
                }
            }
            return result;
        }

        public override Task<RelationalDataReader> ExecuteReaderAsync(RelationalCommandParameterObject parameterObject, CancellationToken cancellationToken = default)
        {
            // Async reads go straight to the base. The private CreateCommand and the inline
            // logging of this class are not used on that path.
            return base.ExecuteReaderAsync(parameterObject, cancellationToken);
        }

        private MicrosoftProjectCommand CreateCommand(IRelationalConnection connection, IReadOnlyDictionary<string, object> parameterValues)
        {
            // Both casts throw InvalidCastException unless the EF connection is this provider's
            // MicrosoftProjectRelationalConnection wrapping a MicrosoftProjectConnection.
            MicrosoftProjectConnection dbConnection = (MicrosoftProjectConnection)connection.DbConnection;
            MicrosoftProjectCommand cmd = dbConnection.CreateCommand();
            // When QueryPassthrough is set, the text comes from BuildNativeQuery instead of the
            // generated CommandText.
            if (((MicrosoftProjectRelationalConnection)connection).QueryPassthrough)
                cmd.CommandText = BuildNativeQuery(dbConnection);
            else
                cmd.CommandText = CommandText;

            // The command joins the current EF transaction, which is unwrapped to the provider's
            // transaction type.
            if (connection.CurrentTransaction != null)
                cmd.Transaction = (MicrosoftProjectTransaction)connection.CurrentTransaction.GetDbTransaction();

            // The timeout is copied only when it is set, so a null leaves the provider command's
            // own default in place.
            if (connection.CommandTimeout != null)
                cmd.CommandTimeout = (int)connection.CommandTimeout;

            if (Parameters.Count > 0)
            {
                // If parameters are declared but no values were supplied, the call fails before
                // execution and names the first declared parameter.
                if (parameterValues == null)
                    throw new InvalidOperationException(RelationalStrings.MissingParameterValue(Parameters[0].InvariantName));

                foreach (var p in Parameters)
                {
                    // Each parameter reads its value from parameterValues and adds its DbParameter
                    // to cmd.
                    p.AddDbParameter(cmd, parameterValues);
                }
            }
            return cmd;
        }

        protected override string GetDialect(DbConnection connection)
        {
            string dialect = null;

            try
            {
                // Reads the VALUE column of the first DIALECT row from sys_sqlinfo; if no row
                // comes back, dialect stays null.
                using (MicrosoftProjectCommand cmd = new MicrosoftProjectCommand("SELECT * FROM sys_sqlinfo WHERE NAME='DIALECT'", (MicrosoftProjectConnection)connection))
                using (MicrosoftProjectDataReader r = cmd.ExecuteReader())
                {
                    if (r.Read())
                    {
                        dialect = r.GetString("VALUE");
                    }
                }
            }
            catch (Exception)
            {
                // Any failure yields no dialect instead of an exception. This includes a
                // connection that is not a MicrosoftProjectConnection, because the cast sits
                // inside the try block.
                dialect = null;
            }

            // Callers always get a string, because a null dialect becomes empty.
            if (dialect == null)
                dialect = "";

            return dialect;
        }
    }


}
