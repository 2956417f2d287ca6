/*
 * Interval type entry whose unit, from P(), drives both the vector and the code: yQ passes the
 * unit to Rvh, and eV sends each of the three Iu units to its own version table. Rvp maps the same
 * units to 32-, 64- and 128-bit data buffers.
 */
using System;

namespace owo240q {
internal class RTc : RTp {
  // Constructors
  public RTc(RTm field) : base(field) {}

  // Methods
  public override RvJ yQ() {
    return new Rvh(i, P());
  }

  protected internal override int eV(int version) {
    // An unknown unit throws ArgumentException before the version is looked at, so it fails the
    // same way on every version.
    switch (P()) {
      case (short) Iu.efL:  return YearMonthTypeCode(version);
      case (short) Iu.eft:  return DayTimeTypeCode(version);
      case (short) Iu.q:  return MonthDayNanoTypeCode(version);
      default:  throw new System.ArgumentException(
          "Unsupported INTERVAL UNIT: " + P());
    }
  }

  public short P() {
    int offset = W.J(4);

    return (short) (offset != 0
                    ? RDN.Y(W.m, offset + W.I)
                    : (short) 0);
  }

  /// <summary>
  /// Versions 3 and 4 share one code; for example, version 2 gives 17 and version 4 gives 18.
  /// </summary>
  private int YearMonthTypeCode(int version) {
    switch (version) {
      case 1:  return 13;
      case 2:  return 17;
      case 3:  return 18;
      case 4:  return 18;
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }

  private int DayTimeTypeCode(int version) {
    switch (version) {
      case 1:  return 12;
      case 2:  return 16;
      case 3:  return 16;
      case 4:  return 16;
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }

  /// <summary>
  /// Only version 4 has a code here, so this unit throws fL on versions 1 to 3.
  /// </summary>
  private int MonthDayNanoTypeCode(int version) {
    switch (version) {
      case 4:  return 42;
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }
}
}
