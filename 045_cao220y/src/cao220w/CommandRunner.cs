/*
 * Lets a caller cancel the database command this runner holds.
 */
using System.Data.Common;

namespace cao220w
{
	internal class CommandRunner : YWA
	{
		public CommandRunner(YWK owner, PBs settings) : base(owner, settings)
		{
		}

		public void Cancel()
		{
			// With no command set, Cancel returns without doing anything.
			bool flag = this.command != null;
			if (flag)
			{
				this.command.Cancel();
			}
		}

		private DbCommand command;
	}
}
