/*
 * Runs the provider's EF Core commands against a Square connection. Each execute method builds a
 * SquareCommand through CreateCommand, which sets the command text, transaction, timeout and
 * parameter values. It then opens the connection, logs creation, execution or error, and cleans
 * up. ExecuteNonQuery releases the command and closes the connection in a finally block, whereas
 * ExecuteReader hands both to the returned RelationalDataReader on success. GetDialect reads a
 * dialect name from the server's sys_sqlinfo table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.CData.Square;
using System.Threading;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;
using EvdeFen.EntityFrameworkCore.Storage.Internal;
using ScaffoldingBase;

namespace EvdeFen.EntityFrameworkCore.Square.Storage.Internal
{
	public class SquareRelationalCommand : CommandBase
	{
		public SquareRelationalCommand(RelationalCommandBuilderDependencies dependencies, string commandText, IReadOnlyList<IRelationalParameter> parameters)
			: base(dependencies, commandText, parameters)
		{
		}

		public override int ExecuteNonQuery(RelationalCommandParameterObject parameterObject)
		{
			var commandId = Guid.NewGuid();
			var context = parameterObject.Context;
			var connection = parameterObject.Connection;
			var logger = parameterObject.Logger;
			var source = parameterObject.CommandSource;

			// Failures here or in Open happen before the try block, so they skip the error logging
			// and cleanup below.
			var cdataCommand = CreateCommand(parameterObject.Connection, parameterObject.ParameterValues);
			connection.Open();
			int count;
			var startTime = DateTimeOffset.UtcNow;
			var stopwatch = System.Diagnostics.Stopwatch.StartNew();
			try
			{
				if (logger != null)
				{
					CommandDiagnosticsHelper.CommandCreating(logger, cdataCommand);
				}
				count = cdataCommand.ExecuteNonQuery();
				logger?.CommandNonQueryExecuted(connection, cdataCommand, context, commandId, connection.ConnectionId, count, startTime, stopwatch.Elapsed, source);
			}
			catch (Exception exception)
			{
				logger?.CommandError(connection, cdataCommand, context, DbCommandMethod.ExecuteNonQuery, commandId, connection.ConnectionId, exception, startTime, stopwatch.Elapsed, source);
				throw;
			}
			finally
			{
				// Runs on success and on failure: parameters are cleared before the command is
				// disposed, and the connection is closed last.
				cdataCommand.Parameters.Clear();
				cdataCommand.Dispose();
				connection.Close();
			}

			return count;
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
			RelationalDataReader relationalDataReader;
			var startTimeUtc = DateTimeOffset.UtcNow;
			var stopwatch = System.Diagnostics.Stopwatch.StartNew();
			// Set only after the reader is wrapped and its execution is logged; if anything before
			// that throws, the finally block releases the command and the connection.
			bool readerCreated = false;
			try
			{
				if (logger != null)
				{
					CommandDiagnosticsHelper.CommandCreating(logger, command);
				}
				var reader = command.ExecuteReader();
				// The RelationalDataReader takes over the command and the reader while the
				// connection stays open for reading, so none of them is closed here on success.
				relationalDataReader = new RelationalDataReader();
				relationalDataReader.Initialize(connection, command, reader, commandId, logger);
				logger?.CommandReaderExecuted(connection, command, context, commandId, connection.ConnectionId, reader, startTimeUtc, stopwatch.Elapsed, commandSource);
				readerCreated = true;
			}
			catch (Exception exception)
			{
				logger?.CommandError(connection, command, context, DbCommandMethod.ExecuteReader, commandId, connection.ConnectionId, exception, startTimeUtc, stopwatch.Elapsed, commandSource);
				throw;
			}
			finally
			{
				if (!readerCreated)
				{
					command.Parameters.Clear();
					command.Dispose();
					connection.Close();
				}
			}

			return relationalDataReader;
		}

		public override System.Threading.Tasks.Task<RelationalDataReader> ExecuteReaderAsync(
			RelationalCommandParameterObject parameterObject,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			// Async reads use CommandBase's implementation, not the synchronous override above.
			return base.ExecuteReaderAsync(parameterObject, cancellationToken);
		}

		private SquareCommand CreateCommand(IRelationalConnection connection, IReadOnlyDictionary<string, object?>? parameterValues)
		{
			var dbConn = (SquareConnection)connection.DbConnection;
			var cmd = (SquareCommand)dbConn.CreateCommand();

			// Under query passthrough the text comes from BuildNativeQuery on the Square
			// connection instead of the EF-generated CommandText.
			if (((SquareRelationalConnection)connection).QueryPassthrough == true)
			{
				cmd.CommandText = this.BuildNativeQuery(dbConn);
			}
			else
			{
				cmd.CommandText = this.CommandText;
			}
			if (connection.CurrentTransaction != null)
			{
				cmd.Transaction = (SquareTransaction)connection.CurrentTransaction.GetDbTransaction();
			}

			if (connection.CommandTimeout != null)
			{
				cmd.CommandTimeout = connection.CommandTimeout.Value;
			}
			if (this.Parameters.Count > 0)
			{
				// Parameters cannot be bound without a value dictionary; the error names the first
				// parameter.
				if (parameterValues == null)
				{
					throw new InvalidOperationException(RelationalStrings.MissingParameterValue(this.Parameters[0].InvariantName));
				}
				foreach (var parameter in this.Parameters)
				{
					// Each parameter looks up its own value in the dictionary and adds itself to
					// the command.
					parameter.AddDbParameter(cmd, parameterValues);
				}
			}

			return cmd;
		}

		/// <summary>
		/// Reads the VALUE column of the sys_sqlinfo row named DIALECT; any exception or a missing
		/// row yields an empty string rather than null.
		/// </summary>
		protected override string GetDialect(DbConnection connection)
		{
			string _dialect = null;
			try
			{
				using (var cmd = new SquareCommand("SELECT * FROM sys_sqlinfo WHERE NAME='DIALECT'", (SquareConnection)connection))
				using (var dr = cmd.ExecuteReader())
				{
					if (dr.Read())
					{
						_dialect = dr.GetString("VALUE");
					}
				}
			}
			catch (Exception ex)
			{
				_dialect = null;
			}
			if (_dialect == null)
			{
				_dialect = "";
			}
			return _dialect;
		}
	}
}
