/*
 * Type entry for an Rvk vector; versions 0 to 4 all give code 0, and Rvp gives it no buffers at
 * all.
 */
namespace owo240q {
internal class Rvm : RTp {
  // Constructors
  public Rvm(RTm field) : base(field) {}

  // Methods
  public override RvJ yQ() {
    return new Rvk(i);
  }

  protected internal override int eV(int version) {
    switch (version) {
      case 0:
      case 1:
      case 2:
      case 3:
      case 4:  return 0;
      default:  throw new fL(
          "Arrow", "Unknown schema version: " + version + ".");
    }
  }
}
}
