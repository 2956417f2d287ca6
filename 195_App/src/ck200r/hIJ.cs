/*
 * Rule with code 4 that, for statements passing Qv, nests hIf inside hIV inside hKL and runs the
 * outer hKL strategy on the statement with the shared context.
 */
using System;
using System.Collections.Generic;

namespace ck200r
{
	internal sealed class hIJ : hIu
	{
		public hIJ(htJ ctx, IList<Exception> issues) : base((hDC)4, ctx)
		{
			this.issues = issues;
		}

		protected internal override void QS(hDO st)
		{
			htM strategy = new hIf(null, this.issues);
			strategy = new hIV(strategy, this.issues);
			strategy = new hKL(strategy, this.issues);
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
