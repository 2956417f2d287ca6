/*
 * Renames a call matching "STDEVP_POP" to STDEVP, keeping t() and every U() item in order. Resolve
 * casts without checking, so it expects CanResolve to have passed first.
 */
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
	sealed class StdDevPopRule : IResolver2
	{
		public Expression Resolve(Expression2 d)
		{
			AliasedColumn ci = (AliasedColumn)d;
			ExpressionList<Expression> ck = new ExpressionList<Expression>();
			using (ListEnumerator<Expression> i = ci.U().c())
			{
				while (i.MoveNext())
				{
					Expression q = i.get_Current();
					ck.Add(q);
				}
			}
			AliasedColumn fx = new AliasedColumn("STDEVP", ci.t(), ck);
			Expression ir = fx;
			return ir;
		}
		public bool CanResolve(Expression2 d)
		{
			bool ir = d is AliasedColumn && StringUtil2.uQ("STDEVP_POP", d.F());
			return ir;
		}
	}
}
