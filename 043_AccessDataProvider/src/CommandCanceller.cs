/*
 * Extends a cursor handle with a way to cancel its database command, doing nothing when none is
 * held.
 */
namespace AccessDataProvider
{
	internal class CommandCanceller : CursorHandle
	{
		public CommandCanceller(IProviderHost host, CursorRequest request) : base(host, request)
		{
		}

		public void CancelCommand()
		{
			bool flag = this.command != null;
			if (flag)
			{
				this.command.Cancel();
			}
		}

		private System.Data.Common.DbCommand command;
	}
}
