/*
 * Rule with code 28 that runs hJh over an hME wrapper of each statement that passes Qv. An
 * exception is recorded in the issues list rather than thrown.
 */
using System;
using System.Collections.Generic;

namespace ck200r
{
	internal sealed class huK : hIu
	{
		public huK(htJ ctx, IList<Exception> issues) : base((hDC)28, ctx)
		{
			this.issues = issues;
		}

		protected internal override void QS(hDO st)
		{
			hME ctx = new hME(st);
			try
			{
				new hJh().c(ctx);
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
