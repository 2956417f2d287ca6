/*
 * Adds an integer type code, read back by BP, to a PWt value; the one-argument constructor uses
 * -99 and false.
 */
using System;
namespace dwo220T {
internal class PWv : PWt, PWl {
  public PWv(Object value) : this(value, -99, false) {}
  public PWv(Object value, int typeCode, bool flag) : base(value, flag) { this.typeCode = typeCode; }
  public override int BP() { int result = this.typeCode; return result;  }
  private int typeCode;
} // PWv
}
