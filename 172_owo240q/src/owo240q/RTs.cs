/*
 * Type entry that builds an RvY vector; eV returns the same code for metadata versions 3 and 4 and
 * throws fL for 1, 2 and unknown versions.
 */
namespace owo240q {
internal class RTs : RTp {
  // Constructors
  public RTs(RTm field) : base(field) {}

  // Methods
  public override RvJ yQ() {
    return new RvY(i);
  }

  protected internal override int eV(int version) {
    switch (version) {
      case 1:
      case 2:  throw new fL(
          "Arrow",
          "Unsupported type 'DURATION' for metadata version " + version
          + ".");
      case 3:  return 17;
      case 4:  return 17;
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }
}
}
