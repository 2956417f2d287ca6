/*
 * Immutable pair of a Reference target and an Expression context. Both are fixed by the
 * constructor and returned unchanged by the two accessors.
 */
using System.Data.Odbc;
using System.Data.Common;
using System.Transactions;

namespace Archiving {
	public sealed class Binding {
		private readonly Reference target;
		private readonly Expression context;

		public Binding(Reference target, Expression context) {
			this.target = target;
			this.context = context;
		}

		public Reference Target() {
			Reference result;

			result = this.target;
			return result;
		}

		public Expression Context() {
			Expression result;

			result = this.context;
			return result;
		}

	}
}
