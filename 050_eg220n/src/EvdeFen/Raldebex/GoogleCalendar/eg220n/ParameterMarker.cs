using EvdeFen.Raldebex.GoogleCalendar.cwg625;
using EvdeFen.Raldebex.GoogleCalendar.dwb693;
using EvdeFen.Raldebex.GoogleCalendar.yg083;
namespace EvdeFen.Raldebex.GoogleCalendar.eg220n {
/// <summary>Parameter marker expression node.</summary>
internal class ParameterMarker : EID {
  /// <summary>
  /// Names a parameter or variable; the name is kept exactly as given.
  /// </summary>
  private readonly string name;
  public ParameterMarker(string name) {
      this.name = name;
  }
  /// <summary>Determines whether expression result can have NULL value.</summary>
  public override bool Po() {
    // Never reported as nullable, and Pl always returns EqD.w() rather than a folded value.
    bool result = false;
    return result;
  }
  /// <summary>Evaluates constant subexpressions of the expression and returns result.</summary>
  public override EqD Pl() {
    EqD result = EqD.w();
    return result;
  }
  /// <summary>Creates a deep copy of Expression.</summary>
  public override object XS() {
    // The copy shares the name string, which is immutable.
    object copy = new ParameterMarker(name);
    return copy;
  }
  /// <summary>Sets variant independent members of Expression.</summary>
  protected override void vJ(EID other) {
  }
  /// <summary>Gets variable or parameter.</summary>
  public string B() {
      return name;
  }
}
}
