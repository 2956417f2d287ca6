/*
 * Turns a COALESCE call with more than one item into a CASE column. Resolve casts to AliasedColumn
 * without checking, so it relies on CanResolve having accepted the node first.
 */
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
	sealed class CoalesceRule : IResolver2
	{
		public Expression Resolve(Expression2 d)
		{
			Expression ir;
			bool re = StringUtil2.uQ("COALESCE", d.F());
			if (!re)
			{
				ir = d;
			}
			else
			{
				ExpressionList<Expression> ci = new ExpressionList<Expression>();
				ci.Add(null);
				AliasedColumn yp = (AliasedColumn)d;
				// Each item but the last becomes a condition/result pair, so COALESCE(a, b, c)
				// gives [null, a IsNot SqlValue.F(), a, b IsNot SqlValue.F(), b, c], with the last
				// item standing alone at the end.
				for (int dhtk2 = 0; dhtk2 < yp.U().l() - 1; dhtk2++)
				{
					Expression ab = yp.U().t(dhtk2);
					BinaryExpression g = new BinaryExpression(ab, ConditionOperator.IsNot, new VariableExpression(SqlValue.F()));
					ci.Add(g);
					ci.Add(ab);
				}
				ci.Add(yp.U().t(yp.U().l() - 1));
				// When A() is true the CASE column also gets t(); otherwise it is built from the
				// list alone.
				re = yp.A() == false;
				if (!re)
				{
					AliasedColumn clm = new AliasedColumn("CASE", yp.t(), ci);
					ir = clm;
				}
				else
				{
					AliasedColumn clm = new AliasedColumn("CASE", ci);
					ir = clm;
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
				AliasedColumn ci = (AliasedColumn)d;
				ir = (StringUtil2.uQ("COALESCE", ((Expression2)ci).F()) && ci.U().l() > 1);
			}
			return ir;
		}
	}
}
