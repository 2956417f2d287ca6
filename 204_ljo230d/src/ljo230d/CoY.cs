/*
 * A CQx column whose value is a CoF subquery wrapper: Xt returns that wrapper, WZ is false and Xy
 * is CoH.J(). The one-argument form has a null name and alias and is unnamed; the other forms use
 * the name as both and default to named. WO reuses the same CoF rather than cloning it, then kk
 * copies the base state. Equals(string) always returns false.
 */
namespace ljo230d {
  internal sealed class CoY : CQx, CEr {
    private readonly CoF _query;
    private readonly bool _named;

    public CoY(CoF query) : base(null, null) {
      _query = query;
      _named = false;
    }

    public CoY(string name, bool named, CoF query) : base(name, name) {
      _query = query;
      _named = named;
    }

    public CoY(string name, CoF query) : this(name, true, query) { }

    public override CQt Xt() {
      CQt result;
      result = _query;
      return result;
    }

    public override object WO() {
      CoY ItemCloneColumnExpression;
      object col;
      ItemCloneColumnExpression = new CoY(N(), _named, _query);
      ItemCloneColumnExpression.kk(this);
      col = ItemCloneColumnExpression;
      return col;
    }

    public override bool Equals(string name) {
      bool result;
      result = false;
      return result;
    }

    public override bool WZ() {
      bool builder;
      builder = false;
      return builder;
    }

    public override CoH Xy() {
      CoH result;
      result = CoH.J();
      return result;
    }

    public override bool XR() {
      bool result;
      result = _named;
      return result;
    }
  }
}
