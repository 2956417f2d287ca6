/*
 * Floating-point type entry: the constructor keeps the field's table from c() in w, yI reads the
 * precision from it, and eV and Rvp branch on that precision. Only the Iv.eft and Iv.q precisions
 * have version codes, through a and J, and any other value throws ArgumentException. RTi and RTv
 * override yI with a constant.
 */
using System;

namespace owo240q {
internal class RTW : RTp {
  // Constructors
  public RTW(RTm field) : base(field) {
    // A null field leaves w null, so yI must be overridden, as RTi and RTv do, or it throws
    // NullReferenceException.
    if (field != null) {
      w = field.c();
    }
  }

  // Methods
  public override RvJ yQ() {
    return new RvW(i, yI());
  }

  protected internal override int eV(int version) {
    switch (yI()) {
      case (short) Iv.eft:  return a(version);
      case (short) Iv.q:  return J(version);
      default:  throw new System.ArgumentException(
          "Illegal floating point precision  " + yI());
    }
  }

  public virtual short yI() {
    int offset = w.J(4);

    return (short) (offset != 0
                    ? RDN.Y(w.m, offset + w.I)
                    : (short) 0);
  }

  protected internal int a(int version) {
    switch (version) {
      case 1:  return 14;
      case 2:  return 18;
      case 3:  return 19;
      case 4:  return 19;
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }

  protected internal int J(int version) {
    switch (version) {
      case 1:  return 15;
      case 2:  return 19;
      case 3:  return 20;
      case 4:  return 20;
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }

  protected internal RDY w;
}
}
