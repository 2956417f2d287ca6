/*
 * Type entry that builds an Rhp vector; versions 3 and 4 share code 1, while 1, 2 and unknown
 * versions throw fL.
 */
namespace owo240q {
internal class RvR : RTp {
  // Constructors
  public RvR(RTm field) : base(field) {}

  // Methods
  public override RvJ yQ() {
    return new Rhp(i);
  }

  protected internal override int eV(int version) {
    switch (version) {
      case 1:
      case 2:  throw new fL(
          "Arrow",
          "Unsupported type 'STRUCT' for metadata version " + version + ".");
      case 3:  return 1;
      case 4:  return 1;
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }
}
}
