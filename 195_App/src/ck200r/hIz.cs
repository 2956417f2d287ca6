/*
 * Rule with code 14 that builds a huE strategy with no inner strategy and applies it to each
 * statement that passes the shared Qv check.
 */
using System;
using System.Collections.Generic;

namespace ck200r
{
	internal sealed class hIz : hIu
	{
		public hIz(htJ ctx, IList<Exception> issues) : base((hDC)14, ctx)
		{
			this.issues = issues;
		}

		protected internal override void QS(hDO st)
		{
			huE strategy = new huE(null, this.issues);
			strategy.e((hOC)st, this.f);
		}

		protected internal override bool QA(hDO st)
		{
			bool result = hIu.Qv(st);
			return result;
		}

		private IList<Exception> issues;
	}
}
