using EvdeFen.Raldebex.GoogleCalendar.cwg625;
namespace EvdeFen.Raldebex.GoogleCalendar.eg220n {
/// <summary>QUERY statement parsed representation.</summary>
internal class QueryStatement : EnZ {
  /// <summary>
  /// Only the source text is kept. vn walks nothing, so visitors never see inside this statement.
  /// </summary>
  private string source;
  public QueryStatement(cIP context): base(context) {
  }
  /// <summary>Gets the query source string.</summary>
  public string Pv() {
      return source;
  }
  /// <summary>Accepts visitor.</summary>
  public override void vn(Enw visitor) {
  }
  /// <summary>Creates a new statement out of SQL tokens.</summary>
  public QueryStatement(Eqb tokens,cIP context): base(context) {
    tokens.B();
    EqE next = tokens.B();
    // QUERY is optional. With it, the source is the token after QUERY; otherwise it is the token
    // just read.
    if (next.V("QUERY")) {
      source = tokens.B().p;
    }
    else {
      source = next.p;
    }
  }
  /// <summary>Creates a deep copy of the statement.</summary>
  public override object XS() {
    QueryStatement copy = new QueryStatement(((cIP)(null)));
    copy.vI(this);
    object result = copy;
    return result;
  }
  /// <summary>Sets variant independent members of the statement.</summary>
  protected override void vI(EnZ other) {
    base.vI(other);
    QueryStatement original = (QueryStatement)(other);
    source = original.source;
  }
}
}
