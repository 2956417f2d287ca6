/*
 * Default rule that never applies: Matches and CanRewriteNullIf return false, and Produce and
 * RewriteNullIf return null, so subclasses override only the hooks they support.
 */
namespace DataProvider;

internal abstract class RewriteRuleBase : IOrderedCollection
{
	public virtual Expression RewriteNullIf(SqlNode node)
	{
		Expression result = null;
		return result;
	}

	public virtual bool CanRewriteNullIf(SqlNode node)
	{
		bool flag = false;
		return flag;
	}

	public virtual Expression Produce(SqlNode node, RuleContext context)
	{
		Expression result = null;
		return result;
	}

	public virtual bool Matches(SqlNode node, RuleContext context)
	{
		return false;
	}
}
