/*
 * Keeps an optional database command, which X cancels when one is set.
 */
using ralvetro;
using System.Web;
using System.Data.Common;

namespace ralvetro {
	internal class Ukp : UkQ {
		
		DbCommand command;

		public Ukp(Upa module, fzV context) : base(module, context) {
		}
		
		public void X() {
			// With no command, X does nothing.
			if(command != null) {
				command.Cancel();
			}
		}
		
	}
}
