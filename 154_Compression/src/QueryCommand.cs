/*
 * Wraps one query operation and its parameter set. Execute creates the statement and opens a
 * reader on the given connection, and keeps both so that Close can release them afterwards.
 */
using System;
using System.Data.Common;

namespace Compression
{
	internal class QueryCommand
	{
		private readonly QueryOperation operation;
		private readonly SchemaContext parameters;
		private IStatement statement;
		private IResultReader reader;

		public QueryCommand(QueryOperation operation, SchemaContext parameters)
		{
			this.operation = operation;
			this.parameters = parameters;
		}

		public IResultReader Execute(ConnectionHandle connection)
		{
			statement = connection.CreateStatement(new IStatementOptions(operation, 1));
			reader = connection.ExecuteQuery(statement, parameters, 0);
			IResultReader result = reader;
			return result;
		}

		/// <summary>
		/// Closes the reader and then the statement; exceptions from either are caught and dropped,
		/// so a failed reader close still lets the statement close.
		/// </summary>
		public void Close()
		{
			bool isNull;
			Exception error;
			isNull = reader == null;
			if(!isNull)
			{
				try
				{
					reader.Close();
				}
				catch(Exception readerError)
				{
					error = readerError;
				}
			}
			isNull = statement == null;
			if(!isNull)
			{
				try
				{
					statement.Close();
				}
				catch(Exception statementError)
				{
					error = statementError;
				}
			}
		}
	}
}
