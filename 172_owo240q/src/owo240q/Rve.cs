/*
 * Type entry that builds an RhN vector; versions 1 and 2 both give 1, and 3 and 4 each give their
 * own code.
 */
namespace owo240q {
internal class Rve : RTp {
  // Constructors
  public Rve(RTm field) : base(field) {}

  // Methods
  public override RvJ yQ() {
    return new RhN(i);
  }

  protected internal override int eV(int version) {
    switch (version) {
      case 1:  return 1;
      case 2:  return 1;
      case 3:  return 33;
      case 4:  return 37;
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }
}
}
