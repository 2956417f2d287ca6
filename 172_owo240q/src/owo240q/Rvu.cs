using System;

namespace owo240q {
/// <summary>
/// One buffer description: a buffer type code and an element width in bits.
/// </summary>
internal class Rvu {
  // Constructors
  public Rvu(int type, int width) {
    bufferType = type;
    bitWidth = width;
  }

  // Methods
  public static Rvu u(int bits) {
    // Shared instances are returned, so callers must not change them; any width other than these
    // five throws.
    switch (bits) {
      case  8:  return data8;
      case  16:  return data16;
      case  32:  return data32;
      case  64:  return data64;
      case  128:  return data128;
      default:  throw new ArgumentException(
          "only 8, 16, 32, 64, or 128 bits supported");
    }
  }

  public static Rvu P() {
    return typeId;
  }

  public static Rvu b() {
    return offset;
  }

  public static Rvu D() {
    return validity;
  }

  public static Rvu E() {
    return bit;
  }

  /// <summary>
  /// The same 8-bit data layout as u(8).
  /// </summary>
  public static Rvu v() {
    return u(8);
  }

  private int bufferType;
  private int bitWidth;
  /// <summary>
  /// Validity and bit layouts are 1 bit per row, offsets and type ids 32 bits per row.
  /// </summary>
  private static Rvu validity = new Rvu(3, 1);
  private static Rvu offset = new Rvu(2, 32);
  private static Rvu typeId = new Rvu(4, 32);
  private static Rvu bit = new Rvu(1, 1);
  private static Rvu data128 = new Rvu(1, 128);
  private static Rvu data64 = new Rvu(1, 64);
  private static Rvu data32 = new Rvu(1, 32);
  private static Rvu data16 = new Rvu(1, 16);
  private static Rvu data8 = new Rvu(1, 8);
}
}
