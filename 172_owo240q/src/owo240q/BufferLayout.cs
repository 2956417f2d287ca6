/*
 * Describes one buffer of a column as a kind number and a bit width, and hands out shared preset
 * instances: a 1-bit validity kind (3), 32-bit offset (2) and type-id (4) kinds, and data kinds
 * (1) of 1, 8, 16, 32, 64 or 128 bits. Rvp builds its lists mostly from these presets.
 */
using System;

namespace owo240q {
internal class BufferLayout {
  // Constructors
  public BufferLayout(int type, int width) {
    bufferType = type;
    bitWidth = width;
  }

  // Methods
  public static BufferLayout u(int bits) {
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

  public static BufferLayout P() {
    return typeId;
  }

  public static BufferLayout b() {
    return offset;
  }

  public static BufferLayout D() {
    return validity;
  }

  public static BufferLayout E() {
    return bit;
  }

  public static BufferLayout v() {
    return u(8);
  }

  private int bufferType;
  private int bitWidth;
  private static BufferLayout validity = new BufferLayout(3, 1);
  private static BufferLayout offset = new BufferLayout(2, 32);
  private static BufferLayout typeId = new BufferLayout(4, 32);
  private static BufferLayout bit = new BufferLayout(1, 1);
  private static BufferLayout data128 = new BufferLayout(1, 128);
  private static BufferLayout data64 = new BufferLayout(1, 64);
  private static BufferLayout data32 = new BufferLayout(1, 32);
  private static BufferLayout data16 = new BufferLayout(1, 16);
  private static BufferLayout data8 = new BufferLayout(1, 8);
}
}
