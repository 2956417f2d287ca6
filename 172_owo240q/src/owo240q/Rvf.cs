/*
 * Type entry that builds an RhB vector and has a code for each version, with 3 and 4 sharing one;
 * Rvp gives it the variable-width layout.
 */
namespace owo240q {
internal class Rvf : RTp {
  // Constructors
  public Rvf(RTm field) : base(field) {}

  // Methods
  public override RvJ yQ() {
    return new RhB(i);
  }

  protected internal override int eV(int version) {
    switch (version) {
      case 1:  return 17;
      case 2:  return 21;
      case 3:  return 22;
      case 4:  return 22;
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }
}
}
