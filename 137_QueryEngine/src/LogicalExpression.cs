/*
 * Evaluates an AND or OR node over the first values of its two operand lists. MatchState helpers
 * combine the values when both sides are known. When only one side is known, that value is
 * appended only in particular cases. The projection item supplies the display text and makes the
 * node count as expanded, and the constructor flag can force HasChildren to true.
 */
using System;
namespace QueryEngine
{
	internal class LogicalExpression : NamedExpression, IExpression, IObjectCollection
	{
		private LogicalOperator logicalOperator;
		private bool hasChildren;
		private ProjectionItem projection;

        public LogicalExpression(BinaryNode node, IExpression parent, ProjectionItem projectionItem, bool forceChildren)
			: base("LOGICAL", parent, node)
		{
			logicalOperator = node.F();
			projection = projectionItem;
			hasChildren = forceChildren;
		}

        public override ProjectionItem GetMetadata()
		{
			ProjectionItem result;
			result = projection;
			return result;
		}

        public LogicalOperator GetLogicalOperator()
		{
			LogicalOperator result;
			result = logicalOperator;
			return result;
		}

        public override void SetContext(IQueryContext context)
		{
			base.SetContext(context);
			IValueNode left = A().GetFirst();
			IValueNode right = L().GetFirst();
			// Nothing is appended while neither side has a value.
			if (left != null || right != null)
			{
				if (left != null && right != null)
				{
					Append(this.Combine(left, right));
				}
				else
				{
					IValueNode known = left != null ? left : right;
					// When only one side is known, its value is appended only if it equals
					// MatchState.E under And or MatchState.U under Or. Any other single value
					// leaves nothing appended.
					if (GetLogicalOperator() == LogicalOperator.And && known.Equals((object)MatchState.E) || GetLogicalOperator() == LogicalOperator.Or && known.Equals((object)MatchState.U))
					{
						Append(known);
					}
				}
			}
		}

        protected override IValueNode Combine(IValueNode left, IValueNode right)
		{
			IValueNode result;
			if (GetLogicalOperator() == LogicalOperator.And)
			{
				result = MatchState.A(left, right);
			}
			else
			{
				if (GetLogicalOperator() == LogicalOperator.Or)
				{
					result = MatchState.V(left, right);
				}
				else
				{
					// Any operator other than And or Or is passed to Check.g with false, and the
					// result is MatchState.F.
					Check.g(false, "Not expected logical operator " + logicalOperator);
					result = (IValueNode)MatchState.F;
				}
			}
			return result;
		}

        protected override IValueNode CombineOperands(IValueNode left, IValueNode right)
		{
			IValueNode result = this.Combine(left, right);
			return result;
		}

        public override bool HasChildren()
		{
			bool result;
			result = base.HasChildren() || hasChildren;
			return result;
		}

        public override bool IsLeaf()
		{
			bool result;
			result = true;
			return result;
		}

		public override bool IsExpanded()
		{
			bool result;
			result = (projection != null) || base.IsExpanded();
			return result;
		}

        public override string GetText()
		{
			string result;
			// Null when there is no projection or when its U() is null; otherwise the projection's
			// U().C() text.
			result = projection == null ? null : (projection.U() == null ? null : projection.U().C());
			return result;
		}
	}
}
