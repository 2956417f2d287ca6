/*
 * Cancels a held database command on request.
 */
using ProviderMetadata;

namespace ProviderMetadata
{
	internal class DbCommandCanceller : DbCommandBase
	{
		private System.Data.Common.DbCommand command;

		public DbCommandCanceller(ConnectionSettings settings, QueryOptions options) : base(settings, options) { }

		public void CancelCommand()
		{
			bool noCommand = command == null;
			// With no command held, the call returns without doing anything.
			if (!noCommand)
			{
				command.Cancel();
			}
		}
	}
}
