/*
 * Rewrites nodes with an ordered list of rules. Rules are tried in list order for function call
 * values and for every select item, each with a fresh RuleContext holding currentPhase. The first
 * RewriteRuleBase whose Matches accepts the node supplies the replacement through Produce, which
 * ends the search. Nodes that no rule claims go to the base rewriter.
 */
namespace DataProvider;

using System.Collections.Generic;

internal sealed class RuleSetRewriter : QueryRewriterBase
{
	private readonly IList<IOrderedCollection> rules;

	public RuleSetRewriter(IList<IOrderedCollection> rules)
	{
		// The list is kept by reference, so later changes to it affect this rewriter.
		this.rules = rules;
	}

	protected override Expression RewriteValueExpression(Expression expression)
	{
		IOrderedCollection rule;
		RewriteRuleBase ruleBase;
		RuleContext context;
		Expression result;
		if (expression is FunctionCall)
		{
			IEnumerator<IOrderedCollection> enumerator = rules.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					rule = enumerator.Current;
					if (rule is RewriteRuleBase)
					{
						ruleBase = (RewriteRuleBase)rule;
						context = new RuleContext();
						context.Owner = currentPhase;
						if (ruleBase.Matches((SqlNode)expression, context))
						{
							result = ruleBase.Produce((SqlNode)expression, context);
							return result;
						}
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
		}
		result = base.RewriteValueExpression(expression);
		return result;
	}

	protected override SqlNode RewriteSelectItem(SqlNode node)
	{
		IOrderedCollection rule;
		RewriteRuleBase ruleBase;
		RuleContext context;
		SqlNode result;
		IEnumerator<IOrderedCollection> enumerator = rules.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				rule = enumerator.Current;
				if (rule is RewriteRuleBase)
				{
					ruleBase = (RewriteRuleBase)rule;
					context = new RuleContext();
					context.Owner = currentPhase;
					if (ruleBase.Matches(node, context))
					{
						result = (SqlNode)ruleBase.Produce(node, context);
						return result;
					}
				}
				else if (rule.CanRewriteNullIf(node))
				{
					// Other rule types may transform the node in place, and later rules, along
					// with the base call if none matches, see the transformed node.
					node = (SqlNode)rule.RewriteNullIf(node);
				}
			}
		}
		finally
		{
			if (enumerator != null)
			{
				enumerator.Dispose();
			}
		}
		result = base.RewriteSelectItem(node);
		return result;
	}
}
