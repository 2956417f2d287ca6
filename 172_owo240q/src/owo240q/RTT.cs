/*
 * Type entry whose v() reads an int and falls back to 0 when W.J(4) is zero; yQ builds an Rhu
 * vector, and eV gives codes for versions 2 to 4 and throws fL for version 1 and unknown versions.
 */
namespace owo240q {
internal class RTT : RTp {
  // Constructors
  public RTT(RTm field) : base(field) {}

  // Methods
  public int v() {
    int offset = W.J(4);

    return offset != 0
           ? RDN.hq(W.m, offset + W.I)
           : 0;
  }

  public override RvJ yQ() {
    return new Rhu(i);
  }

  protected internal override int eV(int version) {
    switch (version) {
      case 1:  throw new fL(
          "Arrow",
          "Unsupported type 'FIXEDSIZELIST' for metadata version " + version
          + ".");
      case 2:  return 29;
      case 3:  return 31;
      case 4:  return 34;
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }
}
}
