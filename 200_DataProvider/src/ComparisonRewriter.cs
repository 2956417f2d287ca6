/*
 * Rewrites IJoinNode conditions into In form: Equal with tb() false becomes a new In node, and
 * NotEqual with tb() true becomes that same In node wrapped in PredicateWrapper2.
 */
namespace DataProvider;

using System;

internal sealed class ComparisonRewriter : QueryRewriterBase
{
	protected override Predicate RewriteCondition(Predicate condition)
	{
		IJoinNode node;
		Predicate result;
		if (condition is IJoinNode)
		{
			node = (IJoinNode)condition;
			if (node.d() == ComparisonKind.Equal && !node.tb())
			{
				result = new IJoinNode(node.r(), node.tu(), false, ComparisonKind.In);
				return result;
			}
			if (node.d() == ComparisonKind.NotEqual && node.tb())
			{
				result = new PredicateWrapper2(new IJoinNode(node.r(), node.tu(), false, ComparisonKind.In));
				return result;
			}
		}
		// Every other condition, including IJoinNodes that match neither case, goes to the base
		// rewriter.
		result = base.RewriteCondition(condition);
		return result;
	}
}
