/*
 * One rule class serves codes 0 to 3. QS picks an htz strategy whose hVE value depends on the
 * code: code 2 gets no inner strategy, while codes 1, 0 and 3 each wrap a new hty. The chosen
 * strategy is then applied to statements that pass Qv.
 */
using System;
using System.Collections.Generic;

namespace ck200r
{
	internal sealed class hIK : hIu
	{
		public hIK(hDC rule, htJ idem, IList<Exception> issues) : base(rule, idem)
		{
			this.issues = issues;
		}

		protected internal override void QS(hDO st)
		{
			htz hubStrategy = null;
			bool flag = (hDC)2 == this.K;
			if (flag)
			{
				hubStrategy = new htz(null, this.issues, (hVE)4);
			}
			else
			{
				flag = ((hDC)1 == this.K);
				if (flag)
				{
					hubStrategy = new htz(new hty(null, this.issues), this.issues, (hVE)5);
				}
				else
				{
					flag = ((hDC)0 == this.K);
					if (flag)
					{
						hubStrategy = new htz(new hty(null, this.issues), this.issues, (hVE)6);
					}
					else
					{
						flag = ((hDC)3 == this.K);
						if (flag)
						{
							hubStrategy = new htz(new hty(null, this.issues), this.issues, (hVE)3);
						}
					}
				}
			}
			// Any other code leaves the strategy null, and the statement is left unchanged.
			flag = (hubStrategy == null);
			if (!flag)
			{
				hubStrategy.e((hOC)st, this.f);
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
