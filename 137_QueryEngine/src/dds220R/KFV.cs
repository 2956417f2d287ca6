/*
 * Lets C cancel the held DbCommand, if there is one.
 */
using System.Data.Common;

namespace dds220R {
	internal class KFV : KFD {
		private DbCommand command;

		public KFV(KFI parent, qPB options) : base(parent, options) {
		}

		public void C() {
			// With no command set, C does nothing.
			var flag = command == null;
			if (flag == false) {
				command.Cancel();
			}
		}
    }
}
