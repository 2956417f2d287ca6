using EvdeFen.Raldebex.GoogleCalendar.cwg625;
using EvdeFen.Raldebex.GoogleCalendar.dwb693;
namespace EvdeFen.Raldebex.GoogleCalendar.eg220n {
/// <summary>Field wrapping an inner expression.</summary>
internal sealed class ValuesField : EIJ,EnX {
  private readonly ERX inner;
  /// <summary>
  /// This constructor leaves both names null.
  /// </summary>
  public ValuesField(ERX inner): base(null,null) {
      this.inner = inner;
  }

  /// <summary>More specific constructor setting expression name.</summary>
  public ValuesField(string name,ERX inner): base(name,name) {
      this.inner = inner;
  }

  /// <summary>Gets inner expression.</summary>
  public override EID Pm() {
      return inner;
  }

  /// <summary>Always returns false.</summary>
  public override bool Equals(string name) {
    // No name ever matches this field, whatever is passed.
    bool result = false;
    return result;
  }

  /// <summary>Determines whether expression result can have NULL value.</summary>
  public override bool Po() {
    // A null inner is reported as not nullable.
    bool result = inner != null && inner.Po();
    return result;
  }

  /// <summary>Evaluates constant expressions.</summary>
  public override EqD Pl() {
    EqD result;
    if (inner != null) {
      result = inner.Pl();
    }
    else {
      result = EqD.w();
    }
    return result;
  }

  /// <summary>Creates a deep copy of the field.</summary>
  public override object XS() {
    // The copy shares the same inner instance and takes K() as its name.
    ValuesField copy = new ValuesField(this.K(),inner);
    copy.vJ(this);
    object result = copy;
    return result;
  }

  /// <summary>Returns a value indicating whether V() is set.</summary>
  public override bool PT() {
      bool result;
      if (V() != null) {
        result = true;
      }
      else {
        result = false;
      }
      return result;
  }
}
}
