/*
 * Extends a cancellable operation with the ability to cancel a held database command on request.
 */
using System.Data.Common;
using System.Windows.Forms;

namespace App.Failures
{
	internal class CancellableCommand : CancellableOperation
	{
		private DbCommand command;

		public CancellableCommand(IBaseContext context, DbCommandRequest request) : base(context, request)
		{
		}

		public void CancelCommand()
		{
			// With no command held, cancelling does nothing.
			bool flag = command != null;
			if (flag)
			{
				command.Cancel();
			}
		}
	}
}
