/*
 * Normalization step for RuleKind.zk: on each statement that ApplyRuleBase.n accepts, it runs a
 * fresh ColumnReferenceRewriter with no parent rule, the shared error list and O.
 */
namespace Archiving {
internal sealed class ColumnRewriteRule : ApplyRuleBase {
	public ColumnRewriteRule(IVisitContext a, ItemList2<System.Exception> d) : base(RuleKind.zk, a, d) {
	}

	public 
	override void Apply(SqlStatement2 a) {
		ColumnReferenceRewriter d = new ColumnReferenceRewriter((RewriteRule)null, base.c);
		d.c(a, this.O);
	}
	protected internal override bool CanApply(SqlStatement2 a) {
		var d = ApplyRuleBase.n(a);
		return d;
	}
}
}
