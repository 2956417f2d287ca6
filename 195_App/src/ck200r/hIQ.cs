/*
 * Rule with code 8 that applies a single hKL strategy, with no inner strategy, to statements that
 * pass the shared Qv check.
 */
using System;
using System.Collections.Generic;

namespace ck200r
{
	internal sealed class hIQ : hIu
	{
		public hIQ(htJ ctx, IList<Exception> issues) : base((hDC)8, ctx)
		{
			this.issues = issues;
		}

		protected internal override void QS(hDO st)
		{
			htM strategy = new hKL(null, this.issues);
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
