/*
 * Holds a database command that can be cancelled on request, and does nothing when no command is
 * held.
 */
using System.Data.Common;
using rfo220k;

namespace rfo220k
{
	internal class CancelableCommandHolder : HNR
	{
		DbCommand command;

		public CancelableCommandHolder(HBg owner, SDv context) : base(owner, context)
		{
		}

		public void Cancel()
		{
			// A null command means there is nothing to cancel.
			bool b = this.command == null;
			if (!b)
			{
				this.command.Cancel();
			}
		}
	}
}
