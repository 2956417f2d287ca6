/*
 * Rule with code 23 that mirrors huO, chaining hKw (code 23), hIf, hIV and hKL. It applies only
 * when the huM walk finds an hXD condition, read through g(). A walk that throws is recorded, and
 * the flags collected so far still decide.
 */
using System;
using System.Collections.Generic;

namespace ck200r
{
	internal sealed class huX : hIu
	{
		public huX(htJ ctx, IList<Exception> issues) : base((hDC)23, ctx)
		{
			this.issues = issues;
		}

		protected internal override void QS(hDO st)
		{
			htM strategy = new hKw((hDC)23, null, this.issues);
			strategy = new hIf(strategy, this.issues);
			strategy = new hIV(strategy, this.issues);
			strategy = new hKL(strategy, this.issues);
			strategy.e((hOC)st, this.f);
		}

		protected internal override bool QA(hDO st)
		{
			huM calculator = new huM();
			try
			{
				st.AS(calculator);
			}
			catch (Exception item)
			{
				this.issues.Add(item);
			}
			bool result = calculator.g();
			return result;
		}

		private IList<Exception> issues;
	}
}
