/*
 * Extends tFa with a Cancel call that is passed on to its held database command.
 */
using System.Data.Common;

namespace sx220t {
	internal class CancellableStatement : tFa {
		private DbCommand currentCommand;

		public CancellableStatement (tDh context, NaL options): base (context, options) { }

		public void Cancel() {
			// With no command held, Cancel returns without doing anything.
			if (currentCommand != null) {
				currentCommand.Cancel();
			}
		}
	}
}
