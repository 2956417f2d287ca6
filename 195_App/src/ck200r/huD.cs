/*
 * Rule with code 22 that applies a lone hty strategy, the same type hIK nests inside htz, to
 * statements that pass Qv.
 */
using System;
using System.Collections.Generic;

namespace ck200r
{
	internal sealed class huD : hIu
	{
		public huD(htJ ctx, IList<Exception> issues) : base((hDC)22, ctx)
		{
			this.issues = issues;
		}

		protected internal override void QS(hDO st)
		{
			htM strategy = new hty(null, this.issues);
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
