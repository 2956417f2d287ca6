/*
 * Rewrites IF on an AliasedColumn into a CASE column that keeps t() and holds a null entry
 * followed by every U() item unchanged, so IF(c, a, b) becomes CASE over [null, c, a, b].
 */
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
	sealed class IfRule : IResolver2
	{
		public Expression Resolve(Expression2 d)
		{
			AliasedColumn ci = (AliasedColumn)d;
			ExpressionList<Expression> ck = new ExpressionList<Expression>();
			ck.Add(null);
			using (ListEnumerator<Expression> i = ci.U().c())
			{
				while (i.MoveNext())
				{
					Expression q = i.get_Current();
					ck.Add(q);
				}
			}
			AliasedColumn fx = new AliasedColumn("CASE", ci.t(), ck);
			Expression ir = fx;
			return ir;
		}
		public bool CanResolve(Expression2 d)
		{
			bool ir = d is AliasedColumn && StringUtil2.uQ("IF", d.F());
			return ir;
		}
	}
}
