/*
 * Rule with code 13 that applies huQ to the statement without casting it to hOC. QA adds one
 * exclusion to Qv: an hOp whose QN() reports cc() and whose c() list holds exactly one entry is
 * skipped.
 */
using System;
using System.Collections.Generic;

namespace ck200r
{
	internal sealed class hIy : hIu
	{
		public hIy(htJ ctx, IList<Exception> issues) : base((hDC)13, ctx)
		{
			this.issues = issues;
		}

		protected internal override void QS(hDO st)
		{
			htM strategy = new huQ(null, this.issues);
			strategy.e(st, this.f);
		}

		protected internal override bool QA(hDO st)
		{
			bool flag = !hIu.Qv(st);
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				hOC q = (hOC)st;
				bool flag2 = q is hOp && q.QN().cc() && ((hOp)q).c().e() == 1;
				if (flag2)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		private IList<Exception> issues;
	}
}
