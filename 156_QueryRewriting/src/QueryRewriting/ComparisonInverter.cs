/*
 * Rewrites each condition by walking AND/OR trees of LogicalCondition and mirroring the operator
 * of every comparison whose N() side is a ColumnReference and whose U() side is a
 * VariableExpression.
 */
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
	sealed class ComparisonInverter : SqlTreeRewriter
	{
		protected sealed override PredicateNode RewriteCondition(PredicateNode d)
		{
			PredicateNode ir = Invert(d);
			return ir;
		}
		private static PredicateNode Invert(PredicateNode d)
		{
			PredicateNode ir = d;
			if (d is LogicalCondition)
			{
				LogicalCondition ic = (LogicalCondition)d;
				Expression j = ic.GetLeft();
				Expression r = ic.GetRight();
				// Both branches are rewritten recursively and recombined with the same kind, so a
				// new LogicalCondition is built even when nothing inside changed.
				if (j is PredicateNode)
				{
					j = ComparisonInverter.Invert((PredicateNode)j);
				}
				if (r is PredicateNode)
				{
					r = ComparisonInverter.Invert((PredicateNode)r);
				}
				ir = new LogicalCondition(j, ic.GetKind(), r);
			}
			else if (d is BinaryExpression)
			{
				BinaryExpression iss = (BinaryExpression)d;
				if (iss.N() is ColumnReference && iss.U() is VariableExpression)
				{
					// The new node puts N() first and U() last with the ordering operator
					// mirrored, so LessThan becomes GreaterThan and LessThanOrEqual becomes
					// GreaterThanOrEqual. Equal and NotEqual keep their operator, and any other
					// operator leaves the node as it was.
					switch(iss.G())
					{
					case ConditionOperator.Equal:
						ir = new BinaryExpression(iss.N(), ConditionOperator.Equal, iss.U());
						break;
					case ConditionOperator.LessThanOrEqual:
						ir = new BinaryExpression(iss.N(), ConditionOperator.GreaterThanOrEqual, iss.U());
						break;
					case ConditionOperator.LessThan:
						ir = new BinaryExpression(iss.N(), ConditionOperator.GreaterThan, iss.U());
						break;
					case ConditionOperator.GreaterThanOrEqual:
						ir = new BinaryExpression(iss.N(), ConditionOperator.LessThanOrEqual, iss.U());
						break;
					case ConditionOperator.GreaterThan:
						ir = new BinaryExpression(iss.N(), ConditionOperator.LessThan, iss.U());
						break;
					case ConditionOperator.NotEqual:
						ir = new BinaryExpression(iss.N(), ConditionOperator.NotEqual, iss.U());
						break;
					}
				}
			}
			return ir;
		}
	}
}
