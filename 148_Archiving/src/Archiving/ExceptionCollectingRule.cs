/*
 * Normalization step for RuleKind.zt: walks the statement with an FWF visitor. An exception thrown
 * mid-walk ends the walk and goes into the shared error list instead of propagating.
 */
namespace Archiving {
internal sealed class ExceptionCollectingRule : ApplyRuleBase {
	public ExceptionCollectingRule(IVisitContext a, ItemList2<System.Exception> d) : base(RuleKind.zt, a, d) {
	}

	public 
	override void Apply(SqlStatement2 a) {
		FWF d = new FWF(this.O);
		try {
			a.uY(d);
		}
		catch (System.Exception e) {
			c.Add(e);
		}
	}
	protected internal
	override bool CanApply(SqlStatement2 a) {
		var d = ApplyRuleBase.n(a);
		return d;
	}
}
}
