using EvdeFen.Raldebex.GoogleCalendar.cwg625;
using EvdeFen.Raldebex.GoogleCalendar.CIy;
namespace EvdeFen.Raldebex.GoogleCalendar.eg220n {
/// <summary>REFRESH statement parsed representation.</summary>
internal class RefreshStatement : EnZ {
  /// <summary>
  /// The target name comes from V(), and the option is the text of the following token.
  /// </summary>
  private string option;
  /// <summary>Creates a new statement out of SQL tokens.</summary>
  public RefreshStatement(Eqb tokens,cIP context): base(context) {
    tokens.B();
    eph = tokens.V().p;
    epi = new ERZ(eph);
    this.option = tokens.B().p;
    Emw.R(this,tokens);
  }
  /// <summary>
  /// Used only by XS; vI copies the option after base.vI.
  /// </summary>
  private RefreshStatement(cIP context): base(context) {
  }
  /// <summary>Returns the statement option.</summary>
  public string B() {
      return this.option;
  }
  /// <summary>Creates a deep copy of the statement.</summary>
  public override object XS() {
    RefreshStatement copy = new RefreshStatement(((cIP)(null)));
    copy.vI(this);
    object result = copy;
    return result;
  }
  /// <summary>Sets variant independent members of the statement.</summary>
  protected override void vI(EnZ other) {
    base.vI(other);
    RefreshStatement original = (RefreshStatement)(other);
    option = original.option;
  }
  /// <summary>Accepts visitor.</summary>
  public override void vn(Enw visitor) {
  }
}
}
