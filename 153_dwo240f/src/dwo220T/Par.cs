/*
 * Constant values with display text. Pu is a no-op, so the shared instances cannot be changed
 * through it, and Pl is the explicit way to set a value. Pax adds three-valued booleans: C holds
 * true, r false and s null. Its constructors are private, so the only instances are these three
 * and gi copies.
 */
using System;
namespace dwo220T {
internal class Par : PWv {
  public Par(Object value, string text) : this(value, text, -99, false) { }
  public Par(Object value, string text, int typeCode, bool flag) : base(value, typeCode, flag) { this.text = text; }
  public static Par l = new Par((Object)1, "1");
  public static Par O = new Par((Object)null, "<null>");
  public static Par n = new Par((Object)0, "0", 11, false);
  public static Par f = new Par((Object)0L, "0", 12, false);
  public virtual PWl gi() { PWl result = new Par(this.BX(), this.text, this.BP(), false); return result; }
  public override void Pu(object value) { }
  public override void Pl(object value) { base.Pu(value); }
  /// <summary>
  /// A null text shows as Par.O's text, "&lt;null&gt;".
  /// </summary>
  public override string ToString() { string result = this.text == null ? Par.O.ToString() : this.text; return result; }
  private string text;
} // Par
internal class Pax : Par {
  public static Pax C = new Pax(true);
  public static Pax r = new Pax(false);
  public static Pax s = new Pax();
  private Pax() : base((Object)null, (string)null) { }
  private Pax(bool value) : base((Object)value, value ? "true" : "false") { }
  /// <summary>
  /// Three-valued OR: C wins, two r give r, and any other mix, such as r with s, gives s. F below
  /// is the matching AND.
  /// </summary>
  public static Pax t(PWl first, PWl second) {
    Pax result;
    if (first.Equals(Pax.C) || second.Equals(Pax.C)) result = Pax.C;
    else if (first.Equals(Pax.r) && second.Equals(Pax.r)) result = Pax.r;
    else result = Pax.s;
    return result;
  }
  public static Pax F(PWl first, PWl second) {
    Pax result;
    if (first.Equals(Pax.C) && second.Equals(Pax.C)) result = Pax.C;
    else if (first.Equals(Pax.r) || second.Equals(Pax.r)) result = Pax.r;
    else result = Pax.s;
    return result;
  }
  public override string ToString() {
    Object value = this.BX();
    string result = value == null ? Par.O.ToString() : base.ToString();
    return result;
  }
  public override PWl gi() {
    Object value = this.BX();
    PWl result = value == null ? new Pax() : new Pax((bool)value);
    return result;
  }
  public override int GetHashCode() {
    Object value = this.BX();
    // null, true and false each map to their own fixed hash.
    int result = value == null ? -2147483647 : ((bool)value) ? int.MaxValue : 0;
    return result;
  }
} // Pax
internal class PaS : System.Exception {
  public PaS() : base() { }
} // PaS
/// <summary>
/// A signal flag: a sets it, x throws PaS while it is set without clearing it, and W clears it.
/// </summary>
internal class PaW {
  public void a() { this.signaled = true; }
  public void x() { if (signaled) throw new PaS(); }
  public void W() { this.signaled = false; }
  private bool signaled;
} // PaW
}
