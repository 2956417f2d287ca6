/*
 * Two rewriters simplify boolean filter trees. CaseSimplifier descends through binary nodes and
 * turns a CASE compared with <> against the literal its branch yields into a NOT IN ... AND IS NOT
 * pair. ExpressionFolder merges OR'd comparisons on the same column into one IN list, even when
 * the match sits inside a nested OR chain. When it takes an operand out of such a chain, it runs
 * OperandReplacer over a scratch query context to splice that operand away. Column names are
 * compared without regard to case.
 */
using System;

namespace App.Interop
{
	internal sealed class CaseSimplifier : ExpressionRewriter
	{
		public CaseSimplifier()
		{
		}

		/// <summary>
		/// Bypasses the base rewriter and gives the whole node to Simplify, which does its own
		/// descent through binary nodes.
		/// </summary>
		protected override BoolNode RewriteNode(BoolNode node)
		{
			BoolNode result = Simplify(node);
			return result;
		}

		/// <summary>
		/// A binary node is always rebuilt as a new node from its simplified children, even when
		/// nothing changed. Only CASE(...) &lt;&gt; literal matches, where the CASE argument at
		/// position 1 is 'x IN (...) OR y IS &lt;null literal&gt;' and the argument at position 2
		/// is a literal with the same text as the compared literal. Every other node comes back
		/// unchanged.
		/// </summary>
		private static BoolNode Simplify(BoolNode node)
		{
			if (node is BinaryNode)
			{
				BinaryNode binary = (BinaryNode)node;
				LogicNode left = binary.GetLeft();
				LogicNode right = binary.GetRight();
				if (left is BoolNode)
					left = Simplify((BoolNode)left);
				if (right is BoolNode)
					right = Simplify((BoolNode)right);
				return new BinaryNode(left, binary.GetOperator(), right);
			}

			if (node is ComparisonExpr)
			{
				ComparisonExpr comparison = (ComparisonExpr)node;
				if (comparison.GetLeft() is CompositeQuery && comparison.GetRight() is BooleanLiteral)
				{
					CompositeQuery composite = (CompositeQuery)comparison.GetLeft();
					string value = comparison.GetRight().GetValue().AsString("");
					if (composite.GetName().Equals("CASE"))
					{
						ItemCollection<LogicNode> arguments = composite.GetArguments();
						if (arguments.ItemAt(1) is BinaryNode && arguments.ItemAt(2) is BooleanLiteral)
						{
							BinaryNode condition = (BinaryNode)arguments.ItemAt(1);
							if (condition.GetLeft() is ComparisonExpr && condition.GetRight() is ComparisonExpr)
							{
								ComparisonExpr first = (ComparisonExpr)condition.GetLeft();
								ComparisonExpr second = (ComparisonExpr)condition.GetRight();
								if (condition.GetOperator() == BinaryOperator.Or && first.GetKind() == NodeKind.In &&
									second.GetKind() == NodeKind.Is && second.GetRight().GetValue().IsNull())
								{
									string result = arguments.ItemAt(2).GetValue().AsString("");
									if (comparison.GetKind() == NodeKind.NotEqual && result.Equals(value))
									{
										// Example: CASE(..., a IN (1,2) OR b IS NULL, 'X', ...) <>
										// 'X' becomes a NOT IN (1,2) AND b IS NOT NULL, reusing
										// the original column and value nodes.
										ComparisonExpr notIn = new ComparisonExpr(first.GetLeft(), NodeKind.NotIn, first.GetRight());
										ComparisonExpr notNull = new ComparisonExpr(second.GetLeft(), NodeKind.IsNot, second.GetRight());
										return new BinaryNode(notIn, BinaryOperator.And, notNull);
									}
								}
							}
						}
					}
				}
			}

			return node;
		}
	}

	internal sealed class ExpressionFolder : ExpressionRewriter
	{
		public ExpressionFolder()
		{
		}

