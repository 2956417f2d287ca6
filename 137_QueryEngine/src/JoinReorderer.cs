/*
 * Rewrites OR conditions on a single column into IN lists. After the base rewrite runs, an OR
 * whose operands are equality or IN comparisons of the same column against a constant or a list is
 * folded into one IN comparison. When one operand is such a comparison and the other is a nested
 * OR, a same-column comparison is found inside that OR, merged with it, and cut out of the nested
 * tree by SelfReferenceRemover. Conditions that fit no case are returned as the base rewrite left
 * them.
 */
using System;
namespace QueryEngine
{
	internal sealed class JoinReorderer : QueryTreeRewriter
	{
		protected override CaptureFilter Rewrite(CaptureFilter condition)
		{
			CaptureFilter rewritten = base.Rewrite(condition);
			BinaryNode orNode = rewritten as BinaryNode;
			// Both operand orders are tried, so a comparison or a nested OR on either side can be
			// matched. The first order that merges wins, and that order sets the value order, so a
			// = 1 OR a = 2 gives a IN (1, 2).
			if (orNode != null && orNode.F() == LogicalOperator.Or)
			{
				Expr left = orNode.C(); Expr right = orNode.W();
				CaptureFilter merged;
				if ((merged = MergeOrBranches(orNode, left, right)) != null) return merged;
				if ((merged = MergeOrBranches(orNode, right, left)) != null) return merged;
			}
			return rewritten;
		}
		private CaptureFilter MergeOrBranches(BinaryNode orNode, Expr first, Expr second)
		{
			// Returns null when no case applies, which lets the caller try the swapped order. Each
			// cast is reached only after IsColumnComparison has confirmed the node type.
			if (IsColumnComparison(first, CompareOp.Equal) && IsColumnComparison(second, CompareOp.Equal) && SameColumn((ComparisonNode)first, (ComparisonNode)second)) return MergeEquals((ComparisonNode)first, (ComparisonNode)second);
			else if (IsColumnComparison(first, CompareOp.Equal) && IsColumnComparison(second, CompareOp.In) && SameColumn((ComparisonNode)first, (ComparisonNode)second)) return AppendToList((ComparisonNode)first, (ComparisonNode)second);
			else if (IsColumnComparison(first, CompareOp.In) && IsColumnComparison(second, CompareOp.In) && SameColumn((ComparisonNode)first, (ComparisonNode)second)) return ConcatLists((ComparisonNode)first, (ComparisonNode)second);
			else if ((IsColumnComparison(first, CompareOp.Equal) || IsColumnComparison(first, CompareOp.In)) && second is BinaryNode && ((BinaryNode)second).F() == LogicalOperator.Or)
			{
				// A lone comparison next to a nested OR is merged into that OR, not with the OR as
				// a whole.
				return MergeIntoDisjunction(orNode, (BinaryNode)second, (ComparisonNode)first);
			}
			else return null;
		}
		private CaptureFilter MergeIntoDisjunction(BinaryNode orNode, BinaryNode disjunction, ComparisonNode comparison)
		{
			// Example: for a = 1 OR (b = 2 OR a = 3), the nested a = 3 is found and merged into a
			// IN (1, 3). It is then removed, which gives b = 2 OR a IN (1, 3).
			ComparisonNode match = FindMatchingComparison(comparison, disjunction);
			if (match != null)
			{
				CaptureFilter merged = null;
				// An equality paired with an IN always has its value appended to the end of the IN
				// list, whichever side each came from. Two IN lists are concatenated with the
				// outer comparison's values first.
				if (match.Q() == CompareOp.Equal)
				{
					if (comparison.Q() == CompareOp.Equal) merged = MergeEquals(comparison, match);
					else merged = AppendToList(match, comparison);
				}
				else if (match.Q() == CompareOp.In)
				{
					if (comparison.Q() == CompareOp.Equal) merged = AppendToList(comparison, match);
					else if (comparison.Q() == CompareOp.In) merged = ConcatLists(comparison, match);
				}
				if (merged != null)
				{
					// The new OR keeps orNode's operator, with the shortened disjunction as the
					// first operand and the merged IN as the second.
					Expr rest = RemoveFromDisjunction(disjunction, match);
					return new BinaryNode(rest, orNode.F(), merged);
				}
			}
			return null;
		}
		private Expr RemoveFromDisjunction(BinaryNode disjunction, ComparisonNode target)
		{
			// The disjunction is attached to a placeholder query built from a fixed SELECT text so
			// the remover can run over it, and the result is read back from that same query.
			CommandParameter query = CommandParameter.A("SELECT * FROM T");
			query.U().Kv(disjunction);
			try
			{
				new SelfReferenceRemover(target).VisitNode(query);
			}
			catch (Exception ex)
			{
				// Any exception from the removal pass is rethrown wrapped in WrappedException.
				throw new WrappedException(ex);
			}
			return query.U().fw();
		}
		private ComparisonNode FindMatchingComparison(ComparisonNode comparison, BinaryNode disjunction)
		{
			ComparisonNode found;
			// At each level the two direct operands are checked first. After that, the first
			// operand's nested OR is searched fully before the second's. Null means no same-column
			// equality or IN exists anywhere in the OR tree.
			if ((IsColumnComparison(disjunction.C(), CompareOp.Equal) || IsColumnComparison(disjunction.C(), CompareOp.In)) && SameColumn(comparison, (ComparisonNode)disjunction.C())) return (ComparisonNode)disjunction.C();
			else if ((IsColumnComparison(disjunction.W(), CompareOp.Equal) || IsColumnComparison(disjunction.W(), CompareOp.In)) && SameColumn(comparison, (ComparisonNode)disjunction.W())) return (ComparisonNode)disjunction.W();
			found = null;
			if (disjunction.C() is BinaryNode && ((BinaryNode)disjunction.C()).F() == LogicalOperator.Or) found = FindMatchingComparison(comparison, (BinaryNode)disjunction.C());
			if (found == null)
			{
				if (disjunction.W() is BinaryNode && ((BinaryNode)disjunction.W()).F() == LogicalOperator.Or) found = FindMatchingComparison(comparison, (BinaryNode)disjunction.W());
			}
			return found;
		}
		private static bool SameColumn(ComparisonNode first, ComparisonNode second)
		{
			// Both casts hold because IsColumnComparison has already required a ColumnExpression
			// on this side.
			return StringUtil.Ay(((ColumnExpression)first.H()).e(), ((ColumnExpression)second.H()).e());
		}
		private static bool IsColumnComparison(Expr expression, CompareOp op)
		{
			// Only a column compared with a BoolConstant or an ExprList qualifies. Any other
			// shape, including null, gives false.
			return expression is ComparisonNode && ((ComparisonNode)expression).Q() == op && 
				((ComparisonNode)expression).H() is ColumnExpression && 
				(((ComparisonNode)expression).I() is BoolConstant || ((ComparisonNode)expression).I() is ExprList);
		}
		private static CaptureFilter MergeEquals(ComparisonNode first, ComparisonNode second)
		{
			BoolConstant firstValue = (BoolConstant)first.I();
			BoolConstant secondValue = (BoolConstant)second.I();
			// The first comparison's value comes first, and its column expression is kept.
			Expr[] values = new Expr[] { firstValue, secondValue };
			return new ComparisonNode(first.H(), CompareOp.In, new ExprList(values));
		}
		private static CaptureFilter AppendToList(ComparisonNode equal, ComparisonNode inList)
		{
			Expr[] existing = ((ExprList)inList.I()).S();
			// The new list is one slot longer than the old one: IN (1, 2) plus a = 3 gives IN (1,
			// 2, 3), and an empty list gives a one-value IN.
			Expr[] values = new Expr[existing.Length + 1];
			for (int i = 0; i < existing.Length; i++)
			{
				values[i] = existing[i];
			}
			values[values.Length - 1] = equal.I();
			return new ComparisonNode(inList.H(), CompareOp.In, new ExprList(values));
		}
		private static CaptureFilter ConcatLists(ComparisonNode first, ComparisonNode second)
		{
			Expr[] firstValues = ((ExprList)first.I()).S();
			Expr[] secondValues = ((ExprList)second.I()).S();
			Expr[] values = new Expr[firstValues.Length + secondValues.Length];
			// The first list fills the lower indices and the second follows, so IN (1, 2) and IN
			// (3) give IN (1, 2, 3). Duplicate values are kept.
			for (int i = 0; i < values.Length; i++)
			{
				if (i < firstValues.Length) values[i] = firstValues[i];
				else values[i] = secondValues[i - firstValues.Length];
			}
			return new ComparisonNode(first.H(), CompareOp.In, new ExprList(values));
		}
		/// <summary>
		/// Removes one exact node from an OR tree by replacing the binary node that holds it with
		/// that node's other operand.
		/// </summary>
		internal sealed class SelfReferenceRemover : QueryTreeRewriter
		{
			private readonly ComparisonNode target;
			public SelfReferenceRemover(ComparisonNode target)
			{
				this.target = target;
			}
			protected override CaptureFilter Rewrite(CaptureFilter condition)
			{
				BinaryNode binary = condition as BinaryNode;
				if (binary != null)
				{
					Expr left = binary.C(); Expr right = binary.W();
					// Reference equality is used rather than structural equality, so only the
					// instance returned by FindMatchingComparison is dropped, even if an identical
					// comparison appears elsewhere.
					if (left is ComparisonNode && object.ReferenceEquals(left, target)) return (CaptureFilter)right;
					if (right is ComparisonNode && object.ReferenceEquals(right, target)) return (CaptureFilter)left;
				}
				// Nodes that do not directly hold the target are passed to the base rewrite.
				return base.Rewrite(condition);
			}
		}
	}
}
