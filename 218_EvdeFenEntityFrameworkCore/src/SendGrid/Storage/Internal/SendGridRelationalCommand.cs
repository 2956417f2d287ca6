/*
 * Runs EF Core relational commands on a SendGrid ADO.NET connection. ExecuteNonQuery and
 * ExecuteReader both build a SendGridCommand through CreateCommand, open the EF connection, send
 * executing, executed and error events to the diagnostics logger, and clean up afterwards; on
 * success the reader path leaves the command and connection open so the returned
 * RelationalDataReader can read from them. CreateCommand chooses between the EF-generated text and
 * a native query and copies transaction, timeout and parameters onto the command. GetDialect asks
 * the server for its SQL dialect and returns an empty string if that fails.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using EvdeFen.EntityFrameworkCore.Storage.Internal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Data.CData.SendGrid;
using Microsoft.EntityFrameworkCore.Internal;
using Annotations;

namespace EvdeFen.EntityFrameworkCore.SendGrid.Storage.Internal {
  public class SendGridRelationalCommand : CommandBase {

    public SendGridRelationalCommand(
      RelationalCommandBuilderDependencies dependencies,
      string commandText,
      IReadOnlyList<IRelationalParameter> parameters)
       : base(dependencies, commandText, parameters) {}

    /// <summary>
    /// Returns the row count reported by the driver; the Guid made per call ties the executing,
    /// executed and error log entries together.
    /// </summary>
    public override int ExecuteNonQuery(RelationalCommandParameterObject parameterObject) {
      Guid commandId = Guid.NewGuid();
      DbContext context = parameterObject.Context;
      IRelationalConnection connection = parameterObject.Connection;
      IRelationalCommandDiagnosticsLogger logger = parameterObject.Logger;
      CommandSource commandSource = parameterObject.CommandSource;

      SendGridCommand command = CreateCommand(parameterObject.Connection, parameterObject.ParameterValues);
      // Open is called before the try block, so the CommandError logging and the finally cleanup
      // cover execution, not opening.
      connection.Open(errorsExpected: false);
      int commandResult;

      // The start time and the stopwatch feed every log call in this method.
      DateTimeOffset now = DateTimeOffset.UtcNow;
      Stopwatch stopwatch = Stopwatch.StartNew();
      try {
        if (logger != null) {
          CommandDiagnostics.LogCommandExecuting(logger, command);
        }

        commandResult = command.ExecuteNonQuery();

        logger?.CommandNonQueryExecuted(connection, command, context, commandId, connection.ConnectionId,
          commandResult, now, stopwatch.Elapsed, commandSource);
      } catch (Exception exception) {
        logger?.CommandError(
          connection, command,
          context, DbCommandMethod.ExecuteNonQuery, commandId, connection.ConnectionId, exception,
          now, stopwatch.Elapsed, commandSource);

        // Rethrows after logging, keeping the original stack trace.
        throw;
      } finally {
        // Runs on success and on failure, clearing and disposing the command before the connection
        // is closed to match the Open above.
        command.Parameters.Clear();
        command.Dispose();
        connection.Close();
      }

      return commandResult;
    }

    /// <summary>
    /// On success the returned RelationalDataReader owns the live command and open connection, and
    /// disposing it is what releases them.
    /// </summary>
    public override RelationalDataReader ExecuteReader(RelationalCommandParameterObject parameterObject) {
      IRelationalConnection connection = parameterObject.Connection;
      DbContext context = parameterObject.Context;
      IRelationalCommandDiagnosticsLogger logger = parameterObject.Logger;
      CommandSource commandSource = parameterObject.CommandSource;

      Guid commandId = Guid.NewGuid();

      SendGridCommand command = CreateCommand(parameterObject.Connection, parameterObject.ParameterValues);
      connection.Open(errorsExpected: false);

      DateTimeOffset now = DateTimeOffset.UtcNow;
      Stopwatch stopwatch = Stopwatch.StartNew();
      // Set only once the reader is built and logged, so any failure before that point takes the
      // cleanup in finally.
      bool open = false;
      try {
        if (logger != null) {
          CommandDiagnostics.LogCommandExecuting(logger, command);
        }

        var reader = command.ExecuteReader();
        RelationalDataReader result = new RelationalDataReader();
        // The wrapper receives the connection, command, reader, command id and logger so it can
        // log reads and close them on dispose.
        result.Initialize(connection, command, reader, commandId, logger);

        logger?.CommandReaderExecuted(connection, command, context,
          commandId, connection.ConnectionId, reader, now, stopwatch.Elapsed, commandSource);

        open = true;

        return result;
      } catch (Exception exception) {
        logger?.CommandError(
          connection, command,
          context, DbCommandMethod.ExecuteReader, commandId, connection.ConnectionId, exception,
          now, stopwatch.Elapsed, commandSource);
        throw;
      } finally {
        // Cleanup happens here only if the reader was never handed out; otherwise it is left to
        // the reader's disposal.
        if (!open) {
          command.Parameters.Clear();
          command.Dispose();
          connection.Close();
        }
      }
    }

    /// <summary>
    /// Defers wholly to CommandBase; CreateCommand is private to this class, so the async path does
    /// not use it or its passthrough choice.
    /// </summary>
    public override Task<RelationalDataReader> ExecuteReaderAsync(
      RelationalCommandParameterObject parameterObject,
      CancellationToken cancellationToken = default) {
      return base.ExecuteReaderAsync(parameterObject, cancellationToken);
    }

    SendGridCommand CreateCommand(
      IRelationalConnection connection,
      IReadOnlyDictionary<string, object> parameterValues) {

      // The EF connection must wrap a SendGridConnection, or this cast throws
      // InvalidCastException.
      SendGridConnection SendGridConnection = (SendGridConnection)connection.DbConnection;

      var command = SendGridConnection.CreateCommand();

      // The connection must also be a SendGridRelationalConnection; when QueryPassthrough is set,
      // the text comes from BuildNativeQuery instead of the EF-generated CommandText.
      bool queryPassthrough = ((SendGridRelationalConnection)connection).QueryPassthrough;
      if (queryPassthrough) {
        command.CommandText = BuildNativeQuery(SendGridConnection);
      } else {
        command.CommandText = CommandText;
      }

      if (connection.CurrentTransaction != null) {
        // The command joins the current EF transaction, whose DbTransaction must be a
        // SendGridTransaction.
        command.Transaction = (SendGridTransaction)connection.CurrentTransaction.GetDbTransaction();
      }

      if (connection.CommandTimeout != null) {
        // ADO.NET timeouts are in seconds; the driver default stays in place when the connection
        // has none set.
        command.CommandTimeout = (int)connection.CommandTimeout;
      }

      if (Parameters.Count > 0) {
        if (parameterValues == null) {
          // Values are required as soon as any parameter is declared; the error names the first
          // declared one.
          throw new InvalidOperationException(RelationalStrings.MissingParameterValue(Parameters[0].InvariantName));
        }

        foreach (var parameter in Parameters) {
          // Each IRelationalParameter adds its own DbParameter to the command, taking its value
          // from parameterValues.
          parameter.AddDbParameter(command, parameterValues);
        }
      }

      return command;
    }

    /// <summary>
    /// Reads the VALUE column of the sys_sqlinfo row named DIALECT; any exception from the query or
    /// the read yields null, which is turned into an empty string, so callers never receive null.
    /// </summary>
    protected override string GetDialect(DbConnection connection) {
      string dialect = null;
      try {
        using (SendGridCommand cmd = new SendGridCommand("SELECT * FROM sys_sqlinfo WHERE NAME='DIALECT'", (SendGridConnection)connection))
        using (SendGridDataReader rdr = cmd.ExecuteReader()) {
          if (rdr.Read()) {
            dialect = rdr.GetString("VALUE");
          }
        }
      } catch (Exception) {
        dialect = null;
      }
      if (dialect == null) {
        dialect = "";
      }
      return dialect;
    }
  }
}
