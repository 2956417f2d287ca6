/*
 * Carries RuleSetRewriter's currentPhase into each rule's Matches and Produce calls.
 */
namespace DataProvider;

internal sealed class RuleContext
{
	public RewriteMode Owner;
}
