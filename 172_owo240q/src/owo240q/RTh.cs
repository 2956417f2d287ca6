/*
 * Integer type entry that is either read from a table or built as a preset. The field constructor
 * and h() give it a table W that v() and R() read, while a() stores width and sign in the preset
 * fields and sets isPreset, which makes v and R return those instead. yQ builds RvX when signed
 * and RvQ when unsigned, and eV routes by width to per-version tables in which signed codes stay
 * the same on every version and unsigned ones shift with it.
 */
using System;

namespace owo240q {
internal class RTh : RTp {
  // Constructors
  public RTh(RTm field) : base(field) {
    this.W = field.c();
  }

  /// <summary>
  /// Leaves W unset, so the caller must either set isPreset, as a does, or assign W, as h does,
  /// before v or R runs.
  /// </summary>
  private RTh() : base(null) {}

  // Methods
  public static RTh a(bool isSigned, int bitWidth) {
    RTh type = new RTh();
    type.isPreset = true;
    type.presetSigned = isSigned;
    type.presetBitWidth = bitWidth;
    return type;
  }

  public static RTh h(RDY table) {
    RTh type = new RTh();
    type.W = table;
    return type;
  }

  public override RvJ yQ() {
    if (R()) {
      return new RvX(i, v());
    } else {
      return new RvQ(i, v());
    }
  }

  protected internal override int eV(int version) {
    int bitWidth = v();
    bool isSigned = R();
    // Example: width 16, unsigned, version 3 goes to Int16TypeCode and returns 27; signed returns
    // 3 on any known version. Widths other than 8, 16, 32 or 64 throw ArgumentException.
    switch (bitWidth) {
      case 8:  return Int8TypeCode(version, isSigned);
      case 16:  return Int16TypeCode(version, isSigned);
      case 32:  return Int32TypeCode(version, isSigned);
      case 64:  return Int64TypeCode(version, isSigned);
      default:  throw new System.ArgumentException(
          "Unsupported INT bit width: " + bitWidth);
    }
  }

  public int v() {
    return isPreset
           ? presetBitWidth
           : (W.J(4) != 0 ? RDN.hq(W.m, W.J(4) + W.I) : 0);
  }

  public bool R() {
    return isPreset
           ? presetSigned
           : ((W.J(6) != 0
               && (W.m[W.J(6) + W.I] != 0)) ? true : false);
  }

  private int Int8TypeCode(int version, bool isSigned) {
    switch (version) {
      case 1:  return isSigned ? 2 : 20;
      case 2:  return isSigned ? 2 : 24;
      case 3:  return isSigned ? 2 : 26;
      case 4:  return isSigned ? 2 : 28;
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }

  private int Int16TypeCode(int version, bool isSigned) {
    switch (version) {
      case 1:  return isSigned ? 3 : 21;
      case 2:  return isSigned ? 3 : 25;
      case 3:  return isSigned ? 3 : 27;
      case 4:  return isSigned ? 3 : 29;
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }

  private int Int32TypeCode(int version, bool isSigned) {
    switch (version) {
      case 1:  return isSigned ? 4 : 22;
      case 2:  return isSigned ? 4 : 26;
      case 3:  return isSigned ? 4 : 28;
      case 4:  return isSigned ? 4 : 30;
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }

  private int Int64TypeCode(int version, bool isSigned) {
    switch (version) {
      case 1:  return isSigned ? 5 : 23;
      case 2:  return isSigned ? 5 : 27;
      case 3:  return isSigned ? 5 : 29;
      case 4:  return isSigned ? 5 : 31;
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }
  /// <summary>
  /// When true, v and R return the preset fields and never touch W.
  /// </summary>
  private bool isPreset;
  private int presetBitWidth;
  private bool presetSigned;
}
}
