/*
 * Type entry whose width comes from u(); yQ builds an Rvc vector for the field, and eV has codes
 * only for metadata versions 3 and 4.
 */
namespace owo240q {
internal class RTD : RTp {
  // Constructors
  public RTD(RTm field) : base(field) {}

  // Methods
  public int u() {
    // When W.J(4) returns 0 nothing is read and u gives 0; Rvp multiplies u by 8 to get the data
    // bit width.
    int offset = W.J(4);

    return offset != 0
           ? RDN.hq(W.m, offset + W.I)
           : 0;
  }

  public override RvJ yQ() {
    return new Rvc(i);
  }

  protected internal override int eV(int version) {
    switch (version) {
      case 1:
      case 2:  throw new fL(
          "Arrow",
          "Unsupported type 'FIXEDSIZEBINARY' for metadata version "
          + version + ".");
      case 3:  return 25;
      case 4:  return 27;
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }
}
}
