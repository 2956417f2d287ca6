/*
 * Rule with code 24 that chains hKw (code 24), hIf, hIV and hKL and applies the outermost strategy
 * to the statement. It applies only when an huM walk finds an hXf condition. If the walk throws,
 * the exception is recorded and the flags gathered so far still decide.
 */
using System;
using System.Collections.Generic;

namespace ck200r
{
	internal sealed class huO : hIu
	{
		public huO(htJ ctx, IList<Exception> issues) : base((hDC)24, ctx)
		{
			this.issues = issues;
		}

		protected internal override void QS(hDO st)
		{
			htM strategy = new hKw((hDC)24, null, this.issues);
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
			bool result = calculator.c();
			return result;
		}

		private IList<Exception> issues;
	}
}
