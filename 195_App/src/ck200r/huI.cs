/*
 * Rule with code 26 that passes an huw visitor, built from the shared context, to the statement's
 * AS method. Exceptions from the walk go to the issues list.
 */
using System;
using System.Collections.Generic;

namespace ck200r
{
	internal sealed class huI : hIu
	{
		public huI(htJ ctx, IList<Exception> issues) : base((hDC)26, ctx)
		{
			this.issues = issues;
		}

		protected internal override void QS(hDO st)
		{
			huw wc = new huw(this.f);
			try
			{
				st.AS(wc);
			}
			catch (Exception item)
			{
				this.issues.Add(item);
			}
		}

		protected internal override bool QA(hDO st)
		{
			bool result = hIu.Qv(st);
			return result;
		}

		private IList<Exception> issues;
	}
}
