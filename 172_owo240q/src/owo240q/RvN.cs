/*
 * Time type entry: v() reads a unit and falls back to 1 when W.J(4) is 0, and R() reads a bit
 * width and falls back to 32. yQ passes both to RvT, Rvp sizes the data buffer from R(), and eV
 * picks a per-unit code table in which every unit except the one handled by SecondTypeCode throws
 * fL on version 1.
 */
using System;

namespace owo240q {
internal class RvN : RTp {
  // Constructors
  public RvN(RTm field) : base(field) {}

  // Methods
  public override RvJ yQ() {
    return new RvT(i, v(), R());
  }

  protected internal override int eV(int version) {
    // An unknown unit throws ArgumentException before the version is looked at.
    switch (v()) {
      case (short) xc.efL:  return SecondTypeCode(version);
      case (short) xc.eft:  return MillisecondTypeCode(version);
      case (short) xc.q:  return MicrosecondTypeCode(version);
      case (short) xc.Q:  return NanosecondTypeCode(version);
      default:  throw new System.ArgumentException(
          "unknown TIME unit: " + v());
    }
  }

  public short v() {
    int offset = W.J(4);

    return (short) (offset != 0
                    ? RDN.Y(W.m, offset + W.I)
                    : (short) 1);
  }

  public int R() {
    int offset = W.J(6);

    // A width other than 8, 16, 32, 64 or 128 makes Rvp's call to BufferLayout.u throw
    // ArgumentException.
    return offset != 0
           ? RDN.hq(W.m, offset + W.I)
           : 32;
  }

  private int NanosecondTypeCode(int version) {
    switch (version) {
      case 1:  throw new fL(
          "Arrow",
          "Unsupported type 'NANOSECONDS' for metadata version " + version
          + ".");
      // Versions 2 to 4 share one code per unit; for example, version 3 gives 11 here, and
      // SecondTypeCode gives 7 for version 1.
      case 2:  return 11;
      case 3:  return 11;
      case 4:  return 11;
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }

  private int MicrosecondTypeCode(int version) {
    switch (version) {
      case 1:  throw new fL(
          "Arrow",
          "Unsupported type 'NANOSECONDS' for metadata version " + version
          + ".");
      case 2:  return 10;
      case 3:  return 10;
      case 4:  return 10;
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }

  private int MillisecondTypeCode(int version) {
    switch (version) {
      case 1:  throw new fL(
          "Arrow",
          "Unsupported type 'NANOSECONDS' for metadata version " + version
          + ".");
      case 2:  return 9;
      case 3:  return 9;
      case 4:  return 9;
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }

  private int SecondTypeCode(int version) {
    switch (version) {
      case 1:  return 7;
      case 2:  return 8;
      case 3:  return 8;
      case 4:  return 8;
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }
}
}
