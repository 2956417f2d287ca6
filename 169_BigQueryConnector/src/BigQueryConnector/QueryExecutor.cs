/*
 * Holds a parsed command and its parameters, runs them against a Database, and keeps the command
 * and reader so Close can release them afterwards.
 */
using System;

namespace BigQueryConnector
{
	internal class QueryExecutor
	{
		private readonly SqlParser query;

		private readonly ParameterSet parameters;

		private DbCommandRef command;

		private DataReader reader;

		public QueryExecutor(SqlParser query, ParameterSet parameters)
		{
			this.query = query;
			this.parameters = parameters;
		}

		public DataReader Execute(Database database)
		{
			command = database.PT(new ConnectionParameter(query, 1));
			reader = database.jH(command, parameters, 0);
			DataReader result = reader;
			return result;
		}

		/// <summary>
		/// Exceptions from either step are swallowed, and the command step still runs when the
		/// reader step fails.
		/// </summary>
		public void Close()
		{
			Exception ex;
			if (reader != null)
			{
				try
				{
					reader.ae();
				}
				catch (Exception ex2)
				{
					ex = ex2;
				}
			}
			if (command != null)
			{
				try
				{
					command.Ko();
				}
				catch (Exception ex3)
				{
					ex = ex3;
				}
			}
		}
	}
}
