/*
 * Union type entry whose mode, from u(), picks the vector class, Rhf or RhO, and at version 4 also
 * the code; any other mode makes yQ throw ArgumentException.
 */
using System;

namespace owo240q {
internal class RvO : RTp {
  // Constructors
  public RvO(RTm field) : base(field) {}

  // Methods
  public short u() {
    int offset = W.J(4);

    return (short) (offset != 0
                    ? RDN.Y(W.m, offset + W.I)
                    : (short) 0);
  }

  public override RvJ yQ() {
    short mode = u();

    if (mode == (short) Iw.efL) {
      return new Rhf(i);
    } else if (mode == (short) Iw.eft) {
      return new RhO(i);
    } else {
      throw new System.ArgumentException(
          "Illegal UNION mode: " + mode);
    }
  }

  protected internal override int eV(int version) {
    switch (version) {
      case 1:  return 25;
      case 2:  return 30;
      case 3:  return 32;
      // Version 4 gives 35 for Iw.efL and 36 for any other mode.
      case 4:  return u() == (short) Iw.efL ? 35 : 36;
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }
}
}
