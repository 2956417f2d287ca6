/*
 * Runs EF Core relational commands against a JSON ADO.NET connection. ExecuteNonQuery and
 * ExecuteReader both build a driver command through CreateCommand, open the connection, log the
 * parameters and then either a success event or an error event, sharing one command id and one
 * elapsed time. CreateCommand chooses the command text, either the EF-generated SQL or a native
 * query when passthrough is on, and binds the transaction, the timeout and the parameters. A
 * non-query always releases its command and connection before returning. A reader keeps both open
 * on success, because the returned wrapper owns them from then on. GetDialect reads the dialect
 * name from the driver's sys_sqlinfo table.
 */
using Annotations;
using EvdeFen.EntityFrameworkCore.Storage.Internal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.CData.JSON;
using System.Data.Common;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace EvdeFen.EntityFrameworkCore.JSON.Storage.Internal
{
    public class JSONRelationalCommand : CommandBase
    {
        public JSONRelationalCommand(RelationalCommandBuilderDependencies dependencies, string commandText, IReadOnlyList<IRelationalParameter> parameters) : base(dependencies, commandText, parameters) { }

        public override int ExecuteNonQuery(RelationalCommandParameterObject parameterObject)
        {
            // One id ties this call's parameter, executed and error log events together.
            Guid guid = Guid.NewGuid();
            DbContext context = parameterObject.Context;
            IRelationalConnection connection = parameterObject.Connection;
            IRelationalCommandDiagnosticsLogger logger = parameterObject.Logger;
            CommandSource commandSource = parameterObject.CommandSource;
            // Built before the connection opens; CreateCommand reads the current transaction and
            // timeout from connection.
            JSONCommand command = this.CreateCommand(parameterObject.Connection, (IReadOnlyDictionary<string, object>)parameterObject.ParameterValues);
            connection.Open();
            int num3;
            // The start time and the stopwatch feed the timing reported in both the executed and
            // the error events.
            DateTimeOffset utcNow = DateTimeOffset.UtcNow;
            Stopwatch stopwatch = Stopwatch.StartNew();
            try
            {
                if (logger != null)
                    CommandLogExtensions.LogCommandParameters(logger, command);
                // The result is the driver's affected-row count, returned unchanged to the caller.
                int num5 = command.ExecuteNonQuery();
                if (logger != null)
                    logger.CommandNonQueryExecuted(connection, (DbCommand)command, context, guid, connection.ConnectionId, num5, utcNow, stopwatch.Elapsed, commandSource);
                num3 = num5;
            }
            catch (Exception ex)
            {
                if (logger != null)
                    logger.CommandError(connection, (DbCommand)command, context, DbCommandMethod.ExecuteNonQuery, guid, connection.ConnectionId, ex, utcNow, stopwatch.Elapsed, commandSource);
                // A bare throw rethrows the original exception with its stack after it has been
                // logged.
                throw;
            }
            finally
            {
                // Runs on success and on failure, so the command is released and the connection
                // closed before the method returns or rethrows.
                command.Parameters.Clear();
                command.Dispose();
                connection.Close();
            }
            return num3;
        }

        /// <summary>
        /// Returns a RelationalDataReader that stays attached to the open command and connection;
        /// disposing it closes the reader, clears and disposes the command and closes the
        /// connection.
        /// </summary>
        public override RelationalDataReader ExecuteReader(RelationalCommandParameterObject parameterObject)
        {
            IRelationalConnection connection = parameterObject.Connection;
            DbContext context = parameterObject.Context;
            IRelationalCommandDiagnosticsLogger logger = parameterObject.Logger;
            CommandSource commandSource = parameterObject.CommandSource;
            Guid commandId = Guid.NewGuid();
            JSONCommand cmd = this.CreateCommand(parameterObject.Connection, (IReadOnlyDictionary<string, object>)parameterObject.ParameterValues);
            connection.Open();
            DateTimeOffset utcNow = DateTimeOffset.UtcNow;
            Stopwatch stopwatch = Stopwatch.StartNew();
            // Set to true only after the reader is wrapped and logged; the finally block uses it
            // to decide who cleans up.
            bool flag = false;
            RelationalDataReader relationalDataReader;
            try
            {
                if (logger != null)
                    CommandLogExtensions.LogCommandParameters(logger, cmd);
                DbDataReader reader = cmd.ExecuteReader();
                RelationalDataReader result = new RelationalDataReader();
                // The wrapper takes over the command, the driver reader and the logger, so on
                // success it owns their lifetime.
                result.Initialize(connection, (DbCommand)cmd, reader, commandId, logger);
                if (logger != null)
                    logger.CommandReaderExecuted(connection, (DbCommand)cmd, context, commandId, connection.ConnectionId, reader, utcNow, stopwatch.Elapsed, commandSource);
                flag = true;
                relationalDataReader = result;
            }
            catch (Exception ex)
            {
                if (logger != null)
                    logger.CommandError(connection, (DbCommand)cmd, context, DbCommandMethod.ExecuteReader, commandId, connection.ConnectionId, ex, utcNow, stopwatch.Elapsed, commandSource);
                throw;
            }
            finally
            {
                // On failure nothing owns the command yet, so it is released here; on success the
                // wrapper does this later.
                if (!flag)
                {
                    cmd.Parameters.Clear();
                    cmd.Dispose();
                    connection.Close();
                }
            }
            return relationalDataReader;
        }

        public override Task<RelationalDataReader> ExecuteReaderAsync(RelationalCommandParameterObject parameterObject, CancellationToken cancellationToken = default(CancellationToken))
        {
            return base.ExecuteReaderAsync(parameterObject, cancellationToken);
        }

        /// <summary>
        /// Builds a driver command for this command's text and parameters. The casts require
        /// connection to be a JSONRelationalConnection whose DbConnection is a JSONConnection.
        /// </summary>
        private JSONCommand CreateCommand(IRelationalConnection connection, IReadOnlyDictionary<string, object> parameterValues)
        {
            JSONConnection dbConnection = (JSONConnection)connection.DbConnection;

            JSONCommand jsonCommand;
            jsonCommand = dbConnection.CreateCommand();

            // With query passthrough on, the text comes from BuildNativeQuery for this connection
            // instead of the EF-generated CommandText.
            if (((JSONRelationalConnection)connection).QueryPassthrough)
                jsonCommand.CommandText = this.BuildNativeQuery(dbConnection);
            else
                jsonCommand.CommandText = this.CommandText;

            // Enlists the command in the active EF transaction, whose underlying DbTransaction
            // must be a JSONTransaction.
            if (connection.CurrentTransaction != null)
                jsonCommand.Transaction = (JSONTransaction)connection.CurrentTransaction.GetDbTransaction();
            if (connection.CommandTimeout.HasValue)
                jsonCommand.CommandTimeout = connection.CommandTimeout.Value;
            // Commands without parameters skip binding, so a null parameterValues is an error only
            // when there is something to bind; the message names the first parameter.
            if (this.Parameters.Count > 0)
            {
                if (parameterValues == null)
                    throw new InvalidOperationException(RelationalStrings.MissingParameterValue((object)this.Parameters[0].InvariantName));
                // Each relational parameter looks up its own value in parameterValues and adds a
                // DbParameter to jsonCommand.
                foreach (IRelationalParameter parameter in this.Parameters)
                    parameter.AddDbParameter((DbCommand)jsonCommand, parameterValues);
            }
            return jsonCommand;
        }

        /// <summary>
        /// Asks the driver for its dialect by reading the VALUE column of the DIALECT row in
        /// sys_sqlinfo. Any exception or a missing row yields an empty string, so the result is
        /// never null.
        /// </summary>
        protected override string GetDialect(DbConnection connection)
        {
            string value = null;

            try
            {
                // The reader and command created here are disposed once the query completes.
                using (JSONCommand command = new JSONCommand("SELECT * FROM sys_sqlinfo WHERE NAME='DIALECT'", (JSONConnection)connection))
                using (JSONDataReader reader = command.ExecuteReader())
                {
                    // Only the first matching row is read.
                    if (reader.Read())
                    {
                        value = reader.GetString("VALUE");
                    }
                }
            }
            catch (Exception)
            {
                value = null;
            }

            if (value == null)
                value = "";
            return value;           
        }
    }
}
