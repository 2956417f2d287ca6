using EvdeFen.Raldebex.GoogleCalendar.cwg625;
namespace EvdeFen.Raldebex.GoogleCalendar.eg220n {
/// <summary>INPROC statement parsed representation.</summary>
internal class InprocStatement : EnZ {
  /// <summary>
  /// Holds the text of the token after the INPROC keyword as the module name.
  /// </summary>
  private string moduleName;
  /// <summary>Creates a new statement out of SQL tokens.</summary>
  public InprocStatement(Eqb tokens,cIP context): base(context) {
    tokens.B();
    this.moduleName = tokens.B().p; // Module name.
    Emw.R(this,tokens);
  }
  /// <summary>
  /// Used only by XS; vI then copies the module name after base.vI.
  /// </summary>
  private InprocStatement(cIP context): base(context) {
  }
  /// <summary>Accepts visitor.</summary>
  public override void vn(Enw visitor) {
  }
  /// <summary>Returns module name.</summary>
  public string f() {
      return this.moduleName;
  }
  /// <summary>Creates a deep copy of the statement.</summary>
  public override object XS() {
    InprocStatement copy = new InprocStatement(((cIP)(null)));
    copy.vI(this);
    object result = copy;
    return result;
  }
  /// <summary>Sets variant independent members of the statement.</summary>
  protected override void vI(EnZ other) {
    base.vI(other);
    InprocStatement original = (InprocStatement)(other);
    this.moduleName = original.moduleName;
  }
}
}
