/*
 * Rule with code 12 that runs hKa over an hME wrapper of the statement. Unlike most rules, it
 * accepts any hOC or hOu without the Qv checks, and it records exceptions as issues.
 */
using System;
using System.Collections.Generic;

namespace ck200r
{
	internal sealed class hIL : hIu
	{
		public hIL(htJ ctx, IList<Exception> issues) : base((hDC)12, ctx)
		{
			this.issues = issues;
		}

		protected internal override void QS(hDO st)
		{
			hME ctx = new hME(st);
			try
			{
				new hKa().c(ctx);
			}
			catch (Exception item)
			{
				this.issues.Add(item);
			}
		}

		protected internal override bool QA(hDO st)
		{
			bool result = st is hOC || st is hOu;
			return result;
		}

		private IList<Exception> issues;
	}
}