		/// <summary>
		/// Only OR nodes are folded, after the base rewrite. Each case in Fold is written for one
		/// operand order, so Fold is tried both ways. For example, a IN (1,2) OR a = 3 fails as
		/// (In, Equal) and then succeeds as (Equal, In), giving a IN (1,2,3).
		/// </summary>
		protected override BoolNode RewriteNode(BoolNode node)
		{
			BoolNode rewritten = base.RewriteNode(node);
			if (rewritten is BinaryNode)
			{
				BinaryNode binary = (BinaryNode)rewritten;
				LogicNode left = binary.GetLeft();
				LogicNode right = binary.GetRight();
				if (binary.GetOperator() == BinaryOperator.Or)
				{
					BoolNode folded = Fold(binary, left, right);
					if (folded != null)
						return folded;

					folded = Fold(binary, right, left);
					if (folded != null)
						return folded;
				}
			}
			return rewritten;
		}

		/// <summary>
		/// Returns the replacement node, or null when no case fits. For example, a = 1 OR a = 2
		/// gives a IN (1,2), and two IN lists on one column give one joined list.
		/// </summary>
		private BoolNode Fold(BinaryNode parent, LogicNode first, LogicNode second)
		{
			if (IsFoldable(first, NodeKind.Equal) && IsFoldable(second, NodeKind.Equal) && IsSameColumn((ComparisonExpr)first, (ComparisonExpr)second))
				return MergeValues((ComparisonExpr)first, (ComparisonExpr)second);

			if (IsFoldable(first, NodeKind.Equal) && IsFoldable(second, NodeKind.In) && IsSameColumn((ComparisonExpr)first, (ComparisonExpr)second))
				return AppendValue((ComparisonExpr)first, (ComparisonExpr)second);

			if (IsFoldable(first, NodeKind.In) && IsFoldable(second, NodeKind.In) && IsSameColumn((ComparisonExpr)first, (ComparisonExpr)second))
				return MergeLists((ComparisonExpr)first, (ComparisonExpr)second);

			if ((IsFoldable(first, NodeKind.Equal) || IsFoldable(first, NodeKind.In)) &&
				second is BinaryNode && ((BinaryNode)second).GetOperator() == BinaryOperator.Or)
				return FoldNested(parent, (BinaryNode)second, (ComparisonExpr)first);

			return null;
		}

		/// <summary>
		/// Example: a = 1 OR (b = 2 OR a = 3) finds a = 3, merges it to a IN (1,3), removes it from
		/// the chain and returns (b = 2) OR a IN (1,3), with the merged node on the right.
		/// </summary>
		private BoolNode FoldNested(BinaryNode parent, BinaryNode nested, ComparisonExpr comparison)
		{
			ComparisonExpr match = FindMatch(comparison, nested);
			if (match == null)
				return null;

			BoolNode folded = null;
			if (match.GetKind() == NodeKind.Equal)
			{
				if (comparison.GetKind() == NodeKind.Equal)
					folded = MergeValues(comparison, match);
				else if (comparison.GetKind() == NodeKind.In)
					folded = AppendValue(match, comparison);
			}
			else if (match.GetKind() == NodeKind.In)
			{
				if (comparison.GetKind() == NodeKind.Equal)
					folded = AppendValue(comparison, match);
				else if (comparison.GetKind() == NodeKind.In)
					folded = MergeLists(comparison, match);
			}

			if (folded == null)
				return null;

			LogicNode remainder = RemoveOperand(nested, match);
			return new BinaryNode(remainder, parent.GetOperator(), folded);
		}

		/// <summary>
		/// The nested chain becomes the filter of a throwaway parsed query so OperandReplacer can
		/// run on it, and the condition is then read back. Any failure is rethrown wrapped in
		/// BatchException.
		/// </summary>
		private LogicNode RemoveOperand(BinaryNode parent, ComparisonExpr target)
		{
			IQueryContext context = IQueryContext.Parse("SELECT * FROM T");
			context.GetFilter().SetCondition(parent);
			try
			{
				new OperandReplacer(target).Rewrite(context);
			}
			catch (Exception ex)
			{
				throw new BatchException(ex);
			}
			LogicNode remainder = context.GetFilter().GetCondition();
			return remainder;
		}

