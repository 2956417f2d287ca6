/*
 * Wraps a CoN query as a CQt; WZ returns false and Xy returns CoH.J(). WO clones the wrapped
 * query, and kk copies nothing because the only field is set in the constructor.
 */
namespace ljo230d {
  internal sealed class CoF : CQt {
    private readonly CoN _query;

    public CoF(CoN query) {
      _query = query;
    }

    public CoN L() {
      CoN result;
      result = _query;
      return result;
    }

    public override bool WZ() {
      bool builder;
      builder = false;
      return builder;
    }

    public override CoH Xy() {
      CoH t;
      t = CoH.J();
      return t;
    }

    public override object WO() {
      object s;
      s = new CoF((CoN)_query.WO());
      return s;
    }

    protected override void kk(CQt source) { }
  }
}
