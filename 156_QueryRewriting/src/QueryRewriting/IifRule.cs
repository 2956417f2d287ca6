/*
 * Rewrites IIF with exactly three items into a CASE column, so IIF(c, a, b) becomes CASE over
 * [null, c, a, b]. Resolve returns the node unchanged if uQ rejects the name.
 */
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
	sealed class IifRule : IResolver2
	{
		public Expression Resolve(Expression2 d)
		{
			Expression ir;
			bool re = StringUtil2.uQ("IIF", d.F());
			if (!re)
			{
				ir = d;
			}
			else
			{
				AliasedColumn ci = (AliasedColumn)d;
				ExpressionList<Expression> ck = new ExpressionList<Expression>();
				ck.Add(null);
				ck.Add(ci.U().t(0));
				ck.Add(ci.U().t(1));
				ck.Add(ci.U().t(2));
				// When A() is true the CASE column also takes t(); otherwise it is built from the
				// list alone.
				re = d.A() == false;
				if (!re)
				{
					AliasedColumn cm = new AliasedColumn("CASE", ci.t(), ck);
					ir = cm;
				}
				else
				{
					AliasedColumn cl = new AliasedColumn("CASE", ck);
					ir = cl;
				}
			}
			return ir;
		}
		public bool CanResolve(Expression2 d)
		{
			bool re = d is AliasedColumn;
			bool ir;
			if (!re)
			{
				ir = false;
			}
			else
			{
				AliasedColumn ck = (AliasedColumn)d;
				ir = (StringUtil2.uQ("IIF", ((Expression2)ck).F()) && 3 == ck.U().l());
			}
			return ir;
		}
	}
}
