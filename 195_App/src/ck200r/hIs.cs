/*
 * Rule with code 6 that runs hIa over an hME wrapper of each statement that passes Qv. Any
 * exception is added to the issues list and normalization continues.
 */
using System;
using System.Collections.Generic;

namespace ck200r
{
	internal sealed class hIs : hIu
	{
		public hIs(htJ ctx, IList<Exception> issues) : base((hDC)6, ctx)
		{
			this.issues = issues;
		}

		protected internal override void QS(hDO st)
		{
			hME ctx = new hME(st);
			try
			{
				new hIa().c(ctx);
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
