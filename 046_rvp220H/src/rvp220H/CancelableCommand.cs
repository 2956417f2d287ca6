/*
 * Holds a database command and lets callers cancel it through S.
 */
using System.Windows.Forms;

namespace rvp220H
{
	internal class CancelableCommand : SYh
	{
		// Fields
		private System.Data.Common.DbCommand command;

		// Constructors
		public CancelableCommand(Sgu owner, CeX context) : base(owner, context)
		{
		}

		// Methods
		public void S()
		{
			// With no command set, S returns without doing anything.
			bool noCommand = command == null;
			if (!noCommand)
			{
				command.Cancel();
			}
		}
	}
}
