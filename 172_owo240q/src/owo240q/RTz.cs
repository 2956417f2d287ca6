/*
 * Type entry that builds an Rhe vector and has a code only under metadata version 4; Rvp gives it
 * the variable-width layout.
 */
namespace owo240q {
internal class RTz : RTp {
  // Constructors
  public RTz(RTm field) : base(field) {}

  // Methods
  public override RvJ yQ() {
    return new Rhe(i);
  }

  protected internal override int eV(int version) {
    if (version == 4) {
      return 23;
    } else {
      throw new fL(
          "Arrow",
          "Unsupported type 'LARGEUTF8' for metadata version " + version + ".");
    }
  }
}
}
