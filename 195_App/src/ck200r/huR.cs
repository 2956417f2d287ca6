/*
 * Rule with code 17 that runs hJC over an hME wrapper of the statement. Its QA repeats Qv's hOC
 * and non-empty Qm() checks but drops the QN() null check, so statements without one still
 * qualify.
 */
using System;
using System.Collections.Generic;

namespace ck200r
{
	internal sealed class huR : hIu
	{
		public huR(htJ ctx, IList<Exception> issues) : base((hDC)17, ctx)
		{
			this.issues = issues;
		}

		protected internal override void QS(hDO st)
		{
			hME ctx = new hME(st);
			try
			{
				new hJC().c(ctx);
			}
			catch (Exception item)
			{
				this.issues.Add(item);
			}
		}

		protected internal override bool QA(hDO st)
		{
			bool result;
			bool flag = !(st is hOC);
			if (flag)
			{
				result = false;
			}
			else
			{
				bool flag2 = st.Qm().e() == 0;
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
