/*
 * Rule with code 10 that applies a single hKz strategy to statements passing Qv, using the shared
 * context and issues list.
 */
using System;
using System.Collections.Generic;

namespace ck200r
{
	internal sealed class hIb : hIu
	{
		public hIb(htJ ctx, IList<Exception> issues) : base((hDC)10, ctx)
		{
			this.issues = issues;
		}

		protected internal override void QS(hDO st)
		{
			htM strategy = new hKz(null, this.issues);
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
