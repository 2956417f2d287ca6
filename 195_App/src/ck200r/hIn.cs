/*
 * Rule with code 5 that applies an hKw strategy, itself built with code 5, to statements that pass
 * the shared Qv check.
 */
using System;
using System.Collections.Generic;

namespace ck200r
{
	internal sealed class hIn : hIu
	{
		public hIn(htJ ctx, IList<Exception> issues) : base((hDC)5, ctx)
		{
			this.issues = issues;
		}

		protected internal override void QS(hDO st)
		{
			htM strategy = new hKw((hDC)5, null, this.issues);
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
