/*
 * Type entry that builds an RhG vector for its field and has a code only under metadata version 4;
 * every other version throws fL.
 */
namespace owo240q {
internal class RTL : RTp {
  // Constructors
  public RTL(RTm field) : base(field) {}

  // Methods
  public override RvJ yQ() {
    return new RhG(i);
  }

  protected internal override int eV(int version) {
    if (version == 4) {
      return 33;
    } else {
      throw new fL(
          "Arrow",
          "Unsupported type 'LARGELIST' for metadata version " + version + ".");
    }
  }
}
}
