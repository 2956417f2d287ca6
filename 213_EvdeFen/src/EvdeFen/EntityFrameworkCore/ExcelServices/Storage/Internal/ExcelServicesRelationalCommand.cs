/*
 * Runs EF Core relational commands against the Excel Services ADO.NET driver. ExecuteNonQuery and
 * ExecuteReader build a driver command through CreateCommand, open the connection, time and log
 * the call, and on failure log CommandError and rethrow. ExecuteNonQuery releases the command and
 * connection in its finally block, while a successful ExecuteReader leaves them to the returned
 * RelationalDataReader. GetDialect asks the driver which SQL dialect it speaks.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Data;
using System.Data.CData.ExcelServices;
using EvdeFen.EntityFrameworkCore.Storage.Internal;
using Dto.TypeMappings;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;

namespace EvdeFen.EntityFrameworkCore.ExcelServices.Storage.Internal
{
    public class ExcelServicesRelationalCommand : CommandBase
    {
        public ExcelServicesRelationalCommand(RelationalCommandBuilderDependencies dependencies, string commandText, IReadOnlyList<IRelationalParameter> parameters)
            : base(dependencies, commandText, parameters)
        {

        }

        public override int ExecuteNonQuery(RelationalCommandParameterObject parameterObject)
        {
            // A fresh id per call ties together the parameter, executed and error log events of
            // this one command.
            var commandId = Guid.NewGuid();
            var context = parameterObject.Context;
            var connection = parameterObject.Connection;
            var logger = parameterObject.Logger;
            var commandSource = parameterObject.CommandSource;
            var command = CreateCommand(parameterObject.Connection, parameterObject.ParameterValues);
            connection.Open();
            int result;
            // Timing starts after Open, so logged durations cover execution, not connecting.
            var startTime = DateTimeOffset.UtcNow;
            var stopwatch = Stopwatch.StartNew();
            try
            {
                if (logger != null)
                {
                    // Parameters are logged before execution, ahead of any error event for the
                    // same command.
                    RelationalLoggingExtensions.LogCommandParameters(logger, command);
                }
                result = command.ExecuteNonQuery();
                if (logger != null)
                {
                    logger.CommandNonQueryExecuted(connection, command, context, commandId, connection.ConnectionId, result, startTime, stopwatch.Elapsed, commandSource);
                }
            }
            catch (Exception ex)
            {
                if (logger != null)
                {
                    logger.CommandError(connection, command, context, DbCommandMethod.ExecuteNonQuery, commandId, connection.ConnectionId, ex, startTime, stopwatch.Elapsed, commandSource);
                }
                // The bare throw keeps the original stack trace after the error has been logged.
                throw;
            }
            finally
            {
                // Parameters are cleared before disposal, then the connection is closed, on
                // success and failure alike.
                command.Parameters.Clear();
                command.Dispose();
                connection.Close();
            }
            return result;
        }

        public override RelationalDataReader ExecuteReader(RelationalCommandParameterObject parameterObject)
        {
            var connection = parameterObject.Connection;
            var context = parameterObject.Context;
            var logger = parameterObject.Logger;
            var commandSource = parameterObject.CommandSource;
            var commandId = Guid.NewGuid();
            var command = CreateCommand(parameterObject.Connection, parameterObject.ParameterValues);
            connection.Open();
            var startTime = DateTimeOffset.UtcNow;
            var stopwatch = Stopwatch.StartNew();
            // success decides ownership: once true, the command and open connection belong to the
            // returned reader and must not be released here.
            bool success = false;
            RelationalDataReader result;
            try
            {
                if (logger != null)
                {
                    RelationalLoggingExtensions.LogCommandParameters(logger, command);
                }
                var reader = command.ExecuteReader();
                result = new RelationalDataReader();
                // The reader is given the connection, command, driver reader, id and logger, so
                // disposing the result is what ends the call.
                result.Initialize(connection, command, reader, commandId, logger);
                if (logger != null)
                {
                    logger.CommandReaderExecuted(connection, command, context, commandId, connection.ConnectionId, reader, startTime, stopwatch.Elapsed, commandSource);
                }
                success = true;
            }
            catch(Exception ex)
            {
                if (logger != null)
                {
                    logger.CommandError(connection, command, context, DbCommandMethod.ExecuteReader, commandId, connection.ConnectionId, ex, startTime, stopwatch.Elapsed, commandSource);
                }
                throw;
            }
            finally
            {
                // If ExecuteReader or Initialize threw, nothing else will release the command, so
                // it is cleared and disposed and the connection closed.
                if(!success)
                {
                    command.Parameters.Clear();
                    command.Dispose();
                    connection.Close();
                }
            }
            return result;
        }

        public override Task<RelationalDataReader> ExecuteReaderAsync(RelationalCommandParameterObject parameterObject, CancellationToken cancellationToken = default)
        {
            // Defers entirely to CommandBase, without this class's logging code.
            return base.ExecuteReaderAsync(parameterObject, cancellationToken);
        }

        private ExcelServicesCommand CreateCommand(
            IRelationalConnection connection,
            IReadOnlyDictionary<string, object?>? parameterValues)
        {
            // This cast and the one below throw InvalidCastException for any connection that is
            // not an Excel Services one.
            var conn = (ExcelServicesConnection)connection.DbConnection;
            var command = conn.CreateCommand();

            // With QueryPassthrough on, the text comes from BuildNativeQuery on the driver
            // connection instead of EF's generated CommandText.
            if (((ExcelServicesRelationalConnection)connection).QueryPassthrough)
            {
                command.CommandText = BuildNativeQuery(conn);
            }
            else
            {
                command.CommandText = CommandText;
            }

            if (connection.CurrentTransaction != null)
            {
                // Enlisting makes the command run inside the context's current transaction; the
                // cast requires an Excel Services transaction.
                command.Transaction = (ExcelServicesTransaction)connection.CurrentTransaction.GetDbTransaction();
            }

            // Only a configured timeout is applied; null leaves the command's own default.
            var timeout = connection.CommandTimeout;
            if (timeout != null)
            {
                command.CommandTimeout = (int)timeout;
            }

            if (Parameters.Count > 0)
            {
                // Declared parameters with no values dictionary fail at once, naming only the
                // first parameter.
                if (parameterValues == null)
                {
                    throw new InvalidOperationException(
                    RelationalStrings.MissingParameterValue(Parameters[0].InvariantName));
                }

                foreach (var parameter in Parameters)
                {
                    // Each parameter looks up its own value in parameterValues and adds a matching
                    // DbParameter to the command.
                    parameter.AddDbParameter(command, parameterValues);
                }
            }

            return command;
        }

        /// <summary>
        /// Reads the VALUE of the DIALECT row in sys_sqlinfo; a missing row or any exception gives
        /// an empty string, so null is never returned.
        /// </summary>
        protected override string GetDialect(DbConnection connection)
        {
            string? dialect = null;
            try
            {
                using (ExcelServicesCommand cmd = new ExcelServicesCommand("SELECT * FROM sys_sqlinfo WHERE NAME='DIALECT'", ((ExcelServicesConnection)connection)))
                using (ExcelServicesDataReader rdr = cmd.ExecuteReader())
                {
                    if (rdr.Read())
                    {
                        dialect = rdr.GetString("VALUE");
                    }
                }
            }
            catch (Exception)
            {
                dialect = null;
            }

            if (dialect == null)
            {
                dialect = "";
            }

            return dialect;
        }
    }
}
