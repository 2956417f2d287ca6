/*
 * Combines two operand results of a logical node: And uses BAR.F, Or uses BAR.A, and any other
 * operator is passed to AssertHelper.b and yields BAR.i, with hJ sharing this logic. oB also holds
 * when the node is forced. oL holds when BpA.M rejects the source table name or when the base
 * reports it.
 */
namespace eo160G {
  internal class BAp : BAX, BAg, BAB {
    private BoQ logicalNode;
    private string sourceName;
    private bool forced;

    public BAp(BoQ node, BAg parent, Boz source, bool isForced) : base("LOGICAL", parent){
      logicalNode = node;
      Da(node);
      BHp table = source == null ? null : source.P();
      sourceName = table == null ? null : table.x();
      forced = isForced;
    }

    public BHg A() {
      return logicalNode.H();
    }

    protected override BwI hk(BwI left, BwI right) {
      BwI result;
      if (logicalNode.H() == BHg.And) {
        result = BAR.F(left, right);
      } else if (logicalNode.H() == BHg.Or) {
        result = BAR.A(left, right);
      } else {
        AssertHelper.b(false, string.Concat("Not expected logical operator ", logicalNode.H()));
        result = BAR.i;
      }
      return result;
    }

    protected override BwI hJ(BwI left, BwI right) {
      return hk(left, right);
    }

    public override bool oB() {
      return base.oB() || forced;
    }

    public override bool oQ() {
      return true;
    }

    public override bool oL() {
      return !BpA.M(sourceName) || base.oL();
    }

    public override string op() {
      return sourceName;
    }
  }
}
