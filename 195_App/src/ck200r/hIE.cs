/*
 * Rule with code 11 that, for statements passing the shared Qv check, hands the statement and the
 * shared context to an htb strategy that reports into the issues list.
 */
using System;
using System.Collections.Generic;

namespace ck200r
{
	internal sealed class hIE : hIu
	{
		public hIE(htJ ctx, IList<Exception> issues) : base((hDC)11, ctx)
		{
			this.issues = issues;
		}

		protected internal override void QS(hDO st)
		{
			htb strategy = new htb(null, this.issues);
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
