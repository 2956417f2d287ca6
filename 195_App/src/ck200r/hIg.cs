/*
 * Rule with code 7 that runs htE over an hME wrapper of each statement that passes Qv, recording
 * any thrown exception in the issues list instead of propagating it.
 */
using System;
using System.Collections.Generic;

namespace ck200r
{
	internal sealed class hIg : hIu
	{
		public hIg(htJ ctx, IList<Exception> issues) : base((hDC)7, ctx)
		{
			this.issues = issues;
		}

		protected internal override void QS(hDO st)
		{
			hME ctx = new hME(st);
			try
			{
				new htE().c(ctx);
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
