/*
 * Type entry that builds an Rhm vector and has a code only under metadata version 4; Rvp gives it
 * the variable-width layout.
 */
namespace owo240q {
internal class RTY : RTp {
  // Constructors
  public RTY(RTm field) : base(field) {}

  // Methods
  public override RvJ yQ() {
    return new Rhm(i);
  }

  protected internal override int eV(int version) {
    if (version == 4) {
      return 24;
    } else {
      throw new fL(
          "Arrow",
          "Unsupported type 'LARGEBINARY' for metadata version " + version
          + ".");
    }
  }
}
}
