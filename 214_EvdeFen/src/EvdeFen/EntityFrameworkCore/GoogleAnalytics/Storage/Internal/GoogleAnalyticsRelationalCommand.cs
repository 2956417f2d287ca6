/*
 * Runs EF Core relational commands against a Google Analytics ADO.NET connection. ExecuteNonQuery
 * and ExecuteReader both build their command through CreateCommand, open the connection, and log
 * success or error under one fresh command id. ExecuteNonQuery always cleans up the command and
 * connection itself. ExecuteReader does so only on failure and otherwise hands them to the
 * returned RelationalDataReader. CreateCommand depends on the QueryPassthrough flag that
 * GoogleAnalyticsRelationalConnection sets when it creates its DbConnection. GetDialect reads the
 * dialect name from the provider's sys_sqlinfo table.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.CData.GoogleAnalytics;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Annotations;
using EvdeFen.EntityFrameworkCore.Storage.Internal;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;

namespace EvdeFen.EntityFrameworkCore.GoogleAnalytics.Storage.Internal
{
  /// <summary>
  /// Represents a command for reading and writing from the connectors using RelationalDataReader.
  /// </summary>.
  public class GoogleAnalyticsRelationalCommand : CommandBase
  {
    /// <summary>
    /// Constructon for GoogleAnalyticsRelationalCommand.
    /// </summary>.
    public GoogleAnalyticsRelationalCommand(
      RelationalCommandBuilderDependencies dependencies,
      string commandText,
      IReadOnlyList<IRelationalParameter> parameters)
      : base(dependencies, commandText, parameters)
    {
    }

    /// <summary>
    /// Executes the non query command and returns the number of rows modified.
    /// </summary>.
    public override int ExecuteNonQuery(RelationalCommandParameterObject parameterObject)
    {
      // One id per execution ties together the executed and error log events for this command.
      Guid commandId = Guid.NewGuid();
      var context = parameterObject.Context;
      var connection = parameterObject.Connection;
      var logger = parameterObject.Logger;
      var commandSource = parameterObject.CommandSource;
      // CreateCommand reads connection.DbConnection, the current transaction and the timeout, so
      // it must run against the same connection that is opened next.
      GoogleAnalyticsCommand cmd = CreateCommand(parameterObject.Connection, parameterObject.ParameterValues);

      connection.Open();
      int result;
      // The start time and stopwatch feed the duration reported in both the success and the error
      // log events.
      var startTime = DateTimeOffset.UtcNow;
      var stopwatch = Stopwatch.StartNew();
      try
      {
        if (logger != null)
          CommandDiagnostics.e(logger, cmd);
        result = cmd.ExecuteNonQuery();
        logger?.CommandNonQueryExecuted(connection, (DbCommand)cmd, context, commandId, connection.ConnectionId, result, startTime, stopwatch.Elapsed, commandSource);
      }
      catch (Exception exception)
      {
        // The error is logged with its elapsed time, then rethrown unchanged so callers still see
        // the provider's exception.
        logger?.CommandError(connection, (DbCommand)cmd, context, DbCommandMethod.ExecuteNonQuery, commandId, connection.ConnectionId, exception, startTime, stopwatch.Elapsed, commandSource);
        throw;
      }
      finally
      {
        // This runs on success and on failure: parameters are cleared, the command is disposed and
        // the connection closed, so each call opens and closes the connection once.
        cmd.Parameters.Clear();
        cmd.Dispose();
        connection.Close();
      }

      return result;
    }

    /// <summary>
    /// Executes the reader command and returns a RelationalDataReader.
    /// </summary>.
    /// <remarks>
    /// See <see href="https://aka.ms/efcore-docs-providers">Implementation of database providers and extensions</see>
    /// for more information and examples.
    /// </remarks>
    public override RelationalDataReader ExecuteReader(
      RelationalCommandParameterObject parameterObject)
    {
      var connection = parameterObject.Connection;
      var context = parameterObject.Context;
      var logger = parameterObject.Logger;
      var commandSource = parameterObject.CommandSource;
      Guid commandId = Guid.NewGuid();
      GoogleAnalyticsCommand cmd = CreateCommand(parameterObject.Connection, parameterObject.ParameterValues);

      connection.Open();
      var startTime = DateTimeOffset.UtcNow;
      var stopwatch = Stopwatch.StartNew();
      // Records whether the command and connection were handed to the RelationalDataReader; the
      // finally block releases them only when that did not happen.
      bool success = false;
      RelationalDataReader result;
      try
      {
        if (logger != null)
          CommandDiagnostics.e(logger, cmd);
        DbDataReader reader = cmd.ExecuteReader();
        result = new RelationalDataReader();
        // Initialize passes the command, connection and reader to the RelationalDataReader, which
        // releases them once the caller is done reading.
        result.Initialize(connection, (DbCommand)cmd, reader, commandId, logger);
        logger?.CommandReaderExecuted(connection, (DbCommand)cmd, context, commandId, connection.ConnectionId, reader, startTime, stopwatch.Elapsed, commandSource);
        success = true;
      }
      catch (Exception exception)
      {
        logger?.CommandError(connection, (DbCommand)cmd, context, DbCommandMethod.ExecuteReader, commandId, connection.ConnectionId, exception, startTime, stopwatch.Elapsed, commandSource);
        throw;
      }
      finally
      {
        if (!success)
        {
	        cmd.Parameters.Clear();
	        cmd.Dispose();
	        connection.Close();
        }
      }

      return result;
    }

    /// <summary>
    /// Executes the reader command asynchronously using the base implementation.
    /// </summary>.
    public override Task<RelationalDataReader> ExecuteReaderAsync(
      RelationalCommandParameterObject parameterObject,
      CancellationToken cancellationToken)
    {
      // Asynchronous reads go straight to the CommandBase implementation.
      return base.ExecuteReaderAsync(parameterObject, cancellationToken);
    }

    /// <summary>
    /// Requires a GoogleAnalyticsRelationalConnection whose DbConnection is a
    /// GoogleAnalyticsConnection; either cast throws InvalidCastException otherwise.
    /// </summary>
    private GoogleAnalyticsCommand CreateCommand(
      IRelationalConnection connection,
      IReadOnlyDictionary<string, object> parameterValues)
    {
      GoogleAnalyticsConnection dataConnection = (GoogleAnalyticsConnection)connection.DbConnection;
      GoogleAnalyticsCommand cmd = dataConnection.CreateCommand();
      // When the connection found Query Passthrough set to true, the text comes from
      // BuildNativeQuery instead of this command's CommandText.
      if (((GoogleAnalyticsRelationalConnection)connection).QueryPassthrough)
      {
        cmd.CommandText = BuildNativeQuery(dataConnection);
      }
      else
      {
        cmd.CommandText = this.CommandText;
      }
      // Enlists the command in EF's current transaction, whose underlying DbTransaction must be a
      // GoogleAnalyticsTransaction.
      if (connection.CurrentTransaction != null)
        cmd.Transaction = (GoogleAnalyticsTransaction)connection.CurrentTransaction.GetDbTransaction();
      // The provider's default timeout is overridden only when a timeout was configured on the
      // connection.
      if (connection.CommandTimeout.HasValue)
        cmd.CommandTimeout = connection.CommandTimeout.Value;
      if (this.Parameters.Count > 0)
      {
        // A command with parameters but no value dictionary fails early, naming the first declared
        // parameter; with p0 and p1 declared, the message names p0.
        if (parameterValues == null)
          throw new InvalidOperationException(RelationalStrings.MissingParameterValue(this.Parameters[0].InvariantName));
        foreach (IRelationalParameter parameter in this.Parameters)
        {
          // Each parameter looks up its value in the dictionary by name and adds a DbParameter to
          // cmd.
          parameter.AddDbParameter((DbCommand)cmd, parameterValues);
        }
      }

      return cmd;
    }

    /// <summary>
    /// The SQL dialect of the data source's underlying database.
    /// </summary>
    protected override string GetDialect(DbConnection connection)
    {
      string dialect = null;
      try
      {
        using (GoogleAnalyticsCommand dialectCommand = new GoogleAnalyticsCommand("SELECT * FROM sys_sqlinfo WHERE NAME='DIALECT'", (GoogleAnalyticsConnection)connection))
        using (GoogleAnalyticsDataReader dialectSupportDataReader = dialectCommand.ExecuteReader())
        {
          // Only the first matching row is read, and its VALUE column is taken as the dialect.
          if (dialectSupportDataReader.Read())
          {
            dialect = dialectSupportDataReader.GetString("VALUE");
          }
        }
      } 
      catch (Exception)
      {
        dialect = null;
      }

      // A failed query or a missing row both end up here, so callers get an empty string and never
      // null.
      if (dialect == null)
        dialect = "";

      return dialect;
    }
  }
}
