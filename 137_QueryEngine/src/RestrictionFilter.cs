/*
 * Rewrites a query's filter tree so that conditions on the given columns are removed and the
 * remaining conditions still form a tree.
 */
namespace QueryEngine
{
	internal sealed class RestrictionFilter : QueryTreeRewriter
	{
		public RestrictionFilter(string[] excludedColumns)
		{
			this.excludedColumns = excludedColumns;
		}
		protected override Expr Rewrite(Expr expression)
		{
			// Only column references met while the base rewriter is in the Where stage are
			// removed; a null result marks the column as dropped.
			if (ExecutionMode.Where == base.currentStage && expression is ColumnExpression)
			{
				string text = ((ColumnExpression)expression).e();
				string[] columns = this.excludedColumns;
				for (int i = 0; i < columns.Length; i++)
				{
					string text2 = columns[i];
					if (StringUtil.Ay(text2, text))
					{
						return null;
					}
				}
			}
			return base.Rewrite(expression);
		}
		protected override CaptureFilter Rewrite(CaptureFilter condition)
		{
			if (condition is BinaryNode)
			{
				BinaryNode binary = (BinaryNode)condition;
				Expr left = this.Rewrite(binary.C());
				Expr right = this.Rewrite(binary.W());
				// Null moves upward: an untouched node is returned as is, a node with one dropped
				// side collapses to the other side, and a node with both sides dropped becomes
				// null.
				if (left == binary.C() && right == binary.W())
				{
					return binary;
				}
				if (left != null && right != null)
				{
					return new BinaryNode(left, binary.F(), right);
				}
				if (left != null)
				{
					return (CaptureFilter)left;
				}
				if (right != null)
				{
					return (CaptureFilter)right;
				}
				return null;
			}
			else
			{
				if (condition is ComparisonNode)
				{
					ComparisonNode comparison = (ComparisonNode)condition;
					Expr left = this.Rewrite(comparison.H());
					Expr right = this.Rewrite(comparison.I());
					if (left == comparison.H() && right == comparison.I())
					{
						return comparison;
					}
					// A comparison keeps both operands or nothing, so losing either side drops the
					// whole comparison.
					if (left != null && right != null)
					{
						return new ComparisonNode(left, comparison.Q(), right);
					}
					return null;
				}
				else
				{
					return base.Rewrite(condition);
				}
			}
		}
		private string[] excludedColumns;
	}
}
