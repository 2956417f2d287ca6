/*
 * Type entry that builds an RhR vector and gives its own code for each metadata version 1 to 4;
 * Rvp gives it validity and offset buffers.
 */
namespace owo240q {
internal class RvB : RTp {
  // Constructors
  public RvB(RTm field) : base(field) {}

  // Methods
  public override RvJ yQ() {
    return new RhR(i);
  }

  protected internal override int eV(int version) {
    switch (version) {
      case 1:  return 24;
      case 2:  return 28;
      case 3:  return 30;
      case 4:  return 32;
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }
}
}
