/*
 * Expands NULLIF with exactly two items into a CASE column of condition/result pairs. With v a
 * VariableExpression of SqlValue.F(), NULLIF(a, b) becomes [null, a Is v AND b Is v, v, a Is v OR
 * b Is v, a, a NotEqual b, a, v]. The two Is tests come before the NotEqual test, and v is also
 * the final entry. Each use of v is a separately built VariableExpression.
 */
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
	sealed class NullIfRule : IResolver2
	{
		public Expression Resolve(Expression2 d)
		{
			Expression ir;
			bool re = StringUtil2.uQ("NULLIF", d.F());
			if (!re)
			{
				ir = d;
			}
			else
			{
				AliasedColumn ci = (AliasedColumn)d;
				ExpressionList<Expression> fz = new ExpressionList<Expression>();
				fz.Add(null);
				LogicalCondition fy = new LogicalCondition(new BinaryExpression(ci.U().t(0), ConditionOperator.Is, new VariableExpression(SqlValue.F())), LogicalOperator.And, new BinaryExpression(ci.U().t(1), ConditionOperator.Is, new VariableExpression(SqlValue.F())));
				fz.Add(fy);
				LogicalCondition fx = new LogicalCondition(new BinaryExpression(ci.U().t(0), ConditionOperator.Is, new VariableExpression(SqlValue.F())), LogicalOperator.Or, new BinaryExpression(ci.U().t(1), ConditionOperator.Is, new VariableExpression(SqlValue.F())));
				VariableExpression xu = new VariableExpression(SqlValue.F());
				fz.Add(xu);
				fz.Add(fx);
				fz.Add(ci.U().t(0));
				BinaryExpression fv = new BinaryExpression(ci.U().t(0), ConditionOperator.NotEqual, ci.U().t(1));
				fz.Add(fv);
				fz.Add(ci.U().t(0));
				VariableExpression f = new VariableExpression(SqlValue.F());
				fz.Add(f);
				// When A() is true the CASE column also takes t(); otherwise it is built from the
				// list alone.
				re = d.A() == false;
				if (!re)
				{
					AliasedColumn ck = new AliasedColumn("CASE", ci.t(), fz);
					ir = ck;
				}
				else
				{
					AliasedColumn cl = new AliasedColumn("CASE", fz);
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
				AliasedColumn fz = (AliasedColumn)d;
				ir = (StringUtil2.uQ("NULLIF", ((Expression2)fz).F()) && 2 == fz.U().l());
			}
			return ir;
		}
	}
}
