/*
 * Runs EF Core relational commands against the API ADO.NET provider. Both synchronous execute
 * paths build a provider command through CreateCommand and open the EF connection. When a logger
 * is present they log creation, execution and errors, and any failure is rethrown unchanged.
 * ExecuteNonQuery releases the command and connection before returning, while ExecuteReader hands
 * them to the returned RelationalDataReader on success. GetDialect looks up the server's dialect
 * string with a catalog query.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.CData.API;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Annotations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using EvdeFen.EntityFrameworkCore.Storage.Internal;

namespace EvdeFen.EntityFrameworkCore.API.Storage.Internal
{
    public class APIRelationalCommand : CommandBase
    {
        public APIRelationalCommand(
            RelationalCommandBuilderDependencies dependencies,
            string commandText,
            IReadOnlyList<IRelationalParameter> parameters)
            : base(dependencies, commandText, parameters)
        {
        }

        public override int ExecuteNonQuery(RelationalCommandParameterObject parameterObject)
        {
            // A fresh id for each call ties the executed and error log events to this one command.
            Guid commandId = Guid.NewGuid();
            DbContext context = parameterObject.Context;

            IRelationalConnection connection = parameterObject.Connection;
            IRelationalCommandDiagnosticsLogger logger = parameterObject.Logger;
            CommandSource commandSource = parameterObject.CommandSource;
            APICommand command = CreateCommand(parameterObject.Connection, parameterObject.ParameterValues);

            // The connection is opened before the timestamp and stopwatch start, so the logged
            // duration covers execution only, not opening.
            connection.Open();

            int result;
            DateTimeOffset now = DateTimeOffset.UtcNow;
            Stopwatch stopwatch = Stopwatch.StartNew();
            try
            {
                if (logger != null)
                    CommandDiagnosticsHelper.CommandCreating(logger, command);

                result = command.ExecuteNonQuery();

                if (logger != null)
                    logger.CommandNonQueryExecuted(connection, command, context, commandId, connection.ConnectionId, result, now, stopwatch.Elapsed, commandSource);
            }
            catch (Exception exception)
            {
                if (logger != null)
                    logger.CommandError(connection, command, context, DbCommandMethod.ExecuteNonQuery, commandId, connection.ConnectionId, exception, now, stopwatch.Elapsed, commandSource);

                throw;
            }
            finally
            {
                // Runs on success and failure alike: parameters are cleared before the command is
                // disposed, and the connection is closed to balance the Open above.
                command.Parameters.Clear();
                command.Dispose();
                connection.Close();
            }

            return result;
        }

        public override RelationalDataReader ExecuteReader(RelationalCommandParameterObject parameterObject)
        {
            IRelationalConnection connection = parameterObject.Connection;
            DbContext context = parameterObject.Context;
            IRelationalCommandDiagnosticsLogger logger = parameterObject.Logger;
            CommandSource commandSource = parameterObject.CommandSource;
            Guid commandId = System.Guid.NewGuid();
            APICommand command = CreateCommand(parameterObject.Connection, parameterObject.ParameterValues);

            connection.Open();

            DateTimeOffset now = DateTimeOffset.UtcNow;
            Stopwatch stopwatch = Stopwatch.StartNew();
            // Set only after the reader has been wrapped and logged; the finally block uses it to
            // decide who releases the command and connection.
            bool releaseConnection = false;
            RelationalDataReader readerResult;

            try
            {
                if (logger != null)
                    CommandDiagnosticsHelper.CommandCreating(logger, command);

                DbDataReader reader = command.ExecuteReader();

                // On success the command, reader and open connection pass to the
                // RelationalDataReader, which releases them when it is disposed, so the caller
                // must dispose the returned reader.
                readerResult = new RelationalDataReader();
                readerResult.Initialize(connection, command, reader, commandId, logger);

                if (logger != null)
                    logger.CommandReaderExecuted(connection, command, context, commandId, connection.ConnectionId, reader, now, stopwatch.Elapsed, commandSource);

                releaseConnection = true;
            }
            catch (Exception exception)
            {
                if (logger != null)
                    logger.CommandError(connection, command, context, DbCommandMethod.ExecuteReader, commandId, connection.ConnectionId, exception, now, stopwatch.Elapsed, commandSource);

                throw;
            }
            finally
            {
                // Only a failed execution cleans up here; a successful one leaves the connection
                // open for reading.
                if (!releaseConnection)
                {
                    command.Parameters.Clear();
                    command.Dispose();
                    connection.Close();
                }
            }

            return readerResult;
        }

        public override Task<RelationalDataReader> ExecuteReaderAsync(
            RelationalCommandParameterObject parameterObject,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The async path is not customised and uses the base command's implementation.
            return base.ExecuteReaderAsync(parameterObject, cancellationToken);
        }

        /// <summary>
        /// Builds the provider command for one execution. connection.DbConnection must be an
        /// APIConnection and the EF connection an APIRelationalConnection, otherwise the casts
        /// throw. The command text comes from BuildNativeQuery when QueryPassthrough is on, and
        /// from the EF-generated CommandText otherwise.
        /// </summary>
        private APICommand CreateCommand(IRelationalConnection connection,
            IReadOnlyDictionary<string, object> parameterValues)
        {
            APIConnection con = (APIConnection)connection.DbConnection;
            APICommand command = con.CreateCommand();

            if (((APIRelationalConnection)connection).QueryPassthrough)
            {
                command.CommandText = this.BuildNativeQuery(con);
            }
            else
            {
                command.CommandText = CommandText;
            }

            // The EF transaction is unwrapped to its ADO.NET transaction, which must be an
            // APITransaction, so the command runs inside it; the timeout is likewise copied only
            // when set.
            if (connection.CurrentTransaction != null)
            command.Transaction = (APITransaction) ((IDbContextTransaction) connection.CurrentTransaction)
                .GetDbTransaction();
            if (connection.CommandTimeout != null)
                command.CommandTimeout = (int) connection.CommandTimeout;

            // Declared parameters need a value dictionary, and a null one fails at once, naming
            // the first parameter; commands without parameters accept null. Each parameter then
            // adds its own DbParameter, taking its value from the dictionary.
            if (Parameters.Count > 0)
            {
                if (parameterValues == null)
                    throw new InvalidOperationException(
                        RelationalStrings.MissingParameterValue(Parameters[0].InvariantName));

                foreach (IRelationalParameter relationalParameter in Parameters)
                    relationalParameter.AddDbParameter(command, parameterValues);
            }

            return command;
        }

        /// <summary>
        /// Reads the VALUE column of the sys_sqlinfo row named DIALECT on the given connection,
        /// which is not opened here. Any exception or a missing row yields an empty string, so
        /// callers never receive null.
        /// </summary>
        protected override string GetDialect(DbConnection connection)
        {
            string dialect = null;

            try
            {
                using (APICommand sqlInfoCommand =
                    new APICommand(
                        "SELECT * FROM sys_sqlinfo WHERE NAME='DIALECT'",
                        (APIConnection) connection))
                using (APIDataReader sqlInfo = sqlInfoCommand.ExecuteReader())
                {
                    if (sqlInfo.Read())
                    {
                        dialect = sqlInfo.GetString("VALUE");
                    }
                }
            }
            catch (Exception)
            {
                dialect = null;
            }

            if (dialect == null) dialect = "";

            return dialect;
        }
    }
}
