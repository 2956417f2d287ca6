/*
 * Extends the base command with a way to cancel the database command it holds.
 */
using System.Data.Common;

namespace SalesforceConnector
{
	internal class CancelableCommand : CommandBase
	{
		public CancelableCommand(IConnection connection, IExecutionContext2 context) : base(connection, context)
		{
		}
	
		public void CancelCommand()
		{
			// The method does nothing when no database command is held.
			bool flag = this.command != null;
			if (flag)
			{
				this.command.Cancel();
			}
		}
	
		private DbCommand command;
	}
}
