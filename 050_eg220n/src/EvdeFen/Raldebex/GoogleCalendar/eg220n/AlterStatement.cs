using EvdeFen.Raldebex.GoogleCalendar.cwg625;
using EvdeFen.Raldebex.GoogleCalendar.CIy;
namespace EvdeFen.Raldebex.GoogleCalendar.eg220n {
/// <summary>ALTER statement parsed representation.</summary>
internal class AlterStatement : EnZ {
  /// <summary>
  /// Keeps the text of the token after the ALTER keyword as the action. No other member of this
  /// class is set while parsing.
  /// </summary>
  private string action;
  /// <summary>Creates a new statement out of SQL tokens.</summary>
  public AlterStatement(Eqb tokens,cIP context): base(context) {
    tokens.B();
    this.action = tokens.B().p;
    Emw.R(this,tokens);
  }
  /// <summary>
  /// Used only by XS; vI copies the action after base.vI.
  /// </summary>
  private AlterStatement(cIP context): base(context) {
  }
  /// <summary>Returns the ALTER action.</summary>
  public string H() {
      return this.action;
  }
  /// <summary>Accepts visitor.</summary>
  public override void vn(Enw visitor) {
  }
  /// <summary>Creates a deep copy of the statement.</summary>
  public override object XS() {
    AlterStatement copy = new AlterStatement(((cIP)(null)));
    copy.vI(this);
    object result = copy;
    return result;
  }
  /// <summary>Sets variant independent members of the statement.</summary>
  protected override void vI(EnZ other) {
    base.vI(other);
    AlterStatement original = (AlterStatement)(other);
    this.action = original.action;
  }
}
}
