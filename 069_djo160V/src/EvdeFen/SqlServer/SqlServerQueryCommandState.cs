/*
 * Runs a query against the backing database and streams its rows to the client. It builds the
 * command text, prepares it, opens a reader and passes the provider to SendRows. Any failure on
 * that path is rethrown as SqlServerException code 20.
 */
using System;

using EvdeFen.Core;
using EvdeFen.TDSConnector;

namespace EvdeFen.SqlServer
{
	internal sealed class SqlServerQueryCommandState : CommandState
	{
		public override void Execute(DataRoute dataRoute, Statement statement, object[] obj)
		{
			try
			{
				SqlServerBulkCopyRowProvider provider = null;
				String commandText = dataRoute.GetCommandText(statement, false);
				DBCommand command = dataRoute.PrepareCommand(commandText);
				provider = this.ExecuteReader(dataRoute, statement, 0, command, null);
				this.SendRows(dataRoute, provider, 0, true);
			}
			catch (Exception exception)
			{
				throw new SqlServerException(20, ExceptionAdapter.ToString(exception));
			}
		}
	}
}
