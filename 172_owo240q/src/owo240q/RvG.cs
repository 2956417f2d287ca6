/*
 * Type entry for which h() reads a unit and b() an optional string from the table W. eV takes the
 * string first, then picks a per-unit table by h() and within it a code by version and by whether
 * the string is null, so from version 2 on a null and a non-null string give different codes. yQ
 * uses neither value and always builds an Rvv, and Rvp gives this type one 64-bit data buffer.
 */
using System;

namespace owo240q {
internal class RvG : RTp {
  // Constructors
  public RvG(RTm field) : base(field) {}

  // Methods
  public override RvJ yQ() {
    return new Rvv(i);
  }

  protected internal override int eV(int version) {
    // The string is read before the unit is checked, so an unknown unit still reads it and then
    // throws ArgumentException.
    string timezone = b();
    switch (h()) {
      case (short) xc.efL:  return SecondTypeCode(version, timezone);
      case (short) xc.eft:  return MillisecondTypeCode(version, timezone);
      case (short) xc.q:  return MicrosecondTypeCode(version, timezone);
      case (short) xc.Q:  return NanosecondTypeCode(version, timezone);
      default:  throw new System.ArgumentException(
          "unknown unit: " + this.W);
    }
  }

  public short h() {
    int offset = W.J(4);

    return (short) (offset != 0
                    ? RDN.Y(W.m, offset + W.I)
                    : (short) 0);
  }

  public string b() {
    int offset = W.J(6);

    // When W.J(6) is 0 nothing is read and b returns null, which selects the codes for no
    // timezone.
    return offset != 0
           ? W.a(offset + W.I)
           : null;
  }

  private int NanosecondTypeCode(int version, string timezone) {
    switch (version) {
      case 1:  return 11;
      // Example: version 3 with a timezone returns 37; without one it returns 15, the same as for
      // versions 2 and 4.
      case 2:  return (timezone == null ? 15 : 34);
      case 3:  return (timezone == null ? 15 : 37);
      case 4:  return (timezone == null ? 15 : 41);
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }

  private int MicrosecondTypeCode(int version, string timezone) {
    switch (version) {
      case 1:  return 10;
      case 2:  return (timezone == null ? 14 : 33);
      case 3:  return (timezone == null ? 14 : 36);
      case 4:  return (timezone == null ? 14 : 40);
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }

  private int MillisecondTypeCode(int version, string timezone) {
    switch (version) {
      case 1:  return 9;
      case 2:  return (timezone == null ? 13 : 32);
      case 3:  return (timezone == null ? 13 : 35);
      case 4:  return (timezone == null ? 13 : 39);
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }

  private int SecondTypeCode(int version, string timezone) {
    switch (version) {
      // Version 1 does not look at the timezone and returns one code per unit.
      case 1:  return 8;
      case 2:  return (timezone == null ? 12 : 31);
      case 3:  return (timezone == null ? 12 : 34);
      case 4:  return (timezone == null ? 12 : 38);
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }
}
}
