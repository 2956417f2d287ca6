/*
 * Rule with code 29 that applies a single hts strategy, with no inner strategy, to statements that
 * pass the shared Qv check.
 */
using System;
using System.Collections.Generic;

namespace ck200r
{
	internal sealed class huJ : hIu
	{
		public huJ(htJ ctx, IList<Exception> issues) : base((hDC)29, ctx)
		{
			this.issues = issues;
		}

		protected internal override void QS(hDO st)
		{
			htM strategy = new hts(null, this.issues);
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
