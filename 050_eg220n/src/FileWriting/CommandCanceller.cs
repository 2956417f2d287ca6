/*
 * Cancels a held database command through DbCommand.Cancel, and does nothing when no command has
 * been set.
 */
using System.Data.Common;

namespace FileWriting
{
	internal class CommandCanceller : CommandBase
	{
		private DbCommand command;

		public CommandCanceller(ProviderConfig config, ExecutionContext context) : base(config, context)
		{
		}

		public void Cancel()
		{
			bool isNull = this.command == null;
			if (!isNull)
			{
				this.command.Cancel();
			}
		}
	}
}
