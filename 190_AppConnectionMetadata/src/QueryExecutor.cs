/*
 * Pairs a prepared query with its parameter source, runs it on a DbSession, and keeps the command
 * and reader so Close can release them afterward.
 */
using System;
namespace App.ConnectionMetadata
{
	internal class QueryExecutor
	{
		private readonly ExecutableQuery query;
		private readonly IValueSource parameters;
		private CommandHandle command;
		private DataRecord reader;
		public QueryExecutor(ExecutableQuery query, IValueSource parameters)
		{
			this.query = query;
			this.parameters = parameters;
		}
		public DataRecord Execute(DbSession session)
		{
			this.command = session.pO(new CommandRequest(this.query, 1));
			this.reader = session.Ob(this.command, this.parameters, 0);
			DataRecord result = this.reader;
			return result;
		}
		/// <summary>
		/// Releases the reader, then the command, ignoring any exception. Only the handles from the
		/// latest Execute are held.
		/// </summary>
		public void Close()
		{
			if (this.reader != null)
			{
				try
				{
					this.reader.UT();
				}
				catch (Exception)
				{
				}
			}
			if (this.command != null)
			{
				try
				{
					this.command.GR();
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