		/// <summary>
		/// Search order is the direct left operand, then the direct right operand, then the left OR
		/// subtree, then the right one, and the first same-column comparison wins. Subtrees joined
		/// by anything but OR are not searched.
		/// </summary>
		private ComparisonExpr FindMatch(ComparisonExpr comparison, BinaryNode binary)
		{
			if ((IsFoldable(binary.GetLeft(), NodeKind.Equal) || IsFoldable(binary.GetLeft(), NodeKind.In)) &&
				IsSameColumn(comparison, (ComparisonExpr)binary.GetLeft()))
				return (ComparisonExpr)binary.GetLeft();

			if ((IsFoldable(binary.GetRight(), NodeKind.Equal) || IsFoldable(binary.GetRight(), NodeKind.In)) &&
				IsSameColumn(comparison, (ComparisonExpr)binary.GetRight()))
				return (ComparisonExpr)binary.GetRight();

			ComparisonExpr match = null;
			if (binary.GetLeft() is BinaryNode && ((BinaryNode)binary.GetLeft()).GetOperator() == BinaryOperator.Or)
				match = FindMatch(comparison, (BinaryNode)binary.GetLeft());

			if (match == null)
			{
				if (binary.GetRight() is BinaryNode && ((BinaryNode)binary.GetRight()).GetOperator() == BinaryOperator.Or)
					match = FindMatch(comparison, (BinaryNode)binary.GetRight());
			}
			return match;
		}

		private static bool IsSameColumn(ComparisonExpr first, ComparisonExpr second)
		{
			return StringHelper.EqualsIgnoreCase(((ColumnItem)first.GetLeft()).GetName(), ((ColumnItem)second.GetLeft()).GetName());
		}

		/// <summary>
		/// A comparison is foldable when it has the given kind, a column on the left and a literal
		/// or expression list on the right.
		/// </summary>
		private static bool IsFoldable(LogicNode node, NodeKind kind)
		{
			if (!(node is ComparisonExpr))
				return false;

			ComparisonExpr comparison = (ComparisonExpr)node;
			return comparison.GetKind() == kind && comparison.GetLeft() is ColumnItem &&
				(comparison.GetRight() is BooleanLiteral || comparison.GetRight() is ExpressionList);
		}

		private static BoolNode MergeValues(ComparisonExpr first, ComparisonExpr second)
		{
			BooleanLiteral left = (BooleanLiteral)first.GetRight();
			BooleanLiteral right = (BooleanLiteral)second.GetRight();
			LogicNode[] values = new LogicNode[] { left, right };
			return new ComparisonExpr(first.GetLeft(), NodeKind.In, new ExpressionList(values));
		}

		/// <summary>
		/// The single value goes after the existing items. Neither this method nor MergeLists
		/// removes duplicates, so a value in both inputs appears twice.
		/// </summary>
		private static BoolNode AppendValue(ComparisonExpr single, ComparisonExpr list)
		{
			LogicNode[] items = ((ExpressionList)list.GetRight()).GetItems();
			LogicNode[] values = new LogicNode[items.Length + 1];
			for (int i = 0; i < items.Length; i++)
				values[i] = items[i];
			values[values.Length - 1] = single.GetRight();
			return new ComparisonExpr(list.GetLeft(), NodeKind.In, new ExpressionList(values));
		}

		private static BoolNode MergeLists(ComparisonExpr first, ComparisonExpr second)
		{
			LogicNode[] left = ((ExpressionList)first.GetRight()).GetItems();
			LogicNode[] right = ((ExpressionList)second.GetRight()).GetItems();
			LogicNode[] values = new LogicNode[left.Length + right.Length];
			for (int i = 0; i < left.Length + right.Length; i++)
			{
				if (i < left.Length)
					values[i] = left[i];
				else
					values[i] = right[i - left.Length];
			}
			return new ComparisonExpr(first.GetLeft(), NodeKind.In, new ExpressionList(values));
		}

		/// <summary>
		/// Finds the target by reference identity, so it must be the very node taken from the tree
		/// and not an equal copy. The binary node holding the target is replaced by its other
		/// operand. Other nodes go to the base rewriter.
		/// </summary>
		internal sealed class OperandReplacer : ExpressionRewriter
		{
			private readonly ComparisonExpr target;

			public OperandReplacer(ComparisonExpr target)
			{
				this.target = target;
			}

			protected override BoolNode RewriteNode(BoolNode node)
			{
				if (node is BinaryNode)
				{
					BinaryNode binary = (BinaryNode)node;
					LogicNode left = binary.GetLeft();
					LogicNode right = binary.GetRight();
					if (left is ComparisonExpr && object.ReferenceEquals(left, target))
						return (BoolNode)right;
					if (right is ComparisonExpr && object.ReferenceEquals(right, target))
						return (BoolNode)left;
				}
				return base.RewriteNode(node);
			}
		}
	}
}
