/*
 * Extends the base query handle with a CancelQuery call that cancels its database command, and
 * does nothing while no command is set.
 */
using System.Data.Common;

namespace DataProvider
{
	internal class CancelableQuery : QueryHandleBase
	{
		private System.Data.Common.DbCommand command = null;

		public CancelableQuery(IDatabase owner, NamedItem options)
			: base(owner, options)
		{
		}

		public void CancelQuery()
		{
			if (command != null)
			{
				command.Cancel();
			}
		}
	}
}
