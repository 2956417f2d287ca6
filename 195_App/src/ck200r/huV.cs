/*
 * Rule with code 21 that walks a tree of hOf nodes down both the P() and V() sides. At each hOp
 * leaf it rewrites the QZ() and L() conditions through hKV.
 */
using System;
using System.Collections.Generic;

namespace ck200r
{
	internal sealed class huV : hIu
	{
		public huV(htJ ctx, IList<Exception> issues) : base((hDC)21, ctx)
		{
			this.issues = issues;
		}

		protected internal override void QS(hDO st)
		{
			try
			{
				huV.RewriteConditions((hOC)st);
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

		private static hOC RewriteConditions(hOC node)
		{
			hOC result;
			bool flag = node is hOf;
			if (flag)
			{
				hOC left = ((hOf)node).P();
				huV.RewriteConditions(left);
				hOC right = ((hOf)node).V();
				huV.RewriteConditions(right);
				result = node;
			}
			else
			{
				// A node that is neither hOf nor hOp fails this cast. The exception reaches QS and
				// is recorded as an issue, and changes already made to other parts of the tree
				// remain.
				hOp select = (hOp)node;
				hKV ctx = new hKV();
				hXp joinConditions = select.QZ();
				bool flag2 = joinConditions != null;
				if (flag2)
				{
					// One hKV instance is fed QZ() first and then L(). Each result from h() is
					// stored back before the next input is given.
					ctx.d(joinConditions);
					select.Av((hXp)ctx.h());
				}
				hXp where = select.L();
				flag2 = (where != null);
				if (flag2)
				{
					ctx.d(where);
					select.M((hXp)ctx.h());
				}
				result = select;
			}
			return result;
		}

		private IList<Exception> issues;
	}
}
