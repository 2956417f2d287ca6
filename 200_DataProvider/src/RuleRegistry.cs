/*
 * Holds two static rule lists, filled once by the static constructor with separate instances of
 * the same six rules in the same order.
 */
namespace DataProvider;

internal sealed class RuleRegistry
{
	public static RecordList2<IOrderedCollection> ForwardRules = new RecordList2<IOrderedCollection>();

	public static RecordList2<IOrderedCollection> ReverseRules = new RecordList2<IOrderedCollection>();

	static RuleRegistry()
	{
		// Order counts when a list drives RuleSetRewriter, since the first matching rule wins.
		ForwardRules.Add(new NullIfRewriter());
		ForwardRules.Add(new CoalesceRewriter());
		ForwardRules.Add(new SystemVariableRewriter());
		ForwardRules.Add(new IifRewriter());
		ForwardRules.Add(new IfRewriter());
		ForwardRules.Add(new StddevRewriter());
		ReverseRules.Add(new NullIfRewriter());
		ReverseRules.Add(new CoalesceRewriter());
		ReverseRules.Add(new SystemVariableRewriter());
		ReverseRules.Add(new IifRewriter());
		ReverseRules.Add(new IfRewriter());
		ReverseRules.Add(new StddevRewriter());
	}

	private RuleRegistry()
	{
	}
}
